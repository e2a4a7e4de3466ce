using System;
using System.Runtime.InteropServices;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Extension methods that read and write the pixel values of bitmap rows: little endian
    /// integers in byte arrays (as Basics' ToUInt16), and byte copies between bitmap memory and
    /// byte arrays.
    /// </summary>
    public static partial class ClassExtensions
    {
        /// <summary>
        /// Writes a ushort little endian at Index.
        /// </summary>
        public static void FromUInt16(this byte[] Bytes, int Index, ushort Value)
        {
            Bytes[Index] = (byte)Value;
            Bytes[Index + 1] = (byte)(Value >> 8);
        }

        /// <summary>
        /// Reads the 6 bytes at Index as a little endian 48-bit number.
        /// </summary>
        public static ulong ToUInt48(this byte[] Bytes, int Index)
        {
            ulong v = 0;
            for (int k = 5; k >= 0; k--) v = (v << 8) | Bytes[Index + k];
            return v;
        }

        /// <summary>
        /// Writes the low 48 bits of Value little endian into the 6 bytes at Index.
        /// </summary>
        public static void FromUInt48(this byte[] Bytes, int Index, ulong Value)
        {
            for (int k = 0; k < 6; k++) { Bytes[Index + k] = (byte)Value; Value >>= 8; }
        }

        /// <summary>
        /// Reads the 8 bytes at Index as a little endian 64-bit number.
        /// </summary>
        public static ulong ToUInt64(this byte[] Bytes, int Index)
        {
            return BitConverter.IsLittleEndian ? BitConverter.ToUInt64(Bytes, Index) : Bytes.ToUInt48(Index) | ((ulong)Bytes[Index + 6] << 48) | ((ulong)Bytes[Index + 7] << 56);
        }

        /// <summary>
        /// Writes Value little endian into the 8 bytes at Index.
        /// </summary>
        public static void FromUInt64(this byte[] Bytes, int Index, ulong Value)
        {
            for (int k = 0; k < 8; k++) { Bytes[Index + k] = (byte)Value; Value >>= 8; }
        }

        /// <summary>
        /// Copies Count bytes from the memory at Source: the i-th from Source + SourceOffset +
        /// i * SourceStep to Target[TargetOffset + i * TargetStep].
        /// </summary>
        public static void CopyToByte(this IntPtr Source, int SourceOffset, int SourceStep, byte[] Target, int TargetOffset, int TargetStep, int Count)
        {
            for (int i = 0; i < Count; i++)
                Target[TargetOffset + i * TargetStep] = Marshal.ReadByte(Source, SourceOffset + i * SourceStep);
        }

        /// <summary>
        /// The reverse of CopyToByte: writes Source[SourceOffset + i * SourceStep] to the memory
        /// at Target + TargetOffset + i * TargetStep, for Count bytes.
        /// </summary>
        public static void CopyFromByte(this IntPtr Target, int TargetOffset, int TargetStep, byte[] Source, int SourceOffset, int SourceStep, int Count)
        {
            for (int i = 0; i < Count; i++)
                Marshal.WriteByte(Target, TargetOffset + i * TargetStep, Source[SourceOffset + i * SourceStep]);
        }
    }
}

/*
 * Views a byte array as a sequence of 16-bit values, two bytes per element, reading through
 * BitConverter.ToUInt16 and writing the low byte first. The constructor keeps the caller's array
 * rather than a copy, so the indexer and DWordsCopyFrom write straight into it, and Bytes returns
 * that same array; a null input becomes an empty array.
 */
using System;

namespace Basics {
  public class ArrayDWordFromByte {
    private byte[] _Bytes;
    public ArrayDWordFromByte(byte[] Bytes) {
      if(Bytes == null) Bytes = new byte[0];
      this._Bytes = Bytes; }
    public byte[] Bytes { get { return _Bytes; } }
    /// <summary>
    /// Counts whole elements only: 5 bytes give Length 2, and the last byte is ignored.
    /// </summary>
    public int Length { get { return Bytes.Length / 2; } }
    // Get
    public UInt16[] DWordsGet(int StartIndex, int Length) {
      UInt16[] DWordsTo = new UInt16[Length];
      DWordsCopyTo(DWordsTo, 0, StartIndex, Length);
      return DWordsTo;
    }
    public UInt16[] DWordsGet() {
      return DWordsGet(0, Length);
    }
    // CopyTo
    public void DWordsCopyTo(UInt16[] DWordsTo, int StartIndexTo, int StartIndexFrom, int Length) {
      // Converts the element index to a byte offset. Element i is read from byte 2*StartIndexFrom
      // + 2*i; for example, StartIndexFrom 3 and i 1 read bytes 8 and 9.
      StartIndexFrom = StartIndexFrom + StartIndexFrom;
      for(int i = 0; i < Length; i++) DWordsTo[StartIndexTo + i] = BitConverter.ToUInt16(_Bytes, StartIndexFrom + i + i);
    }
    // CopyFrom
    public void DWordsCopyFrom(UInt16[] DWordsFrom, int StartIndexFrom, int StartIndexTo, int Length) {
      UInt16 DWord;
      // ix walks the byte array two bytes per element, starting at byte 2*StartIndexTo.
      int ix = StartIndexTo + StartIndexTo;
      for(int i = 0; i < Length; i++) {
        DWord = DWordsFrom[StartIndexFrom + i];
        _Bytes[ix++] = (byte)(DWord & 0xFF);
        _Bytes[ix++] = (byte)((DWord >> 8) & 0xFF); } }
    public void DWordsCopyFrom(UInt16[] DWordsFrom) {
      // Copies only as many elements as both arrays hold, starting at index 0 of each.
      DWordsCopyFrom(DWordsFrom, 0, 0, Math.Min(DWordsFrom.Length,Length)); }
    // this[]
    public UInt16 this[int index] { get { return BitConverter.ToUInt16(_Bytes, index + index); } set { _Bytes[index + index] = (byte)(value & 0xFF); _Bytes[index + index + 1] = (byte)((value >> 8) & 0xFF); } }
    public UInt16[] ToArrayUInt16() { UInt16[] ret = new UInt16[Length]; for(int i = 0; i < ret.Length; i++) ret[i] = BitConverter.ToUInt16(_Bytes, i + i); return ret; }
    public int[] ToArrayInt() { int[] ret = new int[Length]; for(int i = 0; i < ret.Length; i++) ret[i] = Convert.ToInt32(BitConverter.ToUInt16(_Bytes, i + i)); return ret; }
    /// <summary>
    /// Scales each value by 1/65535, so 0 maps to 0.0, 65535 maps to 1.0 and 32768 maps to about
    /// 0.5.
    /// </summary>
    public float[] ToArrayFloatFromInt16() { UInt16 u16max = UInt16.MaxValue; float u16maxInv = 1.0f / u16max; float[] ret = new float[Length]; for(int i = 0; i < ret.Length; i++) ret[i] = Convert.ToInt32(BitConverter.ToUInt16(_Bytes, i + i)) * u16maxInv; return ret; }
  }
}

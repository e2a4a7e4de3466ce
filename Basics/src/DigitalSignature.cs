/*
 * Creates, converts and uses 1024-bit RSA keys to encrypt, sign, verify and decrypt byte data.
 * Keys are held as RSAParameters. They can be written as Base64 of a length-prefixed byte layout
 * or as a '|'-separated pattern of hex pairs, and parsed back from either form. Sender encrypts
 * plain data in 117-byte blocks with the receiver's public key, signs the SHA-1 hash of that
 * ciphertext with the sender's private key, and packs signature and ciphertext into one flat
 * serialized record. Receiver unpacks the record, checks the signature with the sender's public
 * key, and decrypts with its own private key only if that check passes.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Basics
{
    public static class DigitalSignature
    {
        /// <summary>
        /// Each call builds a new provider; callers that import parameters replace its key, while
        /// PrivateKeyNew exports the key it generated.
        /// </summary>
        private static RSACryptoServiceProvider RSACryptoServiceProviderNew()
        {
            return new RSACryptoServiceProvider(1024);
        }

        /// <summary>
        /// Exports all fields, private ones included, of a newly generated key, so each call yields
        /// a different key.
        /// </summary>
        public static RSAParameters PrivateKeyNew()
        {
            return RSACryptoServiceProviderNew().ExportParameters(true);
        }

        /// <summary>
        /// Copies only Exponent and Modulus, each into a new array; if either is null, every field
        /// of the result stays null and IsEmpty reports true.
        /// </summary>
        public static RSAParameters ToPublicKey(this RSAParameters PrivateKey)
        {
            RSAParameters PublicKey = new RSAParameters();
            if ((PrivateKey.Exponent != null) && (PrivateKey.Modulus != null))
            {
                PublicKey.Exponent = PrivateKey.Exponent.Clone() as byte[];
                PublicKey.Modulus = PrivateKey.Modulus.Clone() as byte[];
            }
            return PublicKey;
        }

        /// <summary>
        /// Only non-null source fields are copied, each into a new array, so a field that is null
        /// in KeyFrom keeps whatever KeyTo already held.
        /// </summary>
        public static void CopyTo(this RSAParameters KeyFrom, ref RSAParameters KeyTo)
        {
            if (KeyFrom.D != null)
                KeyTo.D = KeyFrom.D.Clone() as byte[];
            if (KeyFrom.DP != null)
                KeyTo.DP = KeyFrom.DP.Clone() as byte[];
            if (KeyFrom.DQ != null)
                KeyTo.DQ = KeyFrom.DQ.Clone() as byte[];
            if (KeyFrom.Exponent != null)
                KeyTo.Exponent = KeyFrom.Exponent.Clone() as byte[];
            if (KeyFrom.InverseQ != null)
                KeyTo.InverseQ = KeyFrom.InverseQ.Clone() as byte[];
            if (KeyFrom.Modulus != null)
                KeyTo.Modulus = KeyFrom.Modulus.Clone() as byte[];
            if (KeyFrom.P != null)
                KeyTo.P = KeyFrom.P.Clone() as byte[];
            if (KeyFrom.Q != null)
                KeyTo.Q = KeyFrom.Q.Clone() as byte[];
        }

        /// <summary>
        /// The copy starts as a freshly generated key, and CopyTo overwrites only the fields set in
        /// Key, so fields that are null in Key keep the generated values.
        /// </summary>
        public static RSAParameters Clone(this RSAParameters Key)
        {
            RSAParameters KeyCopy = PrivateKeyNew();
            Key.CopyTo(ref KeyCopy);
            return KeyCopy;
        }

        public static bool IsEmpty(this RSAParameters Key)
        {
            return (Key.D == null) && (Key.DP == null) && (Key.DQ == null) && (Key.Exponent == null) && (Key.InverseQ == null) && (Key.Modulus == null) && (Key.P == null) && (Key.Q == null);
        }

        /// <summary>
        /// Requires both public fields and no private field; a key holding only some private fields
        /// is neither public nor private by these tests.
        /// </summary>
        public static bool IsPublicKey(this RSAParameters Key)
        {
            return (Key.Exponent != null) && (Key.Modulus != null)
                && (Key.D == null) && (Key.DP == null) && (Key.DQ == null) && (Key.InverseQ == null) && (Key.P == null) && (Key.Q == null);
        }

        /// <summary>
        /// True only when all eight fields are set.
        /// </summary>
        public static bool IsPrivateKey(this RSAParameters Key)
        {
            return (Key.Exponent != null) && (Key.Modulus != null)
                && (Key.D != null) && (Key.DP != null) && (Key.DQ != null) && (Key.InverseQ != null) && (Key.P != null) && (Key.Q != null);
        }

        /// <summary>
        /// Compares only Exponent and Modulus; private fields are ignored.
        /// </summary>
        public static bool SameAs(this RSAParameters Key1, RSAParameters Key2)
        {
            return Key1.Exponent.SameAs(Key2.Exponent)
                && Key1.Modulus.SameAs(Key2.Modulus);
        }

        /// <summary>
        /// With IncludePrivateData every field is compared; otherwise this behaves like the
        /// two-argument overload.
        /// </summary>
        public static bool SameAs(this RSAParameters Key1, RSAParameters Key2, bool IncludePrivateData)
        {
            if (IncludePrivateData)
                return Key1.D.SameAs(Key2.D)
                    && Key1.DP.SameAs(Key2.DP)
                    && Key1.DQ.SameAs(Key2.DQ)
                    && Key1.Exponent.SameAs(Key2.Exponent)
                    && Key1.InverseQ.SameAs(Key2.InverseQ)
                    && Key1.Modulus.SameAs(Key2.Modulus)
                    && Key1.P.SameAs(Key2.P)
                    && Key1.Q.SameAs(Key2.Q);
            else
                return Key1.Exponent.SameAs(Key2.Exponent)
                    && Key1.Modulus.SameAs(Key2.Modulus);
        }

        /// <summary>
        /// Writes only the public part of the key, through AddRSAParameters, into a flat serialized
        /// record returned as Base64.
        /// </summary>
        public static string ToPublicString(this RSAParameters Key)
        {
            return
                RecurSerializable.SerializeFlatToBase64((string prefix, ISerializationInfo info, IStreamingContext context) =>
                {
                    info.AddRSAParameters(prefix, Key.ToPublicKey());
                });
        }

        public static string ToPublicString(this RSAParameters Key, bool UseBytePattern)
        {
            if (UseBytePattern)
                return Key.ToPublicBytePattern();
            else
                return Key.ToPublicString();
        }

        /// <summary>
        /// Base64 of the byte layout built by ToPrivateBytes; ToRSAParameters(string) without the
        /// pattern flag reads it back.
        /// </summary>
        public static string ToPrivateString(this RSAParameters Key)
        {
            return Convert.ToBase64String(ToPrivateBytes(Key));
        }

        public static string ToPrivateString(this RSAParameters Key, bool UseBytePattern)
        {
            if (UseBytePattern)
                return Key.ToPrivateBytePattern();
            else
                return Key.ToPrivateString();
        }

        /// <summary>
        /// Layout: a 16-byte header of eight ushort lengths in the order Modulus, Exponent, D, DP,
        /// DQ, InverseQ, P, Q, followed by the bytes of the present fields in the same order. A
        /// null field has length 0 and adds no bytes. For example, a 128-byte Modulus with a 3-byte
        /// Exponent gives 16 + 128 + 3 = 147 bytes.
        /// </summary>
        public static byte[] ToPrivateBytes(this RSAParameters Key)
        {
            ushort[] KeyLengths = new ushort[]
            {
                (ushort)Key.Modulus.LengthSafe(),
                (ushort)Key.Exponent.LengthSafe(),
                (ushort)Key.D.LengthSafe(),
                (ushort)Key.DP.LengthSafe(),
                (ushort)Key.DQ.LengthSafe(),
                (ushort)Key.InverseQ.LengthSafe(),
                (ushort)Key.P.LengthSafe(),
                (ushort)Key.Q.LengthSafe(),
            };
            // Two bytes per length; the byte order comes from FromUInt16Array and has to match
            // ToUInt16Array in the reader.
            byte[] KeyLengthBytes = new byte[2 * KeyLengths.Length];
            KeyLengthBytes.FromUInt16Array(0, KeyLengths, 0, KeyLengths.Length);
            List<byte> KeyBytes = new List<byte>();
            KeyBytes.AddRange(KeyLengthBytes);
            if (Key.Modulus != null)
                KeyBytes.AddRange(Key.Modulus);
            if (Key.Exponent != null)
                KeyBytes.AddRange(Key.Exponent);
            if (Key.D != null)
                KeyBytes.AddRange(Key.D);
            if (Key.DP != null)
                KeyBytes.AddRange(Key.DP);
            if (Key.DQ != null)
                KeyBytes.AddRange(Key.DQ);
            if (Key.InverseQ != null)
                KeyBytes.AddRange(Key.InverseQ);
            if (Key.P != null)
                KeyBytes.AddRange(Key.P);
            if (Key.Q != null)
                KeyBytes.AddRange(Key.Q);
            return KeyBytes.ToArray();
        }

        /// <summary>
        /// Private fields are dropped first, so only Exponent and Modulus appear.
        /// </summary>
        public static string ToPublicBytePattern(this RSAParameters Key)
        {
            return Key.ToPublicKey().ToPrivateBytePattern();
        }

        /// <summary>
        /// Each field is written as BitConverter hex such as 0A-FF, with '|' between fields:
        /// Exponent, then Modulus. The six private fields follow in the order D, DP, DQ, InverseQ,
        /// P, Q only when all of them are present. This order differs from the byte layout of
        /// ToPrivateBytes.
        /// </summary>
        public static string ToPrivateBytePattern(this RSAParameters Key)
        {
            if (Key.IsEmpty())
                return string.Empty;
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(BitConverter.ToString(Key.Exponent));
                sb.Append('|');
                sb.Append(BitConverter.ToString(Key.Modulus));
                if (Key.IsPrivateKey())
                {
                    sb.Append('|');
                    sb.Append(BitConverter.ToString(Key.D));
                    sb.Append('|');
                    sb.Append(BitConverter.ToString(Key.DP));
                    sb.Append('|');
                    sb.Append(BitConverter.ToString(Key.DQ));
                    sb.Append('|');
                    sb.Append(BitConverter.ToString(Key.InverseQ));
                    sb.Append('|');
                    sb.Append(BitConverter.ToString(Key.P));
                    sb.Append('|');
                    sb.Append(BitConverter.ToString(Key.Q));
                }
                return sb.ToString();
            }
        }

        public static RSAParameters ToRSAParameters(this string KeyString)
        {
            return ToRSAParameters(KeyString, false);
        }

        /// <summary>
        /// Null or empty input yields a key with all fields null. A byte pattern needs at least two
        /// '|' parts (Exponent, Modulus); private fields are read only when there are eight or more
        /// parts, and any parts after the eighth are ignored. Without the flag, the string is
        /// Base64-decoded and read with the byte layout of ToPrivateBytes.
        /// </summary>
        public static RSAParameters ToRSAParameters(this string KeyString, bool IsBytePattern)
        {
            if (KeyString.IsNullOrEmpty())
                return new RSAParameters();
            if (IsBytePattern)
            {
                string[] KeyStringParts = KeyString.Split(BytePatternHyphen);
                if (KeyStringParts.Length < 2)
                    return new RSAParameters();
                else
                {
                    RSAParameters Key = new RSAParameters();
                    // Each part is split at '-' into two-character hex pairs, which
                    // HexStringToByte turns into bytes.
                    Key.Exponent = KeyStringParts[0].Split('-').Convert(sx => HexStringToByte(sx));
                    Key.Modulus = KeyStringParts[1].Split('-').Convert(sx => HexStringToByte(sx));
                    if (KeyStringParts.Length >= 8)
                    {
                        Key.D = KeyStringParts[2].Split('-').Convert(sx => HexStringToByte(sx));
                        Key.DP = KeyStringParts[3].Split('-').Convert(sx => HexStringToByte(sx));
                        Key.DQ = KeyStringParts[4].Split('-').Convert(sx => HexStringToByte(sx));
                        Key.InverseQ = KeyStringParts[5].Split('-').Convert(sx => HexStringToByte(sx));
                        Key.P = KeyStringParts[6].Split('-').Convert(sx => HexStringToByte(sx));
                        Key.Q = KeyStringParts[7].Split('-').Convert(sx => HexStringToByte(sx));
                    }
                    return Key;
                }
            }
            else
                return Convert.FromBase64String(KeyString).ToRSAParameters();
        }

        /// <summary>
        /// Returns a new array of exactly Length elements copied from IndexFirst. Elements past the
        /// end of Objects stay default, as do all elements when Objects is null. Length is reused
        /// as the exclusive end index: for 10 objects, IndexFirst 8 and Length 5 it becomes min(10,
        /// 13) = 10, so two elements are copied and three stay zero.
        /// </summary>
        internal static T[] Section<T>(T[] Objects, int IndexFirst, int Length)
        {
            T[] Section = new T[Length];
            if (Objects != null)
            {
                Length = Math.Min(Objects.Length, IndexFirst + Length);
                for (int i = IndexFirst; i < Length; i++)
                    Section[i - IndexFirst] = Objects[i];
            }
            return Section;
        }

        /// <summary>
        /// Reads the eight ushort lengths from the 16-byte header, then each field whose length is
        /// non-zero; a zero length leaves that field null.
        /// </summary>
        public static RSAParameters ToRSAParameters(this byte[] KeyBytes)
        {
            RSAParameters Key = new RSAParameters();
            ushort[] KeyLengths = KeyBytes.ToUInt16Array(0, 8);
            int Index = 16;
            // Each later branch moves Index past the preceding field before it reads. With a
            // 128-byte Modulus and a 3-byte Exponent, Modulus is read from offset 16 and Exponent
            // from offset 144.
            if (KeyLengths[0] > 0)
                Key.Modulus = Section(KeyBytes, Index, KeyLengths[0]);
            if (KeyLengths[1] > 0)
                Key.Exponent = Section(KeyBytes, Index += KeyLengths[0], KeyLengths[1]);
            if (KeyLengths[2] > 0)
                Key.D = Section(KeyBytes, Index += KeyLengths[1], KeyLengths[2]);
            if (KeyLengths[3] > 0)
                Key.DP = Section(KeyBytes, Index += KeyLengths[2], KeyLengths[3]);
            if (KeyLengths[4] > 0)
                Key.DQ = Section(KeyBytes, Index += KeyLengths[3], KeyLengths[4]);
            if (KeyLengths[5] > 0)
                Key.InverseQ = Section(KeyBytes, Index += KeyLengths[4], KeyLengths[5]);
            if (KeyLengths[6] > 0)
                Key.P = Section(KeyBytes, Index += KeyLengths[5], KeyLengths[6]);
            if (KeyLengths[7] > 0)
                Key.Q = Section(KeyBytes, Index += KeyLengths[6], KeyLengths[7]);
            return Key;
        }

        /// <summary>
        /// Indexed by the upper-cased character minus '0', so digits and the letters A to F land in
        /// it; the seven entries between them cover the characters that lie between '9' and 'A'.
        /// </summary>
        private static int[] HexValue = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 0, 0, 0, 0, 0, 0, 0, 10, 11, 12, 13, 14, 15 };

        /// <summary>
        /// Precondition: s starts with two hex digit characters. The first becomes the high nibble
        /// and the second the low nibble; any further characters are ignored.
        /// </summary>
        public static byte HexStringToByte(string s)
        {
            return (byte)((HexValue[Char.ToUpper(s[0]) - '0'] << 4) | HexValue[Char.ToUpper(s[1]) - '0']);
        }

        /// <summary>
        /// False for null or empty input; otherwise true only when every character is a hex digit
        /// of either case. Length is not tested, so an odd-length string passes.
        /// </summary>
        public static bool IsHexString(string s)
        {
            if (string.IsNullOrEmpty(s))
                return false;
            return s.All(c => Uri.IsHexDigit(c));
        }

        public static class Sender
        {
            /// <summary>
            /// Encrypts first and then signs the ciphertext, so the receiver can check the
            /// signature before decrypting. The signature is stored under prefix + "1" and the
            /// ciphertext under prefix + "2", the names Receiver reads.
            /// </summary>
            public static byte[] DataPackageEncryption(byte[] DataPlain, RSAParameters PublicKeyReceiver, RSAParameters PrivateKeySender)
            {
                byte[] DataEncrypted = DataEncryption(DataPlain, PublicKeyReceiver);
                return
                    RecurSerializable.SerializeFlatToMem((string prefix, ISerializationInfo info, IStreamingContext context) =>
                    {
                        info.AddValue(prefix + 1.ToString(), DataSignature(DataEncrypted, PrivateKeySender));
                        info.AddValue(prefix + 2.ToString(), DataEncrypted);
                    });
            }

            public static byte[] DataObjectEncryption(IRecurSerializable DataPlain, RSAParameters PublicKeyReceiver, RSAParameters PrivateKeySender)
            {
                // The object is serialized to bytes first, then packaged like raw data.
                return DataPackageEncryption(RecurSerializable.SerializeToMem(DataPlain), PublicKeyReceiver, PrivateKeySender);
            }

            /// <summary>
            /// Output is a 2-byte plain length, low byte first, followed by one 128-byte RSA block
            /// for each 117 plain bytes. 128 bytes is the block size of the 1024-bit key, and 117
            /// leaves the 11 bytes that PKCS#1 v1.5 padding (fOAEP false) needs. Example: 200 bytes
            /// give 199 / 117 + 1 = 2 blocks and 2 + 2 * 128 = 258 output bytes.
            /// </summary>
            public static byte[] DataEncryption(byte[] DataPlain, RSAParameters PublicKeyReceiver)
            {
                RSACryptoServiceProvider RSA = RSACryptoServiceProviderNew();
                RSA.ImportParameters(PublicKeyReceiver);
                int BytesPerPlaintext = 117;
                int BytesPerCryptotext = 128;
                int NumberPlaintext = (DataPlain.Length - 1) / BytesPerPlaintext + 1;
                int LengthCryptotext = 2 + NumberPlaintext * BytesPerCryptotext;
                byte[] DataEncrypted = new byte[LengthCryptotext];
                int IndexEncrypted = 0;
                DataEncrypted[IndexEncrypted++] = ((ushort)DataPlain.Length).ByteLow();
                DataEncrypted[IndexEncrypted++] = ((ushort)DataPlain.Length).ByteHigh();
                int IndexPlain = 0;
                byte[] DataPlainData = new byte[BytesPerPlaintext];
                for (int CounterPlaintext = 0; CounterPlaintext < NumberPlaintext; CounterPlaintext++)
                {
                    // The buffer is reused, so a short last block still holds leftover bytes from
                    // the previous block after its own data. For 200 bytes, bytes 83 to 116 of the
                    // second block repeat the first block; the receiver drops them using the
                    // stored length.
                    Array.Copy(DataPlain, IndexPlain, DataPlainData, 0, Math.Min(BytesPerPlaintext, DataPlain.Length - IndexPlain));
                    Array.Copy(RSA.Encrypt(DataPlainData, false), 0, DataEncrypted, IndexEncrypted, BytesPerCryptotext);
                    IndexPlain += BytesPerPlaintext;
                    IndexEncrypted += BytesPerCryptotext;
                }
                return DataEncrypted;
            }

            /// <summary>
            /// Signs the SHA-1 hash of the ciphertext. The OID passed must name the same algorithm
            /// as the hash, and DataSignatureVerification repeats both steps.
            /// </summary>
            public static byte[] DataSignature(byte[] DataEncrypted, RSAParameters PrivateKeySender)
            {
                RSACryptoServiceProvider RSA = RSACryptoServiceProviderNew();
                RSA.ImportParameters(PrivateKeySender);
                byte[] DataHashed = new SHA1Managed().ComputeHash(DataEncrypted);
                return RSA.SignHash(DataHashed, CryptoConfig.MapNameToOID("SHA1"));
            }
        }

        public static class Receiver
        {
            /// <summary>
            /// An entry that is not a byte array becomes null. DataSignatureVerification then
            /// rejects it, and the method returns null; the same happens when the signature does
            /// not match. Decryption runs only after verification succeeds.
            /// </summary>
            public static byte[] DataPackageDecryption(byte[] DataPackageEncrypted, RSAParameters PublicKeySender, RSAParameters PrivateKeyReceiver)
            {
                byte[] DataSignature = null;
                byte[] DataEncrypted = null;
                RecurSerializable.DeserializeFlatFromMem(DataPackageEncrypted,
                    (string prefix, ISerializationInfo info, IStreamingContext context) =>
                    {
                        DataSignature = info.GetValue(prefix + 1.ToString(), typeof(byte[])) as byte[];
                        DataEncrypted = info.GetValue(prefix + 2.ToString(), typeof(byte[])) as byte[];
                    });
                if (!DataSignatureVerification(DataEncrypted, DataSignature, PublicKeySender))
                    return null;
                else
                    return DataDecryption(DataEncrypted, PrivateKeyReceiver);
            }

            /// <summary>
            /// Reverses DataObjectEncryption by verifying and decrypting the package and then
            /// deserializing the plain bytes. The cast yields null for an object that is not
            /// IRecurSerializable.
            /// </summary>
            public static IRecurSerializable DataObjectDecryption(byte[] DataObjectEncrypted, RSAParameters PublicKeySender, RSAParameters PrivateKeyReceiver)
            {
                return RecurSerializable.DeserializeFromMem(DataPackageDecryption(DataObjectEncrypted, PublicKeySender, PrivateKeyReceiver)) as IRecurSerializable;
            }

            /// <summary>
            /// Null inputs return false before any RSA work. Otherwise the SHA-1 hash of the
            /// ciphertext is recomputed and checked against the signature with the sender's public
            /// key.
            /// </summary>
            public static bool DataSignatureVerification(byte[] DataEncrypted, byte[] DataSignature, RSAParameters PublicKeySender)
            {
                if ((DataEncrypted == null) || (DataSignature == null))
                    return false;
                RSACryptoServiceProvider RSA = RSACryptoServiceProviderNew();
                RSA.ImportParameters(PublicKeySender);
                byte[] DataHashed = new SHA1Managed().ComputeHash(DataEncrypted);
                return RSA.VerifyHash(DataHashed, CryptoConfig.MapNameToOID("SHA1"), DataSignature);
            }

            /// <summary>
            /// Requires the length to be 2 plus a whole number of 128-byte blocks, and requires the
            /// stored plain length to fit those blocks. For 258 bytes, 2 blocks allow 118 to 234
            /// plain bytes, so a stored 200 passes. Each block is decrypted, and only the bytes
            /// still needed are copied, which trims the last block.
            /// </summary>
            public static byte[] DataDecryption(byte[] DataEncrypted, RSAParameters PrivateKeyReceiver)
            {
                RSACryptoServiceProvider RSA = RSACryptoServiceProviderNew();
                RSA.ImportParameters(PrivateKeyReceiver);
                if ((DataEncrypted.Length - 2) % ClusterEncryptedLength != 0)
                    throw new Exception("DigitalSignature.DataDecryption: Illegal encryption byte length = " + DataEncrypted.Length.ToString() + ".");
                int NumberCluster = (DataEncrypted.Length - 2) / ClusterEncryptedLength;
                int IndexRead = 0;
                // Reads the 2-byte length header that Sender.DataEncryption wrote.
                int DataSize = DataEncrypted.ToUInt16(IndexRead);
                IndexRead += 2;
                int CryptoPlainMaxLength = NumberCluster * ClusterPlainLength;
                int CryptoPlainMinLength = (NumberCluster - 1) * ClusterPlainLength + 1;
                if (DataSize > CryptoPlainMaxLength)
                    throw new Exception("DigitalSignature.DataDecryption: Stored decrypted byte length = " + DataSize + " exceeds possible maximum of " + CryptoPlainMaxLength + ".");
                if (DataSize < CryptoPlainMinLength)
                    throw new Exception("DigitalSignature.DataDecryption: Stored decrypted byte length = " + DataSize + " is below possible minimum of " + CryptoPlainMinLength + ".");
                byte[] DataPlain = new byte[DataSize];
                int IndexTarget = 0;
                byte[] ClusterEncrypted = new byte[ClusterEncryptedLength];
                for (int CounterCluster = 0; CounterCluster < NumberCluster; CounterCluster++)
                {
                    Array.Copy(DataEncrypted, IndexRead, ClusterEncrypted, 0, ClusterEncryptedLength);
                    Array.Copy(RSA.Decrypt(ClusterEncrypted, false), 0, DataPlain, IndexTarget, Math.Min(ClusterPlainLength, DataSize - IndexTarget));
                    IndexTarget += ClusterPlainLength;
                    IndexRead += ClusterEncryptedLength;
                }
                return DataPlain;
            }
        }

        /// <summary>
        /// Block sizes used by Receiver; they must equal the 117 and 128 set locally in
        /// Sender.DataEncryption.
        /// </summary>
        private const int ClusterPlainLength = 117;
        private const int ClusterEncryptedLength = 128;
        /// <summary>
        /// Separates the key fields in a byte pattern; '-' separates the bytes inside one field.
        /// </summary>
        private const char BytePatternHyphen = '|';

    }
}

/*
 * Represents an entry keyed by serial and lot id that can be packed into an encrypted base64
 * string and read back. Sign packs the expiration date, three bytes of the lot id, the serial and
 * a 16-bit checksum into 15 bytes, then AES-encrypts them behind a random IV. VerifyAndPopulate
 * reverses this and fills Expiration, LotId and Serial only when the checksum matches. Validate
 * then rejects expired entries, accepts a repeat of a stored key only for reference ids, and adds
 * new entries to the context.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PointDoseCtrl.Model
{
  public class GafPt
  {
    public const long ReferenceIdStart = 60000;
    public const int SignedMessageLength = 120;

    private DateTime _expiration;

    [Key, Column(Order=0), Required]
    [DatabaseGeneratedAttribute(DatabaseGeneratedOption.None)]
    public long Id { get; set; }

    [NotMapped]
    public long? Serial
    {
      // Id 0 stands for "no serial", so null and 0 map onto each other.
      get { return Id == 0 ? (long?) null : Id;  }
      set { Id = value ?? 0; }
    }

    [NotMapped]
    public bool Reference { get { return ReferenceIdStart < Id; } }

    [Key, Column(Order=1), Required]
    public long LotId { get; set; }
    public virtual Lot Lot { get; set; }

    [Required]
    public DateTime Expiration {
      get { return _expiration; }
      // The time of day is dropped, so Expired turns true from midnight at the start of the
      // expiration date.
      set { _expiration = value.Date; }
    }

    [NotMapped]
    public bool Expired { get { return DateTime.Now > Expiration; } }

    public static byte[] DefaultKey { get { return Convert.FromBase64String("PLACEHOLDERKEYPLACEHOLDERKEYPLACEHOLDERKEY0=");} }

    public string Sign(byte[] key)
    {
      uint lotId = (uint) LotId;
      // Serial.Value throws when Id is 0; the casts keep only the low 32 and 16 bits.
      ushort serial = (ushort) Serial.Value;
      long expiration = Expiration.ToBinary();
      // The checksum keeps the low 16 bits of the sum. Verification recomputes it from the
      // three-byte lot id and the 16-bit serial, so it only matches when LotId fits in 24 bits and
      // Id in 16.
      ushort checksum = (ushort)(LotId + Id + expiration);
      // Layout: 8 expiration bytes, 3 low lot-id bytes, 2 serial bytes and 2 checksum bytes, 15 in
      // total. With the default padding this becomes one 16-byte block, so the output is 32 bytes,
      // or 44 base64 characters.
      var bytes = BitConverter.GetBytes(expiration).Concat(BitConverter.GetBytes(lotId).Take(3))
                              .Concat(BitConverter.GetBytes(serial)).Concat(BitConverter.GetBytes(checksum)).ToArray();

      using (var outputStream = new MemoryStream())
      {
        using (var aesAlg = Aes.Create())
        {
          // The key must be 16, 24 or 32 bytes long or this setter throws.
          aesAlg.Key = key;
          // The IV is written ahead of the cipher text.
          var iv = aesAlg.IV;
          outputStream.Write (iv, 0, iv.Length);

          // Encrypt the bytes.
          using (var encrypt = new CryptoStream(outputStream, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
          {
            encrypt.Write(bytes, 0, bytes.Length);
          }
        }
        // The base64 text is taken only after the CryptoStream is disposed, because disposal
        // flushes the final padded block.
        return Convert.ToBase64String (outputStream.ToArray ());
      }
    }

    public bool VerifyAndPopulate(string signed, byte[] key)
    {
      try
      {
        // Serial is cleared first so it stays null on every failed path.
        Serial = null;
        var bytes = Convert.FromBase64String (signed);

        // The first 16 bytes are the IV that Sign wrote ahead of the cipher text.
        var iv = bytes.Take (16).ToArray();
        using (var inputStream = new MemoryStream(bytes.Skip(16).ToArray()))
        {
          using (var aesAlg = Aes.Create())
          {
            aesAlg.Key = key;
            aesAlg.IV = iv;

            var decrypted = new byte[16]; 
            using (var encrypt = new CryptoStream(inputStream, aesAlg.CreateDecryptor(), CryptoStreamMode.Read))
            {
              // Anything other than exactly the 15 payload bytes is rejected.
              var length = encrypt.Read(decrypted, 0, decrypted.Length - 1);
              if (15 != length)
              {
                return false;
              }
            }
            var expiration = BitConverter.ToInt64 (decrypted, 0);
            // The lot id is rebuilt from its three stored bytes with a zero high byte.
            var lotId = BitConverter.ToUInt32(new [] { decrypted[8], decrypted[9], decrypted[10], (Byte)0 }, 0);
            var serial = BitConverter.ToUInt16 (decrypted, 11);
            var checksum = BitConverter.ToUInt16 (decrypted, 13);
            if (checksum != (ushort) (lotId + serial + expiration))
            {
              Console.Out.WriteLine(string.Format("Expected a checksum of {0} for QR Code for ID {1}," +
                                                  " but got {2}, so QR Code is invalid.",
                                                  checksum, serial, (ushort) (lotId + serial + expiration)));
              return false;
            }
            Expiration = DateTime.FromBinary (expiration);
            LotId = lotId;
            Serial = (long) serial;
          }
        }
        return true;
      }
      catch (System.FormatException)
      {
        // Text that is not valid base64 ends here.
        return false;
      }
      catch (IndexOutOfRangeException)
      {
        return false;
      }
      catch (CryptographicException)
      {
        // Text encrypted with another key mostly fails its padding check.
        return false;
      }
    }

    public void AttachLot(GafPtContext context)
    {
      // A Lot already attached is kept; otherwise the tracked lot is used, or a new lot with this
      // id is added to be inserted on the next save.
      if (Lot != null) return;

      Lot = context.Lots.Find (LotId) ?? context.Lots.Add (new Lot { Id = LotId});
    }

    public bool Validate (GafPtContext context)
    {
      // Expired entries are rejected before any database lookup.
      if (Expired) return false;

      // Key values go in column order: Id through Serial, then LotId.
      var dbGafPt = context.GafPts.Find (Serial, LotId);
      if (dbGafPt != null)
      {
        // A key already stored is accepted again only when it is a reference id.
        return Reference;
      }

      // The entry is only queued; it is persisted when the caller saves changes.
      context.GafPts.Add (this);
      return true;
    }
  }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.Entity.Infrastructure;

using ZXing;

using BasicsWinCtrl;
using Numerics;
using PointDoseCtrl.Model;

namespace PointDoseCtrl.Workflow
{
  /// <summary>
  /// Class containing information and functions related to a scanned GafPtChip from the jig sheet. Derives from ScannedChip.
  /// </summary>
  public class GafPtChip : ScannedChip
  {
    /// <summary>
    /// The instance constructor using the QR code content, scanned bitamp the parent client, the chip location on the scannedSheet and the upper and lower pixel dimensions.
    /// </summary>
    /// <param name="qrCode">Content of the scanned Qr Code.</param>
    /// <param name="client"> Handle to the clien control (if any).</param>
    /// <param name="location"> String with location of chip on scanned sheet.</param>
    /// <param name="x"> The pixel holding the chip in the x-direction.</param>
    /// <param name="y"> The pixel holding the chip in the y-direction.</param>
    public GafPtChip(Bitmap qrCode, Control client, string location, int x, int y) : base(client, location, x, y)
    {
      GafPt = new GafPt();

      // Decoding yields null when no QR code is found in the bitmap.
      Result qrText = new BarcodeReader().Decode(qrCode);
      // A chip stays visible only when a code was read and its text verifies against the default
      // key.
      if ((qrText != null) && GafPt.VerifyAndPopulate(qrText.Text, GafPt.DefaultKey)) return;

      // A missing code is skipped silently; only a code that was read but failed verification is
      // reported to the user.
      if (qrText != null)
      {
        MessageBox.Show($"QR code in {Location} is not a valid QR code, chip skipped.", "Invalid QR Code found", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
      // Hidden chips stay in the list, so callers have to check Hide before using them.
      Hide = true;
    }

    /// <summary>
    /// Link to the GafPt serial property.
    /// </summary>
    public long? Serial { get { return GafPt.Serial; } }

    /// <summary>
    /// The gafPt associated with this chip.
    /// </summary>
    public GafPt GafPt { get; private set; }

    /// <summary>
    /// Calls the GifPt.Validate(context) and then grabs valued from the database if they exist.
    /// </summary>
    /// <param name="context">GafPt context.</param>
    /// <returns>True is the scanned Serial is embedded within the Guid and either exists in teh database or is a new GafPt.</returns>
    public bool Validate(GafPtContext context)
    {
      // The validation result is kept before the database lookup, so swapping in the stored record
      // never changes what is returned.
      bool retVal = GafPt.Validate(context);
      // The key order is Id, then LotId; it has to match the composite key set up in the context.
      var dbPt = context.GafPts.Find(GafPt.Id, GafPt.LotId);
      // The stored entity replaces the scanned one, so later saves update the tracked row instead
      // of inserting a duplicate.
      if (dbPt != null) GafPt = dbPt;
      return retVal;
    }

    /// <summary>
    /// Checks the databse for the GafPt and updates/saves tha database.
    /// </summary>
    /// <param name="context">DbContext for the GafPts.</param>
    /// <param name="error">A string containing errors pertaining to processing, validating the GafPt or updating the database.</param>
    /// <param name="warning">A string containing warnings on the usage of GafPt.( Expired or used previously.)</param>
    /// <returns>True if the database is updated. Warnings are produced alongside this, but are not criteria for failure.</returns>
    public bool ValidateAndSave(GafPtContext context, out String error, out String warning)
    {
      error = string.Empty;
      warning = string.Empty;

      bool retVal;
      retVal = Validate(context);

      // attach the lot to the context
      GafPt.AttachLot(context);

      // Warnings are produced only when validation failed; expiry takes precedence over reuse, and
      // reference chips never get a reuse warning.
      if (!retVal)
      {
        if (GafPt.Expired)
        {
          warning = $"Serial {Serial} expired on {GafPt.Expiration.Date}";
        }
        else if (!GafPt.Reference)
        {
          // The lot number is padded to eight digits, so lot 42 prints as 00000042.
          warning = $"Serial {Serial} from Lot {GafPt.LotId:00000000} has already been used.";
        }
      }

      // save the context
      try
        { context.SaveChanges(); }
      catch (DbUpdateException e) 
      {
        // Only database update failures are caught here; any other exception from SaveChanges
        // reaches the caller.
        error = "Unable to update database: " + e.Message;
        return false;
      }
      return true;
    }
  }
}

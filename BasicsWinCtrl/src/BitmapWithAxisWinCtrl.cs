/*
 * Shows a managed bitmap in an axis-aware image control and keeps a centre cross in step with it.
 * Assigning BitmapManaged is the only route to a new image. That setter raises a busy flag, sets
 * the image and cross from the bitmap's context, raises BitmapManagedChanged, and clears the flag
 * in finally. The Image setter refuses any write made while that flag is down.
 */
#region Using directives

using System;
using System.Drawing;

using Basics;

#endregion

namespace  BasicsWinCtrl
{
  /// <summary>
  /// Summary description for BitmapWithAxisWinCtrl.
  /// </summary>
  /// 
  public class BitmapWithAxisWinCtrl : ImageWithAxisWinCtrl, IRecurSerializable, IBitmapManagedRef
  {
    BitmapManaged BitmapManaged_ = null;

    /// <summary>
    /// Set only while the BitmapManaged setter runs; it both blocks nested assignments and unlocks
    /// the Image setter.
    /// </summary>
    bool BitmapManagedActive = false;

    public BitmapWithAxisWinCtrl()
      : base()
    {
    }

    public BitmapManaged BitmapManaged
    {
      get => BitmapManaged_;

      set
      {
        // A nested assignment, for example from a BitmapManagedChanged handler, is dropped
        // silently.
        if (BitmapManagedActive)
          return;

        BitmapManagedActive = true;

        try
        {
          BitmapManaged_ = value;

          if (BitmapManaged_.IsNotNullOrEmpty())
          {
            var imageInfo = BitmapManaged.ImageContext.ImageInfo;
            var sourceInfo = BitmapManaged.ImageContext.SourceInfo;

            if (sourceInfo != null)
            {
              // The cross goes to the middle centre of the source frame, mapped with the image
              // resolution expressed in the "dpm" unit.
              CenterCrossLocation = sourceInfo.FrameRectangle().Map(PointF.Empty, imageInfo.Resolution.FromSI(Unit.Resolution["dpm"])).MiddleCenter();
              CenterCrossEnabled = true;

              // Passes converters between source and image coordinates in both directions along
              // with the bitmap.
              ImageWithCoordinates(BitmapManaged_.Bitmap, BitmapManaged.ImageContext.SourceFullFrame, p => imageInfo.PointToSource(p), p => imageInfo.PointToImage(p));
            }
            else
            {
              // When no fiducial is an isocentre marker the lookup yields null and the cross is
              // cleared.
              var fp = value.IsNotNullOrEmpty() ? value.Fiducials.First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter) : null;

              if (fp is not null)
              {
                CenterCrossEnabled = true;
                CenterCrossLocation = fp.Point;
              }
              else
              {
                CenterCrossEnabled = false;
                CenterCrossLocation = PointF.Empty;
              }

              Image = BitmapManaged_.Bitmap;
            }
          }
          else
          {
            Image = null;
            CenterCrossEnabled = false;
            CenterCrossLocation = PointF.Empty;
          }

          // Reached only when no step above threw, so listeners are not told of a failed
          // assignment.
          BitmapManagedChanged?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception e)
        {
          ExceptionRequest(@"BitmapWithAxisWinCtrl.BitmapManaged_set: Exception assigning bitmap.", e);
        }
        finally
        {
          BitmapManagedActive = false;
        }
      }
    }

    public event EventHandler BitmapManagedChanged;

    public override Image Image
    {
      set
      {
        if (!BitmapManagedActive)
        {
          ExceptionRequest(@"BitmapWithAxisWinCtrl.Image-set: Setter blocked, use BitmapManaged setter instead.");
        }
        else
          base.Image = value;
      }
    }

  }
}

/*
 * Crops a BitmapManaged to a selector's frame, clipped to the bitmap's size, and builds a new
 * object of the same runtime type from the cut pixels. The two shorter overloads pass on to the
 * full one, with white as the fill color. For non-rectangular shapes, pixels inside the clipped
 * frame but outside the selector shape are painted with the fill color. Failures are passed to the
 * bitmap's IExceptionRequester, and the method then returns null.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Basics;

namespace BasicsWinCtrl
    {
    public static class BitmapManagedTool_Crop_Extensions
	{
        /// <summary>
        /// Crops this instance.
        /// </summary>
        /// <param name="BitmapManaged">The <see cref="BitmapManaged"/> reference.</param>
        /// <param name="FrameOrg">The crop region.</param>
        /// <returns>Success is not null.</returns>
        public static BitmapManaged Crop(
            this BitmapManaged BitmapManaged,
            Rectangle FrameOrg
            )
            {
            // The plain rectangle is wrapped in a rectangular selector, so no pixel gets filled
            // later.
            return Crop(BitmapManaged, new BitmapRegionSelector{Frame = FrameOrg, Shape = BitmapRegionSelector.Shapes.Rectangle}, Color64.FromColor32(Color.White));
            }

        /// <summary>
        /// Crops this instance.
        /// </summary>
        /// <param name="BitmapManaged">The <see cref="BitmapManaged"/> reference.</param>
        /// <param name="FrameOrg">The crop selector.</param>
        /// <returns>Success is not null.</returns>
        public static BitmapManaged Crop(
            this BitmapManaged BitmapManaged, 
            BitmapRegionSelector FrameOrg
            )
            {
            return Crop(BitmapManaged, FrameOrg, Color64.FromColor32(Color.White));
            }

        /// <summary>
        /// Crops this instance.
        /// </summary>
        /// <param name="BitmapManaged">The <see cref="BitmapManaged"/> reference.</param>
        /// <param name="FrameOrg">The crop selector.</param>
        /// <param name="FillColor">Color of points outside the crop region.</param>
        /// <returns>Success is not null.</returns>
        public static BitmapManaged Crop(
            this BitmapManaged BitmapManaged, 
            BitmapRegionSelector FrameOrg,
            Color64 FillColor
            )
            {
            const string msig = "BitmapManagedTool_Crop_Extensions.Crop: ";

            IExceptionRequester er = BitmapManaged;

            if(BitmapManaged.IsNullOrEmpty())
                {
                er.ExceptionRequest(msig+"No bitmap assigned to crop.");
                return null;
                }
            if(FrameOrg.IsNullOrEmpty())
                {
                er.ExceptionRequest(msig+"Cropping rectangle cannot be empty.");
                return null;
                }

            // The frame is normalized first and then restricted to the bitmap's own size
            // rectangle, so rc is what later code reads and copies.
            Rectangle rorg = FrameOrg.Frame.ToRectangle().Normalize();
            Rectangle rc = rorg.Restrict(BitmapManaged.Size.ToRectangle());

            // This check runs after restriction, so a frame that is empty once restricted to the
            // bitmap's size is rejected here as well.
            if(rc.IsEmpty)
                {
                er.ExceptionRequest(msig+"Cropping rectangle cannot be empty.");
                return null;
                }

            try
                {
                FrameOrg = FrameOrg.Clone() as BitmapRegionSelector;

                // bmo holds only the rc region, so its pixel (0,0) sits at rc's top-left in the
                // source bitmap.
                IBitmap64 bmo = BitmapManaged.Bitmap64Get(rc);
                    {
                    Point p00 = rc.TopLeft();

                    // Rectangular shapes skip the per-pixel pass, because the copied region
                    // already is the whole selection.
                    if (!FrameOrg.Shape.IsRectangular())
                        {
                        for (int y = 0; y < bmo.Height(); ++y)
                            {
                            for (int x = 0; x < bmo.Width(); ++x)
                                {
                                // Adding p00 turns local coordinates back into source coordinates
                                // for the selector test; with rc at (20,10), local pixel (3,4) is
                                // tested as (23,14).
                                if (!FrameOrg.InSelector(p00.Add(x, y)))
                                    {
                                    bmo[x, y] = FillColor;
                                    }

                                }
                            }

                        }
                    }     

                // A new instance of the caller's concrete type is built from the pixel data and a
                // context derived from it.
                BitmapManaged bm = BitmapManaged.GetType().New(new object[]{bmo, bmo.ToImageContext()}, er) as BitmapManaged;

                if(bm == null)
                    {
                    er.ExceptionRequest(msig+"Unable to instantiate bitmap object of type '"+BitmapManaged.GetType().Name+"', Size = "+bmo.Size+".");
                    return null;
                    }

                if(BitmapManaged.ImageContext.SourceInfo != null)
                    {
                    bm.ImageContext.SourceInfo = BitmapManaged.ImageContext.SourceInfo.Clone() as SourceInfo;
                    }
                bm.ImageContext.ImageInfo = BitmapManaged.ImageContext.ImageInfo.Clone() as ImageInfo;
                // The new frame is stored in source coordinates: rc's top-left and bottom-right
                // are each mapped through PointToSource and joined into a rectangle.
                bm.ImageContext.ImageInfo.Frame = BitmapManaged.ImageContext.ImageInfo.PointToSource(rc.TopLeft()).ToRectangle(BitmapManaged.ImageContext.ImageInfo.PointToSource(rc.BottomRight()));

                {
                // The name records the cropped size, such as "photo W=40 H=30" for a 40 by 30
                // region.
                bm.Name = BitmapManaged.Name+" W="+rc.Width+" H="+rc.Height;
                if(BitmapManaged.Uri != null)
                    bm.Uri = new Uri(BitmapManaged.Uri.AbsoluteOrFilePath());
                }

                return bm;

                }
            catch(Exception e)
                {
                // Any exception in the steps above is reported together with the caught exception,
                // and the method then returns null.
                er.ExceptionRequest(msig+"Exception cropping rectangle.", e);
                return null;
                }

            }
        }
	}

/*
 * Scores a set by comparing the spacing between template frame centers with the spacing between
 * the detected fiducials, pair by pair. Because only distances are compared, a set shifted as a
 * whole still scores 0.
 */
using System;
using Basics;
using Numerics;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace BasicsWinCtrl
{
    [DisplayName("smallest line length offset")]
    [DisplayIconName("SelectionDistanceToLineLength")]
    [Description("Selects the detection set with the smallest offset of the length of lines connecting template region center points.")]
    public class RegistrationDetectionSetComparer_LineLengthOffset : RegistrationDetectionSetComparer
    {
        public override double RegistrationDetectionSetOffset(RegistrationDetectionSet Set)
        {
            int len = Set.Fiducials.LengthSafe();
            if (len == 0) return double.MaxValue;

            var trgFrms = Set.TemplateFrames;
            var fiducials = Set.Fiducials;

            double offs = 0, offs0;
            PointF[] trgCtrs = new PointF[len];
            for (int i = 0; i < len; i++)
            {
                if (fiducials[i] == null) return double.MaxValue;
                trgCtrs[i] = trgFrms[i].ToRectangleF().MiddleCenter();
                
                // Only pairs with j < i are visited, so each pair counts once, and both entries
                // were null-checked before use.
                for (int j = 0; j < i; j++)
                {
                    // The terms are squared lengths. Centers 5 apart against fiducials 4 apart
                    // give |25−16| = 9, which adds 81.
                    offs0 = Math.Abs(trgCtrs[i].Subtract(trgCtrs[j]).NormSqr() - 
                        fiducials[i].Point.Subtract(fiducials[j].Point).NormSqr());
                    offs += offs0 * offs0;
                }
            }

            // One pair with that difference gives √81/2 = 4.5. A single fiducial has no pairs and
            // scores 0.
            return Math.Sqrt(offs) / len;
        }
    }
}

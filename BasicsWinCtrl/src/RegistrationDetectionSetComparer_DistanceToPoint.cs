/*
 * Scores a set by how far each fiducial point lies from the center of its matching template frame.
 * Frame i pairs with fiducial i, so TemplateFrames needs at least as many entries as Fiducials.
 */
using System;
using Basics;
using Numerics;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace BasicsWinCtrl
{
    [DisplayName("smallest point offset")]
    [DisplayIconName("SelectionDistanceToPointMarked")]
    [Description("Selects the detection set with the smallest offset towards the template region center points.")]
    public class RegistrationDetectionSetComparer_DistanceToPoint : RegistrationDetectionSetComparer
    {
        public override double RegistrationDetectionSetOffset(RegistrationDetectionSet Set)
        {
            int len = Set.Fiducials.LengthSafe();
            if (len == 0) return double.MaxValue;

            var trgFrms = Set.TemplateFrames;
            var fiducials = Set.Fiducials;

            double offs = 0, offs0;
            for (int i = 0; i < len; i++)
            {
                if (fiducials[i] == null) return double.MaxValue;
                
                // NormSqr gives the squared distance, and squaring it again weights each point by
                // distance to the fourth power.
                offs0 = trgFrms[i].ToRectangleF().MiddleCenter().Subtract(fiducials[i].Point).NormSqr();
                offs += offs0 * offs0;
            }

            // For example, distances 3 and 4 give 9²+16² = 337, and √337/2 ≈ 9.18.
            return Math.Sqrt(offs) / len;
        }
    }
}

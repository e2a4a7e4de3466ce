/*
 * Pairs an ArcF with the points it was built from. For three or four points, it builds candidate
 * arcs from every subset, keeps those whose arc holds the remaining points inside or on the
 * border, and adopts the candidate with the smallest radius. The final choice is taken through
 * CopyFrom, which clones both the arc and the point array. As a result, every public instance owns
 * its own data, even though the private constructor shares the references it is given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Numerics;
using Basics;

namespace BasicsWinCtrl
{
    public class ArcF_PtsDef : ICloneable
    {
        ArcF ArcF_;
        PointF[] PtsDef_ = new PointF[] { };

        /// <summary>
        /// Keeps the given references without copying them; it is used only for the temporary
        /// candidates, and the chosen one is copied afterwards.
        /// </summary>
        ArcF_PtsDef(ArcF ArcF, params PointF[] PtsDef)
        {
            ArcF_ = ArcF; PtsDef_ = PtsDef;
        }

        public ArcF_PtsDef()
        {
            PtsDef = new PointF[] { };
            ArcF_ = new ArcF();
        }

        public ArcF_PtsDef(PointF pt1)
        {
            PtsDef = new PointF[] { pt1 };
            ArcF_ = new ArcF(pt1);
        }

        /// <summary>
        /// Coincident points are reduced to the one-point form, so PtsDef never holds a duplicate
        /// pair.
        /// </summary>
        public ArcF_PtsDef(PointF pt1, PointF pt2)
        {
            if (pt1.SameAs(pt2))
            {
                PtsDef = new PointF[] { pt1 };
                ArcF_ = new ArcF(pt1);
            }
            else
            {
                PtsDef = new PointF[] { pt1, pt2 };
                ArcF_ = new ArcF(pt1, pt2);
            }
        }

        public ArcF_PtsDef(PointF pt1, PointF pt2, PointF pt3)
        {
            ArcF_PtsDef A = new ArcF_PtsDef(new ArcF(pt1), new PointF[] { pt1 });
            ArcF_PtsDef AB = new ArcF_PtsDef(new ArcF(pt1, pt2), new PointF[] {pt1, pt2});
            ArcF_PtsDef AC = new ArcF_PtsDef(new ArcF(pt1, pt3), new PointF[] {pt1, pt3});
            ArcF_PtsDef BC = new ArcF_PtsDef(new ArcF(pt2, pt3), new PointF[] { pt2, pt3 });
            ArcF_PtsDef ABC = new ArcF_PtsDef(new ArcF(pt1, pt2, pt3), new PointF[] { pt1, pt2, pt3 });
            List<ArcF_PtsDef> all = new List<ArcF_PtsDef>();
            // Each smaller candidate counts only if the points it leaves out lie inside or on its
            // arc.
            if (A.ArcF.AllInnerPointsOrBorder(new PointF[]{pt2, pt3})) all.Add(A);
            if (AB.ArcF.AllInnerPointsOrBorder(new PointF[] { pt3 })) all.Add(AB);
            if (AC.ArcF.AllInnerPointsOrBorder(new PointF[] { pt2 })) all.Add(AC);
            if (BC.ArcF.AllInnerPointsOrBorder(new PointF[] { pt1 })) all.Add(BC);
            // The arc through all three points is added unconditionally, so the list is never
            // empty here.
            all.Add(ABC);
            // Negating the radius makes the maximum the smallest radius. For example, radii 5 and
            // 3 give -5 and -3, and the radius-3 candidate is kept.
            ArcF_PtsDef result = all.ToArray().Maximum(ax => -ax.ArcF.Radius);
            CopyFrom(result);
        }

        /// <summary>
        /// The four-point case works like the three-point one. Here the ten pair and triple
        /// candidates must also have a finite radius, and no candidate is added unconditionally.
        /// </summary>
        public ArcF_PtsDef(PointF pt1, PointF pt2, PointF pt3, PointF pt4)
        {
            ArcF_PtsDef A = new ArcF_PtsDef(new ArcF(pt1), new PointF[] { pt1 });
            ArcF_PtsDef AB = new ArcF_PtsDef(new ArcF(pt1, pt2), new PointF[] { pt1, pt2 });
            ArcF_PtsDef AC = new ArcF_PtsDef(new ArcF(pt1, pt3), new PointF[] { pt1, pt3 });
            ArcF_PtsDef pt1_4 = new ArcF_PtsDef(new ArcF(pt1, pt4), new PointF[] { pt1, pt4 });
            ArcF_PtsDef pt2_3 = new ArcF_PtsDef(new ArcF(pt2, pt3), new PointF[] { pt2, pt3 });
            ArcF_PtsDef pt2_4 = new ArcF_PtsDef(new ArcF(pt2, pt4), new PointF[] { pt2, pt4 });
            ArcF_PtsDef pt3_4 = new ArcF_PtsDef(new ArcF(pt3, pt4), new PointF[] { pt3, pt4 });
            ArcF_PtsDef ABC = new ArcF_PtsDef(new ArcF(pt1, pt2, pt3), new PointF[] { pt1, pt2, pt3 });
            ArcF_PtsDef ABD = new ArcF_PtsDef(new ArcF(pt1, pt2, pt4), new PointF[] { pt1, pt2, pt4 });
            ArcF_PtsDef ACD = new ArcF_PtsDef(new ArcF(pt1, pt3, pt4), new PointF[] { pt1, pt3, pt4 });
            ArcF_PtsDef BCD = new ArcF_PtsDef(new ArcF(pt2, pt3, pt4), new PointF[] { pt2, pt3, pt4 });

            List<ArcF_PtsDef> all = new List<ArcF_PtsDef>();
            if (A.ArcF.AllInnerPointsOrBorder(new PointF[] { pt2, pt3, pt4 })) all.Add(A);
            if (AB.ArcF.AllInnerPointsOrBorder(new PointF[] { pt3, pt4 }) && !double.IsInfinity(AB.ArcF.Radius)) all.Add(AB);
            if (AC.ArcF.AllInnerPointsOrBorder(new PointF[] { pt2, pt4 }) && !double.IsInfinity(AB.ArcF.Radius)) all.Add(AC);
            if (pt1_4.ArcF.AllInnerPointsOrBorder(new PointF[] { pt2, pt3 }) && !double.IsInfinity(AB.ArcF.Radius)) all.Add(pt1_4);
            if (pt2_3.ArcF.AllInnerPointsOrBorder(new PointF[] { pt1, pt4 }) && !double.IsInfinity(AB.ArcF.Radius)) all.Add(pt2_3);
            if (pt2_4.ArcF.AllInnerPointsOrBorder(new PointF[] { pt1, pt3 }) && !double.IsInfinity(AB.ArcF.Radius)) all.Add(pt2_4);
            if (pt3_4.ArcF.AllInnerPointsOrBorder(new PointF[] { pt1, pt2 }) && !double.IsInfinity(AB.ArcF.Radius)) all.Add(pt3_4);
            // Triples whose arc has an infinite radius are skipped even if they would contain the
            // fourth point.
            if (ABC.ArcF.AllInnerPointsOrBorder(new PointF[] { pt4 }) && !double.IsInfinity(ABC.ArcF.Radius)) all.Add(ABC);
            if (ABD.ArcF.AllInnerPointsOrBorder(new PointF[] { pt3 }) && !double.IsInfinity(ABD.ArcF.Radius)) all.Add(ABD);
            if (ACD.ArcF.AllInnerPointsOrBorder(new PointF[] { pt2 }) && !double.IsInfinity(ACD.ArcF.Radius)) all.Add(ACD);
            if (BCD.ArcF.AllInnerPointsOrBorder(new PointF[] { pt1 }) && !double.IsInfinity(BCD.ArcF.Radius)) all.Add(BCD);
            ArcF_PtsDef result = all.ToArray().Maximum(ax => -ax.ArcF.Radius);
            CopyFrom(result);
        }

        public ArcF_PtsDef(ArcF_PtsDef From)
        {
            CopyFrom(From);
        }

        public ArcF ArcF { get { return ArcF_; } }

        /// <summary>
        /// The setter is private, so outside code can replace the array only through CopyFrom.
        /// </summary>
        public PointF[] PtsDef { get { return PtsDef_; } private set { PtsDef_ = value; } }

        /// <summary>
        /// Both members are cloned, so later edits to the source do not reach this instance.
        /// </summary>
        public void CopyFrom(ArcF_PtsDef From)
        {
            PtsDef_ = From.PtsDef_.ClonePoints();
            ArcF_ = From.ArcF_.CloneSmart<ArcF>();
        }

        public object Clone()
        {
            return new ArcF_PtsDef(this);
        }

        public override string ToString()
        {
            // The arc's own text is followed by the defining points' texts, combined by Concat
            // with a comma.
            return ArcF_.ToString() + ".pts=" + PtsDef.Convert(px => px.ToString()).Concat(",");
        }
             
    }  // end of class
}

/*
 * Measures colour statistics along a straight line of pixels centred on one bitmap point. The main
 * constructor walks outward in both directions from the point, collects pixel colours and their
 * squared distances from the centre, and stores one Numerics.ArrayStatistics per colour
 * translation, keyed by that translation's Id. The shorter constructors fill in a null weight
 * function or ScaleToRange = true and forward to it. GetObjectData and SetObjectData round-trip
 * the point, the range, the translations and the statistics, and Clone goes through the copy
 * constructor.
 */
using System;
using System.Collections;
using System.Drawing;

using Basics;

namespace BasicsWinCtrl {
    public class BitmapLineStatistics : System.ICloneable, IRecurSerializable {
        public Point BitmapPoint;

        /// <summary>
        /// Half-length and direction of the sampled line. After construction it holds the range
        /// actually covered, which can be shorter than the range requested.
        /// </summary>
        public PointF BitmapRange;

        private static BitmapLineStatistics[] FromPoints(IBitmap64 Bmp64, Point[] BitmapPoint, PointF BitmapRange, params BitmapColorTranslation[] BitmapColorTranslations) {
            return BitmapPoint.Convert(px => new BitmapLineStatistics(Bmp64, px, BitmapRange, BitmapColorTranslations));
        }

        /// <summary>
        /// One statistics entry per translation Id. It stays empty when the centre point lies
        /// outside the bitmap.
        /// </summary>
        public Basics.ArrayOfAnyType<Guid, Numerics.ArrayStatistics> ColorStatistics = new Basics.ArrayOfAnyType<Guid, Numerics.ArrayStatistics>();
        public Basics.ArrayOfAnyType<Guid, BitmapColorTranslation> BitmapColorTranslations = new Basics.ArrayOfAnyType<Guid, BitmapColorTranslation>();

        public BitmapLineStatistics() { }

        public BitmapLineStatistics(BitmapLineStatistics From) : this() {
            BitmapPoint = From.BitmapPoint.Clone();
            BitmapRange = From.BitmapRange.Clone();
            ColorStatistics = From.ColorStatistics.Clone() as Basics.ArrayOfAnyType<Guid, Numerics.ArrayStatistics>;
            BitmapColorTranslations = From.BitmapColorTranslations.Clone() as Basics.ArrayOfAnyType<Guid, BitmapColorTranslation>;
        }

        public BitmapLineStatistics(IBitmap64 Bmp64, Point BitmapPoint, PointF BitmapRange, params BitmapColorTranslation[] BitmapColorTranslations) : this(Bmp64, BitmapPoint, BitmapRange, (Func<double, double>)null, BitmapColorTranslations) { }

        public BitmapLineStatistics(IBitmap64 Bmp64, Point BitmapPoint, PointF BitmapRange, bool ScaleToRange, params BitmapColorTranslation[] BitmapColorTranslations) : this(Bmp64, BitmapPoint, BitmapRange, (Func<double, double>)null, ScaleToRange, BitmapColorTranslations) { }

        public BitmapLineStatistics(IBitmap64 Bmp64, Point BitmapPoint, PointF BitmapRange, Func<double, double> WeightFct, params BitmapColorTranslation[] BitmapColorTranslations) : this(Bmp64, BitmapPoint, BitmapRange, WeightFct, true, BitmapColorTranslations) { }

        /// <summary>
        /// When BitmapPoint lies outside the bitmap, nothing is sampled and BitmapRange stays
        /// Empty.
        /// </summary>
        public BitmapLineStatistics(IBitmap64 Bmp64, Point BitmapPoint, PointF BitmapRange, Func<double, double> WeightFct, bool ScaleToRange, params BitmapColorTranslation[] BitmapColorTranslations) {
            this.BitmapPoint = BitmapPoint;
            this.BitmapRange = PointF.Empty;

            this.BitmapColorTranslations = new Basics.ArrayOfAnyType<Guid, BitmapColorTranslation>(BitmapColorTranslations.Convert(bctx => bctx.Id), BitmapColorTranslations);

            Rectangle rect = Bmp64.Size.ToRectangle();
            if (rect.Contains(BitmapPoint)) {
                PointF ptBmpF = BitmapPoint;

                // N is the number of steps taken on each side of the centre. The sample lists
                // start with the centre pixel alone.
                int N = (int)BitmapRange.NormMax();
                ArrayList ptF = new ArrayList(2 * N);
                ArrayList cols = new ArrayList(2 * N);
                ptF.Add(ptBmpF);
                cols.Add(Bmp64[BitmapPoint]);

                PointF pt1 = ptBmpF;
                PointF pt2 = ptBmpF;
                Point ptP1;
                Point ptP2;

                // The larger range component gets a step of ±1 and the smaller one is scaled to
                // match. For example, a range of (4, 2) gives dx = 1 and dy = 0.5, and equal
                // magnitudes give steps of ±1 on both axes.
                float dx = Math.Sign(BitmapRange.X);
                float dy = Math.Sign(BitmapRange.Y);
                if (!BitmapRange.IsEmpty) {
                    if (Math.Abs(BitmapRange.X) < Math.Abs(BitmapRange.Y))
                        dx = BitmapRange.X / Math.Abs(BitmapRange.Y);
                    else
                        dy = BitmapRange.Y / Math.Abs(BitmapRange.X);
                }
                for (int i = 0; i < N; i++) {
                    pt1 = pt1.Add(dx, dy);
                    pt2 = pt2.Add(-dx, -dy);

                    ptP1 = pt1.ToPoint();
                    ptP2 = pt2.ToPoint();
                    // Sampling stops as soon as either side leaves the bitmap, so both sides
                    // always hold the same number of samples.
                    if (!rect.Contains(ptP1) || !rect.Contains(ptP2)) {
                        break;
                    }
                    ptF.Add(pt1);
                    ptF.Add(pt2);
                    cols.Add(Bmp64[ptP1]);
                    cols.Add(Bmp64[ptP2]);
                }
                // The count is recomputed from the samples taken. For example, if 5 colours were
                // collected, N = 2 and the stored range becomes (2*dx, 2*dy).
                N = (cols.Count - 1) / 2;
                if (!BitmapRange.IsEmpty) {
                    this.BitmapRange = new PointF(N * dx, N * dy);
                }

                Color64[] Cols = cols.ToArray<Color64>();
                // Each value is the squared Euclidean distance of a sample from the centre, so the
                // centre itself gives 0.
                double[] PtF = ptF.ToArray<PointF>().Convert(px => (double)ptBmpF.Subtract(px).NormSqr());
                Func<Color64, double>[] func;
                // ScaleToRange chooses between each translation's Color64TranslationRange and
                // Color64Translation mappings. func[i] belongs to BitmapColorTranslations[i].
                if (ScaleToRange)
                    func = BitmapColorTranslations.Convert(bctx => new Func<Color64, double>(bctx.Color64TranslationRange));
                else
                    func = BitmapColorTranslations.Convert(bctx => new Func<Color64, double>(bctx.Color64Translation));
                // With a weight function, the squared distances are mapped to weights and passed
                // to the statistics alongside the translated colours. Without one, the colours are
                // taken unweighted.
                if (WeightFct != null) {
                    PtF = PtF.Convert(dblx => WeightFct(dblx));
                    for (int i = 0; i < BitmapColorTranslations.Length; i++)
                        ColorStatistics[BitmapColorTranslations[i].Id] = new Numerics.ArrayStatistics(PtF, Cols.Convert(func[i]));
                }
                else {
                    for (int i = 0; i < BitmapColorTranslations.Length; i++)
                        ColorStatistics[BitmapColorTranslations[i].Id] = new Numerics.ArrayStatistics(Cols.Convert(func[i]));
                }
            }
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
            // The keys become prefix_1 to prefix_4, so SetObjectData must be given the same
            // prefix.
            prefix = prefix + "_";
            info.AddPoint(prefix + 1, BitmapPoint);
            info.AddPointF(prefix + 2, BitmapRange);
            info.AddValue(prefix + 3, BitmapColorTranslations.ToObjectArray());
            info.AddValue(prefix + 4, ColorStatistics.ToObjectArray());
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
            prefix = prefix + "_";
            BitmapPoint = info.GetPoint(prefix + 1);
            BitmapRange = info.GetPointF(prefix + 2);
            BitmapColorTranslation[] colcol = info.GetValue(prefix + 3, typeof(BitmapColorTranslation[])) as BitmapColorTranslation[];
            Numerics.ArrayStatistics[] colst = info.GetValue(prefix + 4, typeof(Numerics.ArrayStatistics[])) as Numerics.ArrayStatistics[];

            // Statistics are paired with translations by array position, so both arrays must come
            // back in the order GetObjectData wrote them.
            Guid[] gids = colcol.Convert(bctx => bctx.Id);
            BitmapColorTranslations = new Basics.ArrayOfAnyType<Guid, BitmapColorTranslation>(gids, colcol);
            ColorStatistics = new Basics.ArrayOfAnyType<Guid, Numerics.ArrayStatistics>(gids, colst);
        }

        public override string ToString() {
            Numerics.ArrayStatistics[] sts = ColorStatistics.ToObjectArray();
            int N = 0;
            // The sample count is read from the first statistics entry. It is 0 when no statistics
            // exist, for example when the point lay outside the bitmap.
            if (sts.Length > 0) N = sts[0].Length;
            return "Pt = " + BitmapPoint.ToString() +
                " +/- " + BitmapRange.ToString() +
                ".Cols = " + BitmapColorTranslations.ToObjectArray().Convert(bctx => bctx.Name).Concat("/") +
                ".Ave = " + sts.Convert(asx => asx.Ave.ToString("0.000##")).Concat("/") +
                ".N = " + N.ToString();
        }

        /// <summary>
        /// Copies by way of the copy constructor, which clones the point, the range and both keyed
        /// collections.
        /// </summary>
        public object Clone() {
            return new BitmapLineStatistics(this);
        }
    }
}

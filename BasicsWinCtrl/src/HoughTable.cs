using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Accumulator of a Hough transform: one vote counter per cell of a grid over the shape
    /// parameters (Length cells along each axis, axis i spanning Range[i] in unit UnitId[i]), with
    /// the size and resolution of the analysed image and the pixels that voted.
    /// </summary>
    public class HoughTable
    {
        private readonly int[] Values;

        public HoughTable(IHough Hough, int[] Length)
        {
            this.Hough = Hough;
            this.Length = (int[])Length.Clone();
            int n = 1;
            foreach (int lx in Length) n *= Math.Max(0, lx);
            Values = new int[n];
        }

        /// <summary>
        /// The transform that filled the table.
        /// </summary>
        public IHough Hough { get; private set; }

        /// <summary>
        /// Number of cells along each axis.
        /// </summary>
        public int[] Length { get; private set; }

        public ArrayReadOnlyScalar<IRangeScalar> Range { get; set; }
        public ArrayReadOnlyScalar<IUnitId> UnitId { get; set; }
        public ArrayReadOnlyScalar<string> Name { get; set; }

        public Size SourceSize { get; set; }
        public PointF SourceResolution { get; set; }

        /// <summary>
        /// The image pixels that took part in the vote.
        /// </summary>
        public PointWithFloat[] ThresholdPoints { get; set; }

        /// <summary>
        /// Votes of the cell at the given index along each axis.
        /// </summary>
        public int this[params int[] Index]
        {
            get { return Values[Offset(Index)]; }
            set { Values[Offset(Index)] = value; }
        }

        int Offset(int[] Index)
        {
            if (Index.Length != Length.Length)
                throw new ArgumentException("HoughTable: " + Index.Length + " indices given for a table of " + Length.Length + " axes.");
            int o = 0;
            for (int i = 0; i < Index.Length; i++)
            {
                if (Index[i] < 0 || Index[i] >= Length[i]) throw new IndexOutOfRangeException();
                o = o * Length[i] + Index[i];
            }
            return o;
        }
    }
}

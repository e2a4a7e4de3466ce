using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Basics;

namespace Numerics
{
    #region Hist
    /// <summary>
    /// Abstract inheritable class for histograms. A histogram is a series of counters in subdivisions of a range.
    /// </summary>
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Basics.BaseLicenseProvider))]
    public abstract class Histogram : ObjectBase, IHistogram, IRecurSerializable, ICloneable
    {


        #region *.Construction | Initialization | Termination

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Histogram()
            : base()
        {
            // Construction throws unless the license manager returns a key equal to the GUID text
            // of the Histogram type. This check runs for every derived histogram.
            if (System.ComponentModel.LicenseManager.Validate(typeof(Histogram), this).LicenseKey.CompareTo(typeof(Histogram).GUID.ToString()) != 0)
            {
                throw new Exception("License for '" + GetType().FullName + "' was not granted."); // no need to translate, too basic
            }

        }

        /// <summary>Copy constructor. Constructs an object from an existing one.</summary>
        /// <param name="From">Existing objects whose data will be rendered copyto the new object.</param>
        public Histogram(Histogram From)
            : base(From)
        {
            // Copies the sorted values and the cluster count. Cached median and statistics are not
            // copied and are recomputed on demand.
            Value_ = From.Value_.Clone() as double[];
            NumberOfClusters_ = From.NumberOfClusters_;
        }

        #endregion

        #region Data

        double[] Value_ = new double[0];
        double ValueMedian_ = double.NaN;
        ArrayStatistics DataStatistics_ = null;

        ///<summary>The default cluster number.</summary>
        public static int NumberOfClusters_default { get { return NumberOfClusters_default_; } set { NumberOfClusters_default_ = Math.Min(1024, Math.Max(1, value)); } }
        static int NumberOfClusters_default_ = 5;

        ///<summary>NumberOfClusters property field.</summary>
        int NumberOfClusters_ = NumberOfClusters_default;

        //Functions:
        public static double Median(double[] Value)
        {
            // Returns the median of Value. An empty array gives NaN, and any NaN
            // element makes the result NaN.
            double[] s = Value.Clone() as double[];
            Array.Sort(s);

            if (s.Length == 0 || double.IsNaN(s[0]))
                return double.NaN;

            int m = s.Length / 2;
            double tRetVal = (s.Length % 2 == 1) ? s[m] : 0.5 * (s[m - 1] + s[m]);


            return tRetVal;
        }

        /// <summary>
        /// Requires Value sorted ascending, as Value_set ensures, and x as ascending bin edges with
        /// at least 2 entries. A value v falls in bin j when x[j] ≤ v &lt; x[j+1], and the last bin
        /// also takes v equal to x[x.Length - 1].
        /// </summary>
        public static HistogramData DataFromX(double[] Value, double[] x)
        {
            double[] y;
            int i, j, k;

            y = new double[x.Length - 1];


            if (Value.Length == 0)
                return new HistogramData(x, y, double.NaN);


            i = 0;
            // Skips the values below the first edge. This relies on the sort order, so the scan
            // stops at the first value that is not below x[0].
            while (Value[i] < x[0])
            {
                ++i;
                if (i >= Value.Length) // all values reside below x[0]
                    return new HistogramData(x, y, Median(Value));
            }

            j = 0;
            for (k = i; k < Value.Length; k++)
            {
                if (!double.IsNaN(Value[k])) // skip NaNs
                {
                    // Since Value is sorted, the bin index only moves forward, and the whole pass
                    // is O(Value.Length + x.Length).
                    while (Value[k] >= x[j + 1])
                    {
                        // A value above the last edge ends the scan. Because of the sort,
                        // all later values are out of range too. A value equal to x[x.Length - 1]
                        // is counted in the last bin.
                        if (j + 2 >= x.Length) // value at or beyond x[x.Length - 1]
                        {
                            if (Value[k] > x[j + 1])
                                return new HistogramData(x, y, Median(Value), true);
                            break;
                        }
                        ++j;
                    }

                    y[j]++;
                }
            }

            // scale_y = true divides the counts by their total, so y holds fractions summing to 1.
            // For example, counts {1, 3} become {0.25, 0.75}.
            return new HistogramData(x, y, Median(Value), true);
        }

        #endregion

        #region Serialization

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Key layout is prefix + "_1" cluster count, "_2" values, "_3" median. SetObjectData
            // reads the same keys.
            info.AddValue(prefix + 1.ToString(), NumberOfClusters_);
            info.AddValue(prefix + 2.ToString(), Value_);
            info.AddValue(prefix + 3.ToString(), ValueMedian_);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            NumberOfClusters_ = info.GetInt32(prefix + 1.ToString());
            // Deserialized values are taken as stored, without the sort that Value_set applies.
            Value_ = info.GetValue(prefix + 2.ToString(), typeof(double[])) as double[];
            ValueMedian_ = info.GetDouble(prefix + 3.ToString());
        }

        #endregion

        #region IHistogram Members

        #region Value

        /// <summary>
        /// Re-entrancy guard. A ValuesChanged handler on the same thread can re-enter the lock, and
        /// its Value_set calls are ignored.
        /// </summary>
        bool ValueActive = false;

        /// <summary>
        /// mutliple dimension ValueMatrix_set method
        /// </summary>
        public virtual void Value_set(double[,] Value)
        {
            lock (this)
            {

                if (ValueActive)
                    return;

                if (Value == null)
                    Value = new double[0, 0];

                List<double> lst;
                int j, k;

                // Row-major flattening. The order does not matter, because the list is sorted
                // afterwards.
                lst = new List<double>(Value.Length);

                for (j = 0; j < Value.GetLength(0); j++)
                {
                    for (k = 0; k < Value.GetLength(1); k++)
                        lst.Add(Value[j, k]);
                }

                Value_set(lst);
            }

        }

        /// <summary>
        /// jagged double[][] Value_set method
        /// </summary>
        public virtual void Value_set(double[][] Value)
        {
            lock (this)
            {
                if (ValueActive)
                    return;

                if (Value == null)
                    Value = new double[0][];

                List<double> lst;

                // The capacity counts rows, not elements. The list grows as needed.
                lst = new List<double>(Value.Length);

                for (int j = 0; j < Value.GetLength(0); j++)
                    lst.AddRange(Value[j]);

                Value_set(lst);
            }

        }

        /// <summary>
        /// jagged float[][] Value_set method
        /// </summary>
        public virtual void Value_set(float[][] Value)
        {
            lock (this)
            {
                if (ValueActive)
                    return;

                if (Value == null)
                    Value = new float[0][];

                List<double> lst;
                int j, k;
                double[] dv;
                float[] fv;

                lst = new List<double>(Value.Length);

                for (j = 0; j < Value.GetLength(0); j++)
                {
                    fv = Value[j];
                    // LengthSafe tolerates null rows, so these contribute nothing.
                    dv = new double[fv.LengthSafe()];

                    for (k = 0; k < dv.Length; k++)
                        dv[k] = fv[k];

                    lst.AddRange(dv);
                }

                Value_set(lst);
            }

        }

        /// <summary>
        /// single dimension float[] Value_set method
        /// </summary>
        public virtual void Value_set(float[] Value)
        {
            lock (this)
            {
                if (ValueActive)
                    return;

                double[] dv;

                dv = new double[Value.LengthSafe()];

                for (int k = 0; k < dv.Length; k++)
                    dv[k] = Value[k];

                Value_set(new List<double>(dv));
            }

        }

        /// <summary>
        /// Unifiaction set method.
        /// </summary>
        public void Value_set(List<double> lst)
        {
            lock (this)
            {

                if (ValueActive)
                    return;

                // Set before the handler call and cleared in finally, so an exception cannot leave
                // the guard stuck.
                ValueActive = true;
                try
                {
                    // Sorting is required: DataFromX scans monotonically, and ValueRange takes the
                    // first and last elements as min and max. Sorting also changes the order of
                    // the caller's list.
                    lst.Sort();
                    Value_ = lst.ToArray();
                    // Cached median and statistics are invalidated because they derive from the
                    // values.
                    ValueMedian_ = double.NaN;
                    DataStatistics_ = null;

                    if (ValuesChanged != null)
                        ValuesChanged(this, new EventArgs());

                }
                catch (Exception ex)
                {
                    ExceptionRequest("Histogram.Value_set: Exception assigning value array.", ex);
                }
                finally
                {
                    ValueActive = false;
                }

            }
        }

        /// <summary>
        /// An event that is invoked by Value_set when the Value array changes.
        /// </summary>
        public virtual event EventHandler ValuesChanged;

        #endregion

        /// <summary>
        /// Gets the values used for the distribution analysis.
        /// </summary>
        public virtual double[] Value
        {
            get { return Value_; }
            set
            {
                if (value == null)
                    value = new double[0];

                Value_set(new List<double>(value));
            }
        }

        public virtual Object Values
        {
            get { return Value; }
            set
            {
                if (value == null)
                    value = new double[0];

                // Only double[], double[,] and double[][] are handled, matching ValueTypes. Other
                // types are reported and leave the values unchanged.
                if (value is double[])
                    Value = value as double[];
                else if (value is double[,])
                    Value_set(value as double[,]);
                else if (value is double[][])
                    Value_set(value as double[][]);
                else
                    ExceptionRequest("Histogram.Values_set: Value type '" + value.GetType()?.ToString() + "' not implemented.");
            }
        }

        public virtual Type[] ValueTypes
        {
            get { return new Type[] { typeof(double[]), typeof(double[,]), typeof(double[][]) }; }
        }

        public virtual IRangeScalar ValueRange
        {
            get
            {
                if (Value_ == null)
                    return RangeScalar.Null;

                if (Value_.Length == 0)
                    return RangeScalar.Null;

                // Valid only because Value_ is kept sorted ascending.
                return new RangeScalar(Value_[0], Value_[Value_.Length - 1]);
            }
        }

        /// <summary>
        /// Gets and sets the number of clusters currently used beween Range.Min and Range.Max.
        /// </summary>
        public virtual int NumberOfClusters
        {
            get { return NumberOfClusters_; }
            set
            {
                try
                {
                    // Assigning the same count raises no event, so caches are kept.
                    if (NumberOfClusters_ == value)
                        return;

                    NumberOfClusters_ = value;
                    // The event lets subclasses drop data computed for the old bin count.
                    ValueMedian_ = double.NaN;

                    if (NumberOfClustersChanged != null)
                        NumberOfClustersChanged(this, new EventArgs());
                }
                catch (Exception ex)
                {
                    ExceptionRequest("Histogram.set_NumberOfClusters: Exception assignig cluster number.", ex);
                }
            }
        }

        /// <summary>Invoked when NumberOfClusters is assigned a new value.</summary>
        public virtual event EventHandler NumberOfClustersChanged;

        /// <summary>Value clusters that represent the homogenious distribution over the historram's range.</summary>
        public double[] ValueClusters { get { if (Value_ != null && Value_.Length <= 1) return null; return ValueRange.ToNodes(NumberOfClusters); } }

        /// <summary>True, if ValueClusters are equidistant, false if not.</summary>
        public bool IsEquidistant { get { return true; } }

        /// <summary>The histograms data form ValueRange, NumberOfClusters equidistant distribution.</summary>
        public virtual HistogramData Data() { return Data(ValueRange); }

        /// <summary>The histograms data form the ValueClusters without inhomogenuous clusters distribution.</summary>
        public virtual HistogramData Data(params double[] ValueClusters)
        {
            ExceptionRequest(GetType()?.ToString() + ".HistogramData: Non-equidistant cluster distribution not supported.");
            // Reports through ExceptionRequest, then falls back to the equidistant layout over the
            // span of the given clusters.
            return Data(ValueClusters.ToRange());
        }

        /// <summary>Computes the histograms data for the Values in the given range and the NumberOfClusters equidistant distribution.</summary>
        public abstract HistogramData Data(IRangeScalar ValueRange);




        /// <summary>
        /// DataStatistics field.
        /// </summary>
        public ArrayStatistics DataStatistics()
        {
            // Lazily computed over all values and cached until Value_set clears it.
            if (DataStatistics_ == null)
                DataStatistics_ = new ArrayStatistics(Value_);

            return DataStatistics_;
        }

        /// <summary>
        /// computes the statisitics in ValueRange
        /// </summary>
        public ArrayStatistics DataStatistics(IRangeScalar ValueRange)
        {
            if (DataStatistics_ != null)
            {
                // Reuses the cached full statistics only when the requested range includes their
                // min-max span. Otherwise the statistics are computed fresh for that range.
                if (new RangeScalar(ValueRange.Min, ValueRange.Max).Includes(new RangeScalar(DataStatistics_.Min, DataStatistics_.Max)))
                    return DataStatistics_;
            }

            return new ArrayStatistics(Value_, ValueRange.Min, ValueRange.Max);
        }

        #region ICloneable Members

        public abstract object Clone();

        #endregion

        #endregion

    }

    #endregion

    #region Histogram_simple
    /// <summary>
    /// Array containing the bins (`boxes`) of a histogram.
    /// There are always Length = yBins.Length, cBins.Length = Length + 1 bin boxes.
    /// A value is assigned to bin i, if cBins[ i ] &lt;= value &lt; cBins[ i + 1], i = 0, ..., Length - 1,
    /// and to the last bin also if value = cBins[ Length ].
    /// Histogram bins delimit are cBins[ i ], cBins[ i + 1 ], i = 0, ..., cBins.Length - 2.
    /// Histogram values assigned to the bins are found in yBins[ i ], i = 0, ..., yBins.Length - 1.
    /// Medin is retirieved from Median and MerdianClusterIndex.
    /// </summary>
    public class HistogramData : ICloneable
    {


        public readonly double[] x;

        public readonly double[] y;

        /// <summary>
        /// Holds x.Length, the number of bin edges, which is y.Length + 1.
        /// </summary>
        public readonly int Length;
        public readonly double y_min;
        public readonly double y_max;
        double Median_;
        int MedianClusterIndex_;
        public object Tag;

        public HistogramData(double[] x, double[] y, double Median)
        {
            if (x == null)
                throw new Exception("HistogramData.ctor: x array cannot be null.");

            if (y == null)
                throw new Exception("HistogramData.ctor: y array cannot be null.");

            if (y.Length == 0)
                throw new Exception("HistogramData.ctor: y array cannot have zero length, y.Length = 0.");

            // Bin count and edge count must differ by one: bin i lies between x[i] and x[i+1].
            if (x.Length != y.Length + 1)
                throw new Exception("HistogramData.ctor: Array size mismatch, x.Length = " + x.Length.ToString() + ", y.Length = " + y.Length.ToString() + ", x.Length must be y.Length+1.");

            // Both arrays are kept by reference, not copied.
            this.x = x;
            this.y = y;
            y_min = y[0];
            y_max = y[0];

            // The finiteness check starts at index 1, while y[0] only seeds y_min and y_max.
            for (int i = 1; i < y.Length; i++)
            {
                if (double.IsNaN(y[i]) || double.IsInfinity(y[i]))
                    throw new Exception("HistogramData.ctor: y[" + i.ToString() + "] cannot be NaN.");

                y_min = Math.Min(y_min, y[i]);
                y_max = Math.Max(y_max, y[i]);
            }

            AssignMedian(Median);
            Length = x.Length;
        }

        public HistogramData(double[] x, double[] y, double Median, bool scale_y)
            : this(x, y, double.NaN)
        {
            if (scale_y)
            {

                double sy = 0.0;

                for (int i = 0; i < y.Length; i++)
                    sy += y[i];

                // A zero total gives Infinity here, and every y becomes NaN or Infinity.
                double sy_1 = 1.0 / sy;

                // Scales in place, so the caller's y array is changed too.
                for (int i = 0; i < y.Length; i++)
                    y[i] *= sy_1;

                y_min *= sy_1;
                y_max *= sy_1;

                AssignMedian(Median);
            }
        }

        /// <summary>Copy constructor.</summary>
        public HistogramData(HistogramData hd)
            : this(hd.x.Clone() as double[], hd.y.Clone() as double[], hd.Median)
        {

        }

        public double Median
        {
            get { return Median_; }
        }

        public int MedianClusterIndex
        {
            get { return MedianClusterIndex_; }
        }

        private void AssignMedian(double Median)
        {
            Median_ = Median;

            if (double.IsNaN(Median))
            {
                // -2 marks an undefined median, distinct from -1, which means below x[0].
                MedianClusterIndex_ = -2;
            }
            else
            {
                // Default when the median is above every edge. Otherwise it is the index of the
                // bin containing the median (the last bin for a median at the last edge), or -1
                // below x[0]. For example, x = {0, 1, 2} with median 1.5 gives 1.
                MedianClusterIndex_ = x.Length;

                for (int k = 0; k < x.Length; k++)
                {
                    if (Median < x[k] || (k == x.Length - 1 && Median == x[k]))
                    {
                        MedianClusterIndex_ = k - 1;
                        break;
                    }
                }
            }
        }

        double[] y_cumulative_;

        public double[] y_cumulative
        {
            get
            {
                if (y_cumulative_ == null)
                {
                    // One entry more than y: entry i is the sum of y[0..i-1], so entry 0 is 0 and
                    // the last entry is the total. The result is cached once and not rebuilt.
                    y_cumulative_ = new double[y.Length + 1];
                    y_cumulative_[0] = 0.0;

                    for (int i = 1; i <= y.Length; i++)
                        y_cumulative_[i] = y_cumulative_[i - 1] + y[i - 1];
                }
                return y_cumulative_;
            }
        }

        /// <summary>
        /// Puts the histogram data into a scalar function with F(x) = y[ i ] at x = (x[ i ] + x[ i + 1 ]) / 2. for x[ i ] &lt;= x &lt; x[ i + 1 ], i = 0, ..., y.Length - 1.
        /// </summary>
        public IDifferentiableScalarFunction Fct
        {
            get
            {
                // The nodes are the bin midpoints, so the function reproduces the bin heights at
                // the bin centres.
                return new DifferentiableScalarFunction_PiecewiseLinear(new double[x.Length - 1].Assign(ix => 0.5 * (x[ix] + x[ix + 1])), y);
            }
        }

        /// <summary>
        /// Puts the histogram cumulative data into a scalar function with F(x) = sum( y[ 0 ] .. y[ i ] ) at x = (x[ i ] + x[ i + 1 ]) / 2. for x[ i ] &lt;= x &lt; x[ i + 1 ], i = 0, ..., y.Length - 1.
        /// </summary>
        public IDifferentiableScalarFunction FctCumulative
        {
            get
            {
                // Nodes are the first edge, each bin midpoint after the first, and the last edge.
                // For x = {0, 1, 2} and y = {0.5, 0.5}: nodes {0, 0.5, 1.5, 2} with values {0,
                // 0.5, 1, 1}.
                double[] x = new double[this.x.Length + 1];
                double[] y = new double[this.x.Length + 1];

                x[0] = this.x[0];
                y[0] = 0;

                for (int i = 0; i < this.x.Length - 1; i++)
                {
                    x[i + 1] = 0.5 * (this.x[i] + this.x[i + 1]);
                    y[i + 1] = y[i] + this.y[i];
                }

                x[x.Length - 1] = this.x[this.x.Length - 1];
                // The last node takes the full total, so the curve ends at the sum of all bins.
                y[y.Length - 1] = this.y.ToSum();

                return new DifferentiableScalarFunction_PiecewiseLinear(x, y);
            }
        }

        /// <summary>
        /// Puts the histogram cumulative data into an invertible scalar function with F(x) = sum( y[ 0 ] .. y[ i ] ) at x = (x[ i ] + x[ i + 1 ]) / 2. for x[ i ] &lt;= x &lt; x[ i + 1 ], i = 0, ..., y.Length - 1.
        /// The function is linear in (x, x + 0.5 * y[ i ]) for x[ i ] &lt;= x &lt; x + 0.5 * y[ i ] and linear in (x + 0.5 * y[ i ], x[ i + 1 ]) for x + 0.5 * y[ i ] &lt;= x &lt; x[ i + 1 ], i = 0, ..., y.Length - 1
        /// </summary>
        public IInvertibleScalarFunction FctCumulativeInvertible
        {
            get
            {
                int FirstYOne, LastYOne, i;
                List<double> x, y;

                FirstYOne = this.y.IndexOfFirst(dx => dx > 0);
                // With no positive bin there is no strictly increasing cumulative curve, so the
                // result is null.
                if (FirstYOne < 0)
                    return null;

                LastYOne = this.y.IndexOfLast(dx => dx > 0);

                if (FirstYOne == LastYOne)
                {
                    // A single occupied bin gives one linear segment from 0 to its value across
                    // that bin.
                    return new DifferentiableScalarFunction_PiecewiseLinear(new double[] { this.x[FirstYOne], this.x[FirstYOne + 1] }, new double[] { 0.0, this.y[FirstYOne] });
                }
                else
                {
                    x = new List<double>();
                    y = new List<double>();
                    x.Add(this.x[FirstYOne]);
                    y.Add(0.0);

                    // Empty bins are skipped, so node values rise strictly and the piecewise
                    // linear curve stays invertible. Their width merges into the next occupied
                    // segment.
                    for (i = FirstYOne; i < this.y.Length; i++)
                    {
                        if (this.y[i] > 0)
                        {
                            x.Add(this.x[i + 1]);
                            y.Add(y.Last() + this.y[i]);
                        }
                    }

                    return new DifferentiableScalarFunction_PiecewiseLinear(x.ToArray(), y.ToArray());
                }
            }
        }

        #region ICloneable Members

        public virtual object Clone()
        {
            return new HistogramData(this);
        }

        #endregion

    }
    #endregion

    #region Histogram_Simple
    /// <summary>A simple Histogram class that constructs Histogrma Data out of array Values.</summary>
    [global::System.ComponentModel.DisplayName("Equidistant histogram")]
    public class Histogram_Simple : Histogram
    {
        HistogramData Data_ = null;
        IRangeScalar DataRange_ = null;

        public Histogram_Simple()
            : base()
        {
            ctor();
        }
        public Histogram_Simple(Histogram_Simple From)
            : base(From)
        {
            if (From.Data_ != null)
                Data_ = From.Data_.Clone() as HistogramData;

            ctor();
        }

        void ctor()
        {
            // Any change of bin count drops the cached data, so the next Data call rebuilds it.
            NumberOfClustersChanged += (sender, e) =>
                {
                    Data_ = null;
                };
            ValuesChanged += (sender, e) =>
                {
                    Data_ = null;
                    DataRange_ = null;
                };
        }

        #region Serialization

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Adds another "_" to the prefix, so the base keys begin with prefix + "__".
            base.GetObjectData(prefix, info, context);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix, info, context);
            // Cached data is not serialized and is rebuilt on the next Data call.
            Data_ = null;
            DataRange_ = null;
        }

        #endregion

        /// <summary>
        /// Assigns the given values. Notifies the model if values changed.
        /// </summary>
        public override double[] Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // Clears the caches before assigning, so a ValuesChanged handler never sees stale
                // data.
                Data_ = null;
                DataRange_ = null;
                base.Value = value;
            }
        }

        public override HistogramData Data(IRangeScalar ValueRange)
        {
            if (ValueRange == null)
                ValueRange = this.ValueRange;

            // The cache is reused only for an equal range. A cluster-count change clears it
            // through the event handler.
            if (Data_ == null || !Equals(ValueRange, DataRange_))
            {
                if (Value.Length == 0)
                {
                    // With no values, all bins are empty and every edge is 0.
                    Data_ = new HistogramData(new double[NumberOfClusters + 1], new double[NumberOfClusters], double.NaN);
                }
                else
                {
                    double[] x = new double[NumberOfClusters + 1];

                    // The end edges are taken from the range directly rather than computed, so the
                    // last edge equals Max without rounding error. For example, [0, 10] with 5
                    // clusters gives w = 2 and edges 0, 2, 4, 6, 8, 10.
                    x[0] = ValueRange.Min;
                    x[x.Length - 1] = ValueRange.Max;

                    double w = ValueRange.Width / (x.Length - 1);

                    for (int i = 1; i < x.Length - 1; i++)
                        x[i] = x[0] + i * w;

                    Data_ = DataFromX(Value, x);
                }
            }
            return Data_;
        }

        /// <summary>The histograms data form the ValueClusters.</summary>
        public override HistogramData Data(params double[] ValueClusters)
        {
            if (ValueClusters.IsNullOrEmpty())
                return Data();

            if (Data_ == null || !ValueClusters.SameAs(Data_.x)) // != on arrays is wrong here
            {
                // Sorts the caller's array in place, because DataFromX needs ascending edges.
                ValueClusters.Sort(true);
                Data_ = DataFromX(Value, ValueClusters);
            }

            return Data_;
        }

        public override object Clone()
        {
            return new Histogram_Simple(this);
        }
    }
    #endregion
}

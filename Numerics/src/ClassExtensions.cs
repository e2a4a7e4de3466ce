using System;
using System.Collections;
using System.Collections.Generic;
using Basics;

namespace Numerics {

#region class extensions

	/// <summary>
	/// Every member is a static extension method, so each works only on the arguments it is given,
	/// apart from the Gaussian cache below.
	/// </summary>
	public static class ClassExtensions {

		/// <summary>
		/// NextGaussian draws two uniforms and derives two normal samples from them. These fields
		/// keep the log term, the angle and a flag saying whether the second sample is still
		/// pending. They are shared by every caller and every Random instance.
		/// </summary>
		private static double NextGaussian_rand1 = 0;
		private static double NextGaussian_rand2 = 0;
		private static bool NextGaussian_IsLoaded = false;

	#region ArrayStatistics

		/// <summary>
		/// Applies the linear map x -&gt; A + B*x to each statistic without revisiting the data.
		/// The mean, min and max follow the map directly, and the spread only scales by B because
		/// the shift A cancels out.
		/// </summary>
		public static ArrayStatistics Scale(this ArrayStatistics ArrayStatistics, double A, double B) {
			ArrayStatistics a_s = new ArrayStatistics();
			a_s.Ave = A + (B * ArrayStatistics.Ave);
			a_s.Min = A + (B * ArrayStatistics.Min);
			a_s.Max = A + (B * ArrayStatistics.Max);
			a_s.StdDev = B * ArrayStatistics.StdDev;
			a_s.Length = ArrayStatistics.Length;
			// The mean of absolute values cannot be derived from a linear map in general. It is
			// carried over only when AbsAve equals Ave, which holds when no value was negative;
			// otherwise it becomes NaN.
			if (ArrayStatistics.AbsAve == ArrayStatistics.Ave) a_s.AbsAve = a_s.Ave; else a_s.AbsAve = double.NaN;
			return a_s;
		}

		/// <summary>
		/// Treats the statistics as measured on [0, 1] and maps them onto Range, with offset
		/// Range.Min and factor Range.Width.
		/// </summary>
		public static ArrayStatistics ScaleFrom01(this ArrayStatistics ArrayStatistics, IRangeScalar Range) {
			return Scale(ArrayStatistics, Range.Min, Range.Width);
		}

		/// <summary>
		/// Inverse of ScaleFrom01: x -&gt; (x - Min) / Width. For example, Min 10 and Width 20 give
		/// A = -0.5 and B = 0.05, so 10 maps to 0 and 30 maps to 1.
		/// </summary>
		public static ArrayStatistics ScaleTo01(this ArrayStatistics ArrayStatistics, IRangeScalar Range) {
			return Scale(ArrayStatistics, -Range.Min / Range.Width, 1.0 / Range.Width);
		}

		/// <summary>
		/// Pools several statistics as if their underlying samples were concatenated, weighting
		/// each part by its Length. The pooled spread comes from the pooled mean of squares,
		/// rebuilt per part as StdDev^2 + Ave^2.
		/// </summary>
		public static ArrayStatistics Merge(this ArrayStatistics[] ArrayStatistics) {
			double aveAbs = 0;
			double ave = 0;
			double aveSquared = 0;
			// min starts at the largest double and max at the most negative one, so the first part
			// always replaces both. With an empty input array they stay at those extremes, and the
			// averages become 0/0 = NaN.
			double min = double.MaxValue;
			double max = double.MinValue;
			int length = 0;
			ArrayStatistics astat;
			for(int ix = 0; ix < ArrayStatistics.Length; ix++) { 
				astat = ArrayStatistics[ix];
				length += astat.Length;
				aveAbs += astat.AbsAve * astat.Length;
				ave += astat.Ave * astat.Length;
				// Example: parts {Length 2, Ave 1, StdDev 0} and {Length 2, Ave 3, StdDev 0}.
				// These give ave = 8/4 = 2 and aveSquared = (2 + 18)/4 = 5, so the pooled StdDev
				// is sqrt(5 - 4) = 1.
				aveSquared += ((astat.StdDev * astat.StdDev) + (astat.Ave * astat.Ave)) * astat.Length;
				if (astat.Min < min) min = astat.Min;
				if (astat.Max > max) max = astat.Max;
			}
			ave /= length;
			// Math.Max(0, ...) keeps rounding error from producing a tiny negative variance, which
			// would make Math.Sqrt return NaN.
			return new ArrayStatistics(length, ave , aveAbs / length, Math.Sqrt(Math.Max(0, aveSquared / length - ave * ave)), min, max);
		}

		#endregion

	#region Array to Array function

		/// <summary>
		/// Builds one ArrayStatistics per key of the keyed collection and returns them under the
		/// same keys, in the order ToIndexArray yields them.
		/// </summary>
		public static ArrayOfAnyType<T, ArrayStatistics> Statistics<T>(this ArrayOfAnyType<T, double[]> Points) {
			T[] Index = Points.ToIndexArray();
			ArrayStatistics[] AStat = new ArrayStatistics[Index.Length];
			for(int ix = 0; ix < Index.Length; ix++)
				AStat[ix] = new ArrayStatistics(Points[Index[ix]]);
			return new ArrayOfAnyType<T, ArrayStatistics>(Index, AStat);
		}

	#endregion

	#region double extensions

	#region scalar

		/// <summary>
		/// Uses direction 0, so the nearest candidate is chosen whether it lies above or below x.
		/// </summary>
		public static double RoundSmart(this double x) {
			return RoundSmart(x, 0);
		}

		/// <summary>
		/// The default lead digits span 0.2 to 7. A candidate near x therefore exists whichever
		/// power of ten log10.ToInt() settles on.
		/// </summary>
		public static double RoundSmart(this double x, int RoundingDirection) { // determines a "nice" double value around a given value x
			return RoundSmart(x, RoundingDirection, 
				new double[] {0.2, 0.3, 0.5, 0.7, 1, 2, 3, 5, 7});
		}

		/// <summary>
		/// Scales each lead digit by 10^numOfDigit and returns the candidate nearest |x|, with the
		/// sign of x restored. Example: x = 340 picks 300 with direction 0 and 500 with a positive
		/// direction. A negative direction accepts only candidates below |x|, a positive one only
		/// candidates above, so the direction applies to the magnitude.
		/// </summary>
		public static double RoundSmart(this double x, int RoundingDirection, params double[] LeadDigits) {
			if (double.IsNaN (x))
				return x;
			else if (x == 0) 
				return 0;
			else {
				double absx = x > 0 ? x : -x;
				double log10 = Math.Log10(absx);
				int numOfDigit = log10.ToInt();
				double pwr = Math.Pow(10, numOfDigit);
				// Without lead digits the bare power of ten is returned, and the sign of x is not
				// applied on this path.
				if (LeadDigits == null || LeadDigits.Length == 0) {
					return pwr;
				}
				else {
					// min starts at double.MaxValue, so the first accepted candidate always wins.
					// If the direction rejects every candidate, the result is ±double.MaxValue.
					double min = double.MaxValue;
					double power;
					for (int ix = 0; ix < LeadDigits.Length; ix++) {
						power = LeadDigits[ix] * pwr;
						if (Math.Abs(absx - power) < Math.Abs(absx - min)) {
							if ((RoundingDirection == 0)|| (RoundingDirection < 0 && power < absx) || (RoundingDirection > 0 && power > absx))
								min = power;
						}
					}
					return Math.Sign(x) * min;
				}
			}
		}

		public static bool IsFinite(this double x) {
			return (!double.IsNaN(x) && !double.IsInfinity(x));
		}

		/// <summary>
		/// Identity mapping, so NaN entries are skipped and the rest are summarised.
		/// </summary>
		public static ArrayStatistics Statistics(this double[] Array) {
			return Statistics(Array, dx => dx);
		}

	#endregion

	#region vectors

		/// <summary>
		/// Multiplies in place and returns the same array for chaining.
		/// </summary>
		public static double[] Scale(this double[] x, double factor) {
			for (int ix = 0; ix < x.Length; ix++)
				x[ix] *= factor;
			return x;
		}

		/// <summary>
		/// The factor is applied before the summand: x -&gt; x*factor + summand.
		/// </summary>
		public static double[] Scale(this double[] x, double summand, double factor) {
			for (int ix = 0; ix < x.Length; ix++)
				x[ix] = (x[ix] * factor) + summand;
			return x;
		}

		/// <summary>
		/// Maps x to (x - Min) / Width in place, sending Range.Min to 0.
		/// </summary>
		public static double[] ScaleTo01(this double[] x, IRangeScalar Range) {
			return Scale(x, -Range.Min / Range.Width, 1 / Range.Width);
		}

		public static double[] ScaleFrom01(this double[] x, IRangeScalar Range) {
			return Scale(x, Range.Min, Range.Width);
		}

		/// <summary>
		/// Unlike Scale, this builds a new array and leaves x unchanged.
		/// </summary>
		public static double[] Negative(this double[] x) {
			double[] neg = new double[x.Length];
			for (int ix = 0; ix < x.Length; ix++)
				neg[ix] = -x[ix];
			return neg; 
		}

		/// <summary>
		/// Adds element-wise into Vector1 and returns it. A call with a single double binds to the
		/// Add(double[], double) overload below, not to this params form, because C# prefers the
		/// normal form over the expanded one.
		/// </summary>
		public static double[] Add(this double[] Vector1, params double[] Vector2) {
			if (Vector2 == null)
				return Vector1;
			else {
				if (Vector1.Length != Vector2.Length)
					throw new Exception("double[].Add: Vector 1 [" + Vector1.Length + "], vector 2 [" + Vector2.Length + "] size mismatch.");
				for (int ix = 0; ix < Vector1.Length; ix++)
					Vector1[ix] += Vector2[ix];
				return Vector1;
			}
		}

		/// <summary>
		/// Adds Length elements of Vector2, starting at IndexStart2, onto Vector1 starting at
		/// IndexStart1, in place. Only the upper ends of both ranges are checked before the loop.
		/// </summary>
		public static double[] Add(this double[] Vector1, double[] Vector2, int IndexStart1, int IndexStart2, int Length) {
			if (Vector2 == null)
				return Vector1;
			else {
				if (IndexStart1 + Length > Vector1.Length) 
					throw new Exception("double[].Add: Vector 1 [" + Vector1.Length + "], too short for index range IndexStart1 = " + IndexStart1 + ", Length = " + Length + ".");
				if (IndexStart2 + Length > Vector2.Length) 
					throw new Exception("double[].Add: Vector 1 [" + Vector1.Length + "], too short for index range IndexStart1 = " + IndexStart1 + ", Length = " + Length + ".");
				for (int ix = 0; ix < Length; ix++)
					Vector1[IndexStart1 + ix] += Vector2[IndexStart2 + ix];
				return Vector1;
			}
		}
		
		public static double[] Add(this double[] x, double summand) {
			for (int ix = 0; ix < x.Length; ix++)
				x[ix] += summand;
			return x;
		}

		/// <summary>
		/// Orders vectors lexicographically. The same reference, or two nulls, compares equal. A
		/// null or empty Vector1 sorts first. The first differing element decides. If one vector is
		/// a prefix of the other, the shorter one sorts first.
		/// </summary>
		public static int CompareTo(this double[] Vector1, double[] Vector2) {
			if (object.Equals(Vector1, Vector2))
				return 0;
			else if (Vector1.IsNullOrEmpty())
				return -1;
			else if (Vector2.IsNullOrEmpty())
				return 1;
			else {
				int len = Math.Min(Vector1.Length, Vector2.Length);
				for (int ix = 0; ix < len; ix++) 
					if (Vector1[ix] != Vector2[ix])
						return Vector1[ix].CompareTo(Vector2[ix]);
				return Vector1.Length.CompareTo(Vector2.Length); 
			
			}
		}

		/// <summary>
		/// Subtracts in place into Vector1. The lengths must match, otherwise an exception is
		/// thrown before anything is changed.
		/// </summary>
		public static double[] Subtract(this double[] Vector1, params double[] Vector2) {
			if (Vector1.Length != Vector2.Length)
				throw new Exception("double[].Subtract: Vector 1 [" + Vector1.Length + "], vector 2 [" + Vector2.Length + "] size mismatch.");
			for (int ix = 0; ix < Vector1.Length; ix++)
				Vector1[ix] -= Vector2[ix];
			return Vector1;
		}

		/// <summary>
		/// Dot product of two equal-length vectors.
		/// </summary>
		public static double Scalar(this double[] Vec1, double[] Vec2) {
			if (Vec1.Length != Vec2.Length)
				throw new Exception("double[].Scalar: Array size mismatch,"
					+" Vec1.Length = " + Vec1.Length.ToString() + ", Vec2.Length = " + Vec2.Length.ToString() + ".");

			int index = Vec1.Length;
			double d = 0.0;
			for (int ix = 0; ix < index; ix++)
				d += Vec1[ix] * Vec2[ix];
			return d;
		}

		/// <summary>
		/// Strided dot product over Length pairs. Each vector starts at its own index and advances
		/// by its own step. For example, Start 0 and Step 2 read elements 0, 2, 4, and a negative
		/// step walks backwards. No bounds are checked beyond the array indexer.
		/// </summary>
		public static double Scalar(this double[] Vec1, int Vec1Start, int Vec1Step, double[] Vec2, int Vec2Start, int Vec2Step, int Length) {
			double d = 0;
			int ix1 = Vec1Start;
			int ix2 = Vec2Start;
			for (int ix = 0; ix < Length; ix++) { 
				d += Vec1[ix1] * Vec2[ix2];
				ix1 += Vec1Step;
				ix2 += Vec2Step;
			}
			return d;
		}

		public static IRangeScalar ToRange(this double[] x) {
			return ToRange(x, dx => dx);
		}

		public static IRangeScalar ToRange(this double[] x, int IndexStart, int IndexEnd) {
			return ToRange(x, IndexStart, IndexEnd, dx => dx);
		}

		public static IRangeScalar ToRange(this double[] x, Func<double, double> fct) {
			// IndexEnd is inclusive and is clamped to Length - 1 in the full overload, so passing
			// the length covers the whole array.
			return ToRange(x, 0, x.LengthSafe(), fct);
		}

		/// <summary>
		/// Returns the span of fct over x[IndexStart..IndexEnd], ignoring entries where either x or
		/// fct(x) is NaN. A null or empty array yields RangeScalar.Null.
		/// </summary>
		public static IRangeScalar ToRange(this double[] x, int IndexStart, int IndexEnd, Func<double, double> fct) {
			if (x == null)
				return RangeScalar.Null;
			else if (x.Length == 0)
				return RangeScalar.Null;
			else { 
				IndexStart = Math.Min(Math.Max(IndexStart, 0), x.Length - 1);
				IndexEnd = Math.Min(Math.Max(IndexEnd, 0), x.Length - 1);
				int ix = IndexStart;
				double e = double.NaN;
				// Walks forward to the first usable value to seed min and max. If no usable value
				// is found before IndexEnd, the seed stays NaN and the result is a NaN range.
				while (double.IsNaN(x[ix]) || double.IsNaN(e = fct(x[ix]))) {
					ix++;
					if (ix >= IndexEnd)
						break;
				}
				double min = e;
				double max = min;
				// min and max start equal, so a value below min can never also be above max; the
				// else-if therefore misses nothing.
				for (int ix1 = ix + 1; ix1 <= IndexEnd; ix1++) {
					if (!double.IsNaN(x[ix1]) && !double.IsNaN(e = fct(x[ix1])) ) {
						if (e < min) min = e;
						else if (e > max) max = e;
					}
				}
				return new RangeScalar(min, max);
			}
		}

		/// <summary>
		/// Returns the index of the largest value in the inclusive window [IndexStart, IndexEnd].
		/// The window is clamped to the array, and -1 is returned for a null or empty array or a
		/// start past the end. On ties the strict comparison keeps the first index.
		/// </summary>
		public static int IndexOfMax(this double[] x, int IndexStart, int IndexEnd) {
			if (x == null || x.Length == 0 || IndexStart >= x.Length)
				return -1;
			else {
				IndexStart = Math.Max(IndexStart, 0);
				IndexEnd = Math.Min(IndexEnd, x.Length - 1);
				int IndexMax = IndexStart;
				double xMax = x[IndexStart];
				for (int ix1 = IndexStart + 1; ix1 <= IndexEnd; ix1++) {
					if (x[ix1] > xMax) { 
						IndexMax = ix1;
						xMax = x[ix1];
					}
				}
				return IndexMax;
			}
		}

		/// <summary>
		/// Mirror of IndexOfMax with the same clamping and -1 cases. It returns the first index of
		/// the smallest value.
		/// </summary>
		public static int IndexOfMin(this double[] x, int IndexStart, int IndexEnd) {
			if (x == null || x.Length == 0 || IndexStart >= x.Length)
				return -1;
			else {
				IndexStart = Math.Max(IndexStart, 0);
				IndexEnd = Math.Min(IndexEnd, x.Length - 1);
				int IndexMin = IndexStart;
				double xMin = x[IndexStart];
				for (int ix1 = IndexStart + 1; ix1 <= IndexEnd; ix1++) {
					if (x[ix1] < xMin) { 
						IndexMin = ix1;
						xMin = x[ix1];
					}
				}
				return IndexMin;
			}
		}

		/// <summary>
		/// Range of the absolute values, found with the same NaN-skipping scan.
		/// </summary>
		public static IRangeScalar ToRangeAbs(this double[] x) {
			return ToRange(x, Math.Abs);
		}

		/// <summary>
		/// True as soon as any entry is NaN; an empty array gives false.
		/// </summary>
		public static bool IsNaN(this double[] x) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (double.IsNaN(x[ix]))
					return true;
			}
			return false;
		}

		public static bool IsInfiniteOrNaN(this double[] x) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (double.IsNaN(x[ix]) || double.IsInfinity(x[ix]))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Non-strict test: equal neighbours are allowed, and arrays with fewer than two elements
		/// count as ascending.
		/// </summary>
		public static bool IsAscending(this double[] Vec) {
			for (int ix = 1; ix < Vec.Length; ix++) {
				if (Vec[ix] < Vec[ix-1])
					return false;
			}
			return true;
		}

		/// <summary>
		/// With Strictly set, equal neighbours fail the test.
		/// </summary>
		public static bool IsAscending(this double[] Vec, bool Strictly) {
			if (!Strictly)
				return IsAscending(Vec);
			else {
				for (int ix = 1; ix < Vec.Length; ix++) {
					if (Vec[ix] <= Vec[ix-1])
						return false;
				}
				return true;
			}
		}

		public static bool IsDescending(this double[] Vec) {
			for (int ix = 1; ix < Vec.Length; ix++) {
				if (Vec[ix] > Vec[ix-1])
					return false;
			}
			return true;
		}

		public static bool IsDescending(this double[] Vec, bool Strictly) {
			if (!Strictly)
				return IsDescending(Vec);
			else {
				for (int ix = 1; ix < Vec.Length; ix++) {
					if (Vec[ix] >= Vec[ix-1])
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Binary search on an ascending array for the last index whose value is &lt;= Val. A Val
		/// below Vec[0] gives -1 and a Val above the last value gives Length - 1. An empty array
		/// throws at Vec[0].
		/// </summary>
		public static int IndexLowerEqual(this double[] Vec, double Val) {
			int istart, iend, imid, pos;
			if (Val < Vec[0])
				pos = -1;
			else if (Val > Vec[Vec.Length-1] || Vec.Length < 2)
				pos = Vec.Length - 1;
			else {
				istart = 0;
				iend = Vec.Length - 1;
				// The loop keeps Vec[istart] <= Val and stops when the bracket is one wide.
				// Example: {0, 10, 20, 30} with Val 15 moves istart to 1, then iend to 2, and
				// returns 1. A Val equal to the last element ends at Length - 2.
				while (true) {
					imid = (istart + iend) / 2;
					if (Vec[imid] <= Val) istart = imid;
					else iend = imid;
					if (istart + 1 >= iend) {
						pos = istart;
						break;
					}
				}
			}
			return pos;
		}

		/// <summary>
		/// With LimitIndices the result is clamped to [0, Length - 2]: 0 below the array and Length
		/// - 2 above it. A Length-1 array then yields -1.
		/// </summary>
		public static int IndexLowerEqual(this double[] Vec, double Val, bool LimitIndices) {
			int istart, iend, imid, pos;
			if (Val < Vec[0])
				pos = LimitIndices ? 0 : -1;
			else if (Vec.Length < 2 || Val > Vec[Vec.Length-1])
				pos = Vec.Length - (LimitIndices ? 2 : 1);
			else {
				istart = 0;
				iend = Vec.Length - 1;
				while (true) {
					imid = (istart + iend) / 2;
					if (Vec[imid] <= Val) istart = imid;
					else iend = imid;
					if (istart + 1 >= iend) {
						pos = istart;
						break;
					}
				}
			}
			return pos;
		}

		/// <summary>
		/// Mean over the window [Index - LengthBefore, Index + LengthAfter], clamped to the array,
		/// with negative lengths treated as 0. Example: with 10 elements, Index 1, LengthBefore 3
		/// and LengthAfter 2 give from 0 and to 3, dividing by 4.
		/// </summary>
		public static double Average(this double[] ValArr, int Index, int LengthBefore, int LengthAfter) {
			if (ValArr == null)
				return double.NaN;
			else {
				if (LengthBefore < 0) LengthBefore = 0;
				if (LengthAfter < 0) LengthAfter = 0;
				int from = (Index > LengthBefore) ? (Index - LengthBefore) : 0;
				int to = ((Index + LengthAfter) < ValArr.Length) ? (Index + LengthAfter) : (ValArr.Length - 1);
				double ave = 0;
				for (int ix = from; ix <= to; ix++)
					ave = ave + ValArr[ix];
				// An empty array gives to = -1 and from = 0, so the result is 0/0 = NaN.
				return ave / ((double)(to - from) + 1);
			}
		}

		public static double Average(this double[] ValArr) {
			// Index 0 with LengthAfter equal to the length covers the whole array after clamping.
			return Average(ValArr, 0, 0, ValArr.LengthSafe());
		}

		/// <summary>
		/// Same window rules as Average, but it sums magnitudes.
		/// </summary>
		public static double AverageAbs(this double[] ValArr, int Index, int LengthBefore, int LengthAfter) {
			if (ValArr == null)
				return double.NaN;
			else {
				if (LengthBefore < 0) LengthBefore = 0;
				if (LengthAfter < 0) LengthAfter = 0;
				int from = (Index > LengthBefore) ? (Index - LengthBefore) : 0;
				int to = ((Index + LengthAfter) < ValArr.Length) ? (Index + LengthAfter) : (ValArr.Length - 1);
				double avg = 0;
				for (int ix = from; ix <= to; ix++)
					avg = avg + Math.Abs(ValArr[ix]);
				return avg / ((double)(to - from) + 1);
			}
		}

		public static double AverageAbs(this double[] ValArr) {
			return AverageAbs(ValArr, 0, 0, ValArr.LengthSafe());
		}

		/// <summary>
		/// Multiplies the windowed values and takes the n-th root of the product's magnitude.
		/// Example: {2, 8} gives sqrt(16) = 4. A zero anywhere in the window gives 0.
		/// </summary>
		public static double AverageGeometric(this double[] ValArr, int Index, int LengthBefore, int LengthAfter) {
			if (ValArr == null)
				return double.NaN;
			else {
				if (LengthBefore < 0) LengthBefore = 0;
				if (LengthAfter < 0) LengthAfter = 0;
				int from = (Index > LengthBefore) ? (Index - LengthBefore) : 0;
				int to = ((Index + LengthAfter) < ValArr.Length) ? (Index + LengthAfter) : (ValArr.Length - 1);
				double avg = 1;
				for (int ix = from; ix <= to; ix++)
					avg *= ValArr[ix];
				return Math.Pow(Math.Abs(avg), 1 / (((double)(to - from) + 1)));
			}
		}

		public static double AverageGeometric(this double[] ValArr) {
			return AverageGeometric(ValArr, 0, 0, ValArr.LengthSafe());
		}

		/// <summary>
		/// Minimum or maximum over the same clamped window as Average. It reads ValArr[from] before
		/// the loop, so an empty array throws.
		/// </summary>
		public static double Extreme(this double[] ValArr, bool ExtremeIsMinimum, int Index, int LengthBefore, int LengthAfter) {
			if (ValArr == null)
				return double.NaN;
			else {
				if (LengthBefore < 0) LengthBefore = 0;
				if (LengthAfter < 0) LengthAfter = 0;
				int from = (Index > LengthBefore) ? (Index - LengthBefore) : 0;
				int to = ((Index + LengthAfter) < ValArr.Length) ? (Index + LengthAfter) : (ValArr.Length - 1);
				double ext = ValArr[from];
				if (ExtremeIsMinimum) {
					for (int ix = from + 1; ix <= to; ix++)
						ext = Math.Min(ext, ValArr[ix]);
				}
				else {
					for (int ix = from + 1; ix <= to; ix++)
						ext = Math.Max(ext, ValArr[ix]);
				}
				return ext;
			}
		}

		public static double Extreme(this double[] ValArr, bool ExtremeIsMinimum) {
			return Extreme(ValArr, ExtremeIsMinimum, 0, 0, ValArr.LengthSafe());
		}

		/// <summary>
		/// Euclidean length: the square root of the sum of squares.
		/// </summary>
		public static double NormSqrt(this double[] ValArr) {
			if (ValArr == null)
				return double.NaN;
			else {
				double d = 0;
				for (int ix = 0; ix < ValArr.Length; ix++)
					d += ValArr[ix] * ValArr[ix];
				return Math.Sqrt(d);
			}
		}

		/// <summary>
		/// Largest magnitude. Because d starts at 0, an empty array gives 0.
		/// </summary>
		public static double NormAbsMax(this double[] ValArr) {
			if (ValArr == null)
				return double.NaN;
			else {
				double d = 0;
				for (int ix = 0; ix < ValArr.Length; ix++)
					d = Math.Max(d, Math.Abs(ValArr[ix]));
				return d;
			}
		}

		/// <summary>
		/// Narrows each value to float.
		/// </summary>
		public static float[] ToFloat(this double[] Vec) {
			// A null input passes through as null.
			if (Vec == null)
				return null;
			else {
				float[] Vec1 = new float[Vec.Length];
				for (int ix = 0; ix < Vec.Length; ix++)
					Vec1[ix] = Vec[ix].ToFloat();
				return Vec1;
			}
		}

	#endregion

	#region jagged

		/// <summary>
		/// Span of fct over every element of a jagged array, skipping NaN values and results. A
		/// null fct is replaced by the identity.
		/// </summary>
		public static IRangeScalar ToRange(this double[][] x, Func<double, double> fct) {
			if (x.LengthSafe() == 0)
				return RangeScalar.Null;
			else {
				if (fct == null)
					fct = dx => dx;
				// The seeds are ±0.99*double.MaxValue, not the real extremes. If every value is
				// NaN, the result keeps min = +0.99*MaxValue above max = -0.99*MaxValue, and
				// IsFinite rejects that range.
				double max = - double.MaxValue * 0.99;
				double min = -max;
				double fx;
				double[] x1; 
				for(int ix = 0; ix < x.Length; ix++) {
					x1 = 	x[ix];
					for (int ix1 = 0; ix1 < x1.Length; ix1++) { 
						if (!double.IsNaN(x1[ix1]) && !double.IsNaN(fx = fct(x1[ix1]))) {
							if (fx < min) min = fx;
							if (fx > max) max = fx;
						}
					}
				}
				return new RangeScalar(min, max);
			}
		}

		/// <summary>
		/// Same scan as the overload above without a mapping function, comparing raw values.
		/// </summary>
		public static IRangeScalar ToRange(this double[][] x) {
			if (x.LengthSafe() == 0)
				return RangeScalar.Null;
			else {
				double max = - double.MaxValue * 0.99;
				double min = -max;
				double fx;
				double[] x1; 
				for(int ix = 0; ix < x.Length; ix++) {
					x1 = 	x[ix];
					for (int ix1 = 0; ix1 < x1.Length; ix1++) { 
						if (!double.IsNaN(fx = x1[ix1])) {
							if (fx < min) min = fx;
							if (fx > max) max = fx;
						}
					}
				}
				return new RangeScalar(min, max);
			}
		}

		/// <summary>
		/// Mean of all elements across rows of any length, counted in a long. With no elements the
		/// result is 0/0 = NaN, and a null row throws.
		/// </summary>
		public static double Average(this double[][] x) {
			double acc = 0;
			long count = 0;
			double[] x1;
			for(int ix = 0; ix < x.Length; ix++) {
				x1 = 	x[ix];
				count += x1.Length;
				for (int ix1 = 0; ix1 < x1.Length; ix1++) 
					acc += x1[ix1];
			}
			return acc / count;
		}

		/// <summary>
		/// Mean magnitude across all rows, with the same counting as Average.
		/// </summary>
		public static double AverageAbs(this double[][] x) {
			double acc = 0;
			long count = 0;
			double[] x1;
			for(int ix = 0; ix < x.Length; ix++) {
				x1 = 	x[ix];
				count += x1.Length;
				for (int ix1 = 0; ix1 < x1.Length; ix1++) 
					acc += Math.Abs(x1[ix1]);
			}
			return acc / count;
		}

		public static double[][] Scale(this double[][] x, double factor) {
			return Scale(x, 0, factor);
		}

		/// <summary>
		/// Transforms every element in place as x*factor + summand and returns the same jagged
		/// array.
		/// </summary>
		public static double[][] Scale(this double[][] x, double summand, double factor) {
			double[] x1;
			for (int ix = 0; ix < x.Length; ix++) {
				x1 = x[ix];	
				for (int ix1 = 0; ix1 < x1.Length; ix1++)
					x1[ix1] = (x1[ix1] * factor) + summand;
			}
			return x;
		}

		public static double[][] ScaleTo01(this double[][] x, IRangeScalar Range) {
			return Scale(x, -Range.Min / Range.Width, 1 / Range.Width);
		}

		public static double[][] ScaleFrom01(this double[][] x, IRangeScalar Range) {
			return Scale(x, Range.Min, Range.Width);
		}

	#endregion

	#region two dimensional

		/// <summary>
		/// Matrix-vector product. The result length is the row count, and the vector length must
		/// equal the column count. The fresh result array starts at zero, so the += accumulation is
		/// exact.
		/// </summary>
		public static double[] Multiply(this double[,] Matrix, double[] Vector) {
			double[] tmp = new double[Matrix.GetLength(0)];
			if (Matrix.GetLength(1) != Vector.Length)
				throw new Exception("double[].Multiply: Matrix ["  + Matrix.GetLength(0).ToString() + "," + Matrix.GetLength(1).ToString() + "], vector [" + Vector.Length + "] size mismatch, expected vector length is "
					+ Matrix.GetLength(1).ToString() + ".");
			for (int i1 = 0; i1 < tmp.Length; i1++)
				for (int i2 = 0; i2 < Vector.Length; i2++) {
					tmp[i1] += Matrix[i1, i2] * Vector[i2];
				}
			return tmp;
		}

		/// <summary>
		/// Standard matrix product into a new Matrix1.rows × Matrix2.cols array. The inner
		/// dimensions must agree.
		/// </summary>
		public static double[,] Multiply(this double[,] Matrix1, double[,] Matrix2) {
			if (Matrix1.GetLength(1) != Matrix2.GetLength(0))
				throw new Exception("double[,].Multiply: Matrix1 [" + Matrix1.GetLength(0).ToString() + "," + Matrix1.GetLength(1).ToString() 
					+ "], Matrix2 [" + Matrix2.GetLength(0).ToString() + "," + Matrix2.GetLength(1).ToString() + "] size mismatch.");
		
			int length = Matrix1.GetLength(1);
			double[,] tmp = new double[Matrix1.GetLength(0), Matrix2.GetLength(1)];
			for (int i1 = 0; i1 < tmp.GetLength(0); i1++)
				for (int i2 = 0; i2 < tmp.GetLength(1); i2++) 
					for (int ix = 0; ix < length; ix++)
						tmp[i1, i2] += Matrix1[i1, ix] * Matrix2[ix, i2];
			return tmp;
		}

		/// <summary>
		/// Element-wise sum into a new array; both matrices are left unchanged.
		/// </summary>
		public static double[,] Add(this double[,] Matrix1, double[,] Matrix2) {
			if (Matrix1.GetLength(0) != Matrix2.GetLength(0) || Matrix1.GetLength(1) != Matrix2.GetLength(1))
				throw new Exception("double[,].Add: Matrix1 [" + Matrix1.GetLength(0).ToString() + "," + Matrix1.GetLength(1).ToString() 
					+ "], Matrix2 [" + Matrix2.GetLength(0).ToString() + "," + Matrix2.GetLength(1).ToString() + "] size mismatch.");
		
			int length0 = Matrix1.GetLength(0);
			int length1 = Matrix1.GetLength(1);
			double[,] tmp = new double[length0, length1];
			for (int i1 = 0; i1 < length0; i1++)
				for (int i2 = 0; i2 < length1; i2++) 
					tmp[i1, i2] += Matrix1[i1, i2] + Matrix2[i1, i2];
			return tmp;
		}

		/// <summary>
		/// New array holding Const + Factor1*M1 + Factor2*M2 for each element.
		/// </summary>
		public static double[,] Add(this double[,] Matrix1, double Factor1, double[,] Matrix2, double Factor2, double Const) {
			if (Matrix1.GetLength(0) != Matrix2.GetLength(0) || Matrix1.GetLength(1) != Matrix2.GetLength(1))
				throw new Exception("double[,].Add: Matrix1 [" + Matrix1.GetLength(0).ToString() + "," + Matrix1.GetLength(1).ToString() 
					+ "], Matrix2 [" + Matrix2.GetLength(0).ToString() + "," + Matrix2.GetLength(1).ToString() + "] size mismatch.");
		
			int length0 = Matrix1.GetLength(0);
			int length1 = Matrix1.GetLength(1);
			double[,] tmp = new double[length0, length1];
			for (int i1 = 0; i1 < length0; i1++)
				for (int i2 = 0; i2 < length1; i2++) 
					tmp[i1, i2] += Const + Factor1 * Matrix1[i1, i2] + Factor2 * Matrix2[i1, i2];
			return tmp;
		}

		/// <summary>
		/// Same combination as Add, but written into Matrix1 in place and returned.
		/// </summary>
		public static double[,] AddThis(this double[,] Matrix1, double Factor1, double[,] Matrix2, double Factor2, double Const) {
			if (Matrix1.GetLength(0) != Matrix2.GetLength(0) || Matrix1.GetLength(1) != Matrix2.GetLength(1))
				throw new Exception("double[,].Add: Matrix1 [" + Matrix1.GetLength(0).ToString() + "," + Matrix1.GetLength(1).ToString() 
					+ "], Matrix2 [" + Matrix2.GetLength(0).ToString() + "," + Matrix2.GetLength(1).ToString() + "] size mismatch.");
		
			int length0 = Matrix1.GetLength(0);
			int length1 = Matrix1.GetLength(1);
			for (int i1 = 0; i1 < length0; i1++)
				for (int i2 = 0; i2 < length1; i2++) 
					Matrix1[i1, i2] = Const + Factor1 * Matrix1[i1, i2] + Factor2 * Matrix2[i1, i2];
			return Matrix1;
		}

		/// <summary>
		/// Returns a scaled copy whose elements sum to SumTo. A zero element sum makes the factor
		/// infinite or NaN, and that carries into every element.
		/// </summary>
		public static double[,] Normalize(this double[,] Matrix, double SumTo) {
			if (Matrix == null)
				return null;
			else {
				int n = Matrix.GetLength(0);
				int m = Matrix.GetLength(1);
				double[,] tmp = new double[n, m];

				double sum = 0;
				for (int i = 0; i < n; i++) {
					for (int j = 0; j < m; j++) {
						sum += Matrix[i, j];
					}
				}

				double factor = SumTo / sum;
				for (int i = 0; i < n; i++) {
					for (int j = 0; j < m; j++) {
						tmp[i, j] = factor * Matrix[i, j];
					}
				}
				return tmp;
			}
		}

		/// <summary>
		/// Scaled copy; the input matrix is untouched.
		/// </summary>
		public static double[,] Multiply(this double[,] Matrix, double Factor) {
			if (Matrix == null)
				return null;
			else {
				int n = Matrix.GetLength(0);
				int m = Matrix.GetLength(1);
				double[,] tmp = new double[n, m];

				for (int i = 0; i < n; i++) {
					for (int j = 0; j < m; j++) {
						tmp[i, j] = Factor * Matrix[i, j];
					}
				}
				return tmp;
			}
		}

		/// <summary>
		/// Scales in place and returns the same matrix.
		/// </summary>
		public static double[,] MultiplyThis(this double[,] Matrix, double Factor) {
			if (Matrix == null)
				return null;
			else {
				int n = Matrix.GetLength(0);
				int m = Matrix.GetLength(1);

				for (int i = 0; i < n; i++) {
					for (int j = 0; j < m; j++) {
						Matrix[i, j] = Factor * Matrix[i, j];
					}
				}
				return Matrix;
			}
		}

	#endregion

	#endregion

	#region float extensions

	#region Scalar

		public static bool IsFinite(this float f) {
			return (!float.IsNaN(f) && !float.IsInfinity(f));
		}

	#endregion

	#region vectors

		/// <summary>
		/// An empty or null array gives NaN. Math.Min on floats returns NaN if any element is NaN.
		/// </summary>
		public static float Min(this float[] Vec) {
			if (Vec == null || Vec.Length == 0)
				return float.NaN;
			else {
				float ret = Vec[0];
				for (int ix = 1; ix < Vec.Length; ix++) 
					ret = Math.Min(ret, Vec[ix]);
				return ret;
			}
		}

		public static float Max(this float[] Vec) {
			if (Vec == null || Vec.Length == 0)
				return float.NaN;
			else {
				float ret = Vec[0];
				for (int ix = 1; ix < Vec.Length; ix++) 
					ret = Math.Max(ret, Vec[ix]);
				return ret;
			}
		}

		/// <summary>
		/// Single pass for both extremes; null or empty input sets both to NaN.
		/// </summary>
		public static void MinMax(this float[] Vec, out float min, out float max) {
			if (Vec == null || Vec.Length == 0) {
				min = float.NaN;
				max = float.NaN;
			}
			else {
				min = Vec[0];
				max = Vec[0];
				for (int ix = 1; ix < Vec.Length; ix++) {
					if (Vec[ix] < min) min = Vec[ix];
					else if (Vec[ix] > max) max = Vec[ix];
				}
			}
		}

		/// <summary>
		/// Same scan as MinMax, packaged as a range; an empty array gives a NaN range.
		/// </summary>
		public static RangeScalar<float> Range(this float[] Vec) {
			if (Vec == null || Vec.Length == 0)
				return new RangeScalar<float>(float.NaN, float.NaN);
			else {
				float min = Vec[0];
				float max = Vec[0];
				for (int ix = 1; ix < Vec.Length; ix++) {
					if (Vec[ix] < min) min = Vec[ix];
					else if (Vec[ix] > max) max = Vec[ix];
				}
				return new RangeScalar<float>(min, max);
			}
		}

		/// <summary>
		/// Shifts in place; compare Sum, which returns a new array.
		/// </summary>
		public static float[] Add(this float[] x, float summand) {
			for (int ix = 0; ix < x.Length; ix++)
				x[ix] += summand;
			return x;
		}

		public static float[] Sum(this float[] x, float summand) {
			float[] x1 = new float[x.Length];
			for (int ix = 0; ix < x.Length; ix++)
				x1[ix] = x[ix] + summand;
			return x1;
		}

		/// <summary>
		/// The result has the longer length. The overlapping part is summed and the tail is copied
		/// from the longer input. Example: {1, 2, 3} with {10} gives {11, 2, 3}.
		/// </summary>
		public static float[] Sum(this float[] x, float[] y) {
			int xyLength = Math.Min(x.LengthSafe(), y.LengthSafe());
			int zLength = Math.Max(x.LengthSafe(), y.LengthSafe());
			float[] z = new float[zLength];
			for (int ix = 0; ix < xyLength; ix++)
				z[ix] = x[ix] + y[ix];
			if (x.LengthSafe() > xyLength) { 
				for (int ix = xyLength; ix < zLength; ix++)
					z[ix] = x[ix];
			}
			if (y.LengthSafe() > xyLength) { 
				for (int ix = xyLength; ix < zLength; ix++)
					z[ix] = y[ix];
			}
			return z;
		}

		public static double[] ToDouble(this float[] Vec) {
			if (Vec == null)
				return null;
			else {
				double[] Vec1 = new double[Vec.Length];
				for (int ix = 0; ix < Vec.Length; ix++)
					Vec1[ix] = Vec[ix];
				return Vec1;
			}
		}

		/// <summary>
		/// Element-wise comparisons walk only x.Length, so y must be at least as long. An empty x
		/// satisfies all four tests.
		/// </summary>
		public static bool IsGT(this float[] x, float[] y) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (x[ix] <= y[ix])
					return false; 
			}
			return true;
		}

		public static bool IsGE(this float[] x, float[] y) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (x[ix] < y[ix])
					return false; 
			}
			return true;
		}

		public static bool IsLE(this float[] x, float[] y) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (x[ix] > y[ix])
					return false; 
			}
			return true;
		}

		public static bool IsLT(this float[] x, float[] y) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (x[ix] >= y[ix])
					return false; 
			}
			return true;
		}

	#endregion

	#region two dimensional

		/// <summary>
		/// Float counterpart of the double Normalize: it returns a scaled copy summing to SumTo.
		/// </summary>
		public static float[,] Normalize(this float[,] Matrix, float SumTo) {
			if (Matrix == null)
				return null;
			else {
				int n = Matrix.GetLength(0);
				int m = Matrix.GetLength(1);
				float[,] tmp = new float[n, m];

				float sum = 0;
				for (int i = 0; i < n; i++) {
					for (int j = 0; j < m; j++) {
						sum += Matrix[i, j];
					}
				}

				float factor = SumTo / sum;
				for (int i = 0; i < n; i++) {
					for (int j = 0; j < m; j++) {
						tmp[i, j] = factor * Matrix[i, j];
					}
				}
				return tmp;
			}
		}

	#endregion

	#endregion

	#region integer extensions

	#region vectors

		/// <summary>
		/// Each factor is cast to long before multiplying, so a single product cannot overflow int.
		/// </summary>
		public static long Scalar(this int[] Vec1, int[] Vec2) {
			if (Vec1.Length != Vec2.Length)
				throw new Exception("int[].Scalar: Array size mismatch,"
					+" Vec1.Length = " + Vec1.Length.ToString() + ", Vec2.Length = " + Vec2.Length.ToString() + ".");

			int index = Vec1.Length;
			long d = 0;
			for (int ix = 0; ix < index; ix++)
				d += (long)Vec1[ix] * Vec2[ix];
			return d;
		}

		public static long Scalar(this int[] Vec1, int Vec1Start, int Vec1Step, int[] Vec2, int Vec2Start, int Vec2Step, int Length) {
			long d = 0;
			int ix1 = Vec1Start;
			int ix2 = Vec2Start;
			for (int ix = 0; ix < Length; ix++) { 
				d += Vec1[ix1] * Vec2[ix2];
				ix1 += Vec1Step;
				ix2 += Vec2Step;
			}
			return d;
		}

		/// <summary>
		/// Reads Vec[0] first, so an empty array throws.
		/// </summary>
		public static int Min(this int[] Vec) {
			int ret = Vec[0];
			for (int ix = 1; ix < Vec.Length; ix++) 
				ret = Math.Min(ret, Vec[ix]);
			return ret;
		}

		public static int Max(this int[] Vec) {
			int ret = Vec[0];
			for (int ix = 1; ix < Vec.Length; ix++) 
				ret = Math.Max(ret, Vec[ix]);
			return ret;
		}

		/// <summary>
		/// Both outputs come from one pass; an empty array throws at Vec[0].
		/// </summary>
		public static void MinMax(this int[] Vec, out int min, out int max) {
			min = Vec[0];
			max = Vec[0];
			for (int ix = 1; ix < Vec.Length; ix++) {
				if (Vec[ix] < min) min = Vec[ix];
				else if (Vec[ix] > max) max = Vec[ix];
			}
		}

		/// <summary>
		/// Unlike Min and Max, this returns (0, 0) for null or empty input instead of throwing.
		/// </summary>
		public static RangeScalar<int> Range(this int[] Vec) {
			if (Vec == null || Vec.Length == 0)
				return new RangeScalar<int>(0, 0);
			else {
				int min = Vec[0];
				int max = Vec[0];
				for (int ix = 1; ix < Vec.Length; ix++) {
					if (Vec[ix] < min) min = Vec[ix];
					else if (Vec[ix] > max) max = Vec[ix];
				}
				return new RangeScalar<int>(min, max);
			}
		}

		public static bool IsAscending(this int[] Vec) {
			for (int ix = 1; ix < Vec.Length; ix++) {
				if (Vec[ix] < Vec[ix-1])
					return false;
			}
			return true;
		}

		public static bool IsDescending(this int[] Vec) {
			for (int ix = 1; ix < Vec.Length; ix++) {
				if (Vec[ix] > Vec[ix-1])
					return false;
			}
			return true;
		}

		/// <summary>
		/// Integer form of the binary search above, with the same -1 and Length - 1 boundary
		/// results.
		/// </summary>
		public static int IndexLowerEqual(this int[] Vec, int Val) {
			int istart, iend, imid, pos;
			if (Val < Vec[0])
				pos = -1;
			else if (Val > Vec[Vec.Length-1] || Vec.Length < 2)
				pos = Vec.Length - 1;
			else {
				istart = 0;
				iend = Vec.Length - 1;
				while (true) {
					imid = (istart + iend) / 2;
					if (Vec[imid] <= Val) istart = imid;
					else iend = imid;
					if (istart + 1 >= iend) {
						pos = istart;
						break;
					}
				}
			}
			return pos;
		}

		public static bool IsGT(this int[] x, int[] y) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (x[ix] <= y[ix])
					return false; 
			}
			return true;
		}

		public static bool IsGE(this int[] x, int[] y) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (x[ix] < y[ix])
					return false; 
			}
			return true;
		}

		public static bool IsLE(this int[] x, int[] y) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (x[ix] > y[ix])
					return false; 
			}
			return true;
		}

		public static bool IsLT(this int[] x, int[] y) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (x[ix] >= y[ix])
					return false; 
			}
			return true;
		}

		/// <summary>
		/// Only x is taken as an absolute value; y is compared as given.
		/// </summary>
		public static bool IsAbsGT(this int[] x, int[] y) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (Math.Abs(x[ix]) <= y[ix])
					return false; 
			}
			return true;
		}

		public static bool IsAbsGE(this int[] x, int[] y) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (Math.Abs(x[ix]) < y[ix])
					return false; 
			}
			return true;
		}

		public static bool IsAbsLE(this int[] x, int[] y) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (Math.Abs(x[ix]) > y[ix])
					return false; 
			}
			return true;
		}

		public static bool IsAbsLT(this int[] x, int[] y) {
			for (int ix = 0; ix < x.Length; ix++) { 
				if (Math.Abs(x[ix]) >= y[ix])
					return false; 
			}
			return true;
		}

	#endregion

	#region two dimensional

		public static long Sum(this int[,] M) { 
			int Len0 = M.GetLength(0);
			int Len1 = M.GetLength(1);
			long sum = 0;
			for (int ix0 = 0; ix0 < Len0; ix0++)
				for (int ix1 = 0; ix1 < Len1; ix1++)
					sum += M[ix0, ix1];
			return sum;
		}

		/// <summary>
		/// Sums a strided sub-grid. NumOfRows rows start at MatRowStart and step by MatRowStep; in
		/// each row, NumOfRowPos positions start at MatRowPosStart and step by MatRowPosStep.
		/// </summary>
		public static long Sum(this int[,] M, int MatRowStart, int MatRowStep, int MatRowPosStart, int MatRowPosStep, int NumOfRows, int NumOfRowPos) { 
			int ref0 = MatRowStart;
			int ref1;
			long sum = 0;
			for (int ix0 = 0; ix0 < NumOfRows; ix0++) {
				ref1 = MatRowPosStart;
				for (int ix1 = 0; ix1 < NumOfRowPos; ix1++) { 
					sum += M[ref0, ref1];
					ref1 += MatRowPosStep;
				}
				ref0 += MatRowStep;
			}
			return sum;
		}

		public static long SumAbs(this int[,] M) { 
			int Len0 = M.GetLength(0);
			int Len1 = M.GetLength(1);
			long sum = 0;
			for (int ix0 = 0; ix0 < Len0; ix0++)
				for (int ix1 = 0; ix1 < Len1; ix1++)
					sum += Math.Abs(M[ix0, ix1]);
			return sum;
		}
		/// <summary>
		/// Accumulates in float, which loses exactness once the sum passes the range where float
		/// holds integers exactly.
		/// </summary>
		public static float SumFAbs(this int[,] M) { 
			int Len0 = M.GetLength(0);
			int Len1 = M.GetLength(1);
			float sum = 0;
			for (int ix0 = 0; ix0 < Len0; ix0++)
				for (int ix1 = 0; ix1 < Len1; ix1++)
					sum += Math.Abs((float)M[ix0, ix1]);
			return sum;
		}

		public static long SumAbs(this int[,] M, int MatRowStart, int MatRowStep, int MatRowPosStart, int MatRowPosStep, int NumOfRows, int NumOfRowPos) { 
			int ref0 = MatRowStart;
			int ref1;
			long sum = 0;
			for (int ix0 = 0; ix0 < NumOfRows; ix0++) {
				ref1 = MatRowPosStart;
				for (int ix1 = 0; ix1 < NumOfRowPos; ix1++) { 
					sum += Math.Abs(M[ref0, ref1]);
					ref1 += MatRowPosStep;
				}
				ref0 += MatRowStep;
			}
			return sum;
		}

		/// <summary>
		/// Frobenius inner product: the sum of element-wise products of two matrices with equal
		/// shape.
		/// </summary>
		public static long Scalar(this int[,] Mat1, int[,] Mat2) { 
			int Len0 = Mat1.GetLength(0);
			int Len1 = Mat1.GetLength(1);
			if (Len0 != Mat2.GetLength(0) || Len1 != Mat2.GetLength(1))
				throw new Exception("int[,].Scalar: Array size mismatch,"
					+" Mat1.Dim = {" + Mat1.GetLength(0).ToString() + ", " + Mat1.GetLength(1).ToString() + "}, Mat2.Dim = {" 
					+ Mat2.GetLength(0).ToString() + ", " + Mat2.GetLength(1).ToString() + "}.");
		
			long sum = 0;
			for (int ix0 = 0; ix0 < Len0; ix0++)
				for (int ix1 = 0; ix1 < Len1; ix1++)
					sum += Mat1[ix0, ix1] * Mat2[ix0, ix1];
			return sum;
		}

		/// <summary>
		/// Only the row count of the jagged matrix is checked. Each jagged row must hold at least
		/// Len1 entries, or indexing throws.
		/// </summary>
		public static long Scalar(this int[,] Mat1, int[][] Mat2) { 
			int Len0 = Mat1.GetLength(0);
			int Len1 = Mat1.GetLength(1);
			if (Len0 != Mat2.Length)
				throw new Exception("int[,].Scalar: Array size mismatch,"
					+" Mat1.Dim = {" + Mat1.GetLength(0).ToString() + ", " + Mat1.GetLength(1).ToString() + "}, Mat2.Dim = {" 
					+ Mat2.Length.ToString() + ", [] }.");
		
			long sum = 0;
			for (int ix0 = 0; ix0 < Len0; ix0++)
				for (int ix1 = 0; ix1 < Len1; ix1++)
					sum += Mat1[ix0, ix1] * Mat2[ix0][ix1];
			return sum;
		}

		/// <summary>
		/// Strided inner product. The same NumOfRows × NumOfRowPos grid is walked in both matrices,
		/// each with its own start and step.
		/// </summary>
		public static long Scalar(this int[,] Mat1, int Mat1RowStart, int Mat1RowStep, int Mat1RowPosStart, int Mat1RowPosStep, int[,] Mat2, int Mat2RowStart, int Mat2RowStep, int Mat2RowPosStart, int Mat2RowPosStep, int NumOfRows, int NumOfRowPos) { 
			long sum = 0;
			int ref0 = Mat1RowStart;
			int ref1;
			int refX = Mat2RowStart;
			int refY;
			for (int ix0 = 0; ix0 < NumOfRows; ix0++) {
				ref1 = Mat1RowPosStart;
				refY = Mat2RowPosStart;
				for (int ix1 = 0; ix1 < NumOfRowPos; ix1++) { 
					sum += Mat1[ref0, ref1] * Mat2[refX, refY];
					ref1 += Mat1RowPosStep;
					refY += Mat2RowPosStep;
				}
				ref0 += Mat1RowStep;
				refX += Mat2RowStep;
			}
			return sum;
		}

		public static long Scalar(this int[,] Mat1, int Mat1RowStart, int Mat1RowStep, int Mat1RowPosStart, int Mat1RowPosStep, int[][] Mat2, int Mat2RowStart, int Mat2RowStep, int Mat2RowPosStart, int Mat2RowPosStep, int NumOfRows, int NumOfRowPos) { 
			long sum = 0;
			int ref0 = Mat1RowStart;
			int ref1;
			int refX = Mat2RowStart;
			int refY;
			for (int ix0 = 0; ix0 < NumOfRows; ix0++) {
				ref1 = Mat1RowPosStart;
				refY = Mat2RowPosStart;
				for (int ix1 = 0; ix1 < NumOfRowPos; ix1++) { 
					sum += Mat1[ref0, ref1] * Mat2[refX][refY];
					ref1 += Mat1RowPosStep;
					refY += Mat2RowPosStep;
				}
				ref0 += Mat1RowStep;
				refX += Mat2RowStep;
			}
			return sum;
		}

		/// <summary>
		/// All of Mat1 is laid over a strided window of Mat2 that starts at (Mat2RowStart,
		/// Mat2RowPosStart).
		/// </summary>
		public static long Scalar(this int[,] Mat1, int[,] Mat2, int Mat2RowStart, int Mat2RowStep, int Mat2RowPosStart, int Mat2RowPosStep) { 
			int Len0 = Mat1.GetLength(0);
			int Len1 = Mat1.GetLength(1);
			long sum = 0;
			int refX = Mat2RowStart;
			int refY;
			for (int ix0 = 0; ix0 < Len0; ix0++) {
				refY = Mat2RowPosStart;
				for (int ix1 = 0; ix1 < Len1; ix1++) { 
					sum += Mat1[ix0, ix1] * Mat2[refX, refY];
					refY += Mat2RowPosStep;
				}
				refX += Mat2RowStep;
			}
			return sum;
		}

		public static long Scalar(this int[,] Mat1, int[][] Mat2, int Mat2RowStart, int Mat2RowStep, int Mat2RowPosStart, int Mat2RowPosStep) { 
			int Len0 = Mat1.GetLength(0);
			int Len1 = Mat1.GetLength(1);
			long sum = 0;
			int refX = Mat2RowStart;
			int refY;
			for (int ix0 = 0; ix0 < Len0; ix0++) {
				refY = Mat2RowPosStart;
				for (int ix1 = 0; ix1 < Len1; ix1++) { 
					sum += Mat1[ix0, ix1] * Mat2[refX][refY];
					refY += Mat2RowPosStep;
				}
				refX += Mat2RowStep;
			}
			return sum;
		}

		/// <summary>
		/// The window is centred: each axis covers 2*Each + 1 positions, starting Step*Each before
		/// the centre. Example: centre 5, step 1 and NumOfRowsEach 2 walk rows 3 to 7.
		/// </summary>
		public static long ScalarSymetric(this int[,] Mat1, int Mat1RowCenter, int Mat1RowStep, int Mat1RowPosMiddle, int Mat1RowPosStep, int[,] Mat2, int Mat2RowCenter, int Mat2RowStep, int Mat2RowPosMiddle, int Mat2RowPosStep, int NumOfRowsEach, int NumOfRowPosEach) { 
			int Mat1RowStart = Mat1RowCenter - (Mat1RowStep * NumOfRowsEach);
			int Mat2RowStart = Mat2RowCenter - (Mat2RowStep * NumOfRowsEach);
			int Mat1RowPosStart = Mat1RowPosMiddle - (Mat1RowPosStep * NumOfRowPosEach); 
			int Mat2RowPosStart = Mat2RowPosMiddle - (Mat2RowPosStep * NumOfRowPosEach);
			int NumOfRows = 2 * NumOfRowsEach + 1;
			int NumOfRowPos = 2 * NumOfRowPosEach + 1;
			long sum = 0;
			int ref0 = Mat1RowStart;
			int ref1;
			int refX = Mat2RowStart;
			int refY;
			for (int ix0 = 0; ix0 < NumOfRows; ix0++) {
				ref1 = Mat1RowPosStart;
				refY = Mat2RowPosStart;
				for (int ix1 = 0; ix1 < NumOfRowPos; ix1++) { 
					sum += Mat1[ref0, ref1] * Mat2[refX, refY];
					ref1 += Mat1RowPosStep;
					refY += Mat2RowPosStep;
				}
				ref0 += Mat1RowStep;
				refX += Mat2RowStep;
			}
			return sum;
		}

		/// <summary>
		/// Same centred walk as above, reading Mat2 as a jagged array.
		/// </summary>
		public static long ScalarSymetric(this int[,] Mat1, int Mat1RowCenter, int Mat1RowStep, int Mat1RowPosMiddle, int Mat1RowPosStep, int[][] Mat2, int Mat2RowCenter, int Mat2RowStep, int Mat2RowPosMiddle, int Mat2RowPosStep, int NumOfRowsEach, int NumOfRowPosEach) { 
			int Mat1RowStart = Mat1RowCenter - (Mat1RowStep * NumOfRowsEach);
			int Mat2RowStart = Mat2RowCenter - (Mat2RowStep * NumOfRowsEach);
			int Mat1RowPosStart = Mat1RowPosMiddle - (Mat1RowPosStep * NumOfRowPosEach); 
			int Mat2RowPosStart = Mat2RowPosMiddle - (Mat2RowPosStep * NumOfRowPosEach);
			int NumOfRows = 2 * NumOfRowsEach + 1;
			int NumOfRowPos = 2 * NumOfRowPosEach + 1;
			long sum = 0;
			int ref0 = Mat1RowStart;
			int ref1;
			int refX = Mat2RowStart;
			int refY;
			for (int ix0 = 0; ix0 < NumOfRows; ix0++) {
				ref1 = Mat1RowPosStart;
				refY = Mat2RowPosStart;
				for (int ix1 = 0; ix1 < NumOfRowPos; ix1++) { 
					sum += Mat1[ref0, ref1] * Mat2[refX][refY];
					ref1 += Mat1RowPosStep;
					refY += Mat2RowPosStep;
				}
				ref0 += Mat1RowStep;
				refX += Mat2RowStep;
			}
			return sum;
		}

		/// <summary>
		/// The half-widths are derived from Mat1's shape as (Len - 1)/2, so an odd size is centred
		/// exactly. For Len0 = 4 the half-width is 1, and the rows run from centre - step to centre
		/// + 2*step.
		/// </summary>
		public static long ScalarSymetric(this int[,] Mat1, int[,] Mat2, int Mat2RowCenter, int Mat2RowStep, int Mat2RowPosMiddle, int Mat2RowPosStep) { 
			int Len0 = Mat1.GetLength(0);
			int Len1 = Mat1.GetLength(1);
			int Mat1RowsEach = (Len0 - 1) / 2;
			int Mat1RowPosEach = (Len1 - 1) / 2;
			int Mat2RowStart = Mat2RowCenter - (Mat2RowStep * Mat1RowsEach); 
			int Mat2RowPosStart = Mat2RowPosMiddle - (Mat2RowPosStep * Mat1RowPosEach);
			long sum = 0;
			int refX = Mat2RowStart;
			int refY;
			for (int ix0 = 0; ix0 < Len0; ix0++) {
				refY = Mat2RowPosStart;
				for (int ix1 = 0; ix1 < Len1; ix1++) { 
					sum += Mat1[ix0, ix1] * Mat2[refX, refY];
					refY += Mat2RowPosStep;
				}
				refX += Mat2RowStep;
			}
			return sum;
		}

		public static long ScalarSymetric(this int[,] Mat1, int[][] Mat2, int Mat2RowCenter, int Mat2RowStep, int Mat2RowPosMiddle, int Mat2RowPosStep) { 
			int Len0 = Mat1.GetLength(0);
			int Len1 = Mat1.GetLength(1);
			int Mat1RowsEach = (Len0 - 1) / 2;
			int Mat1RowPosEach = (Len1 - 1) / 2;
			int Mat2RowStart = Mat2RowCenter - (Mat2RowStep * Mat1RowsEach); 
			int Mat2RowPosStart = Mat2RowPosMiddle - (Mat2RowPosStep * Mat1RowPosEach);
			long sum = 0;
			int refX = Mat2RowStart;
			int refY;
			for (int ix0 = 0; ix0 < Len0; ix0++) {
				refY = Mat2RowPosStart;
				for (int ix1 = 0; ix1 < Len1; ix1++) { 
					sum += Mat1[ix0, ix1] * Mat2[refX][refY];
					refY += Mat2RowPosStep;
				}
				refX += Mat2RowStep;
			}
			return sum;
		}

	#endregion

	#region scalar

		/// <summary>
		/// Returns n! as a double. 0 and 1 both give 1, and results past 170! exceed double range
		/// and become infinity.
		/// </summary>
		public static double Factorial(this int n) {
			if (n < 0) 
				return double.NaN; //n must be non-negative
			else {
				double f = 1;
				for (int ix = 2; ix <= n; ix++)
					f *= ix;
				return f;
			}
		}

		/// <summary>
		/// Double factorial n!!: the product of every second integer down from n. Example: 7!! =
		/// 3*5*7 = 105, and 0 and 1 give 1.
		/// </summary>
		public static double Factorial2(this int n) {
			if (n < 0) 
				return double.NaN; //n must be non-negative
			else {
				double f = 1;
				if (n % 2 == 0) {
					for (int ix = 2; ix <= n; ix += 2)
						f *= ix;
				}
				else {
					for (int ix = 3; ix <= n; ix += 2)
						f *= ix;
				}
				return f;
			}
		}

		/// <summary>
		/// 1 + floor(log10 |n|): 999 gives 3 and 1000 gives 4. Math.Abs throws OverflowException
		/// for int.MinValue.
		/// </summary>
		public static int NumberOfDigits(this int n) {
			if (n == 0)
				return 1;
			else
				return 1 + (int)Math.Log10(Math.Abs(n));
		}

	#endregion

	#endregion

	#region IList extensions

		public static IRangeScalar ToRange(this List<double> x) {
			return ToRange(x, dx => dx);
		}

		/// <summary>
		/// List counterpart of the array ToRange. It skips NaN results of fct to seed min and max,
		/// then scans the rest; null or empty input gives RangeScalar.Null.
		/// </summary>
		public static IRangeScalar ToRange(this List<double> x, Func<double, double> fct) {
			if (x == null)
				return RangeScalar.Null;
			else if (x.Count == 0)
				return RangeScalar.Null;
			else { 
				int ix = 0;
				double d;
				while (double.IsNaN(d = fct(x[ix]))) {
					ix++;
					if (ix >= (x.Count - 1))
						break;
				}
				double min = d;
				double max = min;
				for (int ix1 = ix + 1; ix1 < x.Count; ix1++) {
					if (!double.IsNaN(d = fct(x[ix1]))) {
						if (d < min) min = d;
						else if (d > max) max = d;
					}
				}
				return new RangeScalar(min, max);
			}
		}

	#endregion

	#region Random extensions

		public static double NextGaussian(this Random Random) {
			return NextGaussian(Random, 0, 1);
		}

		/// <summary>
		/// Box-Muller transform. One call draws two uniforms and returns the cosine branch, and the
		/// next call returns the sine branch from the cached pair. Variance sits under the square
		/// root, so the spread of the result is sqrt(Variance).
		/// </summary>
		public static double NextGaussian(this Random Random, double Mean, double Variance) {
			if (NextGaussian_IsLoaded) {
				NextGaussian_IsLoaded = false;
				// The pending sample uses the Mean and Variance of this call, not those of the
				// call that drew the uniforms.
				return Mean + (Math.Sqrt(Variance * NextGaussian_rand1) * Math.Sin(NextGaussian_rand2));
			}
			else {
				NextGaussian_IsLoaded = true;
				NextGaussian_rand1 = Random.NextDouble();
				if (NextGaussian_rand1 < double.MinValue)
					NextGaussian_rand1 = double.MinValue;
				// This stores -2 ln(u), so Math.Sqrt of it is the Box-Muller radius.
				NextGaussian_rand1 = -2 * Math.Log(NextGaussian_rand1);
				NextGaussian_rand2 = Random.NextDouble() * 2 * Math.PI;
				return Mean + (Math.Sqrt(Variance * NextGaussian_rand1) * Math.Cos(NextGaussian_rand2));	
			}
		}

		#endregion

	#region ArrayOfAnyType extensions

		/// <summary>
		/// Population statistics of ValueMap over the array, with NaN values left out of every sum
		/// and of Count. Example: {1, 3} gives Ave 2 and StdDev sqrt(10/2 - 4) = 1. If every value
		/// is NaN, Count is 0, the averages become NaN, and Min and Max keep their seed values.
		/// </summary>
		public static ArrayStatistics Statistics<T>(this T[] Array, Func<T, double> ValueMap) {
			double value;
			int Count = 0;
			double Sum = 0, SumAbs = 0, SumSqrd = 0;
			double Min = double.MaxValue;
			double Max = double.MinValue;
			double Ave;
			for (int ix = 0; ix < Array.Length; ix++) {
				value = ValueMap(Array[ix]);
				if (!double.IsNaN(value)) {
					Count++;
					Sum += value;
					SumAbs += Math.Abs(value);
					SumSqrd += value * value;
					Min = Math.Min(Min, value);
					Max = Math.Max(Max, value);
				}
			}
			Ave = Sum / Count;
			ArrayStatistics Stat = new ArrayStatistics();
			Stat.Length = Count;
			Stat.Ave = Ave;
			Stat.AbsAve = SumAbs / Count;
			Stat.StdDev = Math.Sqrt(Math.Max(0, (SumSqrd / Count) - (Ave * Ave)));
			Stat.Min = Min;
			Stat.Max = Max;
			return Stat;
		}

		/// <summary>
		/// Returns the element with the largest ValueNorm. The strict comparison keeps the first
		/// one on ties.
		/// </summary>
		public static T Maximum<T>(this T[] Array, Func<T, double> ValueNorm) {
			if (Array == null || Array.Length == 0) 
				return Default<T>.Value;
			else { 
				T ret = Array[0];
				double val0 = ValueNorm(ret);
				double val;
				for(int ix = 1; ix < Array.Length; ix++) { 
					val = ValueNorm(Array[ix]);
					if (val > val0) { 
						val0 = val;
						ret = Array[ix];
					}
				}
				return ret;
			}
		}


		public static double MaximumValue<T>(this T[] Array, Func<T, double> ValueNorm) {
			if (Array == null || Array.Length == 0) 
				return double.NaN;
			else { 
				double ret = ValueNorm(Array[0]);
				double val;
				for(int ix = 1; ix < Array.Length; ix++) { 
					val = ValueNorm(Array[ix]);
					if (val > ret)
						ret = val;
				}
				return ret;
			}
		}

		/// <summary>
		/// Integer variant. It returns -1 for an empty array, which cannot be told apart from a
		/// real maximum of -1.
		/// </summary>
		public static int MaximumValue<T>(this T[] Array, Func<T, int> ValueNorm) {
			if (Array == null || Array.Length == 0) 
				return -1;
			else { 
				int ret = ValueNorm(Array[0]);
				int val;
				for(int ix = 1; ix < Array.Length; ix++) { 
					val = ValueNorm(Array[ix]);
					if (val > ret)
						ret = val;
				}
				return ret;
			}
		}

		/// <summary>
		/// Index of the first element with the largest norm, or -1 for null or empty input.
		/// </summary>
		public static int IndexOfMaximum<T>(this T[] Array, Func<T, double> ValueNorm) {
			if (Array == null || Array.Length == 0) 
				return -1;
			else { 
				int ret = 0;
				double val0 = ValueNorm(Array[ret]);
				double val;
				for(int ix = 1; ix < Array.Length; ix++) { 
					val = ValueNorm(Array[ix]);
					if (val > val0) { 
						val0 = val;
						ret = ix;
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// Searches every pair of elements for the largest ValueNorm, with Array2 in the outer
		/// loop, so ties keep the earliest pair in that order. Both indices stay -1 if either array
		/// is empty or no value exceeds double.MinValue.
		/// </summary>
		public static void IndexOfMaximum<T>(this T[] Array1, T[] Array2, out int Index1, out int Index2, Func<T, T, double> ValueNorm) {
			Index1 = -1;
			Index2 = -1;
			if (Array1 == null || Array1.Length == 0 || Array2 == null || Array2.Length == 0) 
				return;
			double val0 = double.MinValue;
			double val;
			for(int ix2 = 0; ix2 < Array2.Length; ix2++)  
				for(int ix1 = 0; ix1 < Array1.Length; ix1++) { 
					val = ValueNorm(Array1[ix1], Array2[ix2]);
					if (val > val0) { 
						val0 = val;
						Index1 = ix1;
						Index2 = ix2;
					}
				}
		}
		#endregion

	#region IParameterizedObject extensions

		/// <summary>
		/// Mean relative error of dsf.Fct against the given target values. The denominator is
		/// floored at 1e-12 so that zero targets do not divide by zero. Example: target 2 and model
		/// 2.5 contribute 0.25.
		/// </summary>
		public static double ErrorRel(this IDifferentiableScalarFunction dsf, double[] x, double[] fct) {
			if (x == null || fct == null) 
				return double.NaN;
			else {
				if (x.Length != fct.Length)
					throw new Exception("IDifferentiableScalarFunction.ErrorAbs: Length mismatch"
						+ " x.Length = " + x.Length.ToString() + ", fct.Length = " + fct.Length.ToString() + ".");
				double Err = 0;
				for (int ix = 0; ix < x.Length; ix++)
					Err += Math.Abs(fct[ix] - dsf.Fct(x[ix])) / Math.Max(1e-12, Math.Abs(fct[ix]));
				return Err / x.Length;
			}
		}

	#endregion

	#region IParameterizedObject extensions

		/// <summary>
		/// Formats each double parameter in the chosen unit system, optionally prefixed with its
		/// name. When ActiveOnly is set, it keeps only entries whose DoubleActive flag is true at
		/// the same index. The name, unit and active arrays must line up with DoubleData by index.
		/// </summary>
		public static string[] ToDoubleUnitString(this IParameterizedObject ParameterizedObject, bool ActiveOnly, bool NamePrefix, IUnitSystem UnitSystem) {
			if (ParameterizedObject == null)
				return null;
			else { 
				int DataLength = ParameterizedObject.DoubleLength;
				IUnitId[] DblUnitId = ParameterizedObject.DoubleUnitId;
				string[] DblName = ParameterizedObject.DoubleName;
				string[] ret = ParameterizedObject.DoubleData.Convert((dx, ix) => (NamePrefix ? DblName[ix] + " = " : string.Empty) + Unit.UnitStringFromSI(dx, UnitSystem[DblUnitId[ix]]));
				if (ActiveOnly) {
					bool[] DblActive = ParameterizedObject.DoubleActive;
					ret = ret.Filter((sx, ix) => DblActive[ix]);
				}
				return ret;
			}
		}
	#endregion

	#region IRangeScalar extensions

		/// <summary>
		/// Converts the range into the display unit, picks a step there, and converts the step back
		/// to SI, so the step is a round number in the unit the user sees.
		/// </summary>
		public static double StepSizeDefault(this IRangeScalar Range, IUnitCast UnitCast) {
			return UnitCast.ToSI(StepSizeDefault(Range: new RangeScalar(UnitCast.FromSI(Range.Min), UnitCast.FromSI(Range.Max))));
		}

		/// <summary>
		/// Aims at about seven steps across the range, rounded to a nice value. Example: width 100
		/// gives 14.29, and the nearest candidate is 15.
		/// </summary>
		public static double StepSizeDefault(this IRangeScalar Range) {
			return RoundSmart(Range.Width / 7.0, 0, new double[]{ 0.2, 0.3, 0.4, 0.5, 0.7, 1, 1.5, 2, 3, 4, 5, 7});
		}

		public static IRangeScalar Map(this IRangeScalar Range, Func<double, double> Fct) {
			return new RangeScalar(Fct(Range.Min), Fct(Range.Max));
		}

		/// <summary>
		/// Samples Fct at no fewer than two nodes and takes the span of the results. This follows a
		/// non-monotonic Fct better than mapping only the two endpoints.
		/// </summary>
		public static IRangeScalar Map(this IRangeScalar Range, Func<double, double> Fct, int NumberOfSamplePoints) {
			return Range.ToNodes(Math.Max(2, NumberOfSamplePoints)).Convert(dx => Fct(dx)).ToRange();
		}


		/// <summary>
		/// Pairs the forward map with its inverse, so the returned function can convert in both
		/// directions.
		/// </summary>
		public static IInvertibleScalarFunction ScaleTo01Funtion(this IRangeScalar Range) {
			return new InvertibleScalarFunction(dx => Range.ScaleTo01(dx), dx => Range.ScaleFrom01(dx));
		}
		public static IInvertibleScalarFunction ScaleFrom01Funtion(this IRangeScalar Range) {
			return new InvertibleScalarFunction(dx => Range.ScaleFrom01(dx), dx => Range.ScaleTo01(dx));
		}

		/// <summary>
		/// Smallest range covering both inputs.
		/// </summary>
		public static IRangeScalar Enclosure(this IRangeScalar r1, IRangeScalar r2) {
			return new RangeScalar(Math.Min(r1.Min, r2.Min), Math.Max(r1.Max, r2.Max));
		}

		/// <summary>
		/// A NaN bound keeps the range's own end. Reversed bounds are swapped, then each end is
		/// clamped into [lo, hi]. Example: [0, 10] restricted by (12, 5) becomes [5, 10].
		/// </summary>
		public static IRangeScalar Restrict(this IRangeScalar Range, double Min, double Max) {
			if (Range == null)
				return null;
			else { 
				if (double.IsNaN(Min))
					Min = Range.Min;
				if (double.IsNaN(Max))
					Max = Range.Max;
				return new RangeScalar(Math.Min(Math.Max(Range.Min, Math.Min(Min, Max)), Math.Max(Min, Max)), 
					Math.Min(Math.Max(Range.Max, Math.Min(Min, Max)), Math.Max(Min, Max)));
			}
		}

		/// <summary>
		/// Intersection of the two ranges. For disjoint inputs, Min ends up above Max: [0, 1] with
		/// [2, 3] gives [2, 1].
		/// </summary>
		public static IRangeScalar Restrict(this IRangeScalar Range, IRangeScalar Restriction) {
			if (Restriction == null)
				return new RangeScalar(Range);
			else if (Range == null)
				return null;
			else 
				return new RangeScalar(Math.Max(Range.Min, Restriction.Min), Math.Min(Range.Max, Restriction.Max));
		}

		/// <summary>
		/// Extends the range to include both bounds. A NaN bound is replaced by the range's own
		/// end, and a null range is built from the bounds alone.
		/// </summary>
		public static IRangeScalar Widen(this IRangeScalar Range, double Min, double Max) {
			if (Range == null)
				return new RangeScalar(Min, Max);
			else { 
				if (double.IsNaN(Min))
					Min = Range.Min;
				if (double.IsNaN(Max))
					Max = Range.Max;
				return new RangeScalar(Math.Min(Range.Min, Math.Min(Min, Max)), Math.Max(Range.Max, Math.Max(Min, Max)));
			}
		}

		public static IRangeScalar Widen(this IRangeScalar Range, IRangeScalar Enclosed) {
			if (Enclosed == null)
				return new RangeScalar(Range);
			else if (Range == null)
				return Enclosed;
			else 
				return new RangeScalar(Math.Min(Range.Min, Enclosed.Min), Math.Max(Range.Max, Enclosed.Max));
		}

		/// <summary>
		/// Pads each side by max(Width, 0.1*mean magnitude) × WideningFactor. The mean term keeps a
		/// zero-width range widenable. Example: [10, 20] with Width 10 and factor 0.1 pads by 1 to
		/// give [9, 21]. A negative factor is treated as 0.
		/// </summary>
		public static IRangeScalar WidenRelative(this IRangeScalar Range, double WideningFactor) {
			double mean = 0.5 * (Math.Abs(Range.Min) + Math.Abs(Range.Max));
			double dx = Math.Max(Range.Width, 0.1 * mean) * Math.Max(0.0, WideningFactor);
			return new RangeScalar(Range.Min - dx, Range.Max + dx);
		}

		public static IRangeScalar Scale(this IRangeScalar Range, double Factor) {
			return new RangeScalar(Range.Min * Factor, Range.Max * Factor);
		}

		public static double FromRelativeValue(this IRangeScalar Range, double Value01) {
			return Range.Min + ((Range.Max - Range.Min) * Value01);
		}

		/// <summary>
		/// Inverse of FromRelativeValue: Min maps to 0 and Max to 1. Equal Min and Max divide by
		/// zero.
		/// </summary>
		public static double ToRelativeValue(this IRangeScalar Range, double ValueRange) {
			return ((ValueRange - Range.Min) / (Range.Max - Range.Min));
		}

		public static IRangeScalar Map(this IRangeScalar Range, double Factor, double Offset) {
			return new RangeScalar(Range.Min * Factor + Offset, Range.Max * Factor + Offset);
		}

		public static bool SameAs(this IRangeScalar r1, IRangeScalar r2) {
			double eps = 1e-12;
			return SameAs(r1, r2, eps);
		}

		/// <summary>
		/// Compares ends with a relative tolerance scaled by the larger magnitude. eps is made
		/// positive and floored at 1e-16. The NaN and infinity checks run first, so ranges
		/// differing only in those flags compare unequal.
		/// </summary>
		public static bool SameAs(this IRangeScalar r1, IRangeScalar r2, double eps) {
			if (r1 == null && r2 == null) 
				return true; 
			else if (r1 == null || r2 == null) 
				return false; 
			else if (double.IsNaN(r1.Min) != double.IsNaN(r2.Min)) 
				return false; 
			else if (double.IsNegativeInfinity(r1.Min) != double.IsNegativeInfinity(r2.Min)) 
				return false; 
			else if (double.IsNaN(r1.Max) != double.IsNaN(r2.Max)) 
				return false; 
			else if (double.IsPositiveInfinity(r1.Max) != double.IsPositiveInfinity(r2.Max)) 
				return false; 
			else {
				eps = Math.Max(1e-16, Math.Abs(eps));
				return Math.Abs(r1.Min - r2.Min) <= eps *  Math.Max(Math.Abs(r1.Min), Math.Abs(r2.Min)) 
					&& Math.Abs(r1.Max - r2.Max) <= eps * Math.Max(Math.Abs(r1.Max), Math.Abs(r2.Max));
			}
		}

		#region Format

		public static string ToString(this IRangeScalar rs, string DblFormat) {
			return "[ " + rs.Min.ToString(DblFormat) + ", " + rs.Max.ToString(DblFormat) + "]";
		}

		public static string ToString(this IRangeScalar rs, IUnitCast unit) {
			return "[" + unit.FromSI(rs.Min).ToString(unit.Format) + ", " + unit.FromSI(rs.Max).ToString(unit.Format) + "] " + unit.ShortName;
		}

		public static IRangeScalar FromSI(this IRangeScalar rs_SI, IUnitCast uc) {
			return new RangeScalar(uc.FromSI(rs_SI.Min), uc.FromSI(rs_SI.Max));
		}

		public static IRangeScalar ToSI(this IRangeScalar rs_Unit, IUnitCast uc) {
			return new RangeScalar(uc.ToSI(rs_Unit.Min), uc.ToSI(rs_Unit.Max));
		}

		#endregion

		#region Nan and infinity

		/// <summary>
		/// Also counts ends beyond 0.99*MaxValue as infinite, and ignores NaN. IsFinite uses 0.98,
		/// so an end between those two limits is neither finite nor infinite.
		/// </summary>
		public static bool IsInfinite(this IRangeScalar rs) {
			if (rs == null) 
				return false; 
			else if (double.IsInfinity(rs.Min) || double.IsInfinity(rs.Max)) 
				return true; 
			else if (double.MaxValue * 0.99 < Math.Abs(rs.Min) || double.MaxValue * 0.99 < Math.Abs(rs.Max)) 
				return true; 
			else 
				return false; 
		}

		public static bool IsFinite(this IRangeScalar rs) {
			if (rs == null) 
				return false; 
			else if (double.IsInfinity(rs.Min) || double.IsInfinity(rs.Max)) 
				return false; 
			else if (double.IsNaN(rs.Min) || double.IsNaN(rs.Max)) 
				return false; 
			else if (double.MaxValue * 0.98 < Math.Abs(rs.Min) || double.MaxValue * 0.98 < Math.Abs(rs.Max)) 
				return false; 
			else 
				return true; 
		}

		/// <summary>
		/// Null, or both ends NaN, which matches the RangeScalar.Null returned by ToRange for empty
		/// input.
		/// </summary>
		public static bool IsNull(this IRangeScalar rs) {
			if (rs == null) 
				return true; 
			else
				return double.IsNaN(rs.Min) && double.IsNaN(rs.Max); 
		}

		/// <summary>
		/// Looser than IsNull: a NaN at either end is enough.
		/// </summary>
		public static bool IsNaN(this IRangeScalar rs) {
			if (rs == null) 
				return true; 
			else
				return double.IsNaN(rs.Min) || double.IsNaN(rs.Max); 
		}


		#endregion
		#endregion

	}

	#endregion

}

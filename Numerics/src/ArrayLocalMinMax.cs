/*
 * Finds local minima and maxima in sampled x/y data. A quadratic is fitted over a sliding window
 * around each sample, and a sample is kept as a candidate when the fitted vertex falls inside that
 * window. The constructor groups consecutive candidates of the same kind into blocks in
 * PixelDataMin/PixelDataMax. Setting ConsolidationMode or the height cutoff runs UpdateMinMaxData,
 * which reduces each block to one point in MinData/MaxData, limits periodic results to the period,
 * drops low min/max pairs and recomputes the height statistics. For periodic data, samples from
 * the opposite end are shifted by the period width and attached, so windows near the edges wrap.
 * Static helpers rescale y between extrema, and serialization stores blocks and results without
 * recomputing them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Basics;

namespace Numerics
{
	public class ArrayLocalMinMax
		: IRecurSerializable, ICloneable
	{
		#region Static

		/// <summary>
		/// Walks MinData and MaxData together in x order and rescales every y segment between one
		/// extremum and the next by subtracting the segment's y minimum and dividing by its width.
		/// This maps each half-wave onto roughly 0..1. Both lists must be non-empty and sorted by
		/// x. Example: a rising segment from y=2 to y=6 gives y_0=2 and dy=4, so a sample with y=4
		/// becomes 0.5.
		/// </summary>
		public static double[] Y_Equalized(double[] X, double[] Y, MinMaxDataArray MinMaxArray)
		{
			const string ProcName = nameof(ArrayLocalMinMax) + "." + nameof(Y_Equalized);
			try
			{
				var MinData = MinMaxArray.Min;
				var MaxData = MinMaxArray.Max;
				var x = X;
				var y_Equalized = Y.CloneSmart();
				int iMin = 0, iMax = 0;
				// Sample indices of the first x at or beyond the current minimum and maximum;
				// these mark where each segment starts and ends.
				int iMinFirst = x.IndexOfFirst(dx => dx >= MinData[iMin].x);
				int iMaxFirst = x.IndexOfFirst(dx => dx >= MaxData[iMax].x);
				while(true)
				{
					// A minimum comes before the maximum here, so the segment runs from the
					// minimum up to the maximum.
					if(MinData[iMin].x < MaxData[iMax].x)
					{
						// The range is taken between the two extremum indices before any widening
						// below, so samples added to the first or last segment are scaled with it
						// and can fall outside 0..1.
						var range = y_Equalized.ToRange(iMinFirst, iMaxFirst);
						var y_0 = range.Min;
						var dy = range.Width;
						// The very first segment is stretched back to sample 0 so leading samples
						// are scaled too.
						if(iMin == 0 && iMax == 0)
							iMinFirst = 0;
						// With no further maximum, the segment runs to the end of the array.
						if(iMax + 1 >= MaxData.Length)
							iMaxFirst = y_Equalized.Length;
						for(int ix = iMinFirst; ix < iMaxFirst; ix++)
							y_Equalized[ix] = (y_Equalized[ix] - y_0) / dy;
						if(++iMin >= MinData.Length)
							break;
						// The search resumes after the current start; -1 (no sample reaches the
						// next minimum) ends the walk.
						iMinFirst = x.IndexOfFirst(iMinFirst + 1, dx => dx >= MinData[iMin].x);
						if(iMinFirst < 0)
							break;
						continue;
					}
					// Mirror case: a maximum comes first, so the segment falls from the maximum to
					// the next minimum.
					if(MinData[iMin].x > MaxData[iMax].x)
					{
						var range = y_Equalized.ToRange(iMaxFirst, iMinFirst);
						var y_0 = range.Min;
						var dy = range.Width;
						if(iMin == 0 && iMax == 0)
							iMaxFirst = 0;
						if(iMin + 1 >= MinData.Length)
							iMinFirst = y_Equalized.Length;
						for(int ix = iMaxFirst; ix < iMinFirst; ix++)
							y_Equalized[ix] = (y_Equalized[ix] - y_0) / dy;
						if(++iMax >= MaxData.Length)
							break;
						iMaxFirst = x.IndexOfFirst(iMaxFirst + 1, dx => dx >= MaxData[iMax].x);
						if(iMaxFirst < 0)
							break;
						continue;
					}
					// Reached when neither comparison holds, i.e. a minimum and a maximum share an
					// x, or an x is NaN.
					throw new Exception(ProcName + ": Same x value at iMin=" + iMin.ToString() + ", iMax=" + iMax.ToString() + ", x=" + MinData[iMin].x.ToString() + ".");
				}
				return y_Equalized;
			}
			catch(Exception ex)
			{
				// Any failure, including index errors from empty lists, is wrapped with the
				// procedure name.
				throw new Exception(ProcName + ": Exception equalizing data.", ex);
			}
		}

		/// <summary>
		/// Clips y into the band between the highest minimum and the lowest maximum, then maps that
		/// band onto 0..1. Example: minima y {1,2} and maxima y {8,9} give a band of 2..8 with
		/// height 6, so y=5 maps to 0.5, y=0 to 0 and y=10 to 1.
		/// </summary>
		public static double[] Y_Truncated(double[] X, double[] Y, MinMaxDataArray MinMaxArray)
		{
			const string ProcName = nameof(ArrayLocalMinMax) + "." + nameof(Y_Truncated);
			try
			{
				var MinData_yMax = MinMaxArray.Min.MaximumValue(mmdx => mmdx.y);
				// Negating both the values and the result turns MaximumValue into a minimum over
				// the maxima's y.
				var MaxData_yMin = -MinMaxArray.Max.MaximumValue(mmdx => -mmdx.y);
				var Height_yMinMax = MaxData_yMin - MinData_yMax;
				return Y.Convert(dx => (Math.Min(MaxData_yMin, Math.Max(MinData_yMax, dx)) - MinData_yMax) / Height_yMinMax);
			}
			catch(Exception ex)
			{
				throw new Exception(ProcName + ": Exception truncating data.", ex);
			}
		}

		#endregion

		/// <summary>
		/// Selects how ConsolidatedData reduces a block of consecutive candidate samples to a
		/// single extremum.
		/// </summary>
		public enum ConsolidationModes
		{
			AverageAll,
			AverageInner3,
			AverageInner5,
			RefitAll,
			RefitInner3,
			RefitInner5,
			MostInner,
			ClosestToExtremum,
			Extremum,
			ExtremumRangeCenter
		}

		/// <summary>
		/// Type of a candidate, set by the sign of its quadratic's second coefficient.
		/// </summary>
		private enum PointTypes
		{
			None,
			min,
			max
		}

		/// <summary>
		/// One candidate sample: x/y are the sample itself, x_ex/y_ex the vertex of its fitted
		/// quadratic P, and index its position in the original (unextended) arrays.
		/// </summary>
		class MinMaxPixelData
			: IRecurSerializable, ICloneable
		{
			public Polynomial P;
			public double x;
			public double y;
			public double x_ex;
			public double y_ex;
			public PointTypes PointType;
			/// <summary>Absolute index in the oscillator data</summary>
			public int index;
			public override string ToString()
			{
				return
					"Idx=" + index.ToString() +
					".Type=" + PointType.ToString() +
					".x_ex=" + x_ex.ToString() +
					".y_ex=" + y_ex.ToString() +
					".x_ref=" + x.ToString();
			}
			//-------------------------------------------------------------------------
			#region IRecurSerialize
			//
			public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
			{
				// Keys "10" to "13" under this prefix must match those read in SetObjectData.
				prefix = prefix + "_";
				info.AddValue(prefix + "10", P.Coeff);
				// The four coordinates are packed in a fixed order that SetObjectData unpacks by
				// position.
				info.AddValue(prefix + "11", new double[] { x, y, x_ex, y_ex, });
				info.AddValue(prefix + "12", (int)PointType);
				info.AddValue(prefix + "13", index);
			}
			public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
			{
				prefix = prefix + "_";
				// Only the coefficients are stored, so the polynomial is rebuilt from them.
				P = new Polynomial(info.GetValue(prefix + "10", typeof(double[])) as double[]);
				var val = info.GetValue(prefix + "11", typeof(double[])) as double[];
				x = val[0];
				y = val[1];
				x_ex = val[2];
				y_ex = val[3];
				PointType = (PointTypes)info.GetInt32(prefix + "12");
				index = info.GetInt32(prefix + "13");
			}
			//
			#endregion
			//-------------------------------------------------------------------------
			#region ICloneable
			//
			public object Clone()
			{
				// P is cloned, so the copy does not share the fit object.
				return new MinMaxPixelData
				{
					P = P.CloneSmart<Polynomial>(),
					x = x,
					y = y,
					x_ex = x_ex,
					y_ex = y_ex,
					PointType = PointType,
					index = index,
				};
			}
			//
			#endregion
		}

		/// <summary>
		/// One consolidated extremum, as exposed in MinData and MaxData.
		/// </summary>
		public class MinMaxData
			: ICloneable
		{
			public double x;
			public double y;
			public override string ToString()
			{
				return "x=" + x.ToString() + ".y=" + y.ToString();
			}
			#region ICloneable
			//
			public object Clone()
			{
				return new MinMaxData
				{
					x = x,
					y = y,
				};
			}
			//
			#endregion
		}

		/// <summary>
		/// Written first by GetObjectData; SetObjectData reads Period only when the stored value is
		/// at least 2.
		/// </summary>
		private const int ClassVersion = 2;
		/// <summary>
		/// Quadratic fits, so each vertex is at -Coeff[1] / (2 * Coeff[2]).
		/// </summary>
		private const int PolynomialOrder = 2;
		/// <summary>
		/// -1 is not a defined mode, so the constructor's first assignment always differs and
		/// triggers UpdateMinMaxData.
		/// </summary>
		private ConsolidationModes ConsolidationMode_ = (ConsolidationModes)(-1);
		private double MinMaxHeightCutoff_ = 0.0;

		/// <summary>
		/// One inner array per block of consecutive same-type candidates. The constructor or
		/// SetObjectData fills these, and UpdateMinMaxData reads them.
		/// </summary>
		private MinMaxPixelData[][] PixelDataMin;
		private MinMaxPixelData[][] PixelDataMax;

		/// <summary>
		/// Number of min/max pairs removed by the last height cutoff; 0 when none.
		/// </summary>
		public int MinMaxPointsCutoff { get; private set; }

		public double MinMaxHeightCutoff
		{
			get
			{
				return MinMaxHeightCutoff_;
			}
			set
			{
				// NaN and unchanged values are ignored; anything else recomputes all results.
				if(double.IsNaN(value) || MinMaxHeightCutoff_ == value)
					return;
				MinMaxHeightCutoff_ = value;
				UpdateMinMaxData(); // Updates MinMaxHeight & MinMaxHeightFull; even if MinMaxHeightCutoff remains unused.
			}
		}

		/// <summary>
		/// Cutoff expressed as a fraction of the mean min-to-max height before cutoff. Example:
		/// with a mean height of 4, a relative value of 0.25 sets an absolute cutoff of 1.
		/// </summary>
		public double MinMaxHeightCutoffRelative
		{
			get
			{
				// Lazily builds the statistics, for instance after SetObjectData, which does not
				// restore them.
				if(MinMaxHeightFull == null)
					UpdateMinMaxData();
				return MinMaxHeightCutoff / MinMaxHeightFull.Ave;
			}
			set
			{
				// Reading the getter first also ensures MinMaxHeightFull exists before it is used
				// below. The short constructor passes NaN, which leaves the cutoff untouched.
				if(double.IsNaN(value) || MinMaxHeightCutoffRelative == value)
					return;
				MinMaxHeightCutoff = value * MinMaxHeightFull.Ave;
			}
		}
		public ConsolidationModes ConsolidationMode
		{
			get { return ConsolidationMode_; }
			set
			{
				if(ConsolidationMode_ == value)
					return;
				ConsolidationMode_ = value;
				UpdateMinMaxData();
			}
		}

		/// <summary>
		/// Number of samples to each side of a sample in its fit window; the window holds Left +
		/// Right + 1 samples.
		/// </summary>
		public int RegressionPointsRight { get; private set; }
		public int RegressionPointsLeft { get; private set; }

		/// <summary>
		/// True only when a Period was given that is not NaN and has a positive width.
		/// </summary>
		public bool IsPeriodic { get; private set; }

		public IRangeScalar Period { get; private set; }

		public double[] x { get; private set; }     // Transformed experimental data
		public double[] y { get; private set; }     // Transformed experimental data

		public MinMaxData[] MinData { get; private set; }
		/// <summary>
		/// The setter rotates MinData so the entry nearest the given x (directly or one period
		/// lower) comes first. Entries moved to the end are shifted up by the period width, which
		/// keeps x ascending. Example: with a period width of 10 and minima at {1,4,7}, setting 3.8
		/// picks index 1 and gives {4,7,11}.
		/// </summary>
		public double MinDataFirstX
		{
			get { return MinData.LengthSafe() > 0 ? MinData[0].x : double.NaN; }
			set
			{
				if(!IsPeriodic)
					throw new Exception(GetType().Name + ".MinDataFirstX.set: Data are " + (IsPeriodic ? "" : "Not ") + "periodic and cannot be cycled.");
				if(MinData.LengthSafe() > 0)
				{
					var w = Period.Width;
					// Uses the negated distance, so the maximum is the nearest entry; the second
					// term compares the entry as if shifted down one period.
					var idx = MinData.IndexOfMaximum(mmdx => -Math.Min(Math.Abs(mmdx.x - value), Math.Abs(mmdx.x - w - value)));
					// When index 0 is already nearest, nothing changes.
					if(idx > 0)
					{
						var d = MinData.Section(0, idx);
						d.Iterate(mmdx => mmdx.x += Period.Width);
						MinData = MinData.Section(idx, MinData.Length - idx).Append(d);
					}
				}
			}
		}
		public MinMaxData[] MaxData { get; private set; }
		/// <summary>
		/// Same rotation as MinDataFirstX, applied to MaxData.
		/// </summary>
		public double MaxDataFirstX
		{
			get { return MaxData.LengthSafe() > 0 ? MaxData[0].x : double.NaN; }
			set
			{
				if(!IsPeriodic)
					throw new Exception(GetType().Name + ".MaxDataFirstX.set: Data are " + (IsPeriodic ? "" : "Not ") + "periodic and cannot be cycled.");
				if(MaxData.LengthSafe() > 0)
				{
					var w = Period.Width;
					var idx = MaxData.IndexOfMaximum(mmdx => -Math.Min(Math.Abs(mmdx.x - value), Math.Abs(mmdx.x - w - value)));
					if(idx > 0)
					{
						var d = MaxData.Section(0, idx);
						d.Iterate(mmdx => mmdx.x += Period.Width);
						MaxData = MaxData.Section(idx, MaxData.Length - idx).Append(d);
					}
				}
			}
		}

		/// <summary>
		/// Wraps the current arrays themselves; nothing is copied.
		/// </summary>
		public MinMaxDataArray MinMaxArray { get { return new MinMaxDataArray { Min = MinData, Max = MaxData, }; } }

		/// <summary>
		/// Height statistics after the cutoff; MinMaxHeightFull holds them before it.
		/// </summary>
		public ArrayStatistics MinMaxHeight { get; private set; }
		public ArrayStatistics MinMaxHeightFull { get; private set; }

		public double[] y_normalized { get { return ClassExtensions.ToRange(y).ScaleTo01(y.CloneSmart()); } }
		/// <summary>
		/// Recomputed on every read from the current MinData and MaxData.
		/// </summary>
		public double[] y_equalized { get { return Y_Equalized(x, y, new MinMaxDataArray { Min = MinData, Max = MaxData, }); } }
		public double[] y_truncated { get { return Y_Truncated(x, y, new MinMaxDataArray { Min = MinData, Max = MaxData, }); } }

		/// <summary>
		/// Pair of min and max lists passed to the static rescaling helpers.
		/// </summary>
		public class MinMaxDataArray
		{
			public MinMaxData[] Min;
			public MinMaxData[] Max;
		}

		/// <summary>
		/// Returns the x extent around one minimum over which y stays within dy of the minimum's y.
		/// It walks left, then right, from the sample nearest the minimum. A hit widens the
		/// interval and resets the miss count. More than PixelFailedMax consecutive misses stop
		/// that direction, so with PixelFailedMax=2 the walk ends at the third miss in a row.
		/// Periodic data wrap around the array, and wrapped samples contribute their unshifted x.
		/// </summary>
		public IRangeScalar MinRangeX(int MinIndex, double dy, int PixelFailedMax)
		{
			var mmd = MinData[MinIndex];
			// Maximizing the negated distance yields the index of the sample nearest the minimum's
			// x.
			var idx0 = x.IndexOfMaximum(xx => -Math.Abs(xx - mmd.x));
			var xMin = mmd.x;
			var xMax = xMin;
			var idx = idx0;
			var Failed = 0;
			while(true)
			{
				idx--;
				if(idx < 0)
				{
					if(IsPeriodic)
						idx += x.Length;
					else
						break;
				}
				// Stops after a full wrap so periodic data are not scanned twice.
				if(idx == idx0)
					break;
				if(Math.Abs(mmd.y - y[idx]) <= dy)
				{
					// Resetting the miss count lets gaps of up to PixelFailedMax samples be
					// bridged.
					xMin = Math.Min(x[idx], xMin); xMax = Math.Max(x[idx], xMax); Failed = 0;
				}
				else
				{
					if(++Failed > PixelFailedMax)
						break;
				}
			}
			idx = idx0;
			Failed = 0;
			while(true)
			{
				idx++;
				if(idx >= x.Length)
				{
					if(IsPeriodic)
						idx -= x.Length;
					else
						break;
				}
				if(idx == idx0)
					break;
				if(Math.Abs(mmd.y - y[idx]) <= dy)
				{
					xMin = Math.Min(x[idx], xMin); xMax = Math.Max(x[idx], xMax); Failed = 0;
				}
				else
				{
					if(++Failed > PixelFailedMax)
						break;
				}
			}
			return new RangeScalar(xMin, xMax);
		}

		/// <summary>
		/// Counterpart of MinRangeX with the roles swapped: collects the y extent of samples whose
		/// x lies within dx of the minimum's x, with the same miss counting and wrapping.
		/// </summary>
		public IRangeScalar MinRangeY(int MinIndex, double dx, int PixelFailedMax)
		{
			var mmd = MinData[MinIndex];
			var idx0 = x.IndexOfMaximum(xx => -Math.Abs(xx - mmd.x));
			var yMin = mmd.y;
			var yMax = yMin;
			var idx = idx0;
			var Failed = 0;
			while(true)
			{
				idx--;
				if(idx < 0)
				{
					if(IsPeriodic)
						idx += x.Length;
					else
						break;
				}
				if(Math.Abs(mmd.x - x[idx]) <= dx)
				{
					yMin = Math.Min(y[idx], yMin); yMax = Math.Max(y[idx], yMax); Failed = 0;
				}
				else
				{
					if(++Failed > PixelFailedMax)
						break;
				}
			}
			idx = idx0;
			Failed = 0;
			while(true)
			{
				idx++;
				if(idx >= x.Length)
				{
					if(IsPeriodic)
						idx -= x.Length;
					else
						break;
				}

				if(Math.Abs(mmd.x - x[idx]) <= dx)
				{
					yMin = Math.Min(y[idx], yMin); yMax = Math.Max(y[idx], yMax); Failed = 0;
				}
				else
				{
					if(++Failed > PixelFailedMax)
						break;
				}
			}
			return new RangeScalar(yMin, yMax);
		}

		/// <summary>
		/// Same walk as MinRangeX, around an entry of MaxData.
		/// </summary>
		public IRangeScalar MaxRangeX(int MaxIndex, double dy, int PixelFailedMax)
		{
			var mmd = MaxData[MaxIndex];
			var idx0 = x.IndexOfMaximum(xx => -Math.Abs(xx - mmd.x));
			var xMin = mmd.x;
			var xMax = xMin;
			var idx = idx0;
			var Failed = 0;
			while(true)
			{
				idx--;
				if(idx < 0)
				{
					if(IsPeriodic)
						idx += x.Length;
					else
						break;
				}
				if(Math.Abs(mmd.y - y[idx]) <= dy)
				{
					xMin = Math.Min(x[idx], xMin); xMax = Math.Max(x[idx], xMax); Failed = 0;
				}
				else
				{
					if(++Failed > PixelFailedMax)
						break;
				}
			}
			idx = idx0;
			Failed = 0;
			while(true)
			{
				idx++;
				if(idx >= x.Length)
				{
					if(IsPeriodic)
						idx -= x.Length;
					else
						break;
				}
				if(Math.Abs(mmd.y - y[idx]) <= dy)
				{
					xMin = Math.Min(x[idx], xMin); xMax = Math.Max(x[idx], xMax); Failed = 0;
				}
				else
				{
					if(++Failed > PixelFailedMax)
						break;
				}
			}
			return new RangeScalar(xMin, xMax);
		}

		/// <summary>
		/// Same walk as MinRangeY, around an entry of MaxData.
		/// </summary>
		public IRangeScalar MaxRangeY(int MaxIndex, double dx, int PixelFailedMax)
		{
			var mmd = MaxData[MaxIndex];
			var idx0 = x.IndexOfMaximum(xx => -Math.Abs(xx - mmd.x));
			var yMin = mmd.y;
			var yMax = yMin;
			var idx = idx0;
			var Failed = 0;
			while(true)
			{
				idx--;
				if(idx < 0)
				{
					if(IsPeriodic)
						idx += x.Length;
					else
						break;
				}
				if(idx == idx0)
					break;
				if(Math.Abs(mmd.x - x[idx]) <= dx)
				{
					yMin = Math.Min(y[idx], yMin); yMax = Math.Max(y[idx], yMax); Failed = 0;
				}
				else
				{
					if(++Failed > PixelFailedMax)
						break;
				}
			}
			idx = idx0;
			Failed = 0;
			while(true)
			{
				idx++;
				if(idx >= x.Length)
				{
					if(IsPeriodic)
						idx -= x.Length;
					else
						break;
				}
				if(idx == idx0)
					break;

				if(Math.Abs(mmd.x - x[idx]) <= dx)
				{
					yMin = Math.Min(y[idx], yMin); yMax = Math.Max(y[idx], yMax); Failed = 0;
				}
				else
				{
					if(++Failed > PixelFailedMax)
						break;
				}
			}
			return new RangeScalar(yMin, yMax);
		}

		/// <summary>
		/// For each approximate x, picks the nearest detected minimum, then builds one maximum for
		/// each interval ending at a chosen minimum, plus possibly one after the last. The
		/// approximations are expected in ascending order, because each search starts where the
		/// previous one stopped.
		/// </summary>
		public static MinMaxDataArray MinMaxDataFilterMin(ArrayLocalMinMax MinMaxData, params double[] MinApproximationX)
		{
			// Find Closest x values of minima.
			var idx = 0;
			var MinAppX_i = double.NaN;
			var MinX_i = double.NaN;
			var MinX_i_prev = double.NaN;
			var MinMinData = MinMaxData.MinData;
			var MinData = new MinMaxData[MinApproximationX.Length];
			for(int ix = 0; ix < MinApproximationX.Length; ix++)
			{
				MinAppX_i = MinApproximationX[ix];
				var n = idx;
				// -1 means no minimum lies at or beyond the approximation, so the last minimum is
				// used.
				idx = MinMinData.IndexOfFirst(n, mmdx => mmdx.x >= MinAppX_i);
				if(idx < 0)
					idx = MinMinData.Length - 1;
				else if(idx > n)
				{
					// Takes the closer of the two neighbouring minima. Example: minima at 2 and 6
					// with an approximation of 3.5 compare 1.5 against 2.5, so the minimum at 2 is
					// chosen.
					if(MinAppX_i - MinMinData[idx - 1].x < MinMinData[idx].x - MinAppX_i)
						idx--;
				}
				MinData[ix] = MinMinData[idx];
			}
			// Construct MaxData
			var MaxData = new List<MinMaxData>();
			// Sample index of the previous chosen minimum; 0 makes the first interval start at the
			// first sample.
			var MaxMax_idx = 0;
			for(int ix = 0; ix < MinData.Length; ix++)
			{
				var i0 = MaxMax_idx;
				MinX_i_prev = MinMaxData.x[i0];
				MinX_i = MinData[ix].x;
				// Sample index where the current interval ends, reused as the start of the next
				// one.
				MaxMax_idx = MinMaxData.x.IndexOfFirst(dx => dx >= MinX_i);
				// Between consecutive chosen minima, takes the largest detected maximum. If none
				// is found, the raw sample with the largest y in that interval is used.
				var inInterval = MinMaxData.MaxData.Filter(mmdx => mmdx.x >= MinX_i_prev && mmdx.x < MinX_i);
				var max = inInterval.LengthSafe() > 0 ? inInterval.Maximum(mmdx => mmdx.y) : null;
				if(max == null)
				{
					var mmdi = MinMaxData.y.IndexOfMax(i0, MaxMax_idx);
					max = new MinMaxData { x = MinMaxData.x[mmdi], y = MinMaxData.y[mmdi], };
				}
				MaxData.Add(new MinMaxData { x = max.x, y = max.y, });
			}
			// Largest sample from the last minimum to the end; it is added only if it lies
			// strictly after that minimum.
			var i = MinMaxData.y.IndexOfMax(MaxMax_idx, MinMaxData.y.Length - 1); // Last max after Last min.
			if(i > MaxMax_idx)
			{
				MaxData.Add(new MinMaxData { x = MinMaxData.x[i], y = MinMaxData.y[i], });
			}
			return new MinMaxDataArray { Min = MinData, Max = MaxData.ToArray(), };
		}

		#region Construction
		/// <summary>
		/// Leaves every array empty rather than null; used by the other constructors and before
		/// SetObjectData fills the object.
		/// </summary>
		protected ArrayLocalMinMax()
		{
			PixelDataMin = new MinMaxPixelData[0][];
			PixelDataMax = new MinMaxPixelData[0][];
			x = new double[0];
			y = new double[0];
			MinData = new MinMaxData[0];
			MaxData = new MinMaxData[0];
		}

		public ArrayLocalMinMax(
			double[] x,
			double[] y,
			int RegressionPointsLeft,
			int RegressionPointsRight,
			ConsolidationModes ConsolidationMode,
			IRangeScalar Period)
			: this(x, y, RegressionPointsLeft, RegressionPointsRight, ConsolidationMode, Period, double.NaN)
		{ }

		/// <summary>
		/// Fits a quadratic around every original sample, keeps those whose vertex lies inside the
		/// window, and groups them into min and max blocks. The two property assignments at the end
		/// then build MinData/MaxData. The x and y arrays are kept as given.
		/// </summary>
		public ArrayLocalMinMax(
			double[] x,
			double[] y,
			int RegressionPointsLeft,
			int RegressionPointsRight,
			ConsolidationModes ConsolidationMode,
			IRangeScalar Period,
			double MinMaxHeightCutoffRelative)
			: this()
		{
			{ // Data filtering
				var n = x.LengthSafe();
				var nPoly = RegressionPointsLeft + RegressionPointsRight + 1;

				if(n != y.LengthSafe())
					throw new Exception(GetType().Name + ".ctor:  Array size mismatch x.Length = " + n.ToString() + ", y.Length = " + y.LengthSafe().ToString() + ".");

				var nExp = nPoly;
				// The data must be longer than one fit window. Example: Left=3 and Right=3 give a
				// window of 7 samples, so at least 8 are required.
				if(n <= nExp)
					throw new Exception(GetType().Name + ".ctor:  Arrays undersized x/y.Length = " + n.ToString() + ", expected Length > " + nExp.ToString() + ".");

				this.RegressionPointsLeft = RegressionPointsLeft;
				this.RegressionPointsRight = RegressionPointsRight;
				this.x = x;
				this.y = y;

				this.IsPeriodic = Period != null && !Period.IsNaN() && Period.Width > 0.0;
				this.Period = Period;
				var PeriodLength = IsPeriodic ? Period.Width : double.NaN;

				var iPeriodStart = 0;
				var iPeriodEnd = n - 1;
				var xp = x;
				var yp = y;
				// Prepends the last Left+10 samples shifted down by the period and appends the
				// first Right+10 shifted up. The loop bounds move by the same offset, so only
				// original samples become candidates.
				if(IsPeriodic) // Extend x/y data to left region.
				{
					var nPeriodPointsLeft = 10;
					xp = x.Section(n - (RegressionPointsLeft + nPeriodPointsLeft), RegressionPointsLeft + nPeriodPointsLeft).Convert(dx => dx - PeriodLength).Append(
						x,
						x.Section(0, RegressionPointsRight + nPeriodPointsLeft).Convert(dx => dx + PeriodLength)); // Extend our own period adding the first points.
					yp = y.Section(n - (RegressionPointsLeft + nPeriodPointsLeft), RegressionPointsLeft + nPeriodPointsLeft).Append(
						y,
						y.Section(0, RegressionPointsRight + nPeriodPointsLeft));
					iPeriodStart += RegressionPointsLeft + nPeriodPointsLeft;
					iPeriodEnd += RegressionPointsLeft + nPeriodPointsLeft;
				}

				var pd = new List<MinMaxPixelData>();
				// Largest allowed window start; starts are clamped so that near the edges the
				// window shifts rather than shrinks.
				var nx = xp.Length - (nPoly + 1);
				var nErr = 0;
				var ErrMax = 50;
				for(int i = iPeriodStart; i <= iPeriodEnd; i++)
				{
					// Example: Left=Right=2 (window 5) and 20 extended samples give nx=14, so i=1
					// uses start 2 and i=18 uses start 14.
					var i0 = Math.Max(RegressionPointsLeft, Math.Min(nx, i - RegressionPointsLeft));
					try
					{
						var p = new Polynomial(xp, yp, i0, nPoly, PolynomialOrder);

						// Vertex of y = c0 + c1·x + c2·x².
						var x_i = xp[i]; var x_ex_i = p != null ? -0.5 * p.Coeff[1] / p.Coeff[2] : double.NaN;
						var y_i = yp[i];
						var pd_i = new MinMaxPixelData
						{
							x = x_i,
							y = y_i,
							PointType = PointTypes.None,
							x_ex = x_ex_i,
							P = p,
						};
						// Keeps the sample only if the vertex lies strictly between the samples
						// Left before and Right after it, clamped to the array ends.
						if(pd_i.x_ex > xp[Math.Max(i - RegressionPointsLeft, 0)] &&
							pd_i.x_ex < xp[Math.Min(i + RegressionPointsRight, xp.Length - 1)])
						{
							pd_i.y_ex = pd_i.P.Fct(pd_i.x_ex);
							// A positive second coefficient opens upward, so the vertex is a
							// minimum.
							pd_i.PointType = pd_i.P.Coeff[2] > 0.0 ? PointTypes.min : PointTypes.max;
							// Stored relative to the original array, which ConsolidatedData relies
							// on when it adds its own offset.
							pd_i.index = i - iPeriodStart;
							pd.Add(pd_i);
						}
					}
					catch(Exception ex)
					{
						// Up to 50 failed fits are skipped silently; the next one aborts
						// construction.
						nErr++;
						if(nErr > ErrMax)
							throw new Exception(nameof(ArrayLocalMinMax) + ".ctor: Too many exception correlating data, max count = " + ErrMax.ToString() + ".", ex);
					}
				}

				// Splits the candidates into runs of equal type, closing a run at each type change
				// and at the last candidate. Example: types min,min,max,max,max give a min block
				// of 2 and a max block of 3.
				if(pd.Count > 0)
				{
					var min = new List<MinMaxPixelData[]>();
					var max = new List<MinMaxPixelData[]>();
					var pt_0 = pd[0].PointType;
					for(int i = 0, i_1 = 1; i_1 < pd.Count; i_1++)
					{
						if(pt_0 != pd[i_1].PointType || i_1 == pd.Count - 1)
						{ // Change of polynomial or last iteration, i.e. data block complete => Consolidate
							// On the last candidate the end is moved one further so that candidate
							// joins the current block.
							if(i_1 == pd.Count - 1)
								i_1++;
							switch(pt_0)
							{
								case PointTypes.min:
									min.Add(pd.GetRange(i, i_1 - i).ToArray());
									break;
								case PointTypes.max:
									max.Add(pd.GetRange(i, i_1 - i).ToArray());
									break;
							}
							i = i_1;
							if(i_1 < pd.Count)
								pt_0 = pd[i_1].PointType;
						}
					}
					PixelDataMin = min.ToArray();
					PixelDataMax = max.ToArray();
				}
				else
				{
					PixelDataMin = new MinMaxPixelData[0][];
					PixelDataMax = new MinMaxPixelData[0][];
				}
			} // Data filtering


			// Goes through the setter, which runs UpdateMinMaxData because the field still holds
			// -1.
			this.ConsolidationMode = ConsolidationMode;
			// The relative cutoff can only be applied after UpdateMinMaxData has produced
			// MinMaxHeightFull.
			this.MinMaxHeightCutoffRelative = MinMaxHeightCutoffRelative;
		}

		/// <summary>
		/// Copies arrays and blocks. The two height statistics objects are assigned, not cloned, so
		/// they are shared with the source.
		/// </summary>
		public ArrayLocalMinMax(ArrayLocalMinMax From)
		{
			PixelDataMin = From.PixelDataMin.CloneArray();
			PixelDataMax = From.PixelDataMax.CloneArray();
			ConsolidationMode_ = From.ConsolidationMode_;
			MinMaxHeightCutoff_ = From.MinMaxHeightCutoff_;
			RegressionPointsRight = From.RegressionPointsRight;
			RegressionPointsLeft = From.RegressionPointsLeft;
			IsPeriodic = From.IsPeriodic;
			Period = From.Period.CloneSmart<IRangeScalar>();
			x = From.x.CloneSmart<double[]>();
			y = From.y.CloneSmart<double[]>();
			MinData = From.MinData.CloneArray<MinMaxData>();
			MaxData = From.MaxData.CloneArray<MinMaxData>();
			MinMaxHeight = From.MinMaxHeight;
			MinMaxHeightFull = From.MinMaxHeightFull;
		}
		#endregion

		#region Serialization
		/// <summary>
		/// Stores the blocks as one flat candidate array plus an array of block lengths, which lets
		/// SetObjectData split them back.
		/// </summary>
		public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix += "_";
			info.AddValue(prefix + "10", ClassVersion);
			info.AddValue(prefix + "11", RegressionPointsRight);
			info.AddValue(prefix + "12", RegressionPointsLeft);
			info.AddValue(prefix + "13", IsPeriodic);
			info.AddValue(prefix + "14", x);
			info.AddValue(prefix + "15", y);
			// Each point becomes an (x, y) pair, and the pairs are flattened into one array.
			info.AddValue(prefix + "16", MinData.Convert(mmdx => new double[] { mmdx.x, mmdx.y, }).Merge());
			info.AddValue(prefix + "17", MaxData.Convert(mmdx => new double[] { mmdx.x, mmdx.y, }).Merge());
			info.AddValue(prefix + "18", PixelDataMin.Convert(mmpdx => (int)mmpdx.LengthSafe()));
			info.AddValue(prefix + "19", PixelDataMin.Merge());
			info.AddValue(prefix + "20", PixelDataMax.Convert(mmpdx => (int)mmpdx.LengthSafe()));
			info.AddValue(prefix + "21", PixelDataMax.Merge());
			info.AddValue(prefix + "22", (int)ConsolidationMode);
			info.AddValue(prefix + "23", Period);
		}

		/// <summary>
		/// Restores the stored fields directly and recomputes nothing. The height cutoff and the
		/// height statistics are not stored, so they keep their constructor defaults.
		/// </summary>
		public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix += "_";
			// The first stored value is the class version written by GetObjectData; the period
			// is stored from version 2 on.
			var rnDataLength = info.GetInt32(prefix + "10");
			RegressionPointsRight = info.GetInt32(prefix + "11");
			RegressionPointsLeft = info.GetInt32(prefix + "12");
			IsPeriodic = info.GetBoolean(prefix + "13");
			x = info.GetValue(prefix + "14", typeof(double[])) as double[];
			y = info.GetValue(prefix + "15", typeof(double[])) as double[];

			var d = info.GetValue(prefix + "16", typeof(double[])) as double[];
			// Stored empty lists come back as null, not as empty arrays.
			MinData = d.LengthSafe() > 0 ? new MinMaxData[d.Length / 2].Assign(ix => new MinMaxData { x = d[2 * ix], y = d[2 * ix + 1], }) : null;
			d = info.GetValue(prefix + "17", typeof(double[])) as double[];
			MaxData = d.LengthSafe() > 0 ? new MinMaxData[d.Length / 2].Assign(ix => new MinMaxData { x = d[2 * ix], y = d[2 * ix + 1], }) : null;

			var ia = info.GetValue(prefix + "18", typeof(int[])) as int[];
			var mmpda = info.GetValue(prefix + "19", typeof(MinMaxPixelData[])) as MinMaxPixelData[];
			PixelDataMin = mmpda.Split(ia); // Must be set before ConsolidationMode.
			ia = info.GetValue(prefix + "20", typeof(int[])) as int[];
			mmpda = info.GetValue(prefix + "21", typeof(MinMaxPixelData[])) as MinMaxPixelData[];
			PixelDataMax = mmpda.Split(ia); // Must be set before ConsolidationMode.

			ConsolidationMode_ = (ConsolidationModes)info.GetInt32(prefix + "22");
			if(rnDataLength >= 2)
				Period = info.GetValue(prefix + "23", typeof(IRangeScalar)) as IRangeScalar;
			//We MUST NOT set ConsolidationMode=consolidationMode here because it would trigger UpdateMinMaxData()!
		}

		/// <summary>
		/// Reduces one block to a single point. Indices into x_/y_ add AppendPoints, because for
		/// periodic data those arrays start with Left extra samples. Modes needing an inner 3 or 5
		/// members fall back to MostInner on shorter blocks. A mode outside the enum returns (0,
		/// 0).
		/// </summary>
		private MinMaxData ConsolidatedData(MinMaxPixelData[] pd, double[] x_, double[] y_)
		{
			var AppendPoints = 0;
			if(IsPeriodic)
			{
				AppendPoints += RegressionPointsLeft;
			}
			var data = new MinMaxData { x = 0.0, y = 0.0 };
			// Middle member; for a block of 4 this is index 2.
			var i0 = pd.Length / 2;
			switch(ConsolidationMode)
			{
				case ConsolidationModes.AverageAll:
					for(int i = 0; i < pd.Length; i++)
					{
						data.x += pd[i].x_ex;
						data.y += pd[i].y_ex;
					}
					data.x /= pd.Length;
					data.y /= pd.Length;
					break;
				case ConsolidationModes.AverageInner3:
					if(i0 - 1 >= 0 && i0 + 1 < pd.Length)
					{
						data.x = (pd[i0 - 1].x_ex + pd[i0].x_ex + pd[i0 + 1].x_ex) / 3.0;
						data.y = (pd[i0 - 1].y_ex + pd[i0].y_ex + pd[i0 + 1].y_ex) / 3.0;
					}
					else
						goto case ConsolidationModes.MostInner;
					break;
				case ConsolidationModes.AverageInner5:
					if(i0 - 2 >= 0 && i0 + 2 < pd.Length)
					{
						data.x = (pd[i0 - 2].x_ex + pd[i0 - 1].x_ex + pd[i0].x_ex + pd[i0 + 1].x_ex + pd[i0 + 2].x_ex) / 5.0;
						data.y = (pd[i0 - 2].y_ex + pd[i0 - 1].y_ex + pd[i0].y_ex + pd[i0 + 1].y_ex + pd[i0 + 2].y_ex) / 5.0;
					}
					else
						goto case ConsolidationModes.MostInner;
					break;
				case ConsolidationModes.MostInner:
					data.x = pd[i0].x_ex;
					data.y = pd[i0].y_ex;
					break;
				// Picks the member whose own sample x is nearest its fitted vertex and returns
				// that vertex.
				case ConsolidationModes.ClosestToExtremum:
					{
						int idx = 0;
						double dx0 = Math.Abs(pd[0].x - pd[0].x_ex);
						for(int i = 0; i < pd.Length; i++)
						{
							var dx1 = Math.Abs(pd[i].x - pd[i].x_ex);
							if(dx1 < dx0)
							{
								dx0 = dx1;
								idx = i;
							}
						}
						data.x = pd[idx].x_ex;
						data.y = pd[idx].y_ex;
					}
					break;
				case ConsolidationModes.RefitAll:
					{
						// Refits one quadratic over all members plus Left samples before and Right
						// after, and returns its vertex.
						var p = new Polynomial(x_, y_, pd[0].index + AppendPoints - this.RegressionPointsLeft, pd.Length + this.RegressionPointsLeft + this.RegressionPointsRight, ArrayLocalMinMax.PolynomialOrder);
						data.x = -0.5 * p.Coeff[1] / p.Coeff[2];
						data.y = p.Fct(data.x);
					}
					break;
				case ConsolidationModes.RefitInner3:
					if(i0 - 1 >= 0 && i0 + 1 < pd.Length)
					{
						var p = new Polynomial(
							x_,
							y_,
							pd[i0 - 1].index + AppendPoints - this.RegressionPointsLeft, 3 + this.RegressionPointsLeft + this.RegressionPointsRight,
							ArrayLocalMinMax.PolynomialOrder);
						data.x = -0.5 * p.Coeff[1] / p.Coeff[2];
						data.y = p.Fct(data.x);
					}
					else
						goto case ConsolidationModes.MostInner;
					break;
				case ConsolidationModes.RefitInner5:
					if(i0 - 2 >= 0 && i0 + 2 < pd.Length)
					{
						var p = new Polynomial(
							x_,
							y_,
							pd[i0 - 2].index + AppendPoints - this.RegressionPointsLeft, 5 + this.RegressionPointsLeft + this.RegressionPointsRight,
							ArrayLocalMinMax.PolynomialOrder);
						data.x = -0.5 * p.Coeff[1] / p.Coeff[2];
						data.y = p.Fct(data.x);
					}
					else
						goto case ConsolidationModes.MostInner;
					break;
				case ConsolidationModes.Extremum:
					{
						var max = pd[0].PointType == PointTypes.min; // combined array was reversed => max = min
						// Scans raw samples from Left before the first member up to (but
						// excluding) Right after the last; a min block keeps the smallest y, a max
						// block the largest.
						var i_0 = pd[0].index + AppendPoints - this.RegressionPointsLeft;
						var i_1 = pd[pd.Length - 1].index + AppendPoints + this.RegressionPointsRight;
						var ix = i_0;
						var y = y_[ix];
						for(int i = i_0 + 1; i < i_1; i++)
						{
							if(max ? (y_[i] < y) : (y_[i] > y))
							{
								y = y_[i];
								ix = i;
							}
						}
						data.x = x_[ix];
						data.y = y_[ix];
					}
					break;
				case ConsolidationModes.ExtremumRangeCenter:
					// Midpoint of the first and last members' sample x, paired with the middle
					// member's sample y rather than a vertex.
					data.x = 0.5 * (pd[0].x + pd[pd.Length - 1].x);
					data.y = pd[i0].y;
					break;
			}
			return data;
		}
		#endregion

		/// <summary>
		/// Rebuilds MinData/MaxData from the blocks, limits them to the period, computes the full
		/// heights, then applies the height cutoff and recomputes the heights from what remains.
		/// </summary>
		private void UpdateMinMaxData()
		{
			MinMaxHeight = null;
			var n = x.LengthSafe();

			var PeriodLength = IsPeriodic ? Period.Width : double.NaN;
			var x_ = x;
			var y_ = y;
			if(IsPeriodic)
			{
				// Extends by exactly Left/Right samples to match the offset ConsolidatedData adds;
				// the constructor's extra 10 are not needed here.
				x_ = x.Section(n - RegressionPointsLeft, RegressionPointsLeft).Convert(dx => dx - PeriodLength).Append(
					x,
					x.Section(0, RegressionPointsRight).Convert(dx => dx + PeriodLength)); // Extend our own period adding the first points.
				y_ = y.Section(n - RegressionPointsLeft, RegressionPointsLeft).Append(
					y,
					y.Section(0, RegressionPointsRight));
			}

			MinData = PixelDataMin.Convert(pdx => ConsolidatedData(pdx, x_, y_));
			MaxData = PixelDataMax.Convert(pdx => ConsolidatedData(pdx, x_, y_));

			if(IsPeriodic)
			{ // Limit the MinMax x range to Period
				// Drops points whose consolidated x ended up outside the period, which extended
				// windows can produce.
				MinData = MinData.Filter(mmdx => Period.Includes(mmdx.x));
				MaxData = MaxData.Filter(mmdx => Period.Includes(mmdx.x));
			}

			MinMaxHeightFull = GetMinMaxHeight();

			MinMaxHeight = MinMaxHeightFull;
			MinMaxPointsCutoff = 0;
			// The cutoff applies only when it exceeds the smallest height.
			if(MinMaxHeightCutoff > MinMaxHeightFull.Min) // -> Cutoff 
			{
				var min = new List<MinMaxData>(MinData);
				var max = new List<MinMaxData>(MaxData);
				var n1 = Math.Min(MaxData.Length, MinData.Length);
				for(int ix = 0; ix < n1; ix++)
				{
					// Pairs min and max by position and removes the pair when its height is below
					// the cutoff, then revisits the same position. Example: heights {5, 0.5, 4}
					// with a cutoff of 1 remove the second pair, so MinMaxPointsCutoff becomes 1.
					if(max[ix].y - min[ix].y < this.MinMaxHeightCutoff)
					{
						min.RemoveAt(ix);
						max.RemoveAt(ix);
						ix--;
						n1--;
					}
				}
				if(MinData.Length > min.Count)
				{
					this.MinMaxPointsCutoff = MinData.Length - min.Count;
					MinData = min.ToArray();
					MaxData = max.ToArray();
					MinMaxHeight = GetMinMaxHeight();
				}
			}
		}

		/// <summary>
		/// Heights are max.y minus min.y of pairs taken by position. If one list is longer, one
		/// extra height pairs its last entry with the other list's last paired entry. Example: 3
		/// minima and 2 maxima give max0-min0, max1-min1 and max1-min2.
		/// </summary>
		private ArrayStatistics GetMinMaxHeight()
		{
			var mmh = new List<double>(Math.Max(MaxData.Length, MinData.Length));
			{
				var n = Math.Min(MaxData.Length, MinData.Length);
				if(n < 1)
					return new ArrayStatistics();
				for(int ix = 0; ix < n; ix++)
					mmh.Add(MaxData[ix].y - MinData[ix].y);
				if(MinData.Length > n)
					mmh.Add(MaxData[n - 1].y - MinData[MinData.Length - 1].y);
				if(MaxData.Length > n)
					mmh.Add(MaxData[MaxData.Length - 1].y - MinData[n - 1].y);
			}
			return new ArrayStatistics(mmh.ToArray());
		}

		#region ICloneable

		/// <summary>
		/// Deep copy through the copy constructor.
		/// </summary>
		public virtual object Clone()
		{
			return new ArrayLocalMinMax(this);
		}
		#endregion
	}

}

using Basics;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl {
	/// <summary>
	/// Constant function, all points get the same weight
	/// </summary>
	[DescriptionPanel(@"All points used to average have the same weight, i.e. simple average is used.")]
	[DisplayName("Const")]
	[DisplayIconName("WeightConst")]
	public class BitmapPathRangeWeightFunction : UserInterfaceItem, IRecurSerializable {
		#region internal data 

		private double DistanceToPathMax_ = 1000;

		#endregion

		#region object 

		/// <summary>
		/// Creates Const function
		/// </summary>
		public BitmapPathRangeWeightFunction() { }

		/// <summary>
		/// Clones Const function
		/// </summary>
		public BitmapPathRangeWeightFunction(BitmapPathRangeWeightFunction From) : base(From) {
			DistanceToPathMax_ = From.DistanceToPathMax_;
		}

		/// <summary>
		/// Creates const Weight Function
		/// </summary>
		/// <param name="Name"></param>
		/// <param name="ToolTipText"></param>
		public BitmapPathRangeWeightFunction(string Name, string ToolTipText) {
			this.Name = Name;
			this.ToolTipText = ToolTipText;
			Icon = Resources.Icons.PreDef.Empty;
		}

		#endregion

		/// <summary>
		/// maximal distance to the path; points farther away get weight 0. must be >=0, default 1000
		/// </summary>
		public double DistanceToPathMax {
			get { return DistanceToPathMax_; }
			// Negative values are clamped rather than rejected, e.g. -5 is stored as 0.
			set { DistanceToPathMax_ = Math.Max(0, value); }
		}

		/// <summary>
		/// all values within the maximal distance get the same weight. I.e. simple average will be used
		/// </summary>
		/// <param name="Distance"></param>
		/// <returns>1, or 0 beyond the maximal distance</returns>
		public virtual double WeightFct(double Distance) {
			// Strict comparison: a point exactly at DistanceToPathMax still gets weight 1, so with
			// a maximum of 0 only points on the path count. Weights are only 0 or 1, so the
			// weighted average equals the plain mean of the included points.
			if (Distance > DistanceToPathMax_) { return 0; }
			return 1;
		}

		#region IRecurSerialisable-Members

		/// <summary>
		/// Derived classes must override this, or their clones come back as this base type.
		/// </summary>
		public virtual object Clone() {
			return new BitmapPathRangeWeightFunction(this);
		}
		#endregion IRecurSerialisable-Members
	} // end class
} // end namespace

using System;
using Basics;

namespace Numerics {
  /// <summary>
  /// Interface of an empirical Histogram, also called a relative frequency distribution.
  /// </summary>
  /// <seealso cref="HistogramData"/>
  /// <seealso cref="Histogram1D"/>
  public interface IHistogram : IRecurSerializable, ICloneable {

    /// <summary>
    /// If empty an exception is thrown.
    /// </summary>
    /// <remarks>valid type: <see cref="Array"/> of System.Double.
    /// Must not be empty, but may be one dimensional or higher.</remarks>
    object Values { get; set; }


    /// <summary>
    /// Gives the Type of the sample and weights stored in the Object.
    /// </summary>
    Type[] ValueTypes { get; }

    /// <summary>
    /// Called when the sample Values have changed.
    /// </summary>
    event EventHandler ValuesChanged;


    /// <summary>
    /// Histogram interval is used to construct histogram clusters evenly distributed
    /// between Min and Max.
    /// </summary>
    /// <remarks>Histogram interval covers data range at time of construction of this object,
    /// but data interval may extend or shrink afterwards depending on data versus Min.</remarks>
    IRangeScalar ValueRange { get; }


    /// <summary>
    /// Number of data clusters to be constructed equidistantly between Min and Max.
    /// This property may have different meanings depending on the type of Histogram.
    /// </summary>
    /// <remarks>
    /// If Sample is empty and NumberOfClusters &lt; 2, then an exception is thrown.
    /// For less than 2 clusters (only zero and infinite will occur) an exception is thrown.
    /// NumberOfClasses determines the number of Histogram clusters including those outside of
    /// the range Min and Max set in the Histogram interval ValueRange.
    /// </remarks>
    /// <exception cref="Exception"> If number of NumberOfClusters is less than 2.</exception>
    int NumberOfClusters { get; set; }

    /// <summary>
    /// Fires when properties NumberOfClusters, BreakValue, or ... have changes
    /// so bins need to be recalulated.
    /// </summary>
    event EventHandler NumberOfClustersChanged;



    /// <summary>
    /// Gets or sets the cluster desired begin points.
    /// </summary>
    /// <remarks>Depending on the type of the histogram, the NumberOfClusters are ignored.
    /// If the histogram is not idealized, i.e. the simple frquency is desired, the user has no
    /// control of the clusters. If a non-flat histogram is desired, the NumberOfClusters are
    /// expanded in first order to cover the specificied interval. </remarks>
    double[] ValueClusters { get; }


    /// <summary>
    /// Returns true if the Histogram is equidistant, else  false.
    /// </summary>
    bool IsEquidistant { get; }
    

    /// <summary>
    /// Calculates the clusters of a Histogram; uses Values and Number of Clusters.
    /// </summary>
    /// <remarks>A histogram class may construct clusters on each evaluation or store
    /// the results for subsequent evalutions (they will change with NumberOfClusters).
    /// <para>An exceptions should be thrown if an inconsistency is detected, e.g. AdjustTo is not
    /// 0 or 1.</para></remarks>
    HistogramData Data();

    /// <summary>
    /// Histogram is calculated within an interval, e.g. with clusters equidistantly arranged.
    /// </summary>
    /// <param name="ValueRange">If NULL, use properties of of <see cref="Histogram"/> as specified by Min and Max.</param>
    /// <remarks>Clusters ...
    /// A histogram class may construct clusters on each evaluation or store
    /// the results for subsequent evalutions (they will change with NumberOfClusters).
    /// If <paramref name="ValueRange"/> is null and  NumberOfClusters is not set an exception is thrown.
    /// </remarks>
    /// <exception cref="Exception">If NumberOfClusters is less than 2 and <paramref name="ValueRange"/> is NULL.</exception>
    HistogramData Data(IRangeScalar ValueRange);

    /// <summary>
    /// Histogram is calculated for Sample for equidistant cluster centers.
    /// </summary>
    /// <param name="ValueClusters">Array of equidistant cluster, i.e. NumberOfClusters is ignored</param>
    /// <remarks>If NULL, use properties of of <see cref="Histogram"/> as specified by Min and Max and NumberOfClusters.
    /// If NumberOfClusters is less than 2, an exception is thrown.
    /// </remarks>
    HistogramData Data(double[] ValueClusters);

    /// <summary>
    /// Statistics for histogram distribution, e.g. a histogram over the range NumberRange.
    /// </summary>
    ArrayStatistics DataStatistics();

    /// <summary>
    /// Computes statistics for frequency distribution, e.g. a histogram over the range NumberRange.
    /// </summary>
    /// <param name="ValueRange">If NULL, use properties of of <see cref="Histogram"/> as specified by Min and Max and ...</param>
    ArrayStatistics DataStatistics(IRangeScalar ValueRange);

  }
}

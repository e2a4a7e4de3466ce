using System;
using System.Linq;
using BasicsWinCtrl;
using Numerics;

namespace PointDoseCtrl
{
  /// <summary>
  /// Statistics of scans: the mean colour of a scan, the pixel-wise median of repeated scans, and the
  /// statistics of a series of colours (scanner check), each taken channel by channel.
  /// </summary>
  public static class ScanStatisticsExtensions
  {
    /// <summary>
    /// The mean colour of all pixels, channels scaled to 0..ColorDbl.ColorChannelMax.
    /// </summary>
    public static ColorDbl Mean(this BitmapManaged Bitmap)
    {
      var bitmap64 = Bitmap.Bitmap64;
      double a = 0, r = 0, g = 0, b = 0;
      for (int y = 0; y < bitmap64.Size.Height; y++)
        for (int x = 0; x < bitmap64.Size.Width; x++)
        {
          var c = bitmap64[x, y];
          a += c.A; r += c.R; g += c.G; b += c.B;
        }
      double scale = ColorDbl.ColorChannelMax / Color64.ColorChannelMax / ((double) bitmap64.Size.Width * bitmap64.Size.Height);
      return ColorDbl.FromArgbUnchecked(a * scale, r * scale, g * scale, b * scale);
    }

    /// <summary>
    /// The pixel-wise median of scans of one size (per channel; the mean of the two middle values
    /// for an even count), with the resolution of the first scan.
    /// </summary>
    public static BitmapManaged Median(this BitmapManaged[] Bitmaps)
    {
      var sources = Bitmaps.Select(bitmap => bitmap.Bitmap64).ToArray();
      var median = BitmapManaged.New(sources[0].Size, sources[0].Resolution);
      var target = median.Bitmap64;
      var a = new int[sources.Length];
      var r = new int[sources.Length];
      var g = new int[sources.Length];
      var b = new int[sources.Length];
      for (int y = 0; y < target.Size.Height; y++)
        for (int x = 0; x < target.Size.Width; x++)
        {
          for (int i = 0; i < sources.Length; i++)
          {
            var c = sources[i][x, y];
            a[i] = c.A; r[i] = c.R; g[i] = c.G; b[i] = c.B;
          }
          target[x, y] = Color64.FromArgb(MedianOf(a), MedianOf(r), MedianOf(g), MedianOf(b));
        }
      return median;
    }

    static int MedianOf(int[] Values)
    {
      Array.Sort(Values);
      int n = Values.Length;
      return 1 == n % 2 ? Values[n / 2] : (Values[n / 2 - 1] + Values[n / 2] + 1) / 2;
    }

    public static ColorDbl Mean(this ColorDbl[] Colors) { return PerChannel(Colors, values => new ArrayStatistics(values).Ave); }

    public static ColorDbl Minimum(this ColorDbl[] Colors) { return PerChannel(Colors, values => values.Min()); }

    public static ColorDbl Maximum(this ColorDbl[] Colors) { return PerChannel(Colors, values => values.Max()); }

    /// <summary>
    /// Third minus first quartile, the quartiles interpolated linearly between the sorted values.
    /// </summary>
    public static ColorDbl InterquartileRange(this ColorDbl[] Colors) { return PerChannel(Colors, values => Quantile(values, 0.75) - Quantile(values, 0.25)); }

    /// <summary>
    /// Population variance (the square of ArrayStatistics.StdDev).
    /// </summary>
    public static ColorDbl Variance(this ColorDbl[] Colors) { return PerChannel(Colors, values => Math.Pow(new ArrayStatistics(values).StdDev, 2)); }

    /// <summary>
    /// Population standard deviation (ArrayStatistics.StdDev).
    /// </summary>
    public static ColorDbl StandardDeviation(this ColorDbl[] Colors) { return PerChannel(Colors, values => new ArrayStatistics(values).StdDev); }

    static ColorDbl PerChannel(ColorDbl[] Colors, Func<double[], double> Statistic)
    {
      return ColorDbl.FromArgbUnchecked(Statistic(Colors.Select(c => c.A).ToArray()), Statistic(Colors.Select(c => c.R).ToArray()),
                                        Statistic(Colors.Select(c => c.G).ToArray()), Statistic(Colors.Select(c => c.B).ToArray()));
    }

    static double Quantile(double[] Values, double Fraction)
    {
      var sorted = Values.OrderBy(v => v).ToArray();
      double position = Fraction * (sorted.Length - 1);
      int below = (int) Math.Floor(position);
      int above = Math.Min(below + 1, sorted.Length - 1);
      return sorted[below] + (position - below) * (sorted[above] - sorted[below]);
    }
  }
}

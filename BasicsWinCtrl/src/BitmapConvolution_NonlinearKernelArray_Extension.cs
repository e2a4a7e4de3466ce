/*
 * Applies a nonlinear convolution to a color or gray float bitmap. The source is optionally
 * pre-filtered into a copy, each kernel filters its own copy of that, and then for every pixel the
 * kernel responses, the original value and the pre-filtered value go to the convolution's function
 * to give the target pixel. Progress is reported after the pre-filter, after each kernel and after
 * each output row. A true result from HandleOnProgress returns at once, leaving the target only
 * partly written.
 */
using System;

using System.Linq;
using System.Windows.Forms;


using Basics;

namespace BasicsWinCtrl
{
  public static class BitmapConvolution_NonlinearKernelArray_Extension
  {
    public static void Convolve(
      this IBitmapF FromBitmapF,
      IBitmapF      ToBitmapF,
      BitmapConvolution_NonlinearKernelArray BitmapConvolution,
      ProgressEventHandler OnProgress)
    {
      var KernelsLength     = BitmapConvolution.KernelsLength;
      var KernelPreFilter   = BitmapConvolution.KernelPreFilter;
      var Kernels           = ~BitmapConvolution.Kernels;

      // Filter is applied to the bitmap it is called on, so the pre-filter works on a clone and
      // the source keeps its original values for the per-pixel step.
      var FromBitmapFPreFilter =
        KernelPreFilter != null ? FromBitmapF.CloneSmart() : FromBitmapF;

      // One step per kernel, one per output row and one for the pre-filter; for example 3 kernels,
      // 100 rows and a pre-filter give 3 + 100 + 1 = 104.
      var Steps = KernelsLength + FromBitmapF.Size.Height + (KernelPreFilter != null ? 1 : 0);

      var Step = 0;

      if (KernelPreFilter != null)
      {
        FromBitmapFPreFilter.Filter(KernelPreFilter);

        if (BitmapConvolution.HandleOnProgress(OnProgress, FromBitmapF.Size, Step++, Steps))
          return;
      }

      // Each kernel gets a separate clone of the pre-filtered bitmap, so every response comes from
      // the same input rather than from an earlier kernel's output.
      var FilteredBitmaps = new IBitmapF[KernelsLength].Assign(i => FromBitmapFPreFilter.CloneSmart());

      for (var Index = 0; Index < KernelsLength; Index++)
      {
        FilteredBitmaps[Index].Filter(Kernels[Index]);

        if (BitmapConvolution.HandleOnProgress(OnProgress, FromBitmapF.Size, Step++, Steps))
          return;
      }

      var FromBitmapSize  = FromBitmapF.Size;

      // Channels not selected are copied unchanged from the source instead of going through the
      // function.
      var ContainsR = BitmapConvolution.ColorChannels.Contains(ColorChannel.R);
      var ContainsG = BitmapConvolution.ColorChannels.Contains(ColorChannel.G);
      var ContainsB = BitmapConvolution.ColorChannels.Contains(ColorChannel.B);

      // These buffers are reused for every pixel; entry i holds kernel i's response for the
      // current pixel.
      var R           = new Double[KernelsLength];
      var G           = new Double[KernelsLength];
      var B           = new Double[KernelsLength];

      for (var Y = 0; Y < FromBitmapSize.Height; Y++)
      {
        for (var X = 0; X < FromBitmapSize.Width; X++)
        {
          for (var Index = 0; Index < KernelsLength; Index++)
          {
            var FilteredBitmapEntry = FilteredBitmaps[Index][X, Y];

            R[Index] = FilteredBitmapEntry.R;
            G[Index] = FilteredBitmapEntry.G;
            B[Index] = FilteredBitmapEntry.B;
          }

          var FromBitmapEntry         = FromBitmapF[X, Y];
          // Without a pre-filter, the function receives the source value for both of its first two
          // arguments.
          var FromBitmapPreFilterEntry= KernelPreFilter != null ? FromBitmapFPreFilter[X, Y] : FromBitmapEntry;

          ToBitmapF[X, Y] =
            ColorF.FromArgb(
              ContainsR ? BitmapConvolution.ConvolutionFunction(FromBitmapEntry.R, FromBitmapPreFilterEntry.R, R).ToFloat() : FromBitmapEntry.R,
              ContainsG ? BitmapConvolution.ConvolutionFunction(FromBitmapEntry.G, FromBitmapPreFilterEntry.G, G).ToFloat() : FromBitmapEntry.G,
              ContainsB ? BitmapConvolution.ConvolutionFunction(FromBitmapEntry.B, FromBitmapPreFilterEntry.B, B).ToFloat() : FromBitmapEntry.B);
        }

        // Reported once per row, so the progress step count includes the height.
        if (BitmapConvolution.HandleOnProgress(OnProgress, FromBitmapF.Size, Step++, Steps))
          return;
      }
    }

    /// <summary>
    /// Runs the same sequence as the color overload, with one value per pixel and no channel
    /// selection, so every pixel goes through the function.
    /// </summary>
    public static void Convolve(
      this IBitmapFGray             FromBitmapFGray,
      IBitmapFGray                  ToBitmapFGray,
      BitmapConvolution_NonlinearKernelArray  BitmapConvolution,
      ProgressEventHandler OnProgress)
    {
      var KernelsLength     = BitmapConvolution.KernelsLength;
      var KernelPreFilter   = BitmapConvolution.KernelPreFilter;
      var Kernels           = ~BitmapConvolution.Kernels;

      var FromBitmapFGrayPreFilter =
        KernelPreFilter != null ? FromBitmapFGray.CloneSmart() : FromBitmapFGray;

      var Steps = KernelsLength + FromBitmapFGray.Size.Height + (KernelPreFilter != null ? 1 : 0);

      var Step = 0;

      if (KernelPreFilter != null)
      {
        FromBitmapFGrayPreFilter.Filter(KernelPreFilter);

        if (BitmapConvolution.HandleOnProgress(OnProgress, FromBitmapFGray.Size, Step++, Steps))
          return;
      }

      var FilteredBitmaps = new IBitmapFGray[KernelsLength].Assign(i => FromBitmapFGrayPreFilter.CloneSmart());

      for (var Index = 0; Index < KernelsLength; Index++)
      {
        FilteredBitmaps[Index].Filter(Kernels[Index]);

        if (BitmapConvolution.HandleOnProgress(OnProgress, FromBitmapFGray.Size, Step++, Steps))
          return;
      }

      var FromBitmapSize = FromBitmapFGray.Size;

      var Values = new Double[KernelsLength];

      for (var Y = 0; Y < FromBitmapSize.Height; Y++)
      {
        for (var X = 0; X < FromBitmapSize.Width; X++)
        {
          // Gathers every kernel's response at this pixel in kernel order before the function is
          // called.
          for (var Index = 0; Index < KernelsLength; Index++)
            Values[Index] = FilteredBitmaps[Index][X, Y];

          var FromBitmapEntry = FromBitmapFGray[X, Y];

          ToBitmapFGray[X, Y] = BitmapConvolution.ConvolutionFunction(FromBitmapEntry, KernelPreFilter != null ? FromBitmapFGrayPreFilter[X, Y] : FromBitmapEntry, Values).ToFloat();
        }

        if (BitmapConvolution.HandleOnProgress(OnProgress, FromBitmapFGray.Size, Step++, Steps))
          return;
      }
    }
  }
}

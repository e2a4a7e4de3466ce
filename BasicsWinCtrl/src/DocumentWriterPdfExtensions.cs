using System;
using System.Drawing;
using sharpPDF;
using sharpPDF.Enumerators;
using Basics;

namespace BasicsWinCtrl
{
  public static class DocumentWriterPdfExtensions
  {
    /// <summary>
    /// Convert a System.Drawing.Color to a pdfColor
    /// </summary>
    /// <param name="Color">Color to convert</param>
    /// <returns>pdfColor equivalent</returns>
    public static pdfColor ToPdfColor(this Color Color)
    {
      // Only red, green and blue are used; alpha is dropped.
      return new pdfColor(Color.R, Color.G, Color.B);
    }
    /// <summary>
    /// Convert a System.Drawing.Font to a predefinedFont
    /// </summary>
    /// <param name="font">Font to convert</param>
    /// <returns>predefinedFont equivalent</returns>
    public static predefinedFont ToPdfFont(this Font font)
    {
      // The name is matched without case and surrounding spaces; only Arial and Courier New have
      // their own families, and every other font falls back to Times.
      switch (font.Name.ToLower().Trim())
      {
        case "arial":
          if (font.Bold)
          {
            if (font.Italic) return predefinedFont.HELVETICA_BOLDOBLIQUE;
            else return predefinedFont.HELVETICA_BOLD;
          }
          else
          {
            if (font.Italic) return predefinedFont.HELVETICA_OBLIQUE;
            else return predefinedFont.HELVETICA;
          }
        case "courier new":
          if (font.Bold)
          {
            if (font.Italic) return predefinedFont.COURIER_BOLDOBLIQUE;
            else return predefinedFont.COURIER_BOLD;
          }
          else
          {
            if (font.Italic) return predefinedFont.COURIER_OBLIQUE;
            else return predefinedFont.COURIER;
          }
        default:
          if (font.Bold)
          {
            if (font.Italic) return predefinedFont.TIMESROMAN_BOLDITALIC;
            else return predefinedFont.TIMESROMAN_BOLD;
          }
          else
          {
            if (font.Italic) return predefinedFont.TIMESROMAN_ITALIC;
            else return predefinedFont.TIMESROMAN;
          }
      }
    }
    /// <summary>
    /// Size of font with size correction
    /// </summary>
    /// <param name="font">Font size to convert</param>
    /// <returns>Font size</returns>
    public static int ToPdfSize(this Font font)
    {
      // The point size is converted to an integer by ToIntMax; multiplying by 1 leaves the value
      // unchanged.
      return (font.Size*1).ToIntMax();
    }
     /// <summary>
    /// Convert a System.Drawing.Drawing2D.DashStyle to a pdfLineStyle
    /// </summary>
    /// <param name="style">Style to convert</param>
    /// <returns>pdfLineStyle</returns>
    public static predefinedLineStyle ToPdfLineStyle(this System.Drawing.Drawing2D.DashStyle style)
    {
      // Only Dot, DashDot and Dash are mapped; every other style, including DashDotDot and Custom,
      // is drawn solid.
      switch (style)
      {
        case System.Drawing.Drawing2D.DashStyle.Dot:
          return predefinedLineStyle.DASH_DOT;
        case System.Drawing.Drawing2D.DashStyle.DashDot:
          return predefinedLineStyle.DASH_DOT_DASH;
        case System.Drawing.Drawing2D.DashStyle.Dash:
          return predefinedLineStyle.SIMPLE_DASHED;
        default:
          return predefinedLineStyle.SOLID;
      }
    }
  }
}

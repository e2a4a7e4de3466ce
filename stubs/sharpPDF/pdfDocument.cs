// Stand-in for the sharpPDF library (namespaces sharpPDF and sharpPDF.Enumerators): a PDF
// document of pages with text, lines, rectangles and images, only the members that 003
// DocumentWriterPdf calls. The writing is handed on to the served package PDFsharp. Coordinates
// are PDF points with the origin at the bottom left of the page, as the callers use them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using sharpPDF.Enumerators;

namespace sharpPDF.Enumerators
{
	public enum predefinedFont
	{
		HELVETICA,
		HELVETICA_BOLD,
		HELVETICA_OBLIQUE,
		HELVETICA_BOLDOBLIQUE,
		COURIER,
		COURIER_BOLD,
		COURIER_OBLIQUE,
		COURIER_BOLDOBLIQUE,
		TIMESROMAN,
		TIMESROMAN_BOLD,
		TIMESROMAN_ITALIC,
		TIMESROMAN_BOLDITALIC,
	}

	public enum predefinedLineStyle
	{
		SOLID,
		SIMPLE_DASHED,
		DASH_DOT,
		DASH_DOT_DASH,
	}
}

namespace sharpPDF
{
	public class pdfColor
	{
		public readonly int r, g, b;

		public pdfColor(int r, int g, int b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
		}

		internal XColor ToXColor() { return XColor.FromArgb(r, g, b); }
	}

	public class pdfDocument
	{
		private readonly PdfDocument Document = new PdfDocument();
		private readonly List<pdfPage> Pages = new List<pdfPage>();
		private XGraphics MeasureContext;

		public pdfDocument(string title, string author)
		{
			Fonts.Register();
			Document.Info.Title = title ?? string.Empty;
			Document.Info.Author = author ?? string.Empty;
		}

		/// <summary>A new page of the size given in points.</summary>
		public pdfPage addPage(int height, int width)
		{
			PdfPage Page = Document.AddPage();
			Page.Width = XUnit.FromPoint(width);
			Page.Height = XUnit.FromPoint(height);
			var New = new pdfPage(Page, height, width);
			Pages.Add(New);
			return New;
		}

		/// <summary>Width in points of the text in the font and size given.</summary>
		public double MeasureStringWidth(string text, int fontSize, predefinedFont font)
		{
			if (MeasureContext == null)
				MeasureContext = XGraphics.CreateMeasureContext(new XSize(10000, 10000), XGraphicsUnit.Point, XPageDirection.Downwards, null);
			return MeasureContext.MeasureString(text ?? string.Empty, Fonts.Get(font, fontSize)).Width;
		}

		/// <summary>Writes the document to the stream, which stays open.</summary>
		public void createPDF(Stream outStream)
		{
			foreach (pdfPage Page in Pages) Page.Finish();
			Document.Save(outStream, false);
		}
	}

	public class pdfPage
	{
		private readonly PdfPage Page;
		private XGraphics Graphics_;

		internal pdfPage(PdfPage Page, int height, int width)
		{
			this.Page = Page;
			this.height = height;
			this.width = width;
		}

		public readonly int height;
		public readonly int width;

		private XGraphics Graphics
		{
			get
			{
				if (Graphics_ == null) Graphics_ = XGraphics.FromPdfPage(Page, XGraphicsPdfPageOptions.Append);
				return Graphics_;
			}
		}

		internal void Finish()
		{
			if (Graphics_ != null) Graphics_.Dispose();
			Graphics_ = null;
		}

		/// <summary>The image with its bottom left corner at (X, Y), stretched to width x height.</summary>
		public void addImage(Image newImgObject, int X, int Y, int height, int width)
		{
			var Png = new MemoryStream();
			newImgObject.Save(Png, ImageFormat.Png);
			Png.Position = 0;
			using (XImage Image_ = XImage.FromStream(Png))
				Graphics.DrawImage(Image_, X, this.height - Y - height, width, height);
		}

		/// <summary>The text with its base line starting at (X, Y).</summary>
		public void addText(string newText, int X, int Y, predefinedFont fontType, int fontSize, pdfColor fontColor)
		{
			Graphics.DrawString(newText ?? string.Empty, Fonts.Get(fontType, fontSize), new XSolidBrush(fontColor.ToXColor()), X, height - Y, XStringFormats.BaseLineLeft);
		}

		public void drawLine(int X, int Y, int X1, int Y1, predefinedLineStyle lineStyle, pdfColor lineColor, int lineWidth)
		{
			var Pen = new XPen(lineColor.ToXColor(), lineWidth);
			switch (lineStyle)
			{
				case predefinedLineStyle.SIMPLE_DASHED: Pen.DashStyle = XDashStyle.Dash; break;
				case predefinedLineStyle.DASH_DOT: Pen.DashStyle = XDashStyle.Dot; break;
				case predefinedLineStyle.DASH_DOT_DASH: Pen.DashStyle = XDashStyle.DashDot; break;
			}
			Graphics.DrawLine(Pen, X, height - Y, X1, height - Y1);
		}

		/// <summary>The rectangle between the corners (X, Y) and (X1, Y1), outlined and filled.</summary>
		public void drawRectangle(int X, int Y, int X1, int Y1, pdfColor strokeColor, pdfColor fillColor)
		{
			double Left = Math.Min(X, X1), Top = height - Math.Max(Y, Y1);
			Graphics.DrawRectangle(new XPen(strokeColor.ToXColor()), new XSolidBrush(fillColor.ToXColor()), Left, Top, Math.Abs(X1 - X), Math.Abs(Y1 - Y));
		}
	}

	/// <summary>The fonts of the predefined names. On Windows PDFsharp finds Arial, Courier New and
	/// Times New Roman itself; elsewhere the font files are looked up with fontconfig (fc-match).</summary>
	internal sealed class Fonts : IFontResolver
	{
		private static readonly object Lock = new object();

		public static void Register()
		{
			lock (Lock)
			{
				if (Environment.OSVersion.Platform == PlatformID.Win32NT) GlobalFontSettings.UseWindowsFontsUnderWindows = true;
				else if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new Fonts();
			}
		}

		public static XFont Get(predefinedFont Font, int Size)
		{
			string Name = Font.ToString();
			string Family = Name.StartsWith("HELVETICA") ? "Arial" : Name.StartsWith("COURIER") ? "Courier New" : "Times New Roman";
			bool Bold = Name.Contains("BOLD"), Italic = Name.Contains("OBLIQUE") || Name.Contains("ITALIC");
			XFontStyleEx Style = Bold && Italic ? XFontStyleEx.BoldItalic : Bold ? XFontStyleEx.Bold : Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular;
			return new XFont(Family, Size, Style);
		}

		private readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			string Pattern = familyName + (isBold ? ":bold" : string.Empty) + (isItalic ? ":italic" : string.Empty);
			string File_ = Match(Pattern);
			if (File_ == null) return null;
			lock (Files) if (!Files.ContainsKey(File_)) Files[File_] = File.ReadAllBytes(File_);
			return new FontResolverInfo(File_);
		}

		public byte[] GetFont(string faceName)
		{
			lock (Files) return Files[faceName];
		}

		/// <summary>The TrueType file fontconfig gives for the pattern, or null.</summary>
		private static string Match(string Pattern)
		{
			try
			{
				var Start = new ProcessStartInfo("fc-match", "-f \"%{file}\" \"" + Pattern + ":fontformat=TrueType\"")
				{ UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true };
				using (Process Process_ = Process.Start(Start))
				{
					string File_ = Process_.StandardOutput.ReadToEnd().Trim();
					Process_.WaitForExit();
					return File.Exists(File_) ? File_ : null;
				}
			}
			catch (System.ComponentModel.Win32Exception) { return null; }
		}
	}
}

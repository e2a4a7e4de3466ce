using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Base of the document writers (memory, PDF, parallel): keeps the page count, gives the page
  /// client area and the spacing of blocks, and draws table columns through the writer's own
  /// drawing calls. Page units are points (1/72 inch).
  /// </summary>
  public abstract class DocumentWriter : ObjectBase, IDocumentWriter
  {
    #region FormatTableColumn
    /// <summary>
    /// Format of a table column: font, cell margin and whether the first row is striped (rows
    /// alternate between striped and plain). A struct, so a copy can be changed for one column.
    /// </summary>
    public struct FormatTableColumn : IRecurSerializable
    {
      public Font Font;
      public Padding Margin;
      public bool StripeFirst;

      /// <summary>
      /// Smallest row height that holds the font and the vertical margin.
      /// </summary>
      public float HeightMin
      {
        get { return (Font != null ? Font.Size : 0) + Margin.Vertical; }
      }

      public bool SameAs(FormatTableColumn Other)
      {
        return Equals(Font, Other.Font) && Margin == Other.Margin && StripeFirst == Other.StripeFirst;
      }

      public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        RecurSerializableDrawing.AddFont(info, prefix + 1.ToString(), Font);
        RecurSerializableDrawing.AddPadding(info, prefix + 2.ToString(), Margin);
        info.AddValue(prefix + 3.ToString(), StripeFirst);
      }

      public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        Font = RecurSerializableDrawing.GetFont(info, prefix + 1.ToString());
        Margin = RecurSerializableDrawing.GetPadding(info, prefix + 2.ToString());
        StripeFirst = info.GetBoolean(prefix + 3.ToString());
      }
    }

    public static FormatTableColumn FormatTableColumnDefault
    {
      get { return new FormatTableColumn { Font = new Font(FontFamily.GenericSansSerif, 8f), Margin = new Padding(3, 2, 3, 2), StripeFirst = true }; }
    }

    /// <summary>
    /// Fill of the striped rows of a table column.
    /// </summary>
    public static readonly Color TableStripeColor = Color.FromArgb(230, 230, 230);
    #endregion

    /// <summary>
    /// A4 portrait in points.
    /// </summary>
    public static Size PageSizeDefault
    {
      get { return new Size(595, 842); }
    }

    public static Padding PageMarginDefault
    {
      get { return new Padding(40); }
    }

    /// <summary>
    /// Horizontal and vertical space between blocks on a page.
    /// </summary>
    public int dX { get; set; } = 6;
    public int dY { get; set; } = 6;

    public int PageNumber { get; private set; }

    /// <summary>
    /// The page less its margin.
    /// </summary>
    public Rectangle PageClientRectangle
    {
      get
      {
        Padding pm = PageMargin;
        Size ps = PageSize;
        return new Rectangle(pm.Left, pm.Top, ps.Width - pm.Horizontal, ps.Height - pm.Vertical);
      }
    }

    /// <summary>
    /// Removes all pages.
    /// </summary>
    public virtual void Clear()
    {
      PageNumber = 0;
    }

    /// <summary>
    /// Starts a new page.
    /// </summary>
    public virtual void NewPage(Size sz)
    {
      PageNumber++;
    }

    public abstract Size PageSize { get; }
    public abstract Padding PageMargin { get; set; }
    public abstract void DrawString(string str, Font font, Point location, Color color);
    public abstract SizeF MeasureString(string str, Font font);
    public abstract void DrawLine(Point p1, Point p2, Pen pen);
    public abstract void FillRectangle(Rectangle rc, Color color);
    public abstract void DrawImage(Image img, Rectangle rc);
    public abstract void Write(Stream stream);

    /// <summary>
    /// Draw a sequence of strings in a table column, one row each, from the top left corner
    /// Location down.
    /// </summary>
    /// <returns>Rectangle that circumscribes the column</returns>
    public virtual Rectangle DrawTableColumn(
         Point Location, Size RowSize, FormatTableColumn Format, params string[] Text)
    {
      if (Text == null || Text.Length == 0)
        return Rectangle.Empty;
      for (int i = 0; i < Text.Length; i++)
      {
        Rectangle rc = DrawTableRow(Location, RowSize, Format, i);
        if (!string.IsNullOrEmpty(Text[i]))
          DrawString(Text[i], Format.Font, new Point(rc.Left + Format.Margin.Left, rc.Top + Format.Margin.Top), Color.Black);
      }
      return new Rectangle(Location, new Size(RowSize.Width, RowSize.Height * Text.Length));
    }

    /// <summary>
    /// Draw a sequence of images in a table column, one row each, each within the cell margin.
    /// </summary>
    /// <returns>Rectangle that circumscribes the column</returns>
    public virtual Rectangle DrawTableColumn(
         Point Location, Size RowSize, FormatTableColumn Format, params Image[] Image)
    {
      if (Image == null || Image.Length == 0)
        return Rectangle.Empty;
      for (int i = 0; i < Image.Length; i++)
      {
        Rectangle rc = DrawTableRow(Location, RowSize, Format, i);
        if (Image[i] != null)
          DrawImage(Image[i], new Rectangle(rc.Left + Format.Margin.Left, rc.Top + Format.Margin.Top,
            rc.Width - Format.Margin.Horizontal, rc.Height - Format.Margin.Vertical));
      }
      return new Rectangle(Location, new Size(RowSize.Width, RowSize.Height * Image.Length));
    }

    /// <summary>
    /// Row i of a column: filled when striped, with a line at its bottom.
    /// </summary>
    Rectangle DrawTableRow(Point Location, Size RowSize, FormatTableColumn Format, int i)
    {
      Rectangle rc = new Rectangle(Location.X, Location.Y + i * RowSize.Height, RowSize.Width, RowSize.Height);
      if ((i % 2 == 0) == Format.StripeFirst)
        FillRectangle(rc, TableStripeColor);
      using (Pen pen = new Pen(Color.Gray, 1f))
        DrawLine(new Point(rc.Left, rc.Bottom), new Point(rc.Right, rc.Bottom), pen);
      return rc;
    }
  }
}

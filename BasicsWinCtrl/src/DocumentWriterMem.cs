using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Device that writes draw commands to memory
  /// </summary>
  public class DocumentWriterMem :
    DocumentWriter, IDocumentWriter, IRecurSerializable
  {
    #region Data Elements
    //=====================

    List<PageSet> memDoc;
    /// <summary>
    /// Page receiving draw calls; null until the first NewPage and again after Clear, and every
    /// draw call fails while it is null.
    /// </summary>
    PageSet memPage;

    #endregion //Data Elements

    #region Constructors
    //=====================

    /// <summary>
    /// Create document
    /// </summary>
    public DocumentWriterMem()
    {
      // The list is replaced with null on Disposing, so methods called after disposal must not
      // rely on it.
      memDoc = new List<PageSet>();
      PageMargin = DocumentWriter.PageMarginDefault;

      // Releases the recorded pages when the writer is disposed.
      Disposing += this_Disposing;
    }
    /// <summary>
    /// Clear all pages
    /// </summary>
    public override void Clear()
    {
      base.Clear();
      memDoc.Clear();
      memPage = null;
      
      // The measuring device is cleared with this one so both stay on the same page count.
      if (DocumentWriterToMeasure != null)
        DocumentWriterToMeasure.Clear();
    }
    #endregion Constructors

    #region Methods
    //================
    #region DocumentWriter

    /// <summary>
    /// Draw an image at a rectangle location
    /// </summary>
    /// <param name="img">Image to draw</param>
    /// <param name="rc">Rectangle location</param>
    public override void DrawImage(Image img, Rectangle rc)
    {
      // Null or empty images are dropped silently rather than recorded as empty entries.
      if (img.IsNullOrEmpty())
        return;

      // Commands are only recorded onto the open page; without one the call is reported through
      // ExceptionRequest and nothing is stored.
      if (memPage != null)
        memPage.Add(new DrawImageSet { Image = img, Rectangle = rc });
      else
        ExceptionRequest("DocumentWriterMem.DrawString: No page available.");
    }
    /// <summary>
    /// Draw a string at a specified location
    /// </summary>
    /// <param name="str">String to draw</param>
    /// <param name="font">Font to use</param>
    /// <param name="location">Location to draw at</param>
    /// <param name="color">Color to use</param>
    public override void DrawString(string str, Font font, Point location, Color color)
    {
      // Text, font and colour are stored as given; CopyTo later replays this same Font object.
      if (memPage != null)
        memPage.Add(
          new DrawStringSet { Text = str, Font = font, Location = location, Color = color });
      else
        ExceptionRequest("DocumentWriterMem.DrawString: No page available.");
    }
    /// <summary>
    /// Measure the space taken by a string using a specific font
    /// </summary>
    /// <param name="str">String to measure</param>
    /// <param name="font">Font to use</param>
    /// <returns>Size of string in specific font</returns>
    public override SizeF MeasureString(string str, Font font)
    {
      // This writer records commands but cannot lay out text, so measuring is passed to a real
      // device.
      if (DocumentWriterToMeasure == null)
      {
        ExceptionRequest("DocumentWriterMem.MeasureString: Cannot be used for abstract device, assign real device writer to 'DocumentWriterToMeasure'.");
        // Reached only if ExceptionRequest returns instead of throwing; callers then receive a
        // zero size.
        return SizeF.Empty;
      }

      return DocumentWriterToMeasure.MeasureString(str, font);
    }
    /// <summary>
    /// Draw a line from one point to another
    /// </summary>
    /// <param name="p1">Point 1, start of line</param>
    /// <param name="p2">Point 2, end of line</param>
    /// <param name="pen">Pen to draw with</param>
    public override void DrawLine(Point p1, Point p2, Pen pen)
    {
      // The Pen is stored by reference, so changing it after this call also changes what is
      // replayed.
      if (memPage != null)
        memPage.Add(new DrawLineSet { p1 = p1, p2 = p2, Pen = pen });
      else
        ExceptionRequest("DocumentWriterMem.DrawLine: No page available.");
    }
    /// <summary>
    /// Fill a rectangle with a color
    /// </summary>
    /// <param name="rc">Rectangle fill</param>
    /// <param name="color">Color to fill with</param>
    public override void FillRectangle(Rectangle rc, Color color)
    {
      if (memPage != null)
        memPage.Add(new FillRectangleSet { Rectangle = rc, Color = color });
      else
        ExceptionRequest("DocumentWriterMem.FillRectangle: No page available.");
    }
    /// <summary>
    /// Create a new page for writing
    /// </summary>
    /// <param name="sz">Size of page</param>
    public override void NewPage(Size sz)
    {
      // The base class updates first, and then a fresh page becomes the target for later draw
      // calls.
      base.NewPage(sz);

      memPage = new PageSet() { Size = sz };
      memDoc.Add(memPage);

      // The measuring device gets the same page so its measurements match the recorded layout.
      if (DocumentWriterToMeasure != null)
        DocumentWriterToMeasure.NewPage(sz);
    }
    /// <summary>
    /// Get size of current page
    /// </summary>
    public override Size PageSize
    {
      get
      {
        // Before the first NewPage there is no current page, so the size is empty.
        return memPage != null ? memPage.Size : Size.Empty;
      }
    }
    Padding PageMargin_;
    /// <summary>
    /// Get page margin, all pages have same margin
    /// </summary>
    public override Padding PageMargin
    {
      get
      {
        return PageMargin_;
      }
      set
      {
        // Equal values return early so the measuring device is not set again.
        if (PageMargin_ == value)
          return;

        PageMargin_ = value;        
        
        // The measuring device is given the same margin so that measured text matches the recorded
        // layout.
        if (DocumentWriterToMeasure != null)
          DocumentWriterToMeasure.PageMargin = PageMargin;
      }
    }
    /// <summary>
    /// Write the device to the specified stream
    /// </summary>
    /// <param name="stream">Stream to write device to</param>
    public override void Write(Stream stream)
    {
      // A memory document cannot be written to a stream; use CopyTo to replay it onto a writer
      // that can.
      ExceptionRequest("DocumentWriterMem.Write: Writing no supported.");
    }
    #endregion //DocumentWriter

    /// <summary>
    /// Coding
    /// </summary>
    /// <param name="prefix">Prefix</param>
    /// <param name="info">Serializeing info</param>
    /// <param name="context">Streaming context</param>
    public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      // Keys take the form prefix_1 and prefix_2; SetObjectData must read them with the same
      // numbers.
      prefix += "_";
      info.AddValue(prefix + 1.ToString(), memDoc.ToArray());
      // The current page is stored separately, so after decoding, drawing can continue on that
      // page.
      info.AddValue(prefix + 2.ToString(), memPage);
    }
    /// <summary>
    /// Decode
    /// </summary>
    /// <param name="prefix">Prefix</param>
    /// <param name="info">Serialize info</param>
    /// <param name="context">Streaming context</param>
    public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      // Recreates the list if Disposing has already set it to null.
      if (memDoc == null)
        memDoc = new List<PageSet>();
      
      memDoc.Clear();
      // The loaded pages replace any that were recorded before, rather than being added to them.
      memDoc.AddRange(info.GetValue(prefix + 1.ToString(), typeof(PageSet[])) as PageSet[]);

      // The current page is the last entry in memDoc, so drawing continues on a page that is
      // replayed and saved with the others.
      memPage = memDoc.Count > 0 ? memDoc[memDoc.Count - 1] : null;
    }
    #endregion //Methods

    #region Properties
    //===================

    /// <summary>
    /// Device to write abstract device to get actual final display
    /// </summary>
    public IDocumentWriter DocumentWriterToMeasure
    {
      // Needed by MeasureString; it also follows Clear, NewPage and PageMargin on this writer.
      get; set;
    }
    #endregion //Properties

    #region PageSet
    //================
    class PageSet :
      List<IRecurSerializable>, IRecurSerializable
    {
      /// <summary>
      /// Page size as passed to NewPage, so that CopyTo can create a page of the same size on the
      /// target.
      /// </summary>
      public Size Size;
      /// <summary>
      /// Coding
      /// </summary>
      /// <param name="prefix">Prefix</param>
      /// <param name="info">Serializeing info</param>
      /// <param name="context">Streaming context</param>
      public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        // Key 1 holds the size and key 2 holds the commands in drawing order.
        RecurSerializableDrawing.AddSize(info, prefix + 1.ToString(), Size);
        info.AddValue(prefix + 2.ToString(), ToArray());
      }
      /// <summary>
      /// Decode
      /// </summary>
      /// <param name="prefix">Prefix</param>
      /// <param name="info">Serialize info</param>
      /// <param name="context">Streaming context</param>
      public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        Size = RecurSerializableDrawing.GetSize(info, prefix + 1.ToString());
        // Commands are appended, so this assumes the page starts out empty.
        AddRange(info.GetValue(prefix + 2.ToString(), typeof(IRecurSerializable[])) as IRecurSerializable[]);
      }
    }
    #endregion PageSet

    #region DrawImageSet
    //======================
    struct DrawImageSet :
      IRecurSerializable
   {
      public Image Image;
      public Rectangle Rectangle;
      /// <summary>
      /// Coding
      /// </summary>
      /// <param name="prefix">Prefix</param>
      /// <param name="info">Serializeing info</param>
      /// <param name="context">Streaming context</param>
      public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        RecurSerializableDrawing.AddRectangle(info, prefix + 1.ToString(), Rectangle);
        // The image is copied into a Bitmap so that any Image type can be stored as base64 text.
        info.AddValue(prefix + 2.ToString(), new Bitmap(Image, Image.Size).ToBase64());
      }
      /// <summary>
      /// Decode
      /// </summary>
      /// <param name="prefix">Prefix</param>
      /// <param name="info">Serialize info</param>
      /// <param name="context">Streaming context</param>
      public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        Rectangle = RecurSerializableDrawing.GetRectangle(info, prefix + 1.ToString());
        // The decoded image is a new Bitmap, so it is not the instance that was originally drawn.
        Image = info.GetString(prefix + 2.ToString()).ToBitmap();
      }
    }
    #endregion //DrawImageSet

    #region DrawStringSet
    //======================
    struct DrawStringSet :
      IRecurSerializable
    {
      public string Text;
      public Font Font;
      public Point Location;
      public Color Color;
      /// <summary>
      /// Coding
      /// </summary>
      /// <param name="prefix">Prefix</param>
      /// <param name="info">Serializeing info</param>
      /// <param name="context">Streaming context</param>
      public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        // The key order (font, text, location, colour) must match SetObjectData.
        RecurSerializableDrawing.AddFont(info, prefix + 1.ToString(), Font);
        info.AddValue(prefix + 2.ToString(), Text);
        RecurSerializableDrawing.AddPoint(info, prefix + 3.ToString(), Location);
        RecurSerializableDrawing.AddColor(info, prefix + 4.ToString(), Color);
      }
      /// <summary>
      /// Decode
      /// </summary>
      /// <param name="prefix">Prefix</param>
      /// <param name="info">Serialize info</param>
      /// <param name="context">Streaming context</param>
      public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        Font = RecurSerializableDrawing.GetFont(info, prefix + 1.ToString());
        Text = info.GetString(prefix + 2.ToString());
        Location = RecurSerializableDrawing.GetPoint(info, prefix + 3.ToString());
        Color = RecurSerializableDrawing.GetColor(info, prefix + 4.ToString());
      }
    }
    #endregion //DrawStringSet

    #region DrawLineSet
    //====================
    struct DrawLineSet :
      IRecurSerializable
    {
      public Point p1;
      public Point p2;
      public Pen Pen;
      /// <summary>
      /// Coding
      /// </summary>
      /// <param name="prefix">Prefix</param>
      /// <param name="info">Serializeing info</param>
      /// <param name="context">Streaming context</param>
      public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        RecurSerializableDrawing.AddPoint(info, prefix + 1.ToString(), p1);
        RecurSerializableDrawing.AddPoint(info, prefix + 2.ToString(), p2);
        // Pen details are stored through AddPen, and GetPen builds a new Pen from them.
        RecurSerializableDrawing.AddPen(info, prefix + 3.ToString(), Pen);
      }
      /// <summary>
      /// Decode
      /// </summary>
      /// <param name="prefix">Prefix</param>
      /// <param name="info">Serialize info</param>
      /// <param name="context">Streaming context</param>
      public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        p1 = RecurSerializableDrawing.GetPoint(info, prefix + 1.ToString());
        p2 = RecurSerializableDrawing.GetPoint(info, prefix + 2.ToString());
        Pen = RecurSerializableDrawing.GetPen(info, prefix + 3.ToString());
      }
    }
    #endregion //DrawLineSet

    #region FillRectSet
    //=======================
    struct FillRectangleSet :
      IRecurSerializable
    {
      public Color Color;
      public Rectangle Rectangle;
      /// <summary>
      /// Coding
      /// </summary>
      /// <param name="prefix">Prefix</param>
      /// <param name="info">Serializeing info</param>
      /// <param name="context">Streaming context</param>
      public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        RecurSerializableDrawing.AddRectangle(info, prefix + 1.ToString(), Rectangle);
        RecurSerializableDrawing.AddColor(info, prefix + 2.ToString(), Color);
      }
      /// <summary>
      /// Decode
      /// </summary>
      /// <param name="prefix">Prefix</param>
      /// <param name="info">Serialize info</param>
      /// <param name="context">Streaming context</param>
      public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        Rectangle = RecurSerializableDrawing.GetRectangle(info, prefix + 1.ToString());
        Color = RecurSerializableDrawing.GetColor(info, prefix + 2.ToString());
      }
    }
    #endregion //FillRectSet
    
    #region DrawTableColumnSet
    //===========================
    struct DrawTableColumnSet :
      IRecurSerializable
    {
      public Point Location;
      public Size RowSize;
      public FormatTableColumn Format;
      public string[] Text;
      /// <summary>
      /// Coding
      /// </summary>
      /// <param name="prefix">Prefix</param>
      /// <param name="info">Serializeing info</param>
      /// <param name="context">Streaming context</param>
      public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        // The format writes its data under prefix_0, nested inside this entry's keys.
        Format.GetObjectData(prefix + 0.ToString(), info, context);
        RecurSerializableDrawing.AddPoint(info, prefix + 1.ToString(), Location);
        RecurSerializableDrawing.AddSize(info, prefix + 2.ToString(), RowSize);
        info.AddValue(prefix + 3.ToString(), Text);
      }
      /// <summary>
      /// Decode
      /// </summary>
      /// <param name="prefix">Prefix</param>
      /// <param name="info">Serialize info</param>
      /// <param name="context">Streaming context</param>
      public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
      {
        prefix += "_";
        // Format is a field of a struct, so it is decoded into this copy of the struct.
        Format.SetObjectData(prefix + 0.ToString(), info, context);
        Location = RecurSerializableDrawing.GetPoint(info, prefix + 1.ToString());
        RowSize = RecurSerializableDrawing.GetSize(info, prefix + 2.ToString());
        Text = info.GetValue(prefix + 3.ToString(), typeof(string[])) as string[];
      }
    }
    #endregion //DrawTableColumnSet

    /// <summary>
    /// Draw a sequence of strings in a table column
    /// </summary>
    /// <param name="Location">Location for column, top left corner</param>
    /// <param name="RowSize">Size of each row (size is same for each row)</param>
    /// <param name="Format">Format of column</param>
    /// <param name="Text">Text, one entry per row</param>
    /// <returns>Rectangle that circumscribes the column</returns>
    public override Rectangle DrawTableColumn(
         Point Location, Size RowSize, FormatTableColumn Format, params string[] Text)
    {
      // An empty column draws nothing and covers no area.
      if (Text.IsNullOrEmpty())
        return Rectangle.Empty;

      if (memPage != null)
      {
        // A copy of the text array is stored so that changes the caller makes later do not change
        // the recording.
        memPage.Add(
          new DrawTableColumnSet {
            Location = Location,
            RowSize = RowSize,
            Format = Format,
            Text = Text.CloneSmart()});
        // The column is one row wide and one row high per entry; for example, rows of 100x20 with
        // 3 entries give 100x60.
        return new Rectangle(Location, 
          new Size(RowSize.Width, RowSize.Height*Text.Length));
      }
      else
      {
        ExceptionRequest("DocumentWriterMem.DrawTableColumn: No page available.");
        return Rectangle.Empty;
      }
    }
    /// <summary>
    /// Copy memory document to another writeable device
    /// </summary>
    /// <param name="dw">Device to copy to</param>
    public void CopyTo(IDocumentWriter dw)
    {
      // Replays the recorded pages in order onto dw, starting each page with NewPage before its
      // commands.
      PageSet ps;
      object o;
      for (int i = 0; i < memDoc.Count; i++)
      {
        ps = memDoc[i];
        dw.NewPage(ps.Size);
        for (int j = 0; j < ps.Count; j++)
        {
          o = ps[j];
          // Image, line, string, fill and table column commands are replayed.
          if (o is DrawImageSet)
            dw.DrawImage(((DrawImageSet)o).Image, ((DrawImageSet)o).Rectangle);
          else
          if (o is DrawLineSet)
            dw.DrawLine(((DrawLineSet)o).p1, ((DrawLineSet)o).p2, ((DrawLineSet)o).Pen);
          else
          if (o is DrawStringSet)
            dw.DrawString(((DrawStringSet)o).Text, ((DrawStringSet)o).Font,
               ((DrawStringSet)o).Location, ((DrawStringSet)o).Color);
          else
          if (o is FillRectangleSet)
            dw.FillRectangle(((FillRectangleSet)o).Rectangle, ((FillRectangleSet)o).Color);
          else
          if (o is DrawTableColumnSet)
            (dw as DocumentWriter)?.DrawTableColumn(((DrawTableColumnSet)o).Location, ((DrawTableColumnSet)o).RowSize,
               ((DrawTableColumnSet)o).Format, ((DrawTableColumnSet)o).Text);
        }
      }
    }
    /// <summary>
    /// Drops the recording so the stored images and fonts can be released.
    /// </summary>
    void this_Disposing(object sender, EventArgs e)
    {
      if (memDoc != null)
        memDoc.Clear();
      memDoc = null;
      memPage = null;
    }
   }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Device that writes all to two or more documents
  /// </summary>
  public class DocumentWriterParallel :
    DocumentWriter, IDocumentWriter
  {
    #region Data Elements

    /// <summary>
    /// Secondary writers; each one receives every call after the master.
    /// </summary>
    List<DocumentWriter> DocumentWriters_;

    #endregion //Data Elements

    #region Constructors
    //=====================

    /// <summary>
    /// Create document
    /// </summary>
    public DocumentWriterParallel()
    {
      DocumentWriters_ = new List<DocumentWriter>();

      Disposing += this_Disposing;
    }
    /// <summary>
    /// Clear all pages
    /// </summary>
    public override void Clear()
    {
      base.Clear();
      // The master is cleared first, then the secondary writers in list order.
      if (DocumentWriterMaster != null)
        DocumentWriterMaster.Clear();
      for (int i = 0; i < DocumentWriters_.Count; i++)
        DocumentWriters_[i].Clear();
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
      if (img.IsNullOrEmpty())
        return;

      // The master draws first, and then each secondary writer draws the same command.
      if (DocumentWriterMaster != null)
        DocumentWriterMaster.DrawImage(img, rc);

      for (int i = 0; i < DocumentWriters_.Count; i++)
        DocumentWriters_[i].DrawImage(img, rc);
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
      if (DocumentWriterMaster != null)
        DocumentWriterMaster.DrawString(str, font, location, color);

      for (int i = 0; i < DocumentWriters_.Count; i++)
      {
        DocumentWriters_[i].DrawString(str, font, location, color);
      }        
    }
    /// <summary>
    /// Measure the space taken by a string using a specific font
    /// </summary>
    /// <param name="str">String to measure</param>
    /// <param name="font">Font to use</param>
    /// <returns>Size of string in specific font</returns>
    public override SizeF MeasureString(string str, Font font)
    {
      // Only the master is measured, so layout follows the master even if other writers would
      // measure differently.
      if (DocumentWriterMaster != null)
        return DocumentWriterMaster.MeasureString(str, font);

      // Without a master, text measures as zero size.
      return SizeF.Empty;
    }
    /// <summary>
    /// Draw a line from one point to another
    /// </summary>
    /// <param name="p1">Point 1, start of line</param>
    /// <param name="p2">Point 2, end of line</param>
    /// <param name="pen">Pen to draw with</param>
    public override void DrawLine(Point p1, Point p2, Pen pen)
    {
      if (DocumentWriterMaster != null)
        DocumentWriterMaster.DrawLine(p1, p2, pen);

      for (int i = 0; i < DocumentWriters_.Count; i++)
        DocumentWriters_[i].DrawLine(p1, p2, pen);
    }
    /// <summary>
    /// Fill a rectangle with a color
    /// </summary>
    /// <param name="rc">Rectangle fill</param>
    /// <param name="color">Color to fill with</param>
    public override void FillRectangle(Rectangle rc, Color color)
    {
      if (DocumentWriterMaster != null)
        DocumentWriterMaster.FillRectangle(rc, color);

      for (int i = 0; i < DocumentWriters_.Count; i++)
        DocumentWriters_[i].FillRectangle(rc, color);
    }
    /// <summary>
    /// Create a new page for writing
    /// </summary>
    /// <param name="sz">Size of page</param>
    public override void NewPage(Size sz)
    {
      base.NewPage(sz);

      // Every writer starts a page of the same size so the page counts stay in step.
      if (DocumentWriterMaster != null)
        DocumentWriterMaster.NewPage(sz);
      
      for (int i = 0; i < DocumentWriters_.Count; i++)
        DocumentWriters_[i].NewPage(sz);
    }
    /// <summary>
    /// Get size of current page
    /// </summary>
    public override Size PageSize
    {
      get
      {
        // Size is reported from the master only; with no master it is empty.
        return DocumentWriterMaster != null ?
          DocumentWriterMaster.PageSize : Size.Empty;
      }
    }
    /// <summary>
    /// Get page margin, all pages have same margin
    /// </summary>
    public override Padding PageMargin
    {
      get
      {
        return DocumentWriterMaster != null ?
          DocumentWriterMaster.PageMargin : Padding.Empty;
      }
      set
      {
        // The comparison uses the master's margin, so without a master any value other than empty
        // is passed on to the secondary writers.
        if (PageMargin == value)
          return;

        if (DocumentWriterMaster != null)
          DocumentWriterMaster.PageMargin = value;

        for (int i = 0; i < DocumentWriters_.Count; i++)
          DocumentWriters_[i].PageMargin = value;
      }
    }
    /// <summary>
    /// Write the device to the specified stream
    /// </summary>
    /// <param name="stream">Stream to write device to</param>
    public override void Write(Stream stream)
    {
      // Only the master writes to the stream; the secondary writers keep their own output.
      if (DocumentWriterMaster != null)
        DocumentWriterMaster.Write(stream);
      else
        ExceptionRequest("DocumentWriterParallel.Write: Writing no supported.");
    }
    #endregion //DocumentWriter
    #endregion //Methods

    #region Properties
    //===================

    /// <summary>
    /// Document writer list to output document write calls to
    /// </summary>
    public List<DocumentWriter> DocumentWriters
    {
      get { return DocumentWriters_; }
    }
    /// <summary>
    /// Document write that is the master and has authority to say what need to written.
    /// All size information uses information written in the master.
    /// </summary>
    public DocumentWriter DocumentWriterMaster
    {
      // May be null; every draw call checks it before use.
      get; set;
    }
    #endregion //Properties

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
      // The master's rectangle is returned; the rectangles returned by the secondary writers are
      // ignored.
      Rectangle rc = DocumentWriterMaster == null ? Rectangle.Empty : DocumentWriterMaster.
        DrawTableColumn(Location, RowSize, Format, Text);

      for (int i = 0; i < DocumentWriters_.Count; i++)
        DocumentWriters_[i].DrawTableColumn(Location, RowSize, Format, Text);
     
      return rc;
    }
    /// <summary>
    /// Draw a sequence of images in a table column
    /// </summary>
    /// <param name="Location">Location for column, top left corner</param>
    /// <param name="RowSize">Size of each row (size is same for each row)</param>
    /// <param name="Format">Format of column</param>
    /// <param name="Image">Image, one entry per row</param>
    /// <returns>Rectangle that circumscribes the column</returns>
    public override Rectangle DrawTableColumn(
         Point Location, Size RowSize, FormatTableColumn Format, params Image[] Image)
    {
      Rectangle rc = DocumentWriterMaster == null ? Rectangle.Empty : DocumentWriterMaster.
        DrawTableColumn(Location, RowSize, Format, Image);

      for (int i = 0; i < DocumentWriters_.Count; i++)
        DocumentWriters_[i].DrawTableColumn(Location, RowSize, Format, Image);
      
      return rc;   
    }
    void this_Disposing(object sender, EventArgs e)
    {
      if (DocumentWriters_ != null)
        DocumentWriters_.Clear();
      // After disposal the list is null, so any later draw call that loops over it will fail.
      DocumentWriters_ = null;
      DocumentWriterMaster = null;
    }
  }
}

/*
 * Defines the pause tool, marked exclusive and read-only. Its single toolbar button shows a green
 * go icon when unchecked and switches to a red pause icon when checked.
 */
using Basics;
using System.ComponentModel;
using System;
using System.Windows.Forms;

namespace BasicsWinCtrl
{

 [DisplayName("Pause tool")]
 [Description("Pauses all image tools.")]
 [ImageToolExclusive]
 [ImageToolReadOnly]
 public class ImageTool_Nop : ImageToolBase
 {
   public ImageTool_Nop() : base() { Initialize(); }
   public ImageTool_Nop(ImageTool_Nop From) : base(From) { Initialize(); }
   private void Initialize()
   {
   }
   public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
   {
    ToolStripItem Item = ToolStripBarItem_Nop(ImageSize);
    // The tooltip is built from the class's DisplayName and Description attributes, plus a click
    // hint.
    Item.ToolTipText = typeof(ImageTool_Nop).DisplayName() + "\n" + typeof(ImageTool_Nop).Description() + "\nClick to pause tools";
    return new ToolStripItem[]{Item};
   }

   public ToolStripItem ToolStripBarItem_Nop(IconSize ImageSize)
   {
    ToolStripButton mi = new ToolStripButton(Resources.Icons.PreDef.EditGoGreen.ToBitmap(ImageSize));
    mi.CheckedChanged += (object s,  EventArgs e) => 
    {
     if (mi.Checked)
      mi.Image = Resources.Icons.PreDef.EditPauseRed.ToBitmap(ImageSize);
     else
      mi.Image = Resources.Icons.PreDef.EditGoGreen.ToBitmap(ImageSize);
    };
    // A click only sets Checked to true. Nothing in this class clears it, so the unchecked state
    // has to be restored from outside.
    mi.Click += (object s, EventArgs e) => mi.Checked = true;
    mi.Checked = false;
    return mi;
   }
 }

}

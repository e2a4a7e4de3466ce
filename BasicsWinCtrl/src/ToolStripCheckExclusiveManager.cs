/*
 * Makes a set of tool strip items act like radio buttons. It listens to the CheckedChanged event
 * of every registered menu item or button, and when one of them becomes checked it unchecks all
 * the others. Items of other types are kept in the list but not subscribed, and their check state
 * counts as unchecked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Keeps a group of checkable tool strip items (menu items and buttons) exclusive: checking one unchecks the others.
    /// </summary>
    public class ToolStripCheckExclusiveManager
    {
        private List<ToolStripItem> Items = new List<ToolStripItem>();
        /// <summary>
        /// Set while the others are being unchecked, because each Uncheck raises CheckedChanged
        /// again and would re-enter the handler.
        /// </summary>
        private bool Item_CheckedChanged_Active = false;

        public void Items_Add(params ToolStripItem[] Items)
        {
            if (Items == null) return;
            foreach (ToolStripItem tsix in Items)
            {
                // Null and already registered items are skipped, so an item is never subscribed
                // twice.
                if (tsix == null || this.Items.Contains(tsix)) continue;
                this.Items.Add(tsix);
                if (tsix is ToolStripMenuItem) ((ToolStripMenuItem)tsix).CheckedChanged += Item_CheckedChanged;
                else if (tsix is ToolStripButton) ((ToolStripButton)tsix).CheckedChanged += Item_CheckedChanged;
            }
        }
        public void Items_Remove(params ToolStripItem[] Items)
        {
            if (Items == null) return;
            foreach (ToolStripItem tsix in Items)
            {
                if (tsix == null || !this.Items.Remove(tsix)) continue;
                if (tsix is ToolStripMenuItem) ((ToolStripMenuItem)tsix).CheckedChanged -= Item_CheckedChanged;
                else if (tsix is ToolStripButton) ((ToolStripButton)tsix).CheckedChanged -= Item_CheckedChanged;
            }
        }

        private static bool IsChecked(ToolStripItem Item)
        {
            return Item is ToolStripMenuItem ? ((ToolStripMenuItem)Item).Checked : Item is ToolStripButton && ((ToolStripButton)Item).Checked;
        }
        private static void Uncheck(ToolStripItem Item)
        {
            if (Item is ToolStripMenuItem) ((ToolStripMenuItem)Item).Checked = false;
            else if (Item is ToolStripButton) ((ToolStripButton)Item).Checked = false;
        }
        private void Item_CheckedChanged(object sender, EventArgs e)
        {
            ToolStripItem tsi = sender as ToolStripItem;
            // An item that was just unchecked needs no action; only a newly checked one clears the
            // rest.
            if (Item_CheckedChanged_Active || tsi == null || !IsChecked(tsi)) return;
            Item_CheckedChanged_Active = true;
            try
            {
                // A copy is iterated so that a handler raised by an Uncheck may add or remove
                // items without breaking the loop.
                foreach (ToolStripItem tsix in Items.ToArray())
                    if (tsix != tsi && IsChecked(tsix)) Uncheck(tsix);
            }
            finally { Item_CheckedChanged_Active = false; }
        }
    }
}

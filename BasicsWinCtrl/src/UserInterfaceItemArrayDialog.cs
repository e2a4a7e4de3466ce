/*
 * Edits an ordered list of items in a dialog: the list is held in Items and mirrored in a list
 * box, with an item editor above it and Up, Down and Delete buttons on the right. Every change to
 * the order or contents, and every assignment of the list, alters Items first and then calls
 * UpdateList. UpdateList rebuilds the list box, selects an index, hands the selected item to the
 * editor and refreshes which buttons are enabled. The editor works on the item objects themselves,
 * so the returned array holds the edited objects. Layout is recomputed whenever the panel is
 * resized.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Dialog editing a list of <see cref="BasicsWinCtrl.UserInterfaceItem"/>s: order, removal, name and description.
    /// </summary>
    public class UserInterfaceItemArrayDialog : InputDialog
    {
        private ListBox lb_Items;
        private UserInterfaceItemWinCtrl uii_Item;
        private Button bt_Up, bt_Down, bt_Delete;
        private BaseControl bc_Panel;
        /// <summary>
        /// List box index i always shows Items[i], because the list box is rebuilt from Items after
        /// each change; the handlers rely on this to index Items with SelectedIndex.
        /// </summary>
        private List<UserInterfaceItem> Items = new List<UserInterfaceItem>();

        /// <param name="ItemTypeName">Name of the kind of item, used in the labels (e.g. "template").</param>
        public UserInterfaceItemArrayDialog(string ItemTypeName) : base(new BaseControl())
        {
            bc_Panel = InputWinCtrl.ClientControl as BaseControl;
            lb_Items = new ListBox() { IntegralHeight = false };
            uii_Item = new UserInterfaceItemWinCtrl(ItemTypeName) { SizeAutoAdapt = true };
            bt_Up = new Button() { Text = "Up" };
            bt_Down = new Button() { Text = "Down" };
            bt_Delete = new Button() { Text = "Delete" };
            bc_Panel.Controls_AddRange(lb_Items, uii_Item, bt_Up, bt_Down, bt_Delete);
            lb_Items.SelectedIndexChanged += (ss, ee) => { uii_Item.UserInterfaceItem = lb_Items.SelectedItem as UserInterfaceItem; UpdateButtons(); };
            // Putting the same object back at index i makes the list box redraw that entry from
            // ToString, which returns Name, so the shown text follows the typing.
            uii_Item.BaseControlLabelledName.ClientControl.TextChanged += (ss, ee) => { int i = lb_Items.SelectedIndex; if (i >= 0) lb_Items.Items[i] = Items[i]; };
            bt_Up.Click += (ss, ee) => Move(-1);
            bt_Down.Click += (ss, ee) => Move(+1);
            bt_Delete.Click += (ss, ee) =>
            {
                int i = lb_Items.SelectedIndex;
                if (i < 0) return;
                Items.RemoveAt(i);
                // Keeps the selection at the same position or the new last one: deleting index 2
                // of 3 selects index 1, and deleting the only item selects -1, that is nothing.
                UpdateList(Math.Min(i, Items.Count - 1));
            };
            bc_Panel.SizeChanged += (ss, ee) => UpdateControl();
            Text = "Edit " + ItemTypeName + " list";
            UpdateList(-1);
        }

        /// <summary>
        /// The edited items.
        /// </summary>
        public UserInterfaceItem[] UserInterfaceItemArray
        {
            // The array is a new container, but it holds the same item objects that the editor
            // changed.
            get { return Items.ToArray(); }
            // The given array is copied into a new list, so moving or deleting does not alter the
            // caller's array; null gives an empty list, and the first item is selected when there
            // is one.
            set { Items = new List<UserInterfaceItem>(value ?? new UserInterfaceItem[0]); UpdateList(Items.Count > 0 ? 0 : -1); }
        }

        private void Move(int d)
        {
            int i = lb_Items.SelectedIndex, j = i + d;
            // Nothing happens without a selection or at an end, e.g. Up on index 0 gives j = -1.
            if (i < 0 || j < 0 || j >= Items.Count) return;
            UserInterfaceItem x = Items[i];
            Items[i] = Items[j];
            Items[j] = x;
            UpdateList(j);
        }
        private void UpdateList(int SelectedIndex)
        {
            lb_Items.BeginUpdate();
            lb_Items.Items.Clear();
            foreach (UserInterfaceItem uix in Items) lb_Items.Items.Add(uix);
            lb_Items.EndUpdate();
            // An index of -1 clears the selection, and the editor then gets null.
            lb_Items.SelectedIndex = SelectedIndex;
            uii_Item.UserInterfaceItem = lb_Items.SelectedItem as UserInterfaceItem;
            UpdateButtons();
        }
        private void UpdateButtons()
        {
            int i = lb_Items.SelectedIndex;
            bt_Up.Enabled = i > 0;
            // Down is only enabled before the last item; with 3 items, indices 0 and 1 allow it.
            bt_Down.Enabled = i >= 0 && i < Items.Count - 1;
            bt_Delete.Enabled = i >= 0;
        }
        private void UpdateControl()
        {
            Rectangle cr = bc_Panel.ClientRectangle;
            int dX = bc_Panel.dX, dY = bc_Panel.dY;
            // Buttons are at least 75 pixels wide and all take the Delete button's preferred size.
            int bw = Math.Max(bt_Delete.PreferredSize.Width, 75), bh = bt_Delete.PreferredSize.Height;
            // The editor keeps its own height and only gets the full width; the list box and
            // buttons start dY below it.
            uii_Item.Bounds = new Rectangle(cr.Left, cr.Top, cr.Width, uii_Item.Height);
            int top = uii_Item.Bottom + dY;
            // Math.Max keeps the width and height from going negative when the panel is smaller
            // than the editor and the buttons.
            lb_Items.Bounds = new Rectangle(cr.Left, top, Math.Max(0, cr.Width - bw - dX), Math.Max(0, cr.Bottom - top));
            bt_Up.Bounds = new Rectangle(cr.Right - bw, top, bw, bh);
            bt_Down.Bounds = new Rectangle(cr.Right - bw, bt_Up.Bottom + dY, bw, bh);
            bt_Delete.Bounds = new Rectangle(cr.Right - bw, bt_Down.Bottom + dY, bw, bh);
        }
    }
}

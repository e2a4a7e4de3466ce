/*
 * A checkable menu item that fills a bar with its Color on every paint, inset from the left by the
 * item's height plus four pixels. Handlers passed to the constructor are attached before Checked
 * is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public class ColorToolStripMenuItem : ToolStripMenuItemCheckable
    {
        private Color Color_;

        public ColorToolStripMenuItem(Color Color) : this(Color, null, false)
        {
        }

        public ColorToolStripMenuItem(Color Color, EventHandler OnClick) : this(Color, OnClick, null, false)
        {
        }

        public ColorToolStripMenuItem(Color Color, EventHandler OnClick, bool Checked) : this(Color, OnClick, null, Checked)
        {
        }

        public ColorToolStripMenuItem(Color Color, EventHandler OnClick, EventHandler OnColorChanged, bool Checked)
        {
            Color_ = Color;
            ColorChanged += OnColorChanged;
            Click += OnClick;
            this.Checked = Checked;
            Paint += PaintColor;
        }

        public Color Color
        {
            get
            {
                return Color_;
            }
            set
            {
                // Comparing ToArgb values rather than the Color structs means Color.Red and
                // Color.FromArgb(255, 0, 0) count as equal, so ColorChanged is not raised.
                if (Color_.ToArgb() == value.ToArgb()) return;
                Color_ = value;
                ColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ColorChanged;

        public Padding ColorBarPadding
        {
            get
            {
                // The left inset leaves a square of the item's height plus four pixels: a
                // 22-pixel-high item gives Padding(26, 1, 3, 1).
                return new Padding(Height + 4, 1, 3, 1);
            }
        }

        private void PaintColor(object sender, PaintEventArgs args)
        {
            Graphics G = args.Graphics;
            // Both paddings are removed from the item's full area, so the bar keeps its place and
            // size whatever part is being repainted.
            Rectangle Rect = new Rectangle(Point.Empty, Size).Shrink(Padding).Shrink(ColorBarPadding);
            // The bar is drawn after the base painting, on top of it.
            G.FillRectangle(new SolidBrush(Color), Rect);
        }
    }
}

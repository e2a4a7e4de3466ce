using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Item of a <see cref="ComboBoxImageWinCtrl"/>: image and text, with a tag object.
    /// </summary>
    public class ComboBoxImageItem
    {
        public ComboBoxImageItem()
        {
        }
        public ComboBoxImageItem(Image Image, string Text, object Tag)
        {
            this.Image = Image;
            this.Text = Text;
            this.Tag = Tag;
        }

        public Image Image { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }

        public override string ToString() { return Text ?? string.Empty; }
    }
}

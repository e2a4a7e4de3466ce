/*
 * Shows a borderless, topmost splash form with an image and optional text on a separate thread,
 * and lets any thread close it. StartDialog creates a ManualResetEvent and starts a worker thread
 * that builds the form and runs it with ShowDialog, setting the event once the form is shown.
 * CloseDialog waits on that event and then marshals Close and Dispose onto the splash thread
 * through Invoke. The Dispose override clears the static SplashForm so that StartDialog can accept
 * a new splash. Pressing Escape or clicking the form also goes through CloseDialog.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using Basics;
namespace BasicsWinCtrl
{
    public class SplashDialog : Form
    {
        /// <summary>
        /// The one live splash form; while it is non-null StartDialog throws, and the Dispose
        /// override resets it to null.
        /// </summary>
        private static SplashDialog SplashForm;
        /// <summary>
        /// Event from the latest StartDialog; while it is null, CloseDialog returns at once.
        /// </summary>
        private static ManualResetEvent SplashReady;
        /// <summary>
        /// When true, CloseDialog also disposes the form's image after disposing the form.
        /// </summary>
        public static bool DisposeImage;
        private Image Image;
        public static void StartDialog(Image Image)
        {
            // With empty text, Paint skips DrawString, so the empty area, null font and empty
            // color are never used.
            SplashDialog.StartDialog(Image, string.Empty, Rectangle.Empty, null, Color.Empty);
        }
        public static void StartDialog(Image Image, string Text, Rectangle TextArea, Font Font, Color TextColor)
        {
            if (SplashDialog.SplashForm != null)
                throw new Exception("SplashDialog.StartDialog: Only one splash form allowed.");
            // Ready is set on Shown and again after ShowDialog returns, so a waiter in CloseDialog
            // is released either way.
            ManualResetEvent Ready = new ManualResetEvent(false);
            SplashDialog.SplashReady = Ready;

            // The form runs its own message loop on this thread, so the caller's thread is not
            // blocked.
            Thread Worker = new Thread(() =>
            {
                SplashDialog.SplashForm = new SplashDialog(Image, Text, TextArea, Font, TextColor);
                SplashDialog.SplashForm.Icon =
                    BaseControl.IconDefault.CloneSmart();
                SplashDialog.SplashForm.TopMost = true;
                SplashDialog.SplashForm.Shown += (sender, e) => Ready.Set();
                // Reactivating whenever the form loses focus keeps the splash in front; exceptions
                // from Activate are swallowed.
                SplashDialog.SplashForm.Deactivate += (sender, e) =>
                {
                    if (SplashDialog.SplashForm != null)
                    {
                        try
                        {
                            SplashDialog.SplashForm.Activate();
                        }
                        catch
                        {
                        }
                    }
                };
                SplashDialog.SplashForm.ShowDialog();
                Ready.Set();
            }
            );
            Worker.Start();
        }
        public static void CloseDialog()
        {
            ManualResetEvent Ready = SplashDialog.SplashReady;
            if (Ready == null)
                return;
            // Waits until the splash thread has shown the form, so its handle exists.
            Ready.WaitOne();
            if (SplashDialog.SplashForm == null)
                return;
            try
            {
                // Runs on the splash thread via Invoke, since the form's window belongs to that
                // thread.
                EventHandler EH =
                (sender, e)
                =>
                {
                    try
                    {
                        SplashDialog Form = SplashDialog.SplashForm;
                        // Close ends ShowDialog on the worker thread; Dispose then runs the
                        // override, which nulls SplashForm.
                        Form.Close();
                        Form.Dispose();
                        if (SplashDialog.DisposeImage &&
                            Form != null &&
                            Form.Image != null)
                        {
                            Form.Image.Dispose();
                            Form.Image = null;
                        }
                    }
                    catch
                    {
                    }
                }
                ;
                // Invoke blocks until the handler finishes on the splash thread; any exception it
                // throws is ignored.
                SplashDialog.SplashForm.Invoke(EH);
            }
            catch
            {
            }
        }
        /// <summary>
        /// StartDialog passes a Rectangle, which converts implicitly to this RectangleF.
        /// </summary>
        private SplashDialog(Image Image, string Text, RectangleF TextArea, Font Font, Color TextColor)
        {
            try
            {
                this.FormBorderStyle = FormBorderStyle.None;
                this.Image = Image;
                if (Text == null)
                    Text = string.Empty;
                KeyUp +=
                (sender, e) =>
                {
                    if (e.KeyCode == Keys.Escape)
                        CloseDialog();
                };
                MouseClick +=
                (sender, e) =>
                {
                    CloseDialog();
                };
                Paint +=
                (sender, e) =>
                {
                    if (e.Graphics != null)
                    {
                        // The whole image is stretched over the client area, so the form size
                        // computed below sets the drawn size.
                        e.Graphics.DrawImage(Image, ClientRectangle,
                            new Rectangle(0, 0, Image.Size.Width, Image.Size.Height),
                            GraphicsUnit.Pixel);
                        if (Text.Length > 0)
                            e.Graphics.DrawString(Text, Font, new SolidBrush(TextColor), TextArea);
                    }
                };
                Load +=
                (sender, e) =>
                {
                    SetTopLevel(true);
                };
                // The client size is the image size passed through Stretch with the per-axis DPI
                // factors.
                Size = SizeFromClientSize(Image.Size.ToSizeF().Stretch(
                    ScreeResolutionDpiScaling).ToSize());
                CenterToParent();
            }
            catch
            {
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (SplashDialog.SplashForm != null)
                SplashDialog.SplashForm.Close();

            // Clearing the static reference lets StartDialog accept a new splash.
            SplashDialog.SplashForm = null;
            base.Dispose(disposing);
        }
        private static PointF ScreeResolutionDpiScaling
        {
            get
            {
                // A temporary control supplies a Graphics for reading the screen DPI; both are
                // disposed before returning.
                Control C = new Control();
                Graphics G = C.CreateGraphics();
                // 96 dpi is the baseline, so 144 dpi gives a factor of 1.5 and 96 dpi gives 1.0.
                PointF Result = new PointF(G.DpiX / 96f, G.DpiY / 96f);
                G.Dispose();
                C.Dispose();
                return Result;
            }
        }
    }
}

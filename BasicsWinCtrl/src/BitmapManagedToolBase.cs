/*
 * Base for image tools that work on one BitmapManaged. Assigning BitmapManaged, under ObjectLock,
 * moves the change subscriptions from the previous bitmap to the new one. The bitmap's content and
 * image-context changes are then re-raised as this tool's own events, with the tool as sender.
 */
using System;
using Basics;

namespace BasicsWinCtrl
{
    public abstract class BitmapManagedToolBase : ImageToolBase, IBitmapManagedTool
    {
        private BitmapManaged BitmapManaged_;

        public virtual BitmapManaged BitmapManaged
        {
            get => BitmapManaged_;
            // Unsubscribes from the old bitmap before storing the new one, so only the current
            // bitmap forwards changes; null is allowed and leaves no subscription.
            // BitmapManagedChanged is raised on every assignment, and failures go to
            // ExceptionRequest.
            set
            {
                lock (ObjectLock)
                {
                    try
                    {
                        if (BitmapManaged_ != null)
                        {
                            BitmapManaged_.BitmapChanged -= BitmapManaged_BitmapChanged;
                            BitmapManaged_.ImageContextChanged -= BitmapManaged_ImageContextChanged;
                        }
                        BitmapManaged_ = value;
                        if (BitmapManaged_ != null)
                        {
                            BitmapManaged_.BitmapChanged += BitmapManaged_BitmapChanged;
                            BitmapManaged_.ImageContextChanged += BitmapManaged_ImageContextChanged;
                        }
                        BitmapManagedChanged?.Invoke(this, e: EventArgs.Empty);
                    }
                    catch(Exception ex)
                    {
                        ExceptionRequest(GetType().Name + ".set_BitmapManaged: Exception assigning BitmapManaged '" + value + "'.", ex);
                    }
                }
            }
        }

        public virtual event EventHandler BitmapManagedChanged;
        public virtual event EventHandler BitmapManagedContentChanged;
        public virtual event EventHandler BitmapManagedImageContextChanged;

        /// <summary>
        /// The tool applies only to a bitmap that is assigned and not empty.
        /// </summary>
        public override bool ToolApplicable => BitmapManaged_ != null && !BitmapManaged_.IsEmpty;

        private void BitmapManaged_BitmapChanged(object sender, EventArgs e) => BitmapManagedContentChanged?.Invoke(this, e);
        private void BitmapManaged_ImageContextChanged(object sender, EventArgs e) => BitmapManagedImageContextChanged?.Invoke(this, e);

        #region Construction
        protected BitmapManagedToolBase() : base() { }
        #endregion
    }
}

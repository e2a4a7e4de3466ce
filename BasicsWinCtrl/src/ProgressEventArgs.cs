using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Progress of a job between <see cref="Min"/> and <see cref="Max"/>; a handler may set
    /// <see cref="Cancel"/> when <see cref="CancelSupported"/>.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs()
        {
        }

        public ProgressEventArgs(string Message, int Min, int Max)
        {
            this.Message = Message;
            this.Min = Min;
            this.Max = Max;
            this.Value = Min;
        }

        public string Message;
        public int Min;
        public int Max;
        public int Value;
        public bool Cancel;
        public bool CancelSupported;
        public bool UseProgressBar = true;
    }
}

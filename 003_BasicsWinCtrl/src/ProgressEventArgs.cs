using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Progress of a job between <see cref="Minimum"/> and <see cref="Maximum"/>; a handler may set
    /// <see cref="Cancel"/> when <see cref="CancelSupported"/>.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(string Message, int Minimum, int Maximum)
        {
            this.Message = Message;
            this.Minimum = Minimum;
            this.Maximum = Maximum;
            this.Value = Minimum;
        }

        public string Message;
        public int Minimum;
        public int Maximum;
        public int Value;
        public bool Cancel;
        public bool CancelSupported;
        public bool UseProgressBar = true;
    }
}

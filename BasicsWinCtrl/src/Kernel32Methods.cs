using System.Diagnostics;

namespace BasicsWinCtrlUnsafe
{
    /// <summary>
    /// Queries about the operating system resources of the current process.
    /// </summary>
    public static class Kernel32Methods
    {
        /// <summary>Number of handles the current process holds.</summary>
        public static int WindowHandlesCurrentProcess()
        {
            using (Process p = Process.GetCurrentProcess())
                return p.HandleCount;
        }
    }
}

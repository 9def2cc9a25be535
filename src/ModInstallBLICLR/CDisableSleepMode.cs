/*
 * Constructing an instance asks Windows, through kernel32, to keep the system from sleeping; the
 * instance holds no state.
 */
using System.Runtime.InteropServices;

namespace ModInstallBLICLR
{
    /// <summary>
    /// Keeps Windows from sleeping while the program runs.
    /// </summary>
    public class CDisableSleepMode
    {
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        public CDisableSleepMode()
        {
            // ES_CONTINUOUS keeps the request in force until this thread exits or sets the state
            // again; the display may still turn off.
            SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED);
        }
    }
}

using System.Diagnostics;

namespace Intel.DebugTrace
{
    public enum DEBUG_PRINT_LEVEL
    {
        DEBUG_PRINT_LEVEL_ERROR,
        DEBUG_PRINT_LEVEL_INFO
    }

    public static class DebugTraces
    {
        /// <summary>
        /// Writes the message through System.Diagnostics.Trace, under its level.
        /// </summary>
        public static void Print(DEBUG_PRINT_LEVEL level, string message)
        {
            Trace.WriteLine(message, level.ToString());
        }
    }
}

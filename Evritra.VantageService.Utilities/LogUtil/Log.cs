namespace Evritra.VantageService.Utilities.LogUtil
{
    public static class Log
    {
        /// <summary>
        /// Logs the message as an error when the condition does not hold.
        /// </summary>
        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Logger.Error("Assert failed: " + message);
            }
        }
    }
}

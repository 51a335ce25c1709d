using System.Runtime.CompilerServices;

namespace Evritra.LdeApi.Logger
{
    /// <summary>The fixed log texts the engine API's services write.</summary>
    public enum Logs
    {
        Start,
        End,
        Exception,
    }

    public static class LogUtil
    {
        public static string GetCallerMemberName([CallerMemberName] string callerName = "") => callerName;
    }
}

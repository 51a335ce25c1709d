using System;

namespace Evritra.VantageService.Utilities.ExceptionUtil
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The message of the exception and of each inner exception, innermost last.
        /// </summary>
        public static string GetTranslatedExceptionMessage(this Exception e)
        {
            var message = e.Message;
            for (var inner = e.InnerException; inner != null; inner = inner.InnerException)
            {
                message += " ---> " + inner.Message;
            }

            return message;
        }

        /// <summary>
        /// The exception's type, message and stack trace with those of its inner exceptions.
        /// </summary>
        public static string GetStackTrace(this Exception e) => e.ToString();
    }
}

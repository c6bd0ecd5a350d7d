using System;

namespace ElleVel.Classes.Utils
{

    /// <summary>
    /// Central hook for errors raised while waiting on HTTP requests.
    /// </summary>
    public static class ExceptionHandlingUtils
    {

        /// <summary>
        /// Handling <paramref name="exception"/> raised while waiting for a request
        /// </summary>
        /// <param name="exception"></param>
        public static void HandleWaitExceptions(Exception exception)
        {

        }
    }
}

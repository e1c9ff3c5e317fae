/*
 * Buffers log lines in a static list so they can be drained in one batch; Peek signals that lines
 * are waiting.
 */
using System;

using System.Collections.Generic;
using System.Linq;

namespace ZalreTix
{
    public static class BelreNiaSDK_LOG
    {
        public static bool IsUse = false;
        public static bool Peek = false;
        private static List<string> logStack = new List<string>();

        public static void PushLog(String log)
        {
            logStack.Add(log);
            Peek = true;
        }

        /// <summary>
        /// Returns all pending lines in push order and clears them, or null (not an empty array)
        /// when none are waiting.
        /// </summary>
        public static String[] PopLog()
        {
            if (logStack.Count > 0)
            {
                Peek = false;
                String[] logBack = logStack.ToArray();
                logStack.Clear();

                return logBack;
            }
            else
            {
                return null;
            }
        }
    }
}

using System;

namespace AlriLio.Utils.Common
{
    /// <summary>
    /// 日志服务：每条日志以级别和消息写成一行，输出到标准错误流。
    /// </summary>
    public static class LoggingService
    {
        /// <summary>
        /// 记录错误
        /// </summary>
        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        /// <summary>
        /// 记录调试信息
        /// </summary>
        public static void Debug(string message)
        {
            Write("DEBUG", message);
        }

        private static void Write(string level, string message)
        {
            try
            {
                Console.Error.WriteLine("[{0}] {1}", level, message);
            }
            catch (NotSupportedException)
            {
                // The error stream is already closed when a finalizer logs while the program ends.
            }
        }
    }
}

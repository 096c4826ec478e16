using System;
using System.IO;

namespace GALNOREL.Logging
{
    /// <summary>
    /// Appends one line per message (time, level, message) to a log file in the program's folder.
    /// </summary>
    public class Logger
    {
        public static Logger Log { get; } = new Logger(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GALNOREL.ClientData.log"));

        private readonly string _path;
        private readonly object _sync = new object();

        private Logger(string path)
        {
            _path = path;
        }

        public void Error(object message)
        {
            // Syncs log from worker threads, so writes are serialized.
            lock (_sync)
            {
                File.AppendAllText(_path, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} ERROR {message}{Environment.NewLine}");
            }
        }
    }
}

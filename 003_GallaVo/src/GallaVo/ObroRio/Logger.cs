using System;
using System.Timers;
using System.IO;
using System.Security;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository;

namespace GallaVo.ObroRio
{
    /// <summary>
    /// This is a static wrapper class aimed at managing the Logger (Singleton) class (log4net).
    /// Logger is a Singleton so accessing members from different libraries is done in this class.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Sets the threshold of all appenders of the given type.
        /// </summary>
        /// <param name="appender"></param>
        /// <param name="level"></param>
        public static void SetLogAppenderThreshold(Appenders appender, LogLevel level)
        {
            Level lvl;
            switch (level)
            {
                case LogLevel.Debug:
                    lvl = Level.Debug;
                    break;
                case LogLevel.Info:
                    lvl = Level.Info;
                    break;
                case LogLevel.Warn:
                    lvl = Level.Warn;
                    break;
                case LogLevel.Error:
                    lvl = Level.Error;
                    break;
                case LogLevel.Fatal:
                    lvl = Level.Fatal;
                    break;
                case LogLevel.Off:
                    lvl = Level.Off;
                    break;
                // Any unmapped LogLevel turns the appender off rather than leaving it unchanged.
                default:
                    lvl = Level.Off;
                    break;
            }

            // Only appenders of the requested type change. Appenders.None hits the default case
            // and writes one debug line per appender.
            ILoggerRepository repository = LogManager.GetRepository();
            foreach (IAppender appnd in repository.GetAppenders())
            {
                switch (appender)
                {
                    case Appenders.File:
                        if (appnd is FileAppender)
                        {
                            FileAppender fa = (FileAppender)appnd;
                            fa.Threshold = lvl;
                        }
                        break;
                    case Appenders.Console:
                        if (appnd is ConsoleAppender)
                        {
                            ConsoleAppender ca = (ConsoleAppender)appnd;
                            ca.Threshold = lvl;
                        }
                        break;
                    case Appenders.Output_Debug_String:
                        if (appnd is OutputDebugStringAppender)
                        {
                            OutputDebugStringAppender odsa = (OutputDebugStringAppender)appnd;
                            odsa.Threshold = lvl;
                        }
                        break;
                    default:
                        WriteToLog("ObroRio:Logger:ChangeLogThreshold - Unknown appender type", Logger.LogLevel.Debug);
                        break;
                }
            }
        }

        /// <summary>
        /// Invokes the log object to write logs based on selected log level and data.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="level"></param>
        public static void WriteToLog(string data, LogLevel level)
        {
            // Nothing is written for LogLevel.Off or an unknown value. Each level is also filtered
            // by log4net's own enabled check.
            switch (level)
            {
                case LogLevel.Debug:
                    if (logger.IsDebugEnabled)
                        logger.Debug(data);
                    break;
                case LogLevel.Error:
                    if (logger.IsErrorEnabled)
                        logger.Error(data);
                    break;
                case LogLevel.Fatal:
                    if (logger.IsFatalEnabled)
                        logger.Fatal(data);
                    break;
                case LogLevel.Info:
                    if (logger.IsInfoEnabled)
                        logger.Info(data);
                    break;
                case LogLevel.Warn:
                    if (logger.IsWarnEnabled)
                        logger.Warn(data);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Logging Levels
        /// </summary>
        public enum LogLevel
        {
            /// <summary>
            /// To write logs for debugging or for display
            /// </summary>
            Debug = 1,
            /// <summary>
            /// To write Error Logs.
            /// </summary>
            Error = 2,
            /// <summary>
            /// To write fatal logs.
            /// </summary>
            Fatal = 3,
            /// <summary>
            /// To write logs with information.
            /// </summary>
            Info = 4,
            /// <summary>
            /// To write logs for warnings.
            /// </summary>
            Warn = 5,
            /// <summary>
            /// To Disable logging.
            /// </summary>
            Off = 6,
        }
        /// <summary>
        /// Logging Types
        /// </summary>
        public enum Appenders
        {
            File = 0,
            Output_Debug_String = 1,
            Console = 2,
            None = 3,
        }

        /// <summary>
        /// To access the Logger object.
        /// </summary>
        static readonly ILog logger = LogManager.GetLogger(typeof(Logger));
    }
}

/*
 * Implements ILogger on top of NLog by turning each call into one pre-formatted string for an NLog
 * Logger. Level-named methods forward to the matching Log overload, each Log overload forwards to
 * WriteLog, and WriteLog builds the text with FormatLog before choosing the NLog method for the
 * level. The only state is the wrapped NLog logger, fixed at construction.
 */
using System;
using System.Linq;
using System.Text;
using NLog;

namespace QuariRo.Common.Logging
{
	public class AndromedaLogger : ILogger
	{
		/// <summary>
		/// Set once by whichever constructor runs; every entry from this instance goes to this NLog
		/// logger and its configured targets.
		/// </summary>
		private readonly Logger m_logger;

		public AndromedaLogger()
		{
			// GetCurrentClassLogger names the logger after its calling class, which here is
			// AndromedaLogger itself, not the class using this instance.
			m_logger = LogManager.GetCurrentClassLogger();
		}

		public AndromedaLogger(string name, Type type)
		{
			m_logger = LogManager.GetLogger(name, type);
		}

		public AndromedaLogger(string name)
		{
			m_logger = LogManager.GetLogger(name);
		}

		/// <summary>
		/// Composite formatting is applied only when args has at least one element, so braces in a
		/// message without args are kept literally; a placeholder past the end of args makes
		/// AppendFormat throw FormatException. Example: "Load {0}" with args {"a.xml"} and an
		/// InvalidOperationException thrown in Parse with text "Bad" gives "Load a.xml : Parse
		/// System.InvalidOperationException Bad". A null message and null exception give an empty
		/// string.
		/// </summary>
		private static string FormatLog(Exception exception, string message, params object[] args)
		{
			var log = new StringBuilder();

			if(!string.IsNullOrEmpty(message))
			{
				if(args != null && args.Any())
				{
					log.AppendFormat(message, args);
				}
				else
				{
					log.Append(message);
				}
			}

			if(exception != null)
			{
				// The " : " separator is written only after message text, and the site name is
				// left out when TargetSite is null.
				log.AppendFormat("{0}{1}{2} {3}",
				                 log.Length > 0 ? " : " : string.Empty,
				                 exception.TargetSite == null ? string.Empty : string.Format("{0} ", exception.TargetSite.Name),
				                 exception.GetType(),
				                 exception.Message);
			}
			
			return log.ToString();
		}

		/// <summary>
		/// Any value outside the four cases, such as an integer cast to LogLevel, throws
		/// ArgumentOutOfRangeException instead of being logged.
		/// </summary>
		private void WriteLog(LogLevel level, Exception exception, string message, params object[] args)
		{
			switch(level)
			{
				case LogLevel.Debug:
					m_logger.Debug(FormatLog(exception, message, args));
					break;

				case LogLevel.Info:
					m_logger.Info(FormatLog(exception, message, args));
					break;

				case LogLevel.Warning:
					m_logger.Warn(FormatLog(exception, message, args));
					break;

				case LogLevel.Error:
					m_logger.Error(FormatLog(exception, message, args));
					break;

				default:
					throw new ArgumentOutOfRangeException("level", level, null);
			}
		}

		public void Log(LogLevel level, Exception exception, string message, params object[] args)
		{
			WriteLog(level, exception, message, args);
		}

		/// <summary>
		/// Calling WriteLog without args passes an empty params array, so FormatLog appends the
		/// message as is.
		/// </summary>
		public void Log(LogLevel level, Exception exception, string message)
		{
			WriteLog(level, exception, message);
		}

		public void Log(LogLevel level, Exception exception)
		{
			// A null message makes FormatLog write only the exception part, with no leading
			// separator.
			WriteLog(level, exception, null);
		}

		public void Log(LogLevel level, string message, params object[] args)
		{
			WriteLog(level, null, message, args);
		}

		public void Log(LogLevel level, string message)
		{
			WriteLog(level, null, message);
		}

		/// <summary>
		/// The level-named overloads below only fix the level and call the Log overload with the
		/// same parameters.
		/// </summary>
		public void Debug(Exception exception, string message, params object[] args)
		{
			Log(LogLevel.Debug, exception, message, args);
		}

		public void Debug(Exception exception, string message)
		{
			Log(LogLevel.Debug, exception, message);
		}

		public void Debug(Exception exception)
		{
			Log(LogLevel.Debug, exception);
		}

		public void Debug(string message, params object[] args)
		{
			Log(LogLevel.Debug, message, args);
		}

		public void Debug(string message)
		{
			Log(LogLevel.Debug, message);
		}

		public void Info(Exception exception, string message, params object[] args)
		{
			Log(LogLevel.Info, exception, message, args);
		}

		public void Info(Exception exception, string message)
		{
			Log(LogLevel.Info, exception, message);
		}

		public void Info(Exception exception)
		{
			Log(LogLevel.Info, exception);
		}

		public void Info(string message, params object[] args)
		{
			Log(LogLevel.Info, message, args);
		}

		public void Info(string message)
		{
			Log(LogLevel.Info, message);
		}

		public void Warning(Exception exception, string message, params object[] args)
		{
			Log(LogLevel.Warning, exception, message, args);
		}

		public void Warning(Exception exception, string message)
		{
			Log(LogLevel.Warning, exception, message);
		}

		public void Warning(Exception exception)
		{
			Log(LogLevel.Warning, exception);
		}

		public void Warning(string message, params object[] args)
		{
			Log(LogLevel.Warning, message, args);
		}

		public void Warning(string message)
		{
			Log(LogLevel.Warning, message);
		}

		public void Error(Exception exception, string message, params object[] args)
		{
			Log(LogLevel.Error, exception, message, args);
		}

		public void Error(Exception exception, string message)
		{
			Log(LogLevel.Error, exception, message);
		}

		public void Error(Exception exception)
		{
			Log(LogLevel.Error, exception);
		}

		public void Error(string message, params object[] args)
		{
			Log(LogLevel.Error, message, args);
		}

		public void Error(string message)
		{
			Log(LogLevel.Error, message);
		}
	}
}

/*
 * Declares the logging contract: for each of four levels, five overloads combining an optional
 * exception, a message and optional format arguments, plus the same five on Log with the level
 * passed as a parameter.
 */
using System;

namespace QuariRo.Common.Logging
{
	public interface ILogger
	{
		void Debug(Exception exception, string message, params object[] args);
		void Debug(Exception exception, string message);
		void Debug(Exception exception);
		void Debug(string message, params object[] args);
		void Debug(string message);

		void Error(Exception exception, string message, params object[] args);
		void Error(Exception exception, string message);
		void Error(Exception exception);
		void Error(string message, params object[] args);
		void Error(string message);

		void Info(Exception exception, string message, params object[] args);
		void Info(Exception exception, string message);
		void Info(Exception exception);
		void Info(string message, params object[] args);
		void Info(string message);

		/// <summary>
		/// In AndromedaLogger the level-named methods only forward to these Log overloads, so both
		/// sets give the same output for the same level.
		/// </summary>
		void Log(LogLevel level, Exception exception, string message, params object[] args);
		void Log(LogLevel level, Exception exception, string message);
		void Log(LogLevel level, Exception exception);
		void Log(LogLevel level, string message, params object[] args);
		void Log(LogLevel level, string message);

		void Warning(Exception exception, string message, params object[] args);
		void Warning(Exception exception, string message);
		void Warning(Exception exception);
		void Warning(string message, params object[] args);
		void Warning(string message);
	}
}

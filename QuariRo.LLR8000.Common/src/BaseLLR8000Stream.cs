using QuariRo.Common.EvMan;
using QuariRo.Common.EventSources;
using QuariRo.Common.Logging;
using System;
using System.Text.RegularExpressions;
using System.Timers;

namespace QuariRo.LLR8000.Common
{
	public abstract class BaseLLR8000Stream
	{
		protected const int MESSAGE_LENGTH = 28;
		/// <summary>
		/// A message starts with ten digits followed by any eighteen characters, which makes 28 in
		/// total; Singleline lets the dot match line breaks too.
		/// </summary>
		private const string SEARCH_PATTERN = "\\d{10}.{18}";
		#region fields and properties

		/// <summary>
		/// Logger
		/// </summary>
		protected AndromedaLogger Logger { get; set; }

		/// <summary>
		/// Event processor. Converts type received text message to internal presentation
		/// </summary>
		private LLR8000EventProcessor Processor { get; }

		/// <summary>
		/// Buffer containing data from a message
		/// </summary>
		private volatile String BufferData = string.Empty;
		/// <summary>
		/// Guards BufferData, which is changed both by ProcessData and by the timer thread.
		/// </summary>
		protected readonly object BufferLock = new object();

		/// <summary>
		/// A timer for clearing the buffer after the specified time if no synchronization is achieved
		/// </summary>
		private Timer BufferTimer { get; set; } = new Timer(500);
		#endregion

		#region constructors
		protected BaseLLR8000Stream()
		{
			BufferTimer.Elapsed += BufferTimer_Elapsed;
			// One shot only: the timer is started again each time a partial message is left
			// waiting.
			BufferTimer.AutoReset = false;
		}

		protected BaseLLR8000Stream(CommonEventSourceConfig config, EvManSender evMan, String loggerName) : this()
		{
			Logger = new AndromedaLogger(loggerName);
			Processor = new LLR8000EventProcessor(config, evMan, Logger);
		}

		protected BaseLLR8000Stream(LLR8000EventProcessor processor, AndromedaLogger logger) : this()
		{
			Logger = logger;
			Processor = processor;
		}
		#endregion

		#region abstract

		/// <summary>
		/// Processing processed messages from LLR8000
		/// </summary>
		/// <param name="message"></param>
		protected abstract void OnProcessedMessage(String message);

		#endregion

		#region virtual methods
		protected virtual void BeforeFlushBuffer(String bufferData, String error)
		{
		}
		#endregion

		#region events handler
		/// <summary>
		/// Processing completely received data from LLR8000
		/// </summary>
		/// <param name="message"></param>
		public void ProcessData(String message)
		{
			// The timer is stopped before the lock is taken, so fresh data arriving cancels a
			// pending timeout flush.
			BufferTimer.Stop();

			lock (BufferLock)
			{
				try
				{
					// New data is appended to any leftover tail, so a message split across reads
					// can be rebuilt.
					BufferData += message;
					TryAssemblyMessage();
				}
				catch (LLR8000Exception e) 
				{
					// On any failure the whole buffer is dropped, including later messages that
					// were already joined onto it.
					FlushBuffer(e.Message);
					Processor.SendSystemEvent(e);

				}
				catch (Exception e)
				{
					FlushBuffer(e.Message);
					Processor.SendSystemEvent(SystemEventEnum.ZZWK, e.Message);
				}
			}
		}

		public void SendSystemEvent(SystemEventEnum se, String message)
		{
			Processor.SendSystemEvent(se, message);
		}

		/// <summary>
		/// After waiting 500 ms, the previously entered data is discarded 
		/// if during this time no new data arrived
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BufferTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			lock (BufferLock)
			{
				// Data that came while this waited for the lock restarted the timer or left the
				// buffer empty; then there is nothing to time out.
				if (BufferTimer.Enabled || String.IsNullOrEmpty(BufferData))
					return;
				// This only fires if less than 28 characters have sat in the buffer for 500 ms
				// with no new data.
				FlushBuffer(@"Buffer cleared by timeout");
				Processor.SendSystemEvent(SystemEventEnum.ZZWK, @"Buffer cleared by timeout");
			}
		}
		#endregion

		#region methods
		protected void FlushBuffer(String error)
		{
			// An empty buffer is skipped, so BeforeFlushBuffer only ever sees data that is about
			// to be lost.
			if (String.IsNullOrEmpty(BufferData))
				return;

			BeforeFlushBuffer(BufferData, error);
			BufferData = string.Empty;
		}
		#endregion

		#region private methods
		/// <summary>
		/// Generation of messages from the buffer, an asynchronous event on a received state message
		/// </summary>
		private void TryAssemblyMessage()
		{
			if (BufferData.Length < MESSAGE_LENGTH)
			{
				// A short tail restarts the 500 ms wait for the rest of the message.
				BufferTimer.Start();
				return;
			}

			var match = Regex.Match(BufferData, SEARCH_PATTERN, RegexOptions.Singleline);
			if (match != null && match.Success)
			{
				// Any text before the match is dropped without notice. For example, "xx" followed
				// by a valid 28 character message gives match.Index 2.
				var message = BufferData.Substring(match.Index, MESSAGE_LENGTH);
				Processor.ProcessMessage(message);
				OnProcessedMessage(message);
				BufferData = BufferData.Substring(match.Index + MESSAGE_LENGTH);

				// Recursion goes one level for each complete message, so a buffer of 3 messages
				// needs 3 calls.
				if (BufferData.Length > 0)
					TryAssemblyMessage();
			}
			else
			{
				FlushBuffer(@"Invalid message format. Buffer cleared");
				Processor.SendSystemEvent(SystemEventEnum.ZZWK, "Invalid message format. Buffer cleared");
			}
		}

		#endregion
	}
}

namespace QuariRo.Common.EvMan
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Реализует ведение очереди записей событий на отправку Диспетчеру событий.
	/// </summary>
	public class EventManagerEvents
	{
		#region <--- Поля и константы --->
		
		/// <summary>
		/// FIFO queue of encoded frames. The head is read by Peek and removed only when the server
		/// confirms it.
		/// </summary>
		private readonly Queue<byte[]> m_events;
		private readonly object m_lock = new object();

		#endregion

		#region <--- Конструкторы --->

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="EventManagerEvents"/>.
		/// </summary>
		public EventManagerEvents()
		{
			m_events = new Queue<byte[]>();
		}

		#endregion

		/// <summary>
		/// Количество накопленных событий.
		/// </summary>
		public int Count { get { return m_events.Count; } }

		/// <summary>
		/// Добавляет запись о событии в очередь на отправку.
		/// </summary>
		/// <param name="evenBytes">Контрольная строка (последовательность байт) пакета с событием.</param>
		public void AddEvent(byte[] evenBytes)
		{
			lock (m_lock)
			{
				m_events.Enqueue(evenBytes);
			}
		}
	
		/// <summary>
		/// Проверка на наличие каких либо непереданных событий.
		/// </summary>
		/// <returns>true - есть события; false - нет событий.</returns>
		public bool HasEvents()
		{
			// Unlocked read; a false result is only a hint, and TryGetEvent checks again.
			return m_events.Count > 0;
		}

		/// <summary>
		/// Удаляет последнюю запись о событии из очереди на отправку.
		/// </summary>
		/// <returns>true - успешно; false - в случае неудачной попытки.</returns>
		public bool RemoveLastEvent()
		{
			bool result;
			lock (m_lock)
			{
				try
				{
					// Dequeuing from an empty queue is skipped and still reported as success, so a
					// duplicate acknowledgement is harmless.
					if (m_events.Count > 0)
					{
						m_events.Dequeue();
					}
					result = true;
				}
				catch
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Пытается взять последний элемент очереди.
		/// </summary>
		/// <param name="eventBytes">Контрольная строка пакета последнего события в очереди - вывод. NULL в случае неуспеха.</param>
		/// <returns>true - успешно; false - в случае неудачной попытки.</returns>
		public bool TryGetEvent(out byte[] eventBytes)
		{
			// Fast path outside the lock; Peek inside the lock is still guarded by the catch if
			// the queue was emptied meanwhile.
			if (m_events.Count <= 0)
			{
				eventBytes = null;
				return false;
			}

			bool result;
			lock (m_lock)
			{
				try
				{
					// Peek, not Dequeue: the event must stay queued until the server confirms it.
					eventBytes = m_events.Peek();
					result = true;
				}
				catch
				{
					result = false;
					eventBytes = null;
				}
			}
			return result;
		}
	}
}

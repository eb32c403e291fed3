namespace QuariRo.Common.EvMan
{
	using System;

	/// <summary>
	/// Класс данных, передаваемых в окружение по событию <see cref="EvManNetworkExceptionEventHandler"/>.
	/// </summary>
	public class EvManNetworkErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="EvManNetworkErrorEventArgs"/>.
		/// </summary>
		/// <param name="receivedException">Перехваченный во время обмена с Менеджером событий <see cref="Exception"/>.</param>
		public EvManNetworkErrorEventArgs(Exception receivedException)
		{
			// The exception is stored as passed, including null; handlers receive whatever the
			// messenger caught while connecting, receiving or arming a receive.
			ReceivedException = receivedException;
		}

		#region <--- Свойства --->

		/// <summary>
		/// Перехваченный во время обмена с Менеджером событий <see cref="Exception"/>.
		/// </summary>
		public Exception ReceivedException { get; private set; }

		#endregion
	}
}

namespace QuariRo.Common.EvMan
{
	using System;

	/// <summary>
	/// Делегат события <see cref="EvManMessenger.OnEvManConfirmReceive"/>.
	/// </summary>
	/// <param name="e">пустой <see cref="EventArgs"/>.</param>
	public delegate void EvManConfirmReceiveEventHandler(EventArgs e);

	/// <summary>
	/// Делегат события <see cref="EvManMessenger.OnEvManDataSent"/>.
	/// </summary>
	/// <param name="e">пустой <see cref="EventArgs"/>.</param>
	public delegate void EvManDataSentEventHandler(EventArgs e);

	/// <summary>
	/// Делегат события <see cref="EvManMessenger.OnEvManNetworkConnected"/>.
	/// </summary>
	/// <param name="e">пустой <see cref="EventArgs"/>.</param>
	public delegate void EvManNetworkConnectedEventHandler(EventArgs e);

	/// <summary>
	/// Делегат события <see cref="EvManMessenger.OnEvManNetworkConnectionFail"/>.
	/// </summary>
	/// <param name="e">пустой <see cref="EventArgs"/>.</param>
	public delegate void EvManNetworkConnectionFailEventHandler(EventArgs e);

	/// <summary>
	/// Делегат события <see cref="EvManMessenger.OnEvManNetworkDisconnected"/>.
	/// </summary>
	/// <param name="e">пустой <see cref="EventArgs"/>.</param>
	public delegate void EvManNetworkDisconnectedEventHandler(EventArgs e);

	/// <summary>
	/// Делегат события <see cref="EvManMessenger.OnEvManNetworkException"/>.
	/// </summary>
	/// <param name="e"><see cref="EvManNetworkErrorEventArgs"/>.</param>
	public delegate void EvManNetworkExceptionEventHandler(EvManNetworkErrorEventArgs e);

	/// <summary>
	/// Делегат события <see cref="EvManMessenger.OnEvManResend"/>.
	/// </summary>
	/// <param name="e">пустой <see cref="EventArgs"/>.</param>
	public delegate void EvManResendEventHandler(EventArgs e);

	/// <summary>
	/// Делегат события <see cref="EvManMessenger.OnEvManSendFail"/>.
	/// </summary>
	/// <param name="e">пустой <see cref="EventArgs"/>.</param>
	public delegate void EvManSendFailEventHandler(EventArgs e);
}

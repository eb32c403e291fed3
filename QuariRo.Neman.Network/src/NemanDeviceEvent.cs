
namespace QuariRo.Neman.Network
{
    /// <summary>
    /// Событие изменения состояния физического устройства системы.
    /// </summary>
    /// <param name="sender">Инициатор события (объект, в котором произошло событие).</param>
    /// <param name="device">Данные события об устройстве.</param>
    public delegate void NemanDeviceEvent(object sender, NemanDevice device);
}

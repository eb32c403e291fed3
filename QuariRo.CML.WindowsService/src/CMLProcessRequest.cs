/*
 * Pairs a connected device with the raw bytes received from it, in read-only fields, so both can
 * be handed on together as one request.
 */
namespace QuariRo.CML.WindowsService
{
    /// <summary>
    /// Класс - обработчик запроса
    /// </summary>
    public struct CMLProcessRequest
    {
        public readonly ConnectedDevice Device;
        public readonly byte[] InputBytes;

        public CMLProcessRequest(ConnectedDevice device, byte[] input)
        {
            Device = device;
            InputBytes = input;
        }
    }
}

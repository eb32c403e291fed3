namespace QuariRo.CML.WindowsService
{
    /// <summary>
    /// First byte of the event manager's reply to a frame.
    /// </summary>
    public enum EEvManCode : byte
    {
        Ack = 0x06,
        Nak = 0x15
    }
}

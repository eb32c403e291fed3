namespace QuariRo.WebApi.TransportFile
{
    /// <summary>
    /// One row of a transport file for IContractUpdater; nothing implements the updater, so it has no
    /// members yet.
    /// </summary>
    public class TransportFileRow
    {
    }
}

namespace QuariRo.WebApi.Interfaces
{
    /// <summary>
    /// A model whose [SPParam] properties are sent as stored-procedure parameters by AddParameters.
    /// </summary>
    public interface IAsStorageProcedureParameters
    {
    }
}

namespace QuariRo.WebApi.WebGate.Responses
{
    /// <summary>
    /// A response that WebGateClient reads back from the gateway's JSON.
    /// </summary>
    public interface IResponse
    {
    }
}

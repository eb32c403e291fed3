namespace QuariRo.WebApi.WebGate.Requests
{
    /// <summary>
    /// A request that WebGateClient sends; its RequestAttribute names the route.
    /// </summary>
    public interface IRequest
    {
    }
}

/*
 * Exposes a settable 64-bit row number on any type that implements it.
 */
namespace QuariRo.WebApi.Interfaces
{
    interface INumbered
    {
        long RowNumber { get; set; }
    }
}

/*
 * Wraps one message string so it serializes as a single-field object.
 */
namespace QuariRo.WebApi.Models
{
    public class ErrorMessage
    {
        public string Message { get; set; }
    }
}

/*
 * Lets an exception supply the body that ProcessExceptionFilterAttribute returns with a 400
 * response.
 */
namespace QuariRo.WebApi.Exceptions
{
    public interface IValidationError
    {
        object GetErrorData();
    }
}

using System;
using QuariRo.WebApi.Models;

namespace QuariRo.WebApi.Exceptions
{
    /// <summary>
    /// The request body is missing or could not be read; answered with 400.
    /// </summary>
    public class NoDataException : Exception, IValidationError
    {
        public NoDataException() : base("No data in the request body.") { }

        public object GetErrorData()
        {
            return new ErrorMessage { Message = Message };
        }
    }
}

using System;
using QuariRo.WebApi.Models;

namespace QuariRo.WebApi.Exceptions
{
    /// <summary>
    /// A request the API refuses; ProcessExceptionFilter answers it with 400 and an ErrorMessage body.
    /// </summary>
    public class BadRequestException : Exception, IValidationError
    {
        public BadRequestException(string message) : base(message) { }

        public object GetErrorData()
        {
            return new ErrorMessage { Message = Message };
        }
    }
}

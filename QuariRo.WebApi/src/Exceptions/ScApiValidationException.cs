using System;

namespace QuariRo.WebApi.Exceptions
{
    /// <summary>
    /// A procedure's error return code or a device result code with its message; answered with 400,
    /// the body carrying the message and the code.
    /// </summary>
    public class ScApiValidationException : Exception, IValidationError
    {
        public ScApiValidationException(string message, int code) : base(message)
        {
            Code = code;
        }

        public int Code { get; }

        public object GetErrorData()
        {
            return new { Message, Code };
        }
    }
}

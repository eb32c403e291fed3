using System;
using QuariRo.WebApi.Models;

namespace QuariRo.WebApi.Exceptions
{
    /// <summary>
    /// An id parameter whose text is not in the expected format; answered with 400.
    /// </summary>
    public class IdFormatException : Exception, IValidationError
    {
        public IdFormatException(string paramName, string value)
            : this(paramName, "GUID", value) { }

        public IdFormatException(string paramNames, string expectedFormat, string value)
            : base($"Parameter {paramNames.Replace("@", "")}: '{value}' is not in the format {expectedFormat}.") { }

        public object GetErrorData()
        {
            return new ErrorMessage { Message = Message };
        }
    }
}

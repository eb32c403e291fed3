using System;

namespace QuariRo.WebApi.Exceptions
{
    /// <summary>
    /// A fault of the database side (no or unreadable result code); not a validation error, so 500.
    /// </summary>
    public class ScApiException : Exception
    {
        public ScApiException(string message) : base(message) { }

        public ScApiException(string message, Exception innerException) : base(message, innerException) { }
    }
}

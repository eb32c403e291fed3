using System;

namespace QuariRo.WebApi.Exceptions
{
    /// <summary>
    /// Thrown by a row factory to leave that row out of a list.
    /// </summary>
    public class SkipElementException : Exception
    {
        public SkipElementException(string message) : base(message) { }
    }
}

using System;

namespace ZenneRex.EasyJson
{
    /// <summary>
    /// Thrown when text is not JSON or does not fit the type asked for.
    /// </summary>
    public class EasyJsonException : Exception
    {
        public EasyJsonException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

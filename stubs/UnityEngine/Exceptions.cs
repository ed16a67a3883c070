// Stand-in for Unity's exceptions that the game catches or throws.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message)
            : base(message)
        {
        }

        public UnityException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class UnassignedReferenceException : Exception
    {
        public UnassignedReferenceException()
        {
        }

        public UnassignedReferenceException(string message)
            : base(message)
        {
        }

        public UnassignedReferenceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

// Stand-in for Unity's exceptions that the game catches.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
    }

    public class UnassignedReferenceException : Exception
    {
    }
}

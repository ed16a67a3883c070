using System;

namespace ZenneRex.EasyJson
{
    /// <summary>
    /// Leaves a public field or property out of the JSON.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class EasyJsonExcludeAttribute : Attribute
    {
    }

    /// <summary>
    /// Writes and reads a non-public field or property as well.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class EasyJsonIncludeAttribute : Attribute
    {
    }

    [Flags]
    public enum EasyJsonOption
    {
        /// <summary>
        /// The object is written indented, one member a line.
        /// </summary>
        PrettyPrint = 1,
        /// <summary>
        /// Member names are written and read with an upper-case first letter.
        /// </summary>
        MapMemberNamesUsingPascalCase = 2,
    }

    /// <summary>
    /// Sets how objects of a type are written.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    public sealed class EasyJsonOptionsAttribute : Attribute
    {
        public EasyJsonOptionsAttribute(EasyJsonOption options)
        {
            Options = options;
        }

        public EasyJsonOption Options { get; private set; }
    }
}

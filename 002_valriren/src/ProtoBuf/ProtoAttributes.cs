using System;
using System.ComponentModel;

namespace ProtoBuf
{
#if FEAT_IKVM || PORTABLE
    partial class Extensible {}
#else
    /// <summary>
    /// Indicates a pre-serialization callback
    /// </summary>
    [ImmutableObject(true)]
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited=false)]
    public sealed class ProtoBeforeSerializationAttribute : Attribute
    {
        /// <summary>
        /// Creates a new ProtoBeforeSerializationAttribute instance.
        /// </summary>
        public ProtoBeforeSerializationAttribute() { }
    }
    
    /// <summary>
    /// Indicates a post-serialization callback
    /// </summary>
    [ImmutableObject(true)]
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class ProtoAfterSerializationAttribute : Attribute
    {
        /// <summary>
        /// Creates a new ProtoAfterSerializationAttribute instance.
        /// </summary>
        public ProtoAfterSerializationAttribute() { }
    }

    /// <summary>
    /// Indicates a pre-deserialization callback
    /// </summary>
    [ImmutableObject(true)]
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class ProtoBeforeDeserializationAttribute : Attribute
    {
        /// <summary>
        /// Creates a new ProtoBeforeDeserializationAttribute instance.
        /// </summary>
        public ProtoBeforeDeserializationAttribute() { }
    }

    /// <summary>
    /// Indicates a post-deserialization callback
    /// </summary>
    [ImmutableObject(true)]
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class ProtoAfterDeserializationAttribute : Attribute
    {
        /// <summary>
        /// Creates a new ProtoAfterDeserializationAttribute instance.
        /// </summary>
        public ProtoAfterDeserializationAttribute() { }
    }
    #endif
}

// Stand-in for two protobuf-net 2 names that the in-tree ProtoBuf files use and protobuf-net 3.4.40 does not make public: IProtoSerializer and the callback kinds.
namespace ProtoBuf.Serializers
{
    /// <summary>
    /// The serializer that <see cref="IProtoTypeSerializer"/> extends; no caller uses its members.
    /// </summary>
    internal interface IProtoSerializer
    {
    }
}

namespace ProtoBuf.Meta
{
    /// <summary>
    /// When a type's callback runs (protobuf-net 3 keeps its TypeModel.CallbackType internal).
    /// </summary>
    internal enum CallbackType
    {
        BeforeSerialize,
        AfterSerialize,
        BeforeDeserialize,
        AfterDeserialize
    }
}

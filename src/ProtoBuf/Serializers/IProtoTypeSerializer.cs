/*
 * Adds to IProtoSerializer the hooks a serializer for a whole type needs: checking for and running
 * lifecycle callbacks, and creating instances while deserializing.
 */
using ProtoBuf.Meta;

namespace ProtoBuf.Serializers
{
    internal interface IProtoTypeSerializer : IProtoSerializer
    {
        bool HasCallbacks(TypeModel.CallbackType callbackType);

        bool CanCreateInstance();

        object CreateInstance(ProtoReader source);

        void Callback(object value, TypeModel.CallbackType callbackType, SerializationContext context);
    }
}

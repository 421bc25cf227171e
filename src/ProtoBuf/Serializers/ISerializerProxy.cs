/*
 * Lets an object hand out the IProtoSerializer that actually does the serializing.
 */
namespace ProtoBuf.Serializers
{
    internal interface ISerializerProxy
    {
        IProtoSerializer Serializer
        {
            get;
        }
    }
}

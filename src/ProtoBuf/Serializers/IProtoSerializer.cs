/*
 * Per-type serializer contract for writing to a ProtoWriter and reading from a ProtoReader.
 * RequiresOldValue and ReturnsValue tell the caller whether to pass an existing value into Read
 * and whether to keep Read's result.
 */
using System;

namespace ProtoBuf.Serializers
{
    internal interface IProtoSerializer
    {
        Type ExpectedType
        {
            get;
        }

        void Write(object value, ProtoWriter dest);

        object Read(object value, ProtoReader source);

        bool RequiresOldValue
        {
            get;
        }

        bool ReturnsValue
        {
            get;
        }
    }
}

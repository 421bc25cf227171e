/*
 * Declares option enums and extension contracts used with protobuf serialization. An IExtensible
 * object hands out its IExtension when asked, optionally creating one. That extension then exposes
 * paired begin and end calls for appending to a stream and querying from it.
 */
using System;
using System.IO;

namespace ProtoBuf
{
    public enum DataFormat
    {
        Default = 0,
        ZigZag = 1,
        TwosComplement = 2,
        FixedSize = 3,
        Group = 4,
    }

    public interface IExtensible
    {
        /// <summary>
        /// When createIfMissing is false, the caller may get nothing back if no extension exists
        /// yet.
        /// </summary>
        IExtension GetExtensionObject(bool createIfMissing);
    }

    public interface IExtension
    {
        Stream BeginAppend();
        void EndAppend(Stream stream, bool commit);
        Stream BeginQuery();
        void EndQuery(Stream stream);
        int GetLength();
    }

    public enum ImplicitFields
    {
        None = 0,
        AllPublic = 1,
        AllFields = 2,
    }

    /// <summary>
    /// The values are powers of two, so they combine: Packed | Required is 3.
    /// </summary>
    [Flags]
    public enum MemberSerializationOptions
    {
        None = 0,
        Packed = 1,
        Required = 2,
        AsReference = 4,
        DynamicType = 8,
        OverwriteList = 16,
        AsReferenceHasValue = 32,
    }

    public enum PrefixStyle
    {
        None = 0,
        Base128 = 1,
        Fixed32 = 2,
        Fixed32BigEndian = 3,
    }
}

/*
 * Reads and writes protobuf ushort values straight through ProtoReader and ProtoWriter. It needs
 * no prior value, returns the decoded value and ignores the model.
 */
using System;
using ProtoBuf.Meta;

namespace ProtoBuf.Serializers
{
	internal class UInt16Serializer : IProtoSerializer
	{
		bool IProtoSerializer.RequiresOldValue
		{
			get { return false; }
		}

		bool IProtoSerializer.ReturnsValue
		{
			get { return true; }
		}

		public UInt16Serializer(ProtoBuf.Meta.TypeModel model)
		{
		}

		private static readonly System.Type expectedType = typeof(ushort);
		public virtual System.Type ExpectedType { get { return expectedType; } }

		public virtual object Read(object value, ProtoReader source) => source.ReadUInt16();

		/// <summary>
		/// The value is unboxed as ushort, so any other boxed type throws.
		/// </summary>
		public virtual void Write(object value, ProtoWriter dest) => ProtoWriter.WriteUInt16((ushort) value, dest);
	}
}

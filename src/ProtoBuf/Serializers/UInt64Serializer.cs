/*
 * Serializes ulong fields directly with the reader's and writer's 64-bit unsigned calls. No old
 * value is needed, and the model is not kept.
 */
using System;
using ProtoBuf.Meta;

namespace ProtoBuf.Serializers
{
	internal sealed class UInt64Serializer : IProtoSerializer
	{
		bool IProtoSerializer.RequiresOldValue
		{
			get { return false; }
		}

		bool IProtoSerializer.ReturnsValue
		{
			get { return true; }
		}

		public UInt64Serializer(ProtoBuf.Meta.TypeModel model)
		{
		}

		private static readonly System.Type expectedType = typeof(ulong);
		public Type ExpectedType { get { return expectedType; } }

		public object Read(object value, ProtoReader source) => source.ReadUInt64();

		/// <summary>
		/// The value must be a boxed ulong, or the unboxing cast throws.
		/// </summary>
		public void Write(object value, ProtoWriter dest) => ProtoWriter.WriteUInt64((ulong) value, dest);
	}
}

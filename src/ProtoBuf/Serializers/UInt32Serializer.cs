/*
 * Serializes uint fields directly with the reader's and writer's 32-bit unsigned calls. No old
 * value is needed, and the model is not kept.
 */
using System;
using ProtoBuf.Meta;

namespace ProtoBuf.Serializers
{
	internal sealed class UInt32Serializer : IProtoSerializer
	{
		bool IProtoSerializer.RequiresOldValue
		{
			get { return false; }
		}

		bool IProtoSerializer.ReturnsValue
		{
			get { return true; }
		}

		public UInt32Serializer(ProtoBuf.Meta.TypeModel model)
		{
		}

		private static readonly System.Type expectedType = typeof(uint);
		public Type ExpectedType { get { return expectedType; } }

		public object Read(object value, ProtoReader source) => source.ReadUInt32();

		/// <summary>
		/// The cast requires a boxed uint; other numeric types throw.
		/// </summary>
		public void Write(object value, ProtoWriter dest) => ProtoWriter.WriteUInt32((uint) value, dest);
	}
}

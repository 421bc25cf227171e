/*
 * Sends Uri values as text by wrapping a string serializer. Write hands the tail the Uri's
 * AbsoluteUri, and Read builds a Uri from the string the tail returns.
 */
using System;
using System.Reflection.Emit;
using ProtoBuf.Meta;

namespace ProtoBuf.Serializers
{
	internal sealed class UriDecorator : ProtoDecoratorBase
	{
		public UriDecorator(TypeModel model, IProtoSerializer tail) : base(tail)
		{
		}

		private static readonly System.Type expectedType = typeof(System.Uri);
		public override System.Type ExpectedType { get { return expectedType; } }

		public override bool RequiresOldValue => false;

		public override bool ReturnsValue => true;

		public override void Write(object value, ProtoWriter dest) { Tail.Write(((System.Uri)value).AbsoluteUri, dest); }

		public override object Read(object value, ProtoReader source)
		{
			// No old value is passed to the tail, since this decorator needs none.
			string s = (string)Tail.Read(null, source);
			// An empty string reads back as null, not as a Uri.
			return s.Length == 0 ? null : new System.Uri(s);
		}
	}
}

#pragma warning disable CS1591, CS0612, CS3021
namespace DALROVAN.Protocol.chat
{

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ChatInfo")]
    public class ChatInfo : global::ProtoBuf.IExtensible
    {
      
        private int _type;
        /// <summary>
        /// Field numbers 1 and 2 are what goes on the wire, so renumbering breaks compatibility
        /// with peers using the same schema. TwosComplement encodes the int as a plain varint,
        /// which costs ten bytes for any negative value.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// Starts as empty rather than null. With DefaultValue("") protobuf-net skips writing an
        /// empty content, so reading a message without field 2 leaves it empty.
        /// </summary>
        private string _content = string.Empty;
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"content", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string content
        {
            get { return _content; }
            set { _content = value; }
        }
        /// <summary>
        /// Created lazily by Extensible.GetExtensionObject when createIfMissing is true; it holds
        /// fields read from the stream that this class does not declare.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    // 私聊请求

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ChatPrivateReq")]
    public class ChatPrivateReq : global::ProtoBuf.IExtensible
    {

        /// <summary>
        /// toUserId has no initializer, so it stays null until set, unlike content in ChatInfo.
        /// </summary>
        private string _toUserId;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"toUserId", DataFormat = global::ProtoBuf.DataFormat.Default)]
          public string toUserId
          {
              get { return _toUserId; }
              set { _toUserId = value; }
          }

        /// <summary>
        /// Encoded as a length-delimited sub-message holding a whole ChatInfo.
        /// </summary>
        private ChatInfo _chatInfo;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"chatInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public ChatInfo chatInfo
        {
            get { return _chatInfo; }
            set { _chatInfo = value; }
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }


    // 私聊应答消息

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ChatPrivateAck")]
    public class ChatPrivateAck : global::ProtoBuf.IExtensible
    {

        /// <summary>
        /// Marked required, so result is written even when it is 0.
        /// </summary>
        private int _result;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"result", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int result
        {
            get { return _result; }
            set { _result = value; }
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }


    // 公聊广播消息

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ChatPublicNtf")]
    public class ChatPublicNtf : global::ProtoBuf.IExtensible
    {

        private string _fromUserId;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"fromUserId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string fromUserId
        {
            get { return _fromUserId; }
            set { _fromUserId = value; }
        }

        private ChatInfo _chatInfo;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"chatInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public ChatInfo chatInfo
        {
            get { return _chatInfo; }
            set { _chatInfo = value; }
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}
#pragma warning restore CS1591, CS0612, CS3021

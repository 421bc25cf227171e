using ProtoBuf.Meta;

namespace ProtoBuf
{
	/// <summary>
	/// The token returned from a successful StartSubItem call; this is used to ensure
	/// sanity of subsequent calls.
	/// </summary>
	public struct SubItemToken
	{
		internal readonly int value;
		internal SubItemToken(int value) {
			this.value = value;
		}
	}
}

using UnityEngine;

namespace Vectrosity
{
	/// <summary>
	/// An enum that defines whether the end points of a vector line should have end caps added.
	/// </summary>
	public enum EndCap { Front, Both, Mirror, Back, None }
}

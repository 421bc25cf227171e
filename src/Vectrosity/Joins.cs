using UnityEngine;

namespace Vectrosity
{
	/// <summary>
	/// An enum that defines how vector lines should have joins added.
	/// </summary>
	public enum Joins { Fill, Weld, None }
}

using UnityEngine;

namespace Vectrosity
{
	/// <summary>
	/// An enum that defines how a vector line will be created (static or dynamic), and whether it should be enabled even if not visible.
	/// </summary>
	public enum Visibility { Dynamic, Static, Always, None }
}

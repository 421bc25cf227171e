using UnityEngine;

namespace Vectrosity
{
	/// <summary>
	/// An enum that defines a vector line as "discrete" or "continuous".
	/// </summary>
	public enum LineType { Continuous, Discrete }
}

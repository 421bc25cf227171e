using UnityEngine;

namespace Vectrosity
{
	/// <summary>
	/// An enum that defines the brightness options of a vector line.
	/// </summary>
	public enum Brightness { Fog, None }
}

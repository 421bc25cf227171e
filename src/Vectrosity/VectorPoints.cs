/*
 * Defines a VectorLine subclass whose constructors each pass their arguments to the base
 * constructor with a leading true, accepting 2D or 3D points with no color, one shared color, or
 * an array of colors.
 */
using UnityEngine;
using Vectrosity;

namespace Vectrosity {	
	public class VectorPoints : VectorLine
	{

		/// <summary>
		/// The first base argument is fixed at true in every overload; other arguments pass through
		/// unchanged.
		/// </summary>
		public VectorPoints(string name, Vector2[] points, Material material, float width) :
			base(true, name, points, material, width) {}

		public VectorPoints(string name, Vector3[] points, Material material, float width) :
			base(true, name, points, material, width) {}

		public VectorPoints(string name, Vector2[] points, Color[] colors, Material material, float width) :
			base(true, name, points, colors, material, width) {}

		public VectorPoints(string name, Vector2[] points, Color color, Material material, float width) :
			base(true, name, points, color, material, width) {}

		public VectorPoints(string name, Vector3[] points, Color[] colors, Material material, float width) :
			base(true, name, points, colors, material, width) {}

		public VectorPoints(string name, Vector3[] points, Color color, Material material, float width) :
			base(true, name, points, color, material, width) {}


	}
}

// Stand-in for Vectrosity 4's VectorLine and LineManager (beside src/Vectrosity): lines keep their points and state in a "Vector" GameObject; nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		public string name;
		public Vector2[] points2;
		public Vector3[] points3;
		public Color[] colors;
		public Material material;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		public string endCap;
		public GameObject vectorObject;
		static LineManager manager;

		public static LineManager lineManager { get { if (manager == null) manager = new LineManager(); return manager; } }

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
		{
			Init(name, null, points, material, width);
			this.lineType = lineType;
			this.joins = joins;
		}

		protected VectorLine(bool usePoints, string name, Vector2[] points, Material material, float width) { Init(name, points, null, material, width); }
		protected VectorLine(bool usePoints, string name, Vector3[] points, Material material, float width) { Init(name, null, points, material, width); }
		protected VectorLine(bool usePoints, string name, Vector2[] points, Color[] colors, Material material, float width) { Init(name, points, null, material, width); this.colors = colors; }
		protected VectorLine(bool usePoints, string name, Vector2[] points, Color color, Material material, float width) { Init(name, points, null, material, width); SetColor(color); }
		protected VectorLine(bool usePoints, string name, Vector3[] points, Color[] colors, Material material, float width) { Init(name, null, points, material, width); this.colors = colors; }
		protected VectorLine(bool usePoints, string name, Vector3[] points, Color color, Material material, float width) { Init(name, null, points, material, width); SetColor(color); }

		void Init(string name, Vector2[] p2, Vector3[] p3, Material material, float width)
		{
			this.name = name;
			points2 = p2;
			points3 = p3;
			this.material = material;
			lineWidth = width;
			vectorObject = new GameObject("Vector " + name);
			vectorObject.AddComponent<Renderer>().material = material;
		}

		public void SetColor(Color color)
		{
			colors = new Color[points2 != null ? points2.Length : points3.Length];
			for (int i = 0; i < colors.Length; i++) colors[i] = color;
		}

		public void Draw3D() { }

		public static void SetCamera3D(Camera camera) { }
		public static void ClearCamera3D() { }

		public static void SetEndCap(string name, EndCap capType, Material material, params Texture2D[] textures) { }
		public static void RemoveEndCap(string name) { }

		public static void Destroy(ref VectorLine line)
		{
			if (line == null) return;
			if (line.vectorObject != null) Object.Destroy(line.vectorObject);
			line = null;
		}
	}

	public class LineManager
	{
		List<VectorLine> lines = new List<VectorLine>();

		public int LineCount { get { return lines.Count; } }

		/// <summary>
		/// The transform and time are ignored, and the line is only kept for later removal.
		/// Vectrosity's LineManager redraws the line with the transform each frame and removes it
		/// after time has passed, if time is above zero.
		/// </summary>
		public void AddLine(VectorLine line, Transform t, float time) { lines.Add(line); }

		public void RemoveAllLines()
		{
			for (int i = 0; i < lines.Count; i++) { VectorLine line = lines[i]; VectorLine.Destroy(ref line); }
			lines.Clear();
		}

		public void RemoveLastLine()
		{
			if (lines.Count == 0) return;
			VectorLine line = lines[lines.Count - 1];
			lines.RemoveAt(lines.Count - 1);
			VectorLine.Destroy(ref line);
		}
	}
}

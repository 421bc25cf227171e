// Stand-in for UnityEngine.Rect, Bounds, Ray, RaycastHit, LayerMask and Matrix4x4: plain geometry values.
namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Rigidbody rigidbody;
	}

	/// <summary>
	/// Holds no value or members here, unlike Unity's LayerMask, which wraps an int mask.
	/// </summary>
	public struct LayerMask { }

	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 cx = q * Vector3.right * s.x, cy = q * Vector3.up * s.y, cz = q * Vector3.forward * s.z;
			return new Matrix4x4 {
				m00 = cx.x, m01 = cy.x, m02 = cz.x, m03 = pos.x,
				m10 = cx.y, m11 = cy.y, m12 = cz.y, m13 = pos.y,
				m20 = cx.z, m21 = cy.z, m22 = cz.z, m23 = pos.z, m33 = 1f };
		}

		/// <summary>
		/// Treats the matrix as affine and ignores its bottom row, unlike Unity, which inverts the
		/// full 4x4 matrix.
		/// </summary>
		public Matrix4x4 inverse
		{
			get
			{
				float c00 = m11 * m22 - m12 * m21, c01 = m02 * m21 - m01 * m22, c02 = m01 * m12 - m02 * m11;
				float c10 = m12 * m20 - m10 * m22, c11 = m00 * m22 - m02 * m20, c12 = m02 * m10 - m00 * m12;
				float c20 = m10 * m21 - m11 * m20, c21 = m01 * m20 - m00 * m21, c22 = m00 * m11 - m01 * m10;
				float d = m00 * c00 + m01 * c10 + m02 * c20;
				if (d == 0f) return new Matrix4x4();
				float k = 1f / d;
				Matrix4x4 r = new Matrix4x4 {
					m00 = c00 * k, m01 = c01 * k, m02 = c02 * k,
					m10 = c10 * k, m11 = c11 * k, m12 = c12 * k,
					m20 = c20 * k, m21 = c21 * k, m22 = c22 * k, m33 = 1f };
				r.m03 = -(r.m00 * m03 + r.m01 * m13 + r.m02 * m23);
				r.m13 = -(r.m10 * m03 + r.m11 * m13 + r.m12 * m23);
				r.m23 = -(r.m20 * m03 + r.m21 * m13 + r.m22 * m23);
				return r;
			}
		}

		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}

		public static Vector4 operator *(Matrix4x4 m, Vector4 v)
		{
			return new Vector4(
				m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
				m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
				m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
				m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
		}
	}
}

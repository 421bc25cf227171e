// Stand-in for UnityEngine.Renderer, SpriteRenderer, Camera, ParticleEmitter and ParticleAnimator: draw settings kept as plain state, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Material material;
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		static readonly List<Camera> all = new List<Camera>();
		public float fieldOfView = 60f;

		public Camera() { all.Add(this); }

		public static Camera main
		{
			get
			{
				all.RemoveAll(c => c == null);
				return all.Find(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
			}
		}

		/// <summary>
		/// This gives a ray along +Z that starts at the screen coordinates taken as world X and Y.
		/// Unity instead projects the point through the camera's view.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(new Vector3(position.x, position.y, 0f), Vector3.forward);
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public void ClearParticles() { }
	}

	public class ParticleAnimator : Component
	{
		public Vector3 force;
	}
}

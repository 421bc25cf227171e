// Stand-in for UnityEngine's physics (Rigidbody, joints, Collider, Collision, Physics): bodies keep their state; nothing collides and a raycast hits nothing.
namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class Collision { }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool isKinematic;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			// Velocity changes the moment this is called, unlike Unity, which applies added forces
			// during its next physics step.
			if (!isKinematic) velocity += Change(force, mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic) angularVelocity += Change(torque, mode);
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - transform.TransformPoint(centerOfMass), force), mode);
		}

		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		Vector3 Change(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return f * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}
	}

	public struct JointLimits
	{
		public float max;
	}

	public struct JointSpring
	{
		public float spring, damper;
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor;
	}

	public class HingeJoint : Joint
	{
		public JointLimits limits;
		public JointSpring spring;
	}

	public class SpringJoint : Joint
	{
		public float spring, damper, maxDistance;
	}

	public static class Physics
	{
		/// <summary>
		/// This always reports no hit and returns a default RaycastHit, unlike Unity, which tests
		/// the ray against the scene's colliders.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}

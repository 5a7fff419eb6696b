// Stand-in for Unity's UnityEngine.Rigidbody (engine stand-in, not the real engine).
// No simulation runs: forces and torques only change the velocities it keeps (unit inertia for torque).

namespace UnityEngine
{
	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic)
				return;
			velocity += Change(force, mode, mass);
		}

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (isKinematic)
				return;
			angularVelocity += Change(torque, mode, 1f);
		}

		private static Vector3 Change(Vector3 amount, ForceMode mode, float mass)
		{
			switch (mode)
			{
				case ForceMode.Impulse: return amount / mass;
				case ForceMode.VelocityChange: return amount;
				case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
				default: return amount / mass * Time.fixedDeltaTime;
			}
		}
	}
}

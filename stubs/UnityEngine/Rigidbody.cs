// Stand-in for Unity's UnityEngine.Rigidbody (engine stand-in, not the real engine).
// No simulation runs: forces and torques have no effect.

namespace UnityEngine
{
	public sealed class Rigidbody : Component
	{
		public void AddForce(Vector3 force, ForceMode mode)
		{
		}

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
		}
	}
}

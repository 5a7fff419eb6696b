using UnityEngine;

/// <summary>
/// A bamboo star: the blade may pass through it, and the cut slices it off the shape.
/// </summary>
public class BambooStar : Star
{
	public override bool sliceable
	{
		get { return true; }
	}

	/// <summary>
	/// Cut by the slice plane: the halves fly off on both sides of the plane.
	/// </summary>
	public void Slice(Plane[] slicePlanes, Vector3 force, Vector3 torque)
	{
		Vector3 normal = slicePlanes != null && slicePlanes.Length > 0 ? slicePlanes[0].normal : Vector3.zero;

		GameObject[] halves = parts;

		for (int i = 1; i < halves.Length; i++)
		{
			if (halves[i] == null)
			{
				continue;
			}

			halves[i].transform.parent = null;

			Rigidbody body = halves[i].GetComponent<Rigidbody>();

			if (body == null)
			{
				body = halves[i].AddComponent<Rigidbody>();
			}

			float side = i % 2 == 0 ? 1f : -1f;

			body.AddForce(force + normal * side * force.magnitude * 0.25f, ForceMode.Impulse);
			body.AddTorque(torque * side, ForceMode.Impulse);

			Remover remover = halves[i].AddComponent<Remover>();
			remover.model = halves[i];
		}

		Kick(force - normal * force.magnitude * 0.25f, torque);
	}
}

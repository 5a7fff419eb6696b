using UnityEngine;

/// <summary>
/// Destroys a kicked object once its model has fallen out of sight or its time is up.
/// </summary>
public class Remover : MonoBehaviour
{
	private const float lifeTime = 4f;

	private const float minY = -12f;

	public GameObject model;

	private float time;

	/// <summary>
	/// Unparents the part and throws it off with the force and torque; it is destroyed once its
	/// model has fallen out of sight.
	/// </summary>
	public static void Throw(GameObject part, GameObject model, Vector3 force, Vector3 torque)
	{
		part.transform.parent = null;

		Rigidbody body = part.GetComponent<Rigidbody>();

		if (body == null)
		{
			body = part.AddComponent<Rigidbody>();
		}

		body.AddForce(force, ForceMode.Impulse);
		body.AddTorque(torque, ForceMode.Impulse);

		part.AddComponent<Remover>().model = model;
	}

	void Update()
	{
		time += Time.deltaTime;

		Transform target = model != null ? model.transform : transform;

		if (time >= lifeTime || target.position.y < minY)
		{
			Destroy(gameObject);
		}
	}
}

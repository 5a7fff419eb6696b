using UnityEngine;

/// <summary>
/// The piece cut off an obstacle or an iron edge; it falls with the removed shape or is kicked away.
/// </summary>
public class RemovedObstacle : MonoBehaviour
{
	private bool isKicked;

	public void Init(Mesh mesh, Material material)
	{
		MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.mesh = mesh;

		MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
		meshRenderer.material = material;
	}

	public void Kick(Vector3 force, Vector3 torque)
	{
		if (isKicked)
		{
			return;
		}

		isKicked = true;

		transform.parent = null;

		Rigidbody body = GetComponent<Rigidbody>();

		if (body == null)
		{
			body = gameObject.AddComponent<Rigidbody>();
		}

		body.AddForce(force, ForceMode.Impulse);
		body.AddTorque(torque, ForceMode.Impulse);

		Remover remover = gameObject.AddComponent<Remover>();
		remover.model = gameObject;
	}
}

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

		Remover.Throw(gameObject, gameObject, force, torque);
	}
}

using UnityEngine;

/// <summary>
/// A piece cut off the boundary shape. It is pushed away by the slash's force and torque, falls,
/// and is destroyed after lifeTime seconds together with the objects parented to it.
/// </summary>
public class RemovedShape : MonoBehaviour
{
	private const float lifeTime = 3f;

	private Collider _collider;

	private float _time;

	public void Init(Mesh mesh, Material material, Vector3 force, Vector3 torque)
	{
		gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
		gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;

		if (BoundaryShape.removedShapeColliderType == ShapeColliderType.BoxCollider)
		{
			BoxCollider box = gameObject.AddComponent<BoxCollider>();
			box.center = mesh.bounds.center;
			box.size = mesh.bounds.size;
			_collider = box;
		}

		Rigidbody body = gameObject.AddComponent<Rigidbody>();
		body.AddForce(force, ForceMode.Impulse);
		body.AddTorque(torque, ForceMode.Impulse);
	}

	/// <summary>
	/// Sets the collider on or off; after duration seconds (when above 0) it is switched back.
	/// </summary>
	public void EnableCollider(bool enabled, float duration)
	{
		CancelInvoke("SwitchCollider");

		if (_collider == null)
		{
			return;
		}

		_collider.enabled = enabled;

		if (duration > 0)
		{
			Invoke("SwitchCollider", duration);
		}
	}

	private void SwitchCollider()
	{
		if (_collider != null)
		{
			_collider.enabled = !_collider.enabled;
		}
	}

	private void Update()
	{
		_time += Time.deltaTime;

		if (_time >= lifeTime)
		{
			Destroy(GetComponent<MeshFilter>().sharedMesh);
			Destroy(gameObject);
		}
	}
}

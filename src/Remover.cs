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

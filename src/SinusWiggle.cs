/*
 * While animate is set, each frame sets yaw to sin(time × timeFactor) × multiplier degrees and
 * zeroes X and Z.
 */
using UnityEngine;

public class SinusWiggle : MonoBehaviour
{
	public bool animate = false;
		
	public float multiplier = 5;
		
	public float timeFactor = 0.5f;

	private void Update()
	{
		if (animate)
			transform.eulerAngles = new Vector3(0, Mathf.Sin(Time.time * timeFactor) * multiplier, 0);
	}
}

/*
 * Each frame advances a counter by 30 per second, wrapping it to 0 past 380, and writes it into
 * the circle's start angle, end angle or both.
 */
using UnityEngine;

public class TestProgress : MonoBehaviour
{
	public BuildCircleMesh circle;
	private float prog = 0;
	public bool startAngleInsteadOfEndAngle = false;
	public bool bothAngles = false;

	private void Update()
	{
		prog += Time.deltaTime * 30;
		if (prog > (360 + 20))
			prog = 0;
		if (startAngleInsteadOfEndAngle)
			circle.startAngle = prog;
		else if (bothAngles)
		{
			// Mirrors prog past 180. For example, prog 270 gives start 90 and end 270, so both
			// angles meet at 180.
			float operand = prog;
			if (operand > 180)
				operand = 360 - prog; 
				
			circle.startAngle = operand;
			circle.endAngle = 360 - operand;
				
		} else
			circle.endAngle = prog;
	}
}

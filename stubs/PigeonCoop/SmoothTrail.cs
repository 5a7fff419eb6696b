// Stand-in for Pigeon Coop's PigeonCoopToolkit.Effects.Trails.SmoothTrail (trail effect plug-in): a trail that draws nothing.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
	public class SmoothTrail : MonoBehaviour
	{
		// Whether the trail leaves new segments as it moves.
		public bool Emit;
	}
}

// Stand-in for Unity's UnityEngine.UI.Graphic (engine stand-in, not the real engine). Draws nothing.

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
	}
}

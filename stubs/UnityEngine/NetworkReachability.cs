// Stand-in for Unity's UnityEngine.NetworkReachability (engine stand-in, not the real engine).

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}
}

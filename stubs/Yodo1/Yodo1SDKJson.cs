// Stand-in for the publisher SDK's JSON class Yodo1SDKJson.Yodo1JSON (same reader as Yodo1JSON.JSONObject).

namespace Yodo1SDKJson
{
	public static class Yodo1JSON
	{
		public static object Deserialize(string json)
		{
			return global::Yodo1JSON.JSONObject.Deserialize(json);
		}
	}
}

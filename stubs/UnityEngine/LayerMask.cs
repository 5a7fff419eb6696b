// Stand-in for Unity's UnityEngine.LayerMask (engine stand-in, not the real engine).

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers; a layer name the project uses and that is not built in gets the next
		// free user layer (8..31) on first look-up, as the project's tag manager would hold it.
		private static readonly string[] _layerNames = new string[32];
		private static readonly object _lock = new object();

		static LayerMask()
		{
			_layerNames[0] = "Default";
			_layerNames[1] = "TransparentFX";
			_layerNames[2] = "Ignore Raycast";
			_layerNames[4] = "Water";
			_layerNames[5] = "UI";
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			lock (_lock)
			{
				for (int i = 0; i < 32; i++)
					if (_layerNames[i] == layerName)
						return i;
				for (int i = 8; i < 32; i++)
				{
					if (_layerNames[i] == null)
					{
						_layerNames[i] = layerName;
						return i;
					}
				}
			}
			return -1;
		}
	}
}

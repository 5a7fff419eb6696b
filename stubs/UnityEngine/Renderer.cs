// Stand-in for Unity's UnityEngine.Renderer (engine stand-in, not the real engine).
// Draws nothing; keeps the values set on it. bounds is the world box of what it shows (sprite or mesh).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private static readonly List<string> _sortingLayers = new List<string> { "Default" };

		private Material[] _sharedMaterials = new Material[0];
		// Instance id of the renderer that made the material instances in _sharedMaterials; a copy
		// (Instantiate) has another id and makes its own.
		private int _instanceOwner;
		private int _sortingLayerID;
		private int _sortingOrder;
		// Instance id of the renderer while OnBecameVisible is the last of the two messages sent for it; a
		// copy (Instantiate) has another id and is not seen yet.
		internal int _visibleId;

		public Bounds bounds
		{
			get
			{
				Bounds local;
				if (!GetLocalBounds(out local))
					return new Bounds(transform.position, Vector3.zero);
				Bounds world = new Bounds(transform.TransformPoint(local.Corner(0)), Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(transform.TransformPoint(local.Corner(i)));
				return world;
			}
		}

		// Something to show (a sprite or a mesh) whose bounds one of the cameras sees.
		internal bool IsSeen(Camera[] cameras)
		{
			Bounds local;
			if (!GetLocalBounds(out local))
				return false;
			Bounds world = bounds;
			foreach (Camera camera in cameras)
				if (camera.Sees(world))
					return true;
			return false;
		}

		internal virtual bool GetLocalBounds(out Bounds local)
		{
			local = new Bounds();
			return false;
		}

		public Material sharedMaterial
		{
			get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
			set
			{
				if (_sharedMaterials.Length == 0)
					_sharedMaterials = new Material[1];
				else
					_sharedMaterials = (Material[])_sharedMaterials.Clone();
				_sharedMaterials[0] = value;
				_instanceOwner = 0;
			}
		}

		// The first use makes this renderer's own copy of its materials (a blank one when it has none).
		public Material material
		{
			get
			{
				MakeInstances();
				return _sharedMaterials[0];
			}
			set { sharedMaterial = value; }
		}

		private void MakeInstances()
		{
			if (_instanceOwner == GetInstanceID() && _sharedMaterials.Length > 0)
				return;
			if (_sharedMaterials.Length == 0)
				_sharedMaterials = new Material[1];
			Material[] instances = new Material[_sharedMaterials.Length];
			for (int i = 0; i < instances.Length; i++)
			{
				Material source = _sharedMaterials[i];
				instances[i] = source != null ? new Material(source) : new Material((Shader)null);
				if (source != null)
					instances[i].name = source.name + " (Instance)";
			}
			_sharedMaterials = instances;
			_instanceOwner = GetInstanceID();
		}

		public int sortingLayerID
		{
			get { return _sortingLayerID; }
			set { _sortingLayerID = value; }
		}

		// A sorting layer name the project uses gets an id on first use, as the project's settings would hold it.
		public string sortingLayerName
		{
			get
			{
				lock (_sortingLayers)
					return _sortingLayerID >= 0 && _sortingLayerID < _sortingLayers.Count ? _sortingLayers[_sortingLayerID] : "";
			}
			set
			{
				lock (_sortingLayers)
				{
					string name = value ?? "";
					int id = _sortingLayers.IndexOf(name);
					if (id < 0)
					{
						_sortingLayers.Add(name);
						id = _sortingLayers.Count - 1;
					}
					_sortingLayerID = id;
				}
			}
		}

		public int sortingOrder
		{
			get { return _sortingOrder; }
			set { _sortingOrder = value; }
		}
	}
}

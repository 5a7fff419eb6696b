/*
 * Stores a map point's level, id and type in serialized fields. Each property setter then renames
 * the GameObject and refreshes the optional label, so both keep matching the stored values.
 */
using UnityEngine;
using TMPro;

public class EventMapPoint: MonoBehaviour
{
	[SerializeField] private int _level;
	public int level {
		get { return _level; }
		set {
		    _level = value;
			UpdateLabels();
		}
	}
	
	[SerializeField] private string _id;
	public string id {
		get { return _id; }
		set {
		    _id = value;
			UpdateLabels();
		}
	}
	
	[SerializeField] private SpecialEventData.MapPointType _pointType;
	public SpecialEventData.MapPointType pointType {
		get { return _pointType; }
		set {
		    _pointType = value;
			UpdateLabels();
		}
	}
	
	public TextMeshPro label;
	
	private void UpdateLabels()
	{
		// Type 0 with level 5 gives the name "Level - 5" and label "5". Any other type with id "a"
		// gives "Chest - a" and label "C5", which is built from the level, not the id.
		name = pointType == 0 ? "Level - " + _level : "Chest - " + _id;
		if (label != null)
		{
			label.text = pointType == 0 ? _level.ToString() : "C" + _level;
		}
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The map of a special event's level set. Its point and chest positions come with the event's
/// data: the map's points, in level order, move to the event's level points, and its chests to
/// the event's chest points; points the event does not use are hidden.
/// </summary>
public class EventMap : Map {

	/// <summary>
	/// Returns false, leaving the map unset, when the event has no map points or more level points
	/// than the map has.
	/// </summary>
	public bool Init (SpecialEventData eventData, LevelMode levelMode, AssetManager assetManager, MapMenu mapMenu, CC_GradientRamp gradientRamp) {
		List<SpecialEventData.MapPoint> eventPoints = eventData.mapPoints;
		if (eventPoints == null || eventPoints.Count == 0) {
			return false;
		}

		int pointIndex = 0;
		int chestIndex = 0;
		foreach (SpecialEventData.MapPoint eventPoint in eventPoints) {
			if (eventPoint.type == SpecialEventData.MapPointType.Level) {
				if (pointIndex >= points.Count) {
					return false;
				}
				PlaceAt(points[pointIndex].transform, eventPoint.position);
				pointIndex++;
			}
			else if (chestIndex < chests.Count) {
				MapChest chest = chests[chestIndex];
				chest.Init(this, eventPoint.id, eventPoint.level);
				PlaceAt(chest.transform, eventPoint.position);
				chestIndex++;
			}
		}
		for (int i = pointIndex; i < points.Count; i++) {
			points[i].gameObject.SetActive(false);
		}
		for (int i = chestIndex; i < chests.Count; i++) {
			chests[i].gameObject.SetActive(false);
		}

		this.gradientRamp = gradientRamp;
		InitMap(eventData.eventName, levelMode, assetManager, mapMenu);
		return true;
	}

	private static void PlaceAt (Transform target, Vector2 position) {
		target.localPosition = new Vector3(position.x, position.y, target.localPosition.z);
	}
}

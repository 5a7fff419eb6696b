/*
 * Builds a level's preview for the Level Start popup. A boss level shows its boss's avatar sprite.
 * Other levels get their shape's outline as a closed Vectrosity line, centred, and scaled so the
 * longer side of its bounding box measures size. Init can be called again, since it destroys the
 * previous line first.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

/// <summary>
/// The preview of a level in the Level Start popup: the boss's avatar on a boss level, otherwise
/// the outline of the level's shape, scaled to fit the showcase.
/// </summary>
public class LevelStartShowcase : MonoBehaviour {

	public SpriteRenderer bossAvatar;
	public Material shapeLineMaterial;
	public float size = 2f;
	public float lineWidth = 2f;

	private VectorLine _shapeLine;

	public void Init (LevelData levelData, AssetManager assetManager) {
		if (_shapeLine != null) {
			Destroy(_shapeLine.vectorObject);
			_shapeLine = null;
		}

		// A boss game mode with no boss data falls back to the shape outline.
		bool isBossLevel = levelData.settings.gameMode == GameMode.Boss && levelData.boss != null;
		bossAvatar.gameObject.SetActive(isBossLevel);
		if (isBossLevel) {
			bossAvatar.sprite = assetManager.GetSprite("Boss Avatar - " + levelData.boss.type);
			return;
		}

		List<LevelShapePointData> points = levelData.shape.points;
		// With fewer than two points no line is drawn and the showcase stays empty.
		if (points.Count < 2) {
			return;
		}
		Vector2 min = points[0].point;
		Vector2 max = points[0].point;
		foreach (LevelShapePointData p in points) {
			min = Vector2.Min(min, p.point);
			max = Vector2.Max(max, p.point);
		}
		Vector2 center = (min + max) * 0.5f;
		float extent = Mathf.Max(max.x - min.x, max.y - min.y);
		// For example, points spanning 4 by 1 with size 2 give scale 0.5. When all the points
		// coincide, extent is 0 and scale stays 1.
		float scale = extent > 0f ? size / extent : 1f;

		Vector3[] linePoints = new Vector3[points.Count + 1];
		for (int i = 0; i < points.Count; i++) {
			Vector2 p = (points[i].point - center) * scale;
			// Points are centred and scaled in local space, then turned into world positions, with
			// a small negative z offset.
			linePoints[i] = transform.TransformPoint(new Vector3(p.x, p.y, -0.01f));
		}
		// Repeating the first point closes the outline.
		linePoints[points.Count] = linePoints[0];

		_shapeLine = new VectorLine("Showcase Shape", linePoints, shapeLineMaterial, lineWidth, LineType.Continuous, Joins.Weld);
		_shapeLine.layer = gameObject.layer;
		// Parenting the line to the showcase makes it move with the showcase.
		_shapeLine.vectorObject.transform.parent = transform;
		_shapeLine.Draw3D();
	}
}

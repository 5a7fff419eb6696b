using UnityEngine;

namespace iSlash
{
	/// <summary>
	/// 2D geometry of the sliceable shape, and the level score. Angles are in degrees.
	/// Polygons are closed: the last point joins the first.
	/// </summary>
	public static class Math
	{
		private const int starScoreUnit = 10000;
		private const int slashScoreUnit = 1000;
		private const int defaultSlashCount = 5;
		private const float timeLimit = 60f;
		private const int timeScoreUnit = 100;
		private const int comboScoreUnit = 500;

		/// <summary>
		/// True when the segments p1-p2 and p3-p4 cross; intersection is the crossing point.
		/// </summary>
		public static bool SegmentsIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out Vector2 intersection)
		{
			float x, y;
			bool intersect = Intersection(p1, p2, p3, p4, 0f, out x, out y);
			intersection = new Vector2(x, y);
			return intersect;
		}

		/// <summary>
		/// As above; tolerance, in world units, lengthens both segments at each end, so a near miss
		/// still counts. The edge index of the result is left at -1 for the caller to set.
		/// </summary>
		public static bool SegmentsIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out IntersectionPoint intersection, float tolerance = 0f)
		{
			float x, y;
			bool intersect = Intersection(p1, p2, p3, p4, tolerance, out x, out y);
			intersection = intersect ? new IntersectionPoint(x, y, -1) : IntersectionPoint.zero;
			return intersect;
		}

		private static bool Intersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, float tolerance, out float x, out float y)
		{
			x = 0f;
			y = 0f;
			float d1x = p2.x - p1.x;
			float d1y = p2.y - p1.y;
			float d2x = p4.x - p3.x;
			float d2y = p4.y - p3.y;
			float denominator = d1x * d2y - d1y * d2x;
			// Parallel or zero-length segments never cross.
			if (denominator == 0f)
			{
				return false;
			}
			float ex = p3.x - p1.x;
			float ey = p3.y - p1.y;
			float t = (ex * d2y - ey * d2x) / denominator;
			float u = (ex * d1y - ey * d1x) / denominator;
			float t0 = 0f;
			float u0 = 0f;
			if (tolerance > 0f)
			{
				t0 = tolerance / Mathf.Sqrt(d1x * d1x + d1y * d1y);
				u0 = tolerance / Mathf.Sqrt(d2x * d2x + d2y * d2y);
			}
			if (t < -t0 || t > 1f + t0 || u < -u0 || u > 1f + u0)
			{
				return false;
			}
			x = p1.x + t * d1x;
			y = p1.y + t * d1y;
			return true;
		}

		public static bool CircleCollidesSegment(Vector2 center, float radius, Vector2 point1, Vector2 point2)
		{
			Vector2 collidePoint;
			return CircleCollidesSegment(center, radius, point1, point2, out collidePoint);
		}

		/// <summary>
		/// True when the segment comes within radius of center; collidePoint is the segment's point
		/// nearest to center.
		/// </summary>
		public static bool CircleCollidesSegment(Vector2 center, float radius, Vector2 point1, Vector2 point2, out Vector2 collidePoint)
		{
			Vector2 closest = ClosestPointOnSegment(center, point1, point2);
			if ((center - closest).sqrMagnitude <= radius * radius)
			{
				collidePoint = closest;
				return true;
			}
			collidePoint = Vector2.zero;
			return false;
		}

		/// <summary>
		/// True when any edge of the polygon comes within radius of center.
		/// </summary>
		public static bool CircleCollidesSegments(ShapePoint[] points, Vector2 center, float radius)
		{
			int count = points.Length;
			for (int i = 0; i < count; i++)
			{
				if (CircleCollidesSegment(center, radius, points[i], points[(i + 1) % count]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// How far a circle reaches past the polygon's boundary. With keepInside the circle belongs
		/// inside the polygon, otherwise outside. intersectionVector is the move that puts the circle
		/// back on its side, depth the deepest reach. Returns false, leaving both as they are, when
		/// the circle is clear of the boundary.
		/// </summary>
		public static bool CircleSegmentIntersectionVector(ShapePoint[] points, bool keepInside, Vector2 position, float radius, ref float depth, ref Vector2 intersectionVector)
		{
			int count = points.Length;
			if (count < 2)
			{
				return false;
			}
			bool onItsSide = PointInPolygon(position, points) == keepInside;
			Vector2 closest;
			if (!onItsSide)
			{
				// The centre is across the boundary: it goes back over the nearest edge, plus radius.
				Vector2 nearest = ClosestPointOnSegment(position, points[0], points[1]);
				for (int i = 1; i < count; i++)
				{
					closest = ClosestPointOnSegment(position, points[i], points[(i + 1) % count]);
					if ((position - closest).sqrMagnitude < (position - nearest).sqrMagnitude)
					{
						nearest = closest;
					}
				}
				Vector2 back = nearest - position;
				float distance = back.magnitude;
				depth = distance + radius;
				intersectionVector = distance > 0f ? back / distance * depth : Vector2.zero;
				return true;
			}
			bool collides = false;
			Vector2 vector = Vector2.zero;
			float maxDepth = 0f;
			for (int i = 0; i < count; i++)
			{
				closest = ClosestPointOnSegment(position, points[i], points[(i + 1) % count]);
				Vector2 away = position - closest;
				float distance = away.magnitude;
				if (distance < radius && distance > 0f)
				{
					float reach = radius - distance;
					vector += away / distance * reach;
					if (reach > maxDepth)
					{
						maxDepth = reach;
					}
					collides = true;
				}
			}
			if (collides)
			{
				depth = maxDepth;
				intersectionVector = vector;
			}
			return collides;
		}

		/// <summary>
		/// Even-odd test: true when point lies inside the polygon.
		/// </summary>
		public static bool PointInPolygon(Vector2 point, ShapePoint[] points)
		{
			bool inside = false;
			int count = points.Length;
			for (int i = 0, j = count - 1; i < count; j = i++)
			{
				ShapePoint pi = points[i];
				ShapePoint pj = points[j];
				if ((pi.y > point.y) != (pj.y > point.y) &&
					point.x < (pj.x - pi.x) * (point.y - pi.y) / (pj.y - pi.y) + pi.x)
				{
					inside = !inside;
				}
			}
			return inside;
		}

		/// <summary>
		/// Axis-aligned bounding rectangle; x and y are the minimum corner.
		/// </summary>
		public static Rect GetBound(ShapePoint[] points)
		{
			if (points == null || points.Length == 0)
			{
				return new Rect(0f, 0f, 0f, 0f);
			}
			float minX = points[0].x;
			float maxX = minX;
			float minY = points[0].y;
			float maxY = minY;
			for (int i = 1; i < points.Length; i++)
			{
				minX = Mathf.Min(minX, points[i].x);
				maxX = Mathf.Max(maxX, points[i].x);
				minY = Mathf.Min(minY, points[i].y);
				maxY = Mathf.Max(maxY, points[i].y);
			}
			return new Rect(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>
		/// Centre of mass of the polygon's area; the average of its points when it has no area.
		/// </summary>
		public static Vector2 GetShapeCenter(ShapePoint[] points)
		{
			int count = points.Length;
			float area = 0f;
			float cx = 0f;
			float cy = 0f;
			for (int i = 0; i < count; i++)
			{
				ShapePoint p1 = points[i];
				ShapePoint p2 = points[(i + 1) % count];
				float cross = p1.x * p2.y - p2.x * p1.y;
				area += cross;
				cx += (p1.x + p2.x) * cross;
				cy += (p1.y + p2.y) * cross;
			}
			if (area == 0f)
			{
				Vector2 sum = Vector2.zero;
				for (int i = 0; i < count; i++)
				{
					sum += (Vector2)points[i];
				}
				return count > 0 ? sum / count : Vector2.zero;
			}
			return new Vector2(cx / (3f * area), cy / (3f * area));
		}

		/// <summary>
		/// Area of the polygon, whichever way round its points go.
		/// </summary>
		public static float ShapeArea(ShapePoint[] points)
		{
			int count = points.Length;
			float area = 0f;
			for (int i = 0; i < count; i++)
			{
				ShapePoint p1 = points[i];
				ShapePoint p2 = points[(i + 1) % count];
				area += p1.x * p2.y - p2.x * p1.y;
			}
			return Mathf.Abs(area) * 0.5f;
		}

		/// <summary>
		/// The plane that a slash from point1 to point2 on the z = 0 plane cuts through the scene, as
		/// seen from a camera on the z axis cameraDistance in front of that plane.
		/// </summary>
		public static Plane MakeSlicePlane(Vector2 point1, Vector2 point2, float cameraDistance)
		{
			return new Plane(new Vector3(point1.x, point1.y, 0f), new Vector3(point2.x, point2.y, 0f), new Vector3(0f, 0f, -cameraDistance));
		}

		/// <summary>
		/// Signed angle from the vector (x1, y1) to (x2, y2), counter-clockwise positive, in -180..180.
		/// </summary>
		public static float Angle2D(float x1, float y1, float x2, float y2)
		{
			return Mathf.Atan2(x1 * y2 - y1 * x2, x1 * x2 + y1 * y2) * Mathf.Rad2Deg;
		}

		/// <summary>
		/// Score parts of a finished level: star for the area cut away against the area the level
		/// asked for, perfectSlash for slashes left under the level's count, time for the seconds left
		/// under a minute, bestCombo for the longest combo.
		/// </summary>
		public static void CalculateScore(int slashCount, float levelTime, float shapePercentage, int maxCombo, string levelSetName, LevelMode levelMode, int level, out int star, out int perfectSlash, out int time, out int bestCombo)
		{
			float targetPercent = 0f;
			int targetSlashCount = 0;
			LevelData levelData = DataManager.Instance.GetLevelData(levelSetName, level);
			if (levelData != null && levelData.settings != null)
			{
				targetPercent = levelData.settings.GetTargetPercent(levelMode);
				targetSlashCount = levelData.settings.targetSlashCount;
			}
			float removablePercent = 1f - targetPercent;
			float cutRatio = removablePercent > 0f ? Mathf.Clamp01(shapePercentage / removablePercent) : 1f;
			// The area part is worth the level's one-star score, so a finished level earns a star.
			star = (int)(cutRatio * (NewScoreKeeper.current != null ? NewScoreKeeper.current.starScores[0] : starScoreUnit));
			int slashPar = targetSlashCount > 0 ? targetSlashCount : defaultSlashCount;
			perfectSlash = Mathf.Max(0, slashPar - slashCount) * slashScoreUnit;
			time = Mathf.Max(0, (int)((timeLimit - levelTime) * timeScoreUnit));
			bestCombo = Mathf.Max(0, maxCombo) * comboScoreUnit;
		}

		/// <summary>
		/// Stars (1 to 3) that score earns against the star scores of the level being played. Only a
		/// finished level asks, and it counts one star at least (NewScoreKeeper's minStars), whatever
		/// its stats hold yet.
		/// </summary>
		public static int CalculateLevelStar(int score)
		{
			NewScoreKeeper scoreKeeper = NewScoreKeeper.current;
			if (scoreKeeper == null)
			{
				return 0;
			}
			int stars = 1;
			for (int i = 0; i < scoreKeeper.starScores.Length; i++)
			{
				if (scoreKeeper.starScores[i] <= score)
				{
					stars = i + 1;
				}
			}
			return stars;
		}

		private static Vector2 ClosestPointOnSegment(Vector2 point, Vector2 point1, Vector2 point2)
		{
			Vector2 segment = point2 - point1;
			float lengthSqr = segment.sqrMagnitude;
			if (lengthSqr == 0f)
			{
				return point1;
			}
			float t = Mathf.Clamp01(Vector2.Dot(point - point1, segment) / lengthSqr);
			return point1 + segment * t;
		}
	}
}

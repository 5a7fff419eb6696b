using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A star on the shape. The cut must keep every star on one side; touching one with the blade fails the player.
/// It can be frozen, exploded, changed into another type or kicked off with a removed piece.
/// </summary>
public class Star : MoveableObject
{
	private enum Status
	{
		Normal,
		Kicked
	}

	private const float changeAnimTime = 0.3f;

	public StarType type;

	[SerializeField]
	private float _radius = 0.3f;

	[SerializeField]
	private float _radiusForSlice = 0.2f;

	[System.NonSerialized]
	public bool isDebugMode = false;

	private Status _status = Status.Normal;

	private StarStatus _coreStatus = StarStatus.Normal;

	private float _scale = 1f;

	public float radius
	{
		get { return _radius * _scale; }
	}

	public float radiusForSlice
	{
		get { return _radiusForSlice * _scale; }
	}

	public StarStatus coreStatus
	{
		get { return _coreStatus; }
	}

	public virtual bool sliceable
	{
		get { return false; }
	}

	public bool freezable
	{
		get { return !sliceable && _status == Status.Normal; }
	}

	public bool explodable
	{
		get { return !sliceable && _status == Status.Normal; }
	}

	public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float angle, PathData pathData, bool changing, float scale)
	{
		_status = Status.Normal;
		_coreStatus = StarStatus.Normal;
		_scale = scale;

		base.Init(controller, shape, parent, position, 0, angle, MoveableRotateType.STATIC, pathData);

		_isMoving = path != null;

		Vector3 localScale = Vector3.one * scale;

		if (changing)
		{
			transform.localScale = Vector3.zero;

			HOTween.To(transform, changeAnimTime, new TweenParms().Prop("localScale", localScale).IntId(iSlash.Config.tweenIdGame));
		}
		else
		{
			transform.localScale = localScale;
		}
	}

	public Vector3 ConvertLocalPointToWorldPoint(Vector2 point)
	{
		return transform.parent.localToWorldMatrix.MultiplyPoint3x4(new Vector3(point.x, point.y, _position.z));
	}

	/// <summary>
	/// Locks the star in ice: it stops and no longer decides which side of a cut is kept.
	/// </summary>
	public void Freeze()
	{
		if (!freezable || _coreStatus == StarStatus.Freezed)
		{
			return;
		}

		_coreStatus = StarStatus.Freezed;

		_isMoving = false;

		GameObject prefab = _gameController.assetManager.GetGameObject("Ice Block");

		if (prefab != null)
		{
			Transform ice = Instantiate(prefab).transform;

			ice.parent = transform;

			ice.localPosition = Vector3.zero;
		}
	}

	public void Explode()
	{
		GameObject prefab = _gameController.assetManager.GetGameObject(type == StarType.Doom ? "Doom Star Explosion" : "Star Explosion");

		if (prefab != null)
		{
			Transform anim = Instantiate(prefab).transform;

			anim.parent = _boundaryShape.fxContainer;

			anim.localPosition = _position;
		}

		_gameController.RemoveStar(this);
	}

	/// <summary>
	/// Replaces this star by a new one of the given type at the same place.
	/// </summary>
	public void ChangeTo(StarType newType)
	{
		if (newType == type)
		{
			return;
		}

		_gameController.AddStar(newType, _position, _rotationAngle, path, true, _scale);

		_gameController.RemoveStar(this);
	}

	public void Kick(Vector3 force, Vector3 torque)
	{
		if (_status == Status.Kicked)
		{
			return;
		}

		_status = Status.Kicked;

		_isMoving = false;

		_gameController.DetachObject(this);

		ThrowOff(force, torque);
	}
}

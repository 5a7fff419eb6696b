using UnityEngine;

/// <summary>
/// A pod on (or, unbinded, over) the shape. Two pods can be linked by electricity that goes on and off;
/// the blade must not touch the electricity.
/// </summary>
public class ElectricPod : MoveableObject
{
	private enum PodStatus
	{
		Normal,
		Kicked
	}

	/// <summary>
	/// Radius used for checking collision with the blade and the boundary shape
	/// </summary>
	public static readonly float radius = 0.15f;

	[Header("Prefabs")]
	public PodElectricity electricityPrefab;

	private PodStatus _status;

	private int _id;

	private PodElectricity _electricity;
	private ElectricPod connectedPod;
	private int connectId = -1;

	private bool _isElectricityEnabled;
	private bool _isElectricityOn;
	private float electricityDelay;
	private float electricityDurationOn;
	private float electricityDurationOff;
	private float durationTrackTime;

	public int id
	{
		get { return _id; }
	}

	public bool isElectricityOn
	{
		get { return _isElectricityOn && connectedPod != null; }
	}

	public Vector3[] electriciyPoints
	{
		get { return isElectricityOn ? _electricity.points : null; }
	}

	public PodElectricity electricity
	{
		get { return _electricity; }
	}

	public void Init(int anId, int aColor, GameController controller, BoundaryShape shape, Transform parent, Vector2 position, PathData pathData = null, bool unbinded = false)
	{
		_status = PodStatus.Normal;
		_id = anId;

		UpdateSizes();

		base.Init(controller, shape, parent, position, 0, 0, MoveableRotateType.STATIC, pathData, unbinded);

		_isMoving = path != null;
	}

	/// <summary>
	/// Links this pod to the pod with id connectId. The electricity starts on or off, changes after delay
	/// and then stays on for durationOn and off for durationOff seconds.
	/// </summary>
	public void SetElectricity(int aConnectId, bool on, float delay, float durationOn, float durationOff)
	{
		connectId = aConnectId;
		connectedPod = null;

		if (_electricity == null)
		{
			_electricity = Instantiate(electricityPrefab);
			_electricity.Init(this, transform.parent, _position.z);
		}

		_isElectricityEnabled = true;
		electricityDelay = delay;
		electricityDurationOn = durationOn;
		electricityDurationOff = durationOff;
		durationTrackTime = 0;

		ChangeElectricityStatus(on);
	}

	protected override void UpdateLogic(float delta)
	{
		base.UpdateLogic(delta);

		if (!_isElectricityEnabled)
		{
			return;
		}

		UpdateConnection();

		if (electricityDelay > 0)
		{
			electricityDelay -= delta;

			if (electricityDelay <= 0)
			{
				ChangeElectricityStatus(!_isElectricityOn);
				durationTrackTime = 0;
			}
		}
		else if (electricityDurationOn > 0 || electricityDurationOff > 0)
		{
			durationTrackTime += delta;

			if (durationTrackTime > (_isElectricityOn ? electricityDurationOn : electricityDurationOff))
			{
				ChangeElectricityStatus(!_isElectricityOn);
				durationTrackTime = 0;
			}
		}
	}

	protected override void UpdateTransform(float delta)
	{
		base.UpdateTransform(delta);

		if (_electricity != null && isElectricityOn)
		{
			_electricity.SetPoints(_position, connectedPod.position);
		}
	}

	protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
	{
		Vector2 intersectionVector = Vector2.zero;
		float depth = 0f;
		iSlash.Math.CircleSegmentIntersectionVector(_boundaryShape.shapePoints, true, position, radius, ref depth, ref intersectionVector);
		return intersectionVector;
	}

	/// <summary>
	/// The link holds only while both pods are still on the controller's list.
	/// </summary>
	private void UpdateConnection()
	{
		if (connectedPod != null && !_gameController.electricPods.Contains(connectedPod))
		{
			connectedPod = null;

			KillElectricity();

			return;
		}

		if (connectedPod == null && connectId > -1)
		{
			foreach (ElectricPod pod in _gameController.electricPods)
			{
				if (pod != this && pod.id == connectId)
				{
					connectedPod = pod;

					break;
				}
			}

			if (connectedPod != null)
			{
				_electricity.SetActive(_isElectricityOn);
			}
		}
	}

	private void ChangeElectricityStatus(bool status)
	{
		_isElectricityOn = status;

		if (_electricity != null)
		{
			_electricity.SetActive(status && connectedPod != null);
		}
	}

	private void KillElectricity()
	{
		_isElectricityEnabled = false;
		_isElectricityOn = false;
		connectId = -1;

		if (_electricity != null)
		{
			_electricity.Kill();
			_electricity = null;
		}
	}

	/// <summary>
	/// Kick this pod in specific direction
	/// </summary>
	public void Kick(Vector3 force, Vector3 torque)
	{
		if (_status == PodStatus.Kicked)
		{
			return;
		}

		_status = PodStatus.Kicked;

		Detach();

		ThrowOff(force, torque);
	}

	/// <summary>
	/// Stops moving, ends its electricity and leaves the controller's list.
	/// </summary>
	public void Detach()
	{
		_isMoving = false;

		KillElectricity();

		_gameController.DetachObject(this);
	}

	void OnDestroy()
	{
		if (_electricity != null)
		{
			_electricity.Kill();
		}
	}
}

using UnityEngine;

/// <summary>
/// Represent an object that moves static/dynamically and shoots flame when the flame is enabled
/// </summary>
public class Flamethrower : MoveableObject {
	/// <summary>
	/// Status of this moving object
	/// </summary>
	public enum FlamethrowerStatus : int {
		Normal /* Default status when spawned. */,
		Kicked /* When this moving object was kicked by Destructible/Bomber */
	}

	// FIELDS

	private FlamethrowerStatus
		_status;

	/// <summary>
	/// Indicate whether the flame status should be checked whether it's time to turn on or turn off
	/// </summary>
	private bool
		_isFlameEnabled,
	/// <summary>
	/// Indicate current status of flame
	/// </summary>
		_isFlameOn;
	/// <summary>
	/// Time for loop waiting before change the flame status (only has effect with cycle mode)
	/// </summary>
	private float
		_flameLoopDelay,
	/// <summary>
	/// Time for flame to still on
	/// </summary>
		_flameDurationOn,
	/// <summary>
	/// Time for flame to still off
	/// </summary>
		_flameDurationOff;
	/// <summary>
	/// Helper variable for tracking change turn on/off time
	/// </summary>
	private float
		durationTrackTime;
	/// <summary>
	/// The total radius of physic collision bound
	/// </summary>
	public static readonly float radius = 0.15f;
	/// <summary>
	/// Flame for effect
	/// </summary>
	[Header("Linked Objects")]
	public FlamethrowerFlame
		flame;

	public GameObject
		standardModel,
		lavitatingModel;

	private float
		laviAnimTime;

	private Vector3
		_laviPosAnimStart,
		_laviPosAnimFactor;

	private float
		_laviRotAnimStart,
		_laviRotAnimFactor;

	// PROPERTIES

	public Vector3 laviPosAnimStart { get { return _laviPosAnimStart; } }

	public Vector3 laviPosAnimFactor { get { return _laviPosAnimFactor; } }

	public float laviRotAnimStart { get { return _laviRotAnimStart; } }

	public float laviRotAnimFactor { get { return _laviRotAnimFactor; } }

	// METHODS

	/// <summary>
	/// <para>Init(controller, parent, position, flameSize, angleFlameZ, pathData = null)</para>
	/// <para>Static version: angleFlameZ &lt;==== (use rotateAngle for angleFlameZ.)</para>
	/// <para>Moveable version with path given: position = the first element in pathData</para>
	/// <para>Moveable version rotate freely: position = zero vector, angleFlameZ = random.</para>
	/// </summary>
	public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float flameSize, float flameAngle, MoveableRotateType rotationType, PathData pathData=null, bool unbinded=false) {
		// Every Init resets to Normal, so a reused instance can be kicked again; Kick ignores
		// repeat calls only while Kicked.
		_status = FlamethrowerStatus.Normal;
		// Moving means either a non-empty path or a non-static rotation type with a positive
		// rotation speed; an empty point list counts as no path.
		_isMoving = (pathData != null && pathData.points != null && pathData.points.Count > 0) ||
					(rotationType != MoveableRotateType.STATIC && _rotationSpeed > 0);

		_rotationAngle = flameAngle;

		// The two models are mutually exclusive; parts[0] must point at the active one because
		// Kick sends parts[0] off through the root object.
		if (!unbinded) {
			standardModel.SetActive(true);
			lavitatingModel.SetActive(false);
			_parts[0] = standardModel;
		} else {
			standardModel.SetActive(false);
			lavitatingModel.SetActive(true);
			_parts[0] = lavitatingModel;

			// The hovering model places the nozzle at a fixed local x of 0.316, and only x is
			// changed, so the flame's y and z stay as authored.
			Vector3 flamePosition = flame.transform.localPosition;
			flamePosition.x = 0.316f;
			flame.transform.localPosition = flamePosition;

			// A hovering turret's box collider becomes a trigger, so it reports contacts but no
			// longer pushes other bodies.
			GetComponent<BoxCollider>().isTrigger = true;
		}

		// Sizes are updated before base Init so the base class works from the model chosen above.
		UpdateSizes();
		base.Init(controller, shape, parent, position, 0, flameAngle, rotationType, pathData, unbinded);
		flame.Init(this, flameSize);
		// The flame starts off with no fade animation; SetFlame decides later whether it burns.
		ChangeFlameStatus(false, false);

		// Hovering turrets at the same spot share the bob and sway parameters so they float
		// together; the first at a spot picks random ones.
		if (unbinded) {
			Flamethrower samePositionFlamethrower = FindFlamethrowerAtSamePosition();
			if (samePositionFlamethrower == null) {
				_laviPosAnimStart = new Vector3(UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f));
				_laviPosAnimFactor = new Vector3(UnityEngine.Random.Range(1f, 3f), UnityEngine.Random.Range(1f, 3f), UnityEngine.Random.Range(1f, 3f));

				_laviRotAnimStart = UnityEngine.Random.Range(0f, 3.5f);
				_laviRotAnimFactor = UnityEngine.Random.Range(1f, 2f);
			} else {
				_laviPosAnimStart = samePositionFlamethrower.laviPosAnimStart;
				_laviPosAnimFactor = samePositionFlamethrower.laviPosAnimFactor;
				_laviRotAnimStart = samePositionFlamethrower.laviRotAnimStart;
				_laviRotAnimFactor = samePositionFlamethrower.laviRotAnimFactor;
			}
		}
	}

	/// <summary>
	/// Returns the first other flamethrower within 0.1 units on both x and y, not the closest one;
	/// returns null when the list is null or nothing matches.
	/// </summary>
	private Flamethrower FindFlamethrowerAtSamePosition() {
		System.Collections.Generic.List<Flamethrower> flamethrowers = gameController.flamethrowers;
		if (flamethrowers != null) {
			foreach (Flamethrower flamethrower in flamethrowers) {
				if (flamethrower != this) {
					Vector3 otherPosition = flamethrower.position;
					if (Mathf.Abs(otherPosition.x - _position.x) < 0.1f &&
						Mathf.Abs(otherPosition.y - _position.y) < 0.1f) {
						return flamethrower;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// A non-positive loopDelay turns the flame on at once, even when onAtStart is false.
	/// </summary>
	public void SetFlame(bool onAtStart, float loopDelay, float onDuration, float offDuration) {
		_isFlameEnabled = true;
		_flameLoopDelay = loopDelay;
		_flameDurationOn = onDuration;
		_flameDurationOff = offDuration;
		if (_isFlameEnabled) {
			ChangeFlameStatus((onAtStart || (loopDelay <= 0)), false);
		}
		// The on/off timer restarts so a new cycle does not inherit time from an earlier one.
		durationTrackTime = 0;
	}

	protected override void UpdateLogic(float delta) {
		if (_isMoving) {
			if (path != null) {
				UpdatePositionByPath(delta);
			} else {
				UpdateFreeMovementRotation(delta);
			}
		}
		UpdateFlame(delta);
	}

	protected override void UpdateTransform(float delta) {
		// The hover offset is drawn only while Normal; once kicked, physics owns the transform.
		if (_unbinded && _status == FlamethrowerStatus.Normal) {
			// laviating prefab
			laviAnimTime += delta;

			// The bob peaks at 0.025 on x and y and 0.04 on z, with per-axis speed and phase taken
			// from the factors and starts.
			Vector3 posIncrease = new Vector3(
				Mathf.Sin(_laviPosAnimFactor.x * laviAnimTime + _laviPosAnimStart.x) * 0.025f, 
				Mathf.Sin(_laviPosAnimFactor.y * laviAnimTime + _laviPosAnimStart.y) * 0.025f,
				Mathf.Sin(_laviPosAnimFactor.z * laviAnimTime + _laviPosAnimStart.z) * 0.04f);

			// The offset is applied only for drawing; _position and _rotation are restored after
			// the base call so the path, the collisions and the flame hit box never see the bob.
			Vector3 lastPos = _position;
			_position = _position + posIncrease;

			Quaternion lastRot = _rotation;
			// The sway stays within 5 degrees either side of _rotationAngle.
			_rotation = Quaternion.Euler(0, 0, _rotationAngle + Mathf.Sin(_laviRotAnimStart + laviAnimTime * _laviRotAnimFactor) * 5f);

			base.UpdateTransform(delta);

			// keep the actual position and rotation without increase. It's important.
			_position = lastPos;
			_rotation = lastRot;
		} else {
			base.UpdateTransform(delta);
		}
	}

	/// <summary>
	/// Based on current flame related properties (loopDelay, onDuration, offDuration) to change the flame status
	/// </summary>
	private void UpdateFlame(float delta) {
		// While the loop delay is positive it only counts down, then toggles the flame once. After
		// that the on/off durations take over.
		if (_isFlameEnabled) {
			if (_flameLoopDelay <= 0) {
				// When both durations are zero or less the flame keeps its current state forever.
				if (_flameDurationOn > 0 || _flameDurationOff > 0) {
					if (_isFlameOn) {
						durationTrackTime += delta;
						// Strict greater-than means a phase lasts a little longer than its
						// duration, by up to one frame.
						if (durationTrackTime > _flameDurationOn) {
							ChangeFlameStatus(false);
							durationTrackTime = 0;
						}
					} else {
						durationTrackTime += delta;
						if (durationTrackTime > _flameDurationOff) {
							ChangeFlameStatus(true);
							durationTrackTime = 0;
						}
					}
				}
			} else {
				_flameLoopDelay -= delta;
				if (_flameLoopDelay <= 0) {
					ChangeFlameStatus(!_isFlameOn);
					durationTrackTime = 0;
				}
			}
		}
	}

	protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle) {
		Vector2 intersectionVector = Vector2.zero;
		float depth = 0f;
		iSlash.Math.CircleSegmentIntersectionVector(_boundaryShape.shapePoints, true, position, radius, ref depth, ref intersectionVector);
		return intersectionVector;
	}

	/// <summary>
	/// Repeat calls with the current state do nothing, so flame.Play and flame.Stop run only on a
	/// real change.
	/// </summary>
	private void ChangeFlameStatus(bool status, bool withAnimation = true) {
		if (_isFlameOn == status) {
			return;
		}
		_isFlameOn = status;
		if (status) {
			flame.Play(withAnimation);
		} else {
			flame.Stop();
		}
	}

	/// <summary>
	/// Disabling the cycle after switching off keeps UpdateFlame from relighting it.
	/// </summary>
	private void KillFlame() {
		ChangeFlameStatus(false);
		_isFlameEnabled = false;
	}

	public bool FlameCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 intersection) {
		return flame.CollideWithSegment(point1, point2, out intersection);
	}

	#region TARGET METHODS
	/// <summary>
	/// Kick this flamethrower in specific direction
	/// </summary>
	public virtual void Kick(Vector3 force, Vector3 torque) {
		// Only the first kick counts; later kicks would add impulses to bodies that already have
		// them and stack Remover components.
		if (_status == FlamethrowerStatus.Kicked)
			return;

		_status = FlamethrowerStatus.Kicked;

		Detach();

		if (shadow != null)
			shadow.SetActive(false);

		// let the default physics act on this flamethrower
		this.enabled = false;

		GameObject
			whichObject = null,
			whichModel = null;

		Vector3
			partForce,
			partTorque;

		for (int i=0; i<parts.Length; i++) {
			whichModel = parts[i];
			// Part 0 stands for the whole object, so the root flies with the exact force; other
			// parts get 0 to 25 percent more so they spread apart.
			if (i > 0) {
				whichObject = whichModel;
				partForce = force * Random.Range(1f, 1.25f);
				partTorque = torque * Random.Range(1f, 1.25f);
			} else {
				whichObject = gameObject;
				partForce = force;
				partTorque = torque;
			}
			// Unparenting each piece lets it fall on its own instead of following the root.
			whichObject.transform.parent = null;
			Rigidbody body = whichObject.GetComponent<Rigidbody>();
			if (body == null) {
				body = whichObject.AddComponent<Rigidbody>();
			}
			body.AddForce(partForce, ForceMode.Impulse);
			body.AddTorque(partTorque, ForceMode.Impulse);
			Remover remover = whichObject.AddComponent<Remover>();
			remover.model = whichModel;
		}
	}

	/// <summary>
	/// Stops movement and the flame, then removes the object from the controller's tracking.
	/// </summary>
	public void Detach() {
		_isMoving = false;
		KillFlame();
		_gameController.DetachObject(this);
	}
	#endregion

	protected void OnDestroy() {
		KillFlame();
	}

	public bool isDebugMode {
		set {
			flame.isDebugMode = value;
		}
	}
}

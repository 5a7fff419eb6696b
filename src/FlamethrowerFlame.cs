/*
 * Drives a flame particle effect through a four-state cycle and answers hit tests against it. Init
 * must run first: it takes the thrower's size and rotation flag and builds a closed five-point
 * outline relative to the thrower. Play enters a one-second fade-in (or starts at once), Stop
 * enters WillStop, and Update advances both transitional states each frame. CollideWithSegment
 * uses the outline as a cheap first test, rebuilding world hit points only when the thrower has
 * moved or turned, and only then checks live particles. isFlameOn stays true through WillStop
 * until the last particle has died.
 */
using UnityEngine;
using iSlash;

/// <summary>
/// <para>Flame of a flamethrower.</para>
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class FlamethrowerFlame : MonoBehaviour {

	#region ENUM
	/// <summary>
	/// WillStart and WillStop are transitional; only Update moves them on to Started and Stopped.
	/// </summary>
	enum FlameStatus {
		WillStart, // this one only can be called from Play method (fade in)
		Started,
		WillStop, // this one only can be called from Stop method (fade out)
		Stopped
	}
	#endregion

	#region FLOAT
	/// <summary>
	/// The hit ratio scales both a particle's hit radius and its minimum random lifetime; the start
	/// animation lasts this many seconds.
	/// </summary>
	private const float
		particleImageSizeHitRatio = 0.75f,
		totalStartAnimTime = 1f;
	#endregion

	#region SCRIPTS
	private Flamethrower
		flamethrower;
	
	/// <summary>
	/// ParticleSystem
	/// </summary>
	private ParticleSystem
		ps;
	#endregion

	#region VECTOR
	/// <summary>
	/// Hit points relative to the thrower, without rotation
	/// </summary>
	private Vector2[]
		oHitPoints;

	private Vector2[]
		hitPoints;

	private Vector2
		throwerPosition;
	#endregion

	#region BOOLEAN
	private bool
		_isFlameOn,
		isThrowerRotating;
	#endregion

	private FlameStatus
		status = FlameStatus.Stopped;

	private float
		size = 1.5f, /* default is 1.5 */
		startAnimTime,
		throwerRotationAngle;

	private int
		emitCount = 1;

	private float
		speed = 3.0f;

	public bool isFlameOn {
		get {
			return _isFlameOn;
		}
	}

	#region MONOBEHAVIOUR METHODS
	void Awake () {
		ps = GetComponent<ParticleSystem>();
	}
	#endregion

	#region SELF METHODS
	public void Init(Flamethrower aFlamethrower, float aSize) {
		flamethrower = aFlamethrower;
		
		size = aSize;
		
		// Truncates size to get particles per frame, with at least one: size 1.5 gives 1, 3.7
		// gives 3, 0.5 gives 0 and then 1.
		emitCount = Mathf.Max(1, (int) size);

		isThrowerRotating = flamethrower.isRotating;

		oHitPoints = new Vector2[5];
		// Static outline: a 0.3-wide band from the thrower out to size along local x; the last
		// point repeats the first to close it.
		if (!isThrowerRotating) {
			oHitPoints[0] = new Vector2(0, -0.15f);
			oHitPoints[1] = new Vector2(size, -0.15f);
			oHitPoints[2] = new Vector2(size, 0.15f);
			oHitPoints[3] = new Vector2(0, 0.15f);
			oHitPoints[4] = new Vector2(0, -0.15f);
		} else {
			// moveTime is the time to turn 45 degrees and moveBound is how far a particle at speed
			// travels in it; at rotationSpeed 90 that is 0.5 s and 1.5 units.
			float moveTime = 45f / flamethrower.rotationSpeed;
			float moveBound = speed * moveTime;
			oHitPoints[0] = new Vector2(0, -0.05f);
			oHitPoints[1] = new Vector2(moveBound, -0.05f);
			oHitPoints[2] = new Vector2(moveBound, size);
			oHitPoints[3] = new Vector2(0, size);
			oHitPoints[4] = new Vector2(0, -0.05f);
		}

		hitPoints = new Vector2[5];
		// Fills world hit points and caches the thrower pose that CollideWithHitPoints compares
		// against.
		UpdateHitPoints();
	}

	void Update() {
		if (status == FlameStatus.WillStart) {
			// Fade-in emits two small, short-lived, slow particles per frame until the timer
			// reaches totalStartAnimTime.
			EmitFlame(2, 0.1f, 0.2f, 1);
			startAnimTime += Time.deltaTime;
			if (startAnimTime >= totalStartAnimTime) {
				StartFlame();
			}
		} else if (status == FlameStatus.Started) {
			// Lifetime grows with size so the jet reaches further: size 1.5 gives 0.42 s, about
			// 1.26 units at speed 3 before the random spread.
			EmitFlame(emitCount, 0.4f, size * 0.28f, speed);
		} else if (status == FlameStatus.WillStop) {
			// WillStop emits nothing, so the count drains; the state becomes Stopped only once
			// every particle is gone.
			if (ps.particleCount <= 0) {
				StopFlame();
			}
		}
	}

	private void EmitFlame(int count, float size, float lifetime, float speed) {
		// Direction comes from the thrower transform's z angle; the size and speed parameters hide
		// the fields of the same names.
		float iRad = flamethrower.transform.rotation.eulerAngles.z * Mathf.Deg2Rad;
		Vector3 point = transform.position;
		
		for (int i=0; i<count; i++) {
			ParticleSystem.Particle p;
			p = new ParticleSystem.Particle();
			p.color = Color.white;
			
			p.position = point;
			
			// The rotation is used to simulate blur particle image
			p.rotation = Random.Range(0f, 360f);
			p.size = Random.Range(size*0.85f, size*1.15f);
			float dynamicLifetime =  Random.Range(lifetime * particleImageSizeHitRatio, lifetime * 1.25f);
			p.startLifetime = dynamicLifetime;
			p.lifetime = dynamicLifetime;
			
			// To make flame move direct to it direction
			p.velocity = new Vector3(speed * Mathf.Cos(iRad), speed * Mathf.Sin(iRad), 0f);
			
			ps.Emit(p);
		}
	}

	/// <summary>
	/// Play the flame
	/// </summary>
	public void Play(bool withStartAnimation = true) {
		if (status == FlameStatus.WillStart || status == FlameStatus.Started) {
			return;
		}
		if (withStartAnimation) {
			status = FlameStatus.WillStart;
			// Reset timer
			startAnimTime = 0;
		} else {
			StartFlame();
		}
	}

	// Do really start flame
	private void StartFlame() {
		_isFlameOn = true;
		status = FlameStatus.Started;
	}

	/// <summary>
	/// Stop flame
	/// </summary>
	public void Stop() {
		if (status == FlameStatus.WillStop || status == FlameStatus.Stopped) {
			return;
		}
		status = FlameStatus.WillStop;
	}

	// Do really stop flame
	private void StopFlame() {
		_isFlameOn = false;
		status = FlameStatus.Stopped;
	}

	public bool CollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 intersection) {
		if (_isFlameOn && CollideWithHitPoints(point1, point2)) {
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
			int found = ps.GetParticles(particles);
			if (found > 0) {
				float alpha;
				float specificRadius;
				foreach (ParticleSystem.Particle particle in particles) {
					// alpha goes from 0 at birth to 1 at death. The hit radius grows to full at
					// 0.3, then stays full. Particles past 0.9 never hit.
					alpha = 1 - (particle.lifetime / particle.startLifetime);
					// Example: size 0.4 at alpha 0.15 gives 0.4 × 0.5 × 0.75 = 0.15 radius.
					specificRadius = particle.size * (alpha < 0.3f ? alpha / 0.3f : 1f) * particleImageSizeHitRatio;
					if (alpha < 0.9f && iSlash.Math.CircleCollidesSegment(particle.position, specificRadius, point1, point2)) {
						intersection = particle.position;
						return true;
					}
				}
			}
		}
		intersection = Vector3.zero;
		return false;
	}

	private bool CollideWithHitPoints(Vector2 point1, Vector2 point2) {
		Vector3 currentThrowerPosition = flamethrower.position;
		// Exact comparison, so any change in position or angle rebuilds the points.
		if (currentThrowerPosition.x != throwerPosition.x || currentThrowerPosition.y != throwerPosition.y || flamethrower.rotationAngle != throwerRotationAngle) {
			UpdateHitPoints();
		}

		Vector2 p1, p2, intersection;
		int hitPointCount = hitPoints.Length;
		for (int i=0; i<hitPointCount; i++) {
			p1 = hitPoints[i];
			// The modulo wraps the last point to the first; since point 4 equals point 0, that
			// last segment has zero length.
			p2 = hitPoints[(i+1)%hitPointCount];
			if (iSlash.Math.SegmentsIntersection(point1, point2, p1, p2, out intersection)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Move the hit points along with the current position and rotation of the thrower
	/// </summary>
	private void UpdateHitPoints() {
		throwerPosition = flamethrower.position;
		throwerRotationAngle = flamethrower.rotationAngle;
		for (int i=0; i<hitPoints.Length; i++) {
			hitPoints[i] = RotatePoint(oHitPoints[i], throwerRotationAngle) + throwerPosition;
		}
	}

	private Vector2 RotatePoint(Vector2 point, float angle) {
		float rad = -angle * Mathf.Deg2Rad;
		float cos = Mathf.Cos(rad);
		float sin = Mathf.Sin(rad);
		// Negating the angle and these signs together give a counterclockwise turn by angle
		// degrees: (1, 0) at 90 becomes (0, 1).
		return new Vector2(point.x * cos + point.y * sin, -point.x * sin + point.y * cos);
	}

	public bool isDebugMode {
		set {
			if (value) {
				// Draws the unrotated outline parented to this transform, so it follows the
				// thrower through the hierarchy instead of through hitPoints.
				Vector3[] hitPointsV3 = new Vector3[oHitPoints.Length];
				for (int i=0; i<hitPointsV3.Length; i++) {
					hitPointsV3[i] = oHitPoints[i];
				}
				Vectrosity.VectorLine hitBoundLine = new Vectrosity.VectorLine("HitBound", hitPointsV3, Color.red, null, 1f, Vectrosity.LineType.Continuous);
				
				hitBoundLine.vectorObject.transform.parent = this.transform;
				hitBoundLine.vectorObject.transform.localPosition = Vector3.zero;

				hitBoundLine.layer = this.gameObject.layer;
				
				hitBoundLine.Draw3DAuto();
			}
		}
	}
	#endregion
}

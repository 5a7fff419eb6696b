using UnityEngine;
using iSlash;
using PigeonCoopToolkit.Effects.Trails;
using Vectrosity;

public class WindBlade : MoveableObject
{
    //> Fields are private and cannot be seen in Editor Inspector
    public enum SpearStatus : int
    {
        Normal /* Default state when spawned. */,
        Kicked /* When this moving object was kicked by Destructible/Bomber */
    }

    private SpearStatus
        _status;
    //> End

    //> Linked objects
    private Transform[]
        blades;
    private SmoothTrail
        trail;
    //> End

    //> Data holders
    private ShapePoint[][]
        bladePoints,
        oBladePoints;

    private float
        _radius;
    private float
        arcLengthPerDegree;
    private Transform
        line;
    //> End

    //> Flags
    private bool
        isBladePointsDirty;
    [System.NonSerialized]
    public  bool
        isDebugMode = false;
    //> End

    //> Config values
    public float
        bladeSpace;
    //> End

    //> Materials
    [Header("Materials")]
    public Material
        lineMaterial;
    //> End

    //> Prefabs
    [Header("Prefabs")]
    public GameObject
        bladePrefab,
        trailPrefab;
    //> End

    /// <summary>
    /// Radius used for checking collision with boundary shape
    /// </summary>
    public static readonly float
        podRadius = 0.15f;

    private int
        _bladeCount = 5;

    /// <summary>
    /// Sharp part size
    /// </summary>
    private Vector2
        bladeSize = Vector2.zero;

    /// <summary>
    /// <para> This object controls its physic actions by itself or by Rigidbody</para>
    /// </summary>
    public ShapeColliderType
        shapeColliderType = ShapeColliderType.BoxCollider,

        /// <summary>
        /// <para>Shape collider type after kicked</para>
        /// </summary>
        removedShapeColliderType = ShapeColliderType.BoxCollider;

    //> Settings : Labeled by designers
    [Header("Settings")]
    public float
        bladeScale = 1.2f;
    public float
        bladeScaleDown = 0.1f;
    //> End

    #region SELF METHODS
    /// <summary>
    /// <para>Init(controller, parent, position, angle, bladeCount, pathData = null)</para>
    /// <para>Static version: angle &lt;--- (use rotateAngle for angle.)</para>
    /// <para>Moveable version with path given: position = the first element in pathData</para>
    /// <para>Moveable version rotate freely: position = zero vector, angle = random.</para>
    /// </summary>
    public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float length, float angle, int bladeCount, MoveableRotateType rotationType, PathData pathData = null)
    {
        _status = SpearStatus.Normal;
        _isMoving = (pathData != null && pathData.points != null && pathData.points.Count > 0) || (rotationType != MoveableRotateType.STATIC && _rotationSpeed > 0);

        _rotationAngle = angle;

        _bladeCount = bladeCount;
        _radius = length;
        // This is the arc length of one degree on a circle of radius length, so angle = arc /
        // arcLengthPerDegree; at radius 2 one degree is about 0.035.
        arcLengthPerDegree = length * 2 * Mathf.PI / 360f;

        CreateBlades();
        UpdateSizes();
        // Blades and sizes must exist before base Init, which may place the object. Rotation is
        // then reset because the angle is applied to the blade positions, not to the root.
        Init(controller, shape, parent, position, 0, angle, rotationType, pathData);
        transform.localRotation = Quaternion.identity;
        UpdateBladePoints();
    }

    /// <summary>
    /// prepare blades, points & properties
    /// </summary>
    private void CreateBlades()
    {
        blades = new Transform[_bladeCount];
        for (int i = 0; i < _bladeCount; i++)
        {
            blades[i] = Instantiate(bladePrefab).transform;
            // Each next blade is smaller by bladeScaleDown; bladeCount * bladeScaleDown must stay
            // below bladeScale or the later blades get a zero or flipped scale.
            blades[i].localScale = new Vector3((bladeScale - i * bladeScaleDown), (bladeScale - i * bladeScaleDown), (bladeScale - i * bladeScaleDown));
            blades[i].parent = this.transform;
        }
        // The size is divided by the first blade's scale to give an unscaled blade size;
        // bladeCount must be at least 1.
        bladeSize = (Vector2)blades[0].GetComponent<MeshRenderer>().bounds.size / bladeScale;
        bladePoints = new ShapePoint[_bladeCount][];
        oBladePoints = new ShapePoint[_bladeCount][];
        for (int i = 0; i < _bladeCount; i++)
        {
            float bladeScaleValue = bladeScale - i * bladeScaleDown;
            oBladePoints[i] = new ShapePoint[5];
            oBladePoints[i][0] = new ShapePoint(-bladeSize.x / 2 * bladeScaleValue, bladeSize.y / 2 * bladeScaleValue, ShapePointType.Normal, 0, 0);
            oBladePoints[i][1] = new ShapePoint(bladeSize.x / 2 * bladeScaleValue, bladeSize.y / 2 * bladeScaleValue, ShapePointType.Normal, 1, 0);
            oBladePoints[i][2] = new ShapePoint(bladeSize.x / 2 * bladeScaleValue, -bladeSize.y / 2 * bladeScaleValue, ShapePointType.Normal, 2, 0);
            oBladePoints[i][3] = new ShapePoint(-bladeSize.x / 2 * bladeScaleValue, -bladeSize.y / 2 * bladeScaleValue, ShapePointType.Normal, 3, 0);
            oBladePoints[i][4] = new ShapePoint(-bladeSize.x / 2 * bladeScaleValue, bladeSize.y / 2 * bladeScaleValue, ShapePointType.Normal, 4, 0);

            // The untransformed copy stays fixed; bladePoints is overwritten from it on every
            // update.
            bladePoints[i] = (ShapePoint[])oBladePoints[i].Clone();
        }

        Vector3[] points = new Vector3[2];
        points[0] = new Vector3(0.1f, 0f);
        points[1] = new Vector3(_radius - 0.1f * 2, 0f);
        VectorLine dashline = new VectorLine("Dashline", points, new Material(lineMaterial), iSlash.Config.dashlineThickness, LineType.Continuous);
        dashline.layer = LayerMask.NameToLayer(Config.layerName3D);
        dashline.textureScale = 1;
        dashline.material.color = new Color(1f, 1f, 1f, 0.5f);
        dashline.Draw3D();
        line = dashline.vectorObject.transform;
        line.parent = this.transform;

        trail = Instantiate(trailPrefab).GetComponent<SmoothTrail>();
        // The trail follows the last, smallest blade.
        trail.transform.parent = blades[_bladeCount - 1].transform;
        trail.transform.localPosition = new Vector3(-0.1f, 0);
        trail.Emit = true;

        UpdateBlades();
    }

    /// <summary>
    /// Make sure that all the blades have the same size.
    /// </summary>
    private float GetBladeScale(int number, int totalCount)
    {
        if (bladeScale - totalCount * bladeScaleDown < bladeScale * 0.3f) 
        {
            bladeScaleDown = bladeScale * 0.7f / totalCount;
        }
        return bladeScale - number * bladeScaleDown;
    }

    private void UpdateBlades()
    {
        float baseAngle = _rotationAngle % 360;
        // A CW rotation type spreads the blades toward increasing angles; any other type spreads
        // them the opposite way.
        float direction = _rotateType == MoveableRotateType.CW ? 1 : -1;
        float angleDistance = 0;
        for (int i = 0; i < blades.Length; i++)
        {
            //> We make sure that blades spear along the cirle without duplication
            if (i > 0)
            {
                // Each step is that blade's scaled width plus bladeSpace, converted from arc
                // length into degrees so the blades do not overlap along the circle.
                angleDistance += direction * (bladeSize.x * (bladeScale - bladeScaleDown * i) + bladeSpace) / arcLengthPerDegree;
            }
            float bladeAngle = baseAngle + angleDistance;
            float bladeRadAngle = bladeAngle * Mathf.Deg2Rad;
            //> End
            blades[i].localPosition = new Vector3(Mathf.Cos(bladeRadAngle), Mathf.Sin(bladeRadAngle)) * _radius;
            blades[i].localRotation = Quaternion.Euler(0, 0, bladeAngle - direction * 90);
        }
        line.localRotation = Quaternion.Euler(0, 0, baseAngle);
    }

    protected override void UpdateTransform(float delta)
    {
        transform.localPosition = _position;
        UpdateBlades();
    }

    protected override void UpdateLogic(float delta)
    {
        if (_isMoving)
        {
            if (path != null)
            {
                UpdatePositionByPath(delta);
            }
            else
            {
                UpdateFreeMovementRotation(delta);
            }
            //> Now, we need to update all point position of all blades
            isBladePointsDirty = true;
            UpdateBladePoints();
        }
    }

    /// <summary>
    /// <para>Update all points considered to physic collision with boundary shape</para>
    /// </summary>
    private void UpdateBladePoints()
    {
        for (int i = 0; i < _bladeCount; i++)
        {
            for (int j = 0; j < oBladePoints[i].Length; j++)
            {
                // The box is rotated by each blade's own angle, then moved to the blade's place in
                // world terms.
                bladePoints[i][j] = ShapePoint.Rotate(oBladePoints[i][j], blades[i].localEulerAngles.z) + (Vector2)_position + (Vector2)blades[i].localPosition;
            }
        }
    }

    protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
    {
        Vector2 intersectionVector = Vector2.zero;
        float depth = 0f;
        Math.CircleSegmentIntersectionVector(_boundaryShape.shapePoints, true, position, podRadius, ref depth, ref intersectionVector);
        return intersectionVector;
    }

    public bool BladeCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint)
    {
        ShapePoint p1, p2;
        IntersectionPoint intersection;
        for (int i1 = 0; i1 < _bladeCount; i1++)
        {
            int pointCount = bladePoints[i1].Length;
            for (int i = 0; i < pointCount; i++)
            {
                p1 = bladePoints[i1][i];
                p2 = bladePoints[i1][(i + 1) % pointCount];
                // A tolerance of 0.1 is passed, which widens the blade hit test.
                bool intersect = Math.SegmentsIntersection(point1, point2, p1, p2, out intersection, 0.1f);
                if (intersect)
                {
                    collidePoint = new Vector3(intersection.x, intersection.y);
                    return true;
                }
            }
        }
        collidePoint = Vector3.zero;
        return false;
    }

    #region TARGET METHODS
    /// <summary>
    /// Kick this windblade in specific direction
    /// </summary>
    public virtual void Kick(Vector3 force, Vector3 torque)
    {
        if (_status == SpearStatus.Kicked)
            return;

        _status = SpearStatus.Kicked;

        Detach();

        if (shadow != null)
            shadow.SetActive(false);

        // let the default physics act on this windblade
        this.enabled = false;

        // Blades get 0 to 40 percent extra force and 0 to 25 percent extra torque so they scatter;
        // the root goes last with the exact force.
        foreach (Transform blade in blades)
        {
            KickPart(blade.gameObject, blade.gameObject, force * UnityEngine.Random.Range(1f, 1.4f), torque * UnityEngine.Random.Range(1f, 1.25f));
        }
        KickPart(this.gameObject, parts[0], force, torque);
    }

    private void KickPart(GameObject part, GameObject model, Vector3 force, Vector3 torque)
    {
        part.transform.parent = null;
        Rigidbody body = part.GetComponent<Rigidbody>();
        if (body == null)
        {
            body = part.AddComponent<Rigidbody>();
        }
        body.AddForce(force, ForceMode.Impulse);
        body.AddTorque(torque, ForceMode.Impulse);
        Remover remover = part.AddComponent<Remover>();
        remover.model = model;
    }

    public void Detach()
    {
        _isMoving = false;
        line.gameObject.SetActive(false);
        trail.Emit = false;
        _gameController.DetachObject(this);
    }
    #endregion
    #endregion
}

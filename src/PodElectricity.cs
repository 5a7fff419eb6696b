using UnityEngine;

/// <summary>
/// <para>Electricity attaches to 2 ElectricPods.</para>
/// </summary>
public class PodElectricity : MonoBehaviour {
    #region FLOAT
    /// <summary>
    /// Renderer's material z
    /// </summary>
    private float
        _z,
        length;
    #endregion

    #region VECTOR3
    private Vector3 localPosition = Vector3.zero;
    private Vector3[] _points = new Vector3[2];
    #endregion

    #region MESHRENDERER
    /// <summary>
    /// MeshRenderer.
    /// </summary>
    [Header("Linked Objects")]
    public MeshRenderer
        meshRenderer;
    #endregion

    public Vector3[] points {
        get {
            return _points;
        }
    }

    #region SELF METHODS
    public void Init(ElectricPod pod, Transform parent, float z) {
        // All stored points and the local position share one z depth, so SetPoints only ever
        // writes x and y.
        _z = localPosition.z = _points[0].z = _points[1].z = z;
        // Length is the mesh's world height at Init, and it is used as the unit for scaling; the
        // object is inactive until SetPoints places it.
        length = meshRenderer.bounds.size.y;
        name = "Pod Electricity #" + pod.id;
        transform.parent = parent;
        SetActive(false);
    }

    /// <summary>
    /// <para>Rect's properties directly related with this pod electricity. Size is not included</para>
    /// </summary>
    public void SetPoints(Vector2 point1, Vector2 point2) {
        _points[0].x = point1.x;
        _points[0].y = point1.y;
        _points[1].x = point2.x;
        _points[1].y = point2.y;

        localPosition.x = (point1.x + point2.x) / 2;
        localPosition.y = (point1.y + point2.y) / 2;

        // The mesh's y axis is stretched to span both points; at a length of 0.5 and a distance of
        // 2 the scale is 4, and x is 3.4. x never drops below 0.5.
        float scaleY = Vector2.Distance(point1, point2) / length;
        //> apply into transform
        transform.localPosition = localPosition;
        transform.localRotation = Quaternion.Euler(0, 0, iSlash.Math.Angle2D(1, 0, point1.x - point2.x, point1.y - point2.y) + 90f);
        transform.localScale = new Vector3(Mathf.Max(0.5f, scaleY * 0.85f), scaleY, scaleY);
    }

    public void SetActive(bool active) {
        gameObject.SetActive(active);
    }

    /// <summary>
    /// Destroy this object and all related stuffs
    /// </summary>
    public void Kill() {
        Destroy(gameObject);
    }

    /// <summary>
    /// Convert local point to world point
    /// </summary>
    public Vector3 ConvertLocalPointToWorldPoint(Vector2 point) {
        // Uses the parent's matrix because the points are set in the parent's local space.
        return transform.parent.localToWorldMatrix.MultiplyPoint3x4(new Vector3(point.x, point.y, _z));
    }
    #endregion
}

/*
 * Draws the retries left as a ring of arc segments with a number label. Init, run from Awake,
 * sizes the ring from DataManager's levelRetryCount and builds one segment per retry. Setting
 * Point clamps the value to 0..PointMax and shows only that many segments. SetPostionAndScale
 * moves the ring and keeps its shadow offset and scaled with it.
 */
using UnityEngine;

public class CNLifeBar : MonoBehaviour {
	private float barSpace = 8;
	private Color barColor = new Color (0.0f, 0.94f, 1.0f, 1);

	private GameObject[] bars;
	private Material[] barMaterials;

  [Header("Linked Object")]
  public TMPro.TextMeshPro label;
	public GameObject lifeBarPrefab;
	
	private int point;
	public int Point {
		get {
			return point;
		}
		set {
			point = value;
			SetPoint (point);
		}
	}
	
	private int pointMax;
	public int PointMax {
		get {
			return pointMax;
		}
		set {
			pointMax = value;
		}
	}
	
	private DataManager dataManager;

  private Vector3 defaultShadowScale;

  public GameObject shadow;
  public float      shadowScale = 1f;
  public Vector2    shadowOffset = Vector2.zero;

  void Awake() {
    defaultShadowScale = shadow.transform.localScale;
    Init ();
  }

	public void Init() {
		dataManager = DataManager.Instance;

		// This assigns the backing fields directly, so no segment is hidden and the label is not
		// set yet. Setting PointMax later does not rebuild the ring.
		point = pointMax = dataManager.levelRetryCount;

		InitBars (PointMax);
	}

	private void InitBars(int count){
		bars = new GameObject[count];
		barMaterials = new Material[count];

		// The gaps take 8 degrees each, and what is left of 360 is split evenly. For example, 3
		// retries give (360 - 24) / 3 = 112 degrees each, starting at 0, 120 and 240.
		float barWidth = (360 - barSpace * count) / count;
		float startAngle = 0.0f;

		for (int i = 0; i < count; i++) {
			GameObject barObj = Instantiate (lifeBarPrefab);
			barObj.name = "Bar " + (i + 1);

			bars [i] = barObj;

			Transform barTransform = barObj.transform;
			barTransform.parent = transform;
			barTransform.localPosition = new Vector3 (0, 0, -0.1f);

			Material mat = barObj.GetComponent<Renderer>().material;
			mat.color = barColor;

			barMaterials [i] = mat;

			BuildCircleMesh barMeshBuilder = barObj.GetComponent<BuildCircleMesh> ();
			barMeshBuilder.startAngle = startAngle;
			barMeshBuilder.endAngle = startAngle + barWidth;

			startAngle += barSpace + barWidth;
		}
	}

	private void SetPoint(int newPoint){
		if (newPoint > PointMax) {
			newPoint = PointMax;
		} else if (newPoint < 0) {
			newPoint = 0;
		}

		label.text = newPoint.ToString();

		for (int i = 0; i < bars.Length; i++) {
			// Segment i stays visible only while i is below the clamped value, so a value of 2 out
			// of 3 leaves segments 0 and 1.
			bars [i].SetActive (i < newPoint);
		}
	}

	public void SetPostionAndScale (Vector3 position, float scale) {
		transform.localPosition = position;
		transform.localScale = new Vector3 (scale, scale, 1);

    shadow.transform.localPosition = new Vector3 (position.x + shadowOffset.x, position.y + shadowOffset.y, 0);
    shadow.transform.localScale = defaultShadowScale = new Vector3 (shadowScale * scale, shadowScale * scale, 1);
	}
}

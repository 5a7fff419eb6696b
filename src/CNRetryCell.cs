/*
 * Places one fail mark copy under each position node, all hidden, and lets ShowMark reveal or hide
 * the mark at an index.
 */
using UnityEngine;

public class CNRetryCell : MonoBehaviour {
	[SerializeField]
	private Transform[] posNodes;

	[SerializeField]
	private GameObject failMarkSrc;

  private CNGameFailMark[] failMarks;

	void Start () {
    Init ();
	}

  public void Init() {
    int i = 0;
    int len = posNodes.Length;
    failMarks = new CNGameFailMark[len];
    for (; i < len; i++) {
      GameObject mark = Instantiate (failMarkSrc);
      mark.name = "mark_" + i;
      mark.transform.parent = posNodes [i];
      mark.transform.localPosition = Vector3.zero;
      CNGameFailMark markComponent = mark.GetComponent<CNGameFailMark> ();
      markComponent.IsEnabled = false;
      failMarks [i] = markComponent;
    }
  }

  /// <summary>
  /// Init must have run first, because failMarks is built only there, and the index must be within
  /// posNodes' range.
  /// </summary>
  public void ShowMark(int index, bool isEnable = true) {
    CNGameFailMark target = failMarks [index];
    if (target != null) {
      target.IsEnabled = isEnable;
    }
  }
}

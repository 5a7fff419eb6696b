using UnityEngine;

/// <summary>
/// Base of the rows a Scroller holds.
/// </summary>
public class ScrollerItem : MonoBehaviour {
}

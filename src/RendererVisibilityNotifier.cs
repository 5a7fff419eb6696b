using UnityEngine;

/// <summary>
/// Sits on a renderer's object and hands its OnBecameVisible/OnBecameInvisible on to the scripts
/// above it as OnRendererBecameVisible/OnRendererBecameInvisible (the map chest's).
/// </summary>
public class RendererVisibilityNotifier : MonoBehaviour {

    void OnBecameVisible() {
        SendMessageUpwards("OnRendererBecameVisible", SendMessageOptions.DontRequireReceiver);
    }

    void OnBecameInvisible() {
        SendMessageUpwards("OnRendererBecameInvisible", SendMessageOptions.DontRequireReceiver);
    }
}

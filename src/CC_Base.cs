/*
 * Base for camera image effects. It lazily builds one hidden material from the assigned shader,
 * turns itself off in Start when image effects or the shader are unsupported, and destroys the
 * material on disable.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("")] // Hide in menu
public class CC_Base : MonoBehaviour {

    public Shader shader;

    protected Material _material;
    protected Material material {
        get {
            if (_material == null) {
                _material = new Material(shader);
                _material.hideFlags = HideFlags.HideAndDontSave;
            }
            return _material;
        }
    }

    public static bool IsLinear() {
        return QualitySettings.activeColorSpace == ColorSpace.Linear;
    }

    protected virtual void Start () {
        if (!SystemInfo.supportsImageEffects) {
            enabled = false;
            return;
        }
        if (!shader || !shader.isSupported)
            enabled = false;
    }

    /// <summary>
    /// Once the material is destroyed, the material getter sees it as null and builds a fresh one
    /// on next use.
    /// </summary>
    protected virtual void OnDisable() {
        if(_material)
            DestroyImmediate(_material);
    }
}

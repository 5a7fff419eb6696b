using UnityEngine;
using System;

/// <summary>
/// This is a main effect for a certain type of movie look.
/// The image is partially desaturated, contrast is increased
/// and the saturated parts are blown out, as if they are
/// overexposed on film.
/// 
/// Attach this script as a parent to the camera that you want
/// to have the effect.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("Colorful/Bleach Bypass")]
public class CC_BleachBypass : CC_Base {

    /// <summary>
    /// Amount of effect
    /// </summary>
    [Range(0.0f, 1.0f)]
	public float amount = 1f;

    protected virtual void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// A zero amount copies the image unchanged and never creates the material.
		if(amount == 0) {
			Graphics.Blit(source, destination);
			return;
		}

		material.SetFloat("_Amount", amount);
		Graphics.Blit(source, destination, material);
	}
}

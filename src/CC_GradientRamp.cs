using UnityEngine;
using System;

/// <summary>
/// Maps the luminance of the image onto a gradient ramp texture.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("Colorful/Gradient Ramp")]
public class CC_GradientRamp : CC_Base {

    /// <summary>
    /// The gradient ramp, read left (dark) to right (bright).
    /// </summary>
    public Texture rampTexture;

    /// <summary>
    /// Amount of effect
    /// </summary>
    [Range(0.0f, 1.0f)]
	public float amount = 1f;

    protected virtual void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// With no ramp or a zero amount the image passes through unchanged.
		if(rampTexture == null || amount == 0) {
			Graphics.Blit(source, destination);
			return;
		}

		material.SetTexture("_RampTex", rampTexture);
		material.SetFloat("_Amount", amount);
		Graphics.Blit(source, destination, material);
	}
}

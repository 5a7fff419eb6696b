using UnityEngine;
using System;

/// <summary>
/// This is the flexible way to blend textures together even on runtime.
/// The texture must have same aspect ratio as the original
/// image has.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("Colorful/Blend")]
public class CC_Blend : CC_Base {

    /// <summary>
    /// Reference to the blend texture.
    /// </summary>
    public Texture texture;

    /// <summary>
    /// Blend mode
    /// </summary>
    /// <remarks>
    /// Available blend modes:
    ///  0 - Normal
    ///  1 - Dissolve
    ///  2 - Multiply
    ///  3 - Add
    ///  4 - Overlay
    /// </remarks>
    public int mode = 0;

    /// <summary>
    /// Amount of blending
    /// </summary>
    [Range(0.0f, 1.0f)]
	public float amount = 1f;

    protected virtual void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// With no texture or a zero amount the image passes through unchanged.
		if(texture == null || amount == 0) {
			Graphics.Blit(source, destination);
			return;
		}

		material.SetTexture("_OverlayTex", texture);
		material.SetFloat("_Amount", amount);
		// mode is passed as the shader pass index, so it must name a pass the shader has.
		Graphics.Blit(source, destination, material, mode);
	}
}

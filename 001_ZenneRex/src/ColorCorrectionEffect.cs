/*
 * Applies a ramp texture to every rendered camera frame by setting it as _RampTex on the inherited
 * material and blitting the frame through that material.
 */
using UnityEngine;
  
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Color Adjustments/Color Correction (Ramp)")]
public class ColorCorrectionEffect : ImageEffectBase
{
    public Texture textureRamp;

    // Called by camera to apply image effect
    void OnRenderImage (RenderTexture source, RenderTexture destination)
    {
        material.SetTexture ("_RampTex", textureRamp);
        Graphics.Blit (source, destination, material);
    }
}

/*
 * Holds fog color and density, blends them toward another preset in place, and applies them to
 * RenderSettings. Blend with t 0.5 lands halfway, and the Lerp calls clamp t to 0..1.
 */
using UnityEngine;

/// <summary>
/// Эмбиентные параметры окружения.
/// </summary>
[System.Serializable]
public class EnvironPreset {

    /// <summary>
    /// Параметры тумана.
    /// </summary>
    protected Color32 fogColor;
    protected float fogDensity;
    
    public void Blend(EnvironPreset other, float t)
    {
        fogColor = Color.Lerp(fogColor, other.fogColor, t);
        fogDensity = Mathf.Lerp(fogDensity, other.fogDensity, t);
    }

    public void Setup()
    {
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogDensity = fogDensity;
    }
}

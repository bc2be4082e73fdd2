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
    }

    public void Setup()
    {
    }
}

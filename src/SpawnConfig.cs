/*
 * Serializable spawn data: each SpawnInfo describes one kind of spawnable, and the SpawnConfig
 * asset lists them together with generation settings such as sections, offsets and height.
 */
using UnityEngine;

[System.Serializable]
public class SpawnGizmosConfig
{
    public bool enabled;
    public Color color = Color.red;
    public float sphereRadius = 4;
}

[System.Serializable]
public class SpawnInfo
{
    public string id;
    public Poolable[] templates;
    /// <summary>
    /// Needs at least one entry in templates; an empty array throws here.
    /// </summary>
    public Poolable template { get { return templates[0]; } }
    public SpawnHeight height;
    public int populated { get; set; }
    public IntRange population;
    /// <summary>
    /// The inspector limits this value to the range 0.1 to 1.
    /// </summary>
    [Range(0.1f, 1f)]
    public float distribution;
    public IntRange packSize;
    public FloatRange packRadius;
    public SpawnGizmosConfig gizmos;
}

[CreateAssetMenu]
public class SpawnConfig : ScriptableObject
{
    public SpawnInfo[] spawnables;
    public int seed = -1;
    
    public float populationScale = 1;
    
    public int sectionsCount = 10;
    public float minOffset = 5;
    public float maxOffset = 100;
    public float maxHeight = 800;
    
    public void RandomizeColors()
    {
        for (var i = 0; i < spawnables.Length; ++i)
        {
            // Random hue at full saturation and value, so the gizmo colours stay vivid.
            spawnables[i].gizmos.color = Random.ColorHSV(0, 1, 1, 1, 1, 1);
        }
    }
}

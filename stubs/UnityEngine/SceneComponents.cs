// Stand-in for Unity's Terrain, Animator, Animation, AudioSource, ParticleSystem and TextMesh: a flat terrain, the rest keep only the state that is read.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Terrain is flat here: SampleHeight returns the terrain's own y and the normal is always up,
    /// unlike Unity, which reads the heightmap.
    /// </summary>
    public class TerrainData : Object
    {
        public Vector3 size = new Vector3(1000f, 600f, 1000f);
        public Vector3 GetInterpolatedNormal(float x, float y) { return Vector3.up; }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData = new TerrainData();
        public bool drawHeightmap = true, drawTreesAndFoliage = true;
        public static Terrain activeTerrain { get { return Rendering.Live<Terrain>().FirstOrDefault(t => t.enabled); } }
        public float SampleHeight(Vector3 worldPosition) { return transform.position.y; }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
        public void SetFloat(string name, float value) { }
    }

    public class Animation : Behaviour
    {
        public bool Play() { return true; }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}

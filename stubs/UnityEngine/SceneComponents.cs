// Stand-in for Unity's Terrain, Animator, Animation, AudioSource, ParticleSystem and TextMesh: a flat terrain, the rest hold what is set.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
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
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal string state;
        internal float normalizedTime;
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { state = stateName; this.normalizedTime = normalizedTime; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { return isPlaying = true; }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}

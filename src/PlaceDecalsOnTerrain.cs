/*
 * At Start, spawns _count randomly chosen generator prefabs under this object, each at a uniformly
 * random point over the active terrain's footprint, with height sampled from the terrain. Each
 * generator then scatters its own prefabs.
 */
using UnityEngine;

public class PlaceDecalsOnTerrain : MonoBehaviour
{
	[SerializeField]
	private RandomPointsDecalGenerator[] _generatorPrefabs;
	[SerializeField]
	private int _count = 50;
	// Use this for initialization
	void Start()
	{
		Generate();
	}

	private void Generate()
	{
		for (int i = 0; i < _count; i++)
		{
			var decal = Instantiate(_generatorPrefabs[Random.Range(0, _generatorPrefabs.Length)]);
			decal.transform.SetParent(transform);
			decal.transform.position = GetRandomPointOnTerrain();
		}
	}

	private Vector3 GetRandomPointOnTerrain()
	{
		Terrain terrain = Terrain.activeTerrain;
		var randomXPos = Random.Range(0f, 1f) * terrain.terrainData.size.x;
		var randomZPos = Random.Range(0f, 1f) * terrain.terrainData.size.z;
		// The terrain's position is its corner, so x and z span that corner plus [0, size].
		var spawnPos = terrain.transform.position + new Vector3(randomXPos, 0f, randomZPos);
		spawnPos.y = terrain.SampleHeight(spawnPos);

		return spawnPos;
	}
}

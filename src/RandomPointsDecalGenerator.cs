/*
 * Scatters _count instances of randomly chosen prefabs at points within _radius of this object on
 * the XZ plane. Each is parented here and set to the active terrain's height, or to y 0 without a
 * terrain.
 */
using UnityEngine;

public class RandomPointsDecalGenerator : MonoBehaviour
{
	[SerializeField]
	private GameObject[] _prefabs;

	private Vector3[] _points;

	[SerializeField]
	private float _radius = 5f;

	[SerializeField]
	private int _count = 10;

	// Use this for initialization
	void Start()
	{
		Generate();
		InstantiatePrefabs();
	}
	[ContextMenu("Generate")]
	private void Generate()
	{
		_points = new Vector3[_count];
		for (int i = 0; i < _count; i++)
		{
			var point = (Vector3)(Random.insideUnitCircle * _radius);
			// insideUnitCircle yields x and y; y is copied into z so the disc lies in XZ, and the
			// leftover y is replaced by the terrain height when the prefab is placed.
			point.z = point.y;
			_points[i] = point + transform.position;
		}
	}

	private void InstantiatePrefabs()
	{
		foreach (var point in _points)
		{
			InstantiatePrefab(point);
		}
	}

	private void InstantiatePrefab(Vector3 point)
	{
		var prefab = _prefabs[Random.Range(0, _prefabs.Length)];
		GameObject go = Instantiate(prefab);
		go.transform.SetParent(transform);

		float y = Terrain.activeTerrain != null ? Terrain.activeTerrain.SampleHeight(point) : 0f;
		point.y = y;
		go.transform.position = point;
	}

	private void OnDrawGizmosSelected()
	{
		if (_points == null)
		{
			return;
		}

		foreach (var p in _points)
		{
			Gizmos.DrawSphere(p, 3f);
		}
	}
}

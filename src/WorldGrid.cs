/*
 * Keeps world objects in a sparse hash grid of cubes stepSize wide, so range queries touch only
 * nearby cells. Each object stores its own cell in IWorldObject.Cell. TrackObj compares that cell
 * with the cell of the current position and moves the object when they differ, so owners must call
 * Track again as they move. Lists of emptied cells go to a pool for reuse. GetClosest visits every
 * cell overlapping the query cube and then filters by true distance. A single Instance is set in
 * Awake and cleared in OnDestroy, and the static helpers forward to it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>Spatial organization of world objects.</summary>
public class WorldGrid : MonoBehaviour
{
	public int dbgCount;
	private int worldSize;
	private int worldHeight;
	private int worldScale;

	public struct Cell
	{
		public int x;
		public int y;
		public int z;

		public Cell(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public override int GetHashCode()
		{
			// Shifts spread y and z into higher bits before the XOR; equal cells always hash
			// equally, since Equals and == compare all three coordinates.
			return x ^ (y << 5) ^ (z << 10);
		}

		public override bool Equals(object obj)
		{
			if (obj is Cell == false)
			{
				return false;
			}

			Cell c = (Cell)obj;
			return (x == c.x && y == c.y && z == c.z);
		}

		public static bool operator !=(Cell lhs, Cell rhs)
		{
			return (lhs.x != rhs.x || lhs.y != rhs.y || lhs.z != rhs.z);
		}

		public static bool operator ==(Cell lhs, Cell rhs)
		{
			return (lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z);
		}
	}

	#region Static

	public static WorldGrid Instance { get; private set; }

	/// <summary>
	/// Without an instance the object is not placed and only a warning is logged; Untrack stays
	/// silent.
	/// </summary>
	public static void Track(IWorldObject obj)
	{
		if (Instance != null)
		{
			Instance.TrackObj(obj);
		}
		else
		{
			Debug.LogWarning("WorldGrid is null");
		}
	}

	public static void Untrack(IWorldObject obj)
	{
		if (Instance != null)
		{
			Instance.UntrackObj(obj);
		}
	}

	#endregion

	public int defaultWorldSize = 2000;

	public int stepSize = 50;
	public int activeSize = 400;

	#region Lifecycle

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	private void Start()
	{
		Vector3 terrainSize = Vector3.one * defaultWorldSize;
		Terrain terrain = Terrain.activeTerrain;
		if (terrain)
		{
			terrainSize = terrain.terrainData.size;
		}

		worldSize = Mathf.RoundToInt(Mathf.Max(terrainSize.x, terrainSize.z)) / stepSize;
		worldHeight = Mathf.RoundToInt(terrainSize.y) / stepSize;
	}

	#endregion

	#region Grid

	private Cell GetCell(Vector3 pos)
	{
		int x = Mathf.RoundToInt(pos.x);
		int y = Mathf.RoundToInt(pos.y);
		int z = Mathf.RoundToInt(pos.z);

		// Rounds each coordinate, then integer-divides by stepSize: with stepSize 50, (74.6, 10,
		// 120) rounds to (75, 10, 120) and gives cell (1, 0, 2).
		return new Cell(x / stepSize, y / stepSize, z / stepSize);
	}

	private void Add(Cell cell, IWorldObject obj)
	{
		List<IWorldObject> list;
		if (!_grid.TryGetValue(cell, out list))
		{
			// Reusing a pooled list avoids allocating a new one for each newly occupied cell.
			list = GetOrCreateList();
			_grid.Add(cell, list);
		}
		list.Add(obj);
		dbgCount++;
	}

	private List<IWorldObject> GetList(Cell cell)
	{
		List<IWorldObject> list;
		_grid.TryGetValue(cell, out list);
		return list;
	}

	private List<IWorldObject> GetOrCreateList()
	{
		if (_pool.Count > 0)
		{
			return _pool.Dequeue();
		}
		return new List<IWorldObject>();
	}

	private void Remove(Cell cell, IWorldObject obj)
	{
		List<IWorldObject> list;
		if (_grid.TryGetValue(cell, out list))
		{
			list.Remove(obj);
			dbgCount--;
			// An empty cell is dropped from the dictionary so queries skip it, and its list
			// returns to the pool.
			if (list.Count == 0)
			{
				_grid.Remove(cell);
				_pool.Enqueue(list);
			}
		}
	}

	public void TrackObj(IWorldObject obj)
	{
		Cell? cell = obj.Cell;
		Cell newCell = GetCell(obj.Position);
		// Three cases: the object moved to another cell, it is being tracked for the first time,
		// or it is in the same cell, which needs no work.
		if (cell.HasValue && cell.Value != newCell)
		{
			Remove(cell.Value, obj);
			Add(newCell, obj);
			obj.Cell = newCell;
		}
		else if (cell.HasValue == false)
		{
			Add(newCell, obj);
			obj.Cell = newCell;
		}
	}

	public void UntrackObj(IWorldObject obj)
	{
		if (obj.Cell.HasValue)
		{
			Remove(obj.Cell.Value, obj);
			obj.Cell = null;
		}
	}

	#endregion

	#region Query

	public void GetClosest(Vector3 pos, float radius, List<IWorldObject> result)
	{
		// result is cleared first, so callers can pass a reused buffer such as
		// BaseFishAI.closeObjects.
		result.Clear();

		Cell min = GetCell(pos - Vector3.one * radius);
		Cell max = GetCell(pos + Vector3.one * radius);

		// Example: pos (120, 30, 45) with radius 10 gives min cell (2, 0, 0) and max cell (2, 0,
		// 1), so two cells are scanned.
		if (min == max)
		{
			List<IWorldObject> cellList = GetList(min);
			if (cellList != null)
			{
				AddInRange(pos, radius, cellList, result);
			}
		}
		else
		{
			// enum all cells in bounds
			for (int x = min.x; x <= max.x; x++)
			{
				for (int y = min.y; y <= max.y; y++)
				{
					for (int z = min.z; z <= max.z; z++)
					{
						Cell cell = new Cell(x, y, z);
						List<IWorldObject> cellList = GetList(cell);
						if (cellList != null)
						{
							AddInRange(pos, radius, cellList, result);
						}
					}
				}
			}
		}
	}

	private void AddInRange(Vector3 pos, float radius, List<IWorldObject> source, List<IWorldObject> dest)
	{
		foreach (var obj in source)
		{
			// The scanned cells cover the cube around pos; this distance test trims its corners to
			// a sphere.
			if (Vector3.Distance(pos, obj.Position) <= radius)
			{
				dest.Add(obj);
			}
		}
	}

	/// <summary>
	/// Draws the cells that cover the terrain size, centred on the origin in x and z and stacked
	/// upward from y 0.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Vector3 terrainSize = Vector3.one * defaultWorldSize;
		var terrain = Terrain.activeTerrain;
		if (terrain)
		{
			terrainSize = terrain.terrainData.size;
		}

		int worldSize = Mathf.RoundToInt(Mathf.Max(terrainSize.x, terrainSize.z)) / stepSize;
		int worldHeight = Mathf.RoundToInt(terrainSize.y) / stepSize;

		Gizmos.color = Color.gray;
		int halfSize = worldSize / 2;
		{
			for (int x = -halfSize; x < halfSize; x++)
			{
				for (int y = 0; y < worldHeight; y++)
				{
					for (int z = -halfSize; z < halfSize; z++)
					{
						Gizmos.DrawWireCube(new Vector3(x * stepSize, y * stepSize, z * stepSize), Vector3.one * stepSize);
					}
				}
			}
		}
	}

	#endregion

	#region Reporting

	public void Report(StringBuilder report)
	{
		report
			.Append("WorldGrid: ").Append(dbgCount).AppendLine(" objects; ");
	}

	private int GetMemory()
	{
		int result = 0;
		foreach (var kvp in _pool)
		{
			result += kvp.Capacity;
		}
		foreach (var kvp in _grid)
		{
			result += kvp.Value.Capacity;
		}
		result += _grid.Count;
		return result * 6; // see default sizes
	}

	#endregion

	#region Data
	private Dictionary<Cell, List<IWorldObject>> _grid = new Dictionary<Cell, List<IWorldObject>>();
	private Queue<List<IWorldObject>> _pool = new Queue<List<IWorldObject>>(32);

	#endregion
}

/*
 * Drives all child plants from one coroutine that ticks each of them once per second.
 */
using System.Collections;
using UnityEngine;

public class Plants : MonoBehaviour
{
	private Plant[] _plants;

	private void Awake ()
	{
		// This runs before each Plant's Start hides it. Without includeInactive, plants that are
		// already inactive here are not collected.
		_plants = GetComponentsInChildren<Plant>();
	}

	private void Start()
	{
		StartCoroutine(TickPlants());
	}

	private IEnumerator TickPlants()
	{
		while (true)
		{
			yield return new WaitForSeconds(1);

			for (int i = 0; i < _plants.Length; i++)
			{
				_plants[i].Tick();
			}
		}
	}
}

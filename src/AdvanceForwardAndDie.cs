/*
 * Moves the object along its own right axis at speed units per second and destroys it after ttl
 * seconds.
 */
using UnityEngine;

public class AdvanceForwardAndDie : MonoBehaviour 
{
	public float speed;
	public float ttl;

	private float timer;

	void Start ()
	{
		this.timer = 0.0f;
	}

	void Update () 
	{
		timer += Time.deltaTime;
		if (timer > ttl)
		{
			Destroy(gameObject);
			return;
		}

		transform.position += transform.right * speed * Time.deltaTime;
	}
}

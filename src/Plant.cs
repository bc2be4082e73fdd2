/*
 * A plant that a Plants owner ticks once per second and that starts hidden. When the player comes
 * within the square root of sqrDistance (100 units by default), it is shown and a coroutine starts
 * nudging its body sideways. When the player moves beyond that range, the coroutine is stopped and
 * the plant is hidden again.
 */
using UnityEngine;
using System.Collections;

public class Plant : MonoBehaviour
{
	public Rigidbody body;

	public float force;

	public Transform player;

	public Rigidbody[] bodies;

	public SkinnedMeshRenderer renderer;

	public bool isInRange;

	public float sqrDistance = 10000;

	/// <summary>
	/// Within 4 units, the skinned mesh keeps updating even off screen.
	/// </summary>
	public float sqrDist2 = 16;

	private Coroutine coroutine;

	private bool isVisible = true;

	void Start ()
	{
		if (player == null)
		{
			player = Camera.main.transform;
		}

		Hide();
	}

    void OnBecameVisible()
    {
        isVisible = true;
    }

    void OnBecameInvisible()
    {
        isVisible = false;
    }

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Tick()
	{
		Vector3 delta = player.position - transform.position;

		if (delta.sqrMagnitude > sqrDistance)
		{
			// A non-null coroutine marks a shown plant, so plants that are already hidden are not
			// hidden again.
			if (coroutine != null)
			{
				isInRange = false;
				StopCoroutine(coroutine);
				coroutine = null;
				Hide();
			}
		}
		else
		{
			renderer.updateWhenOffscreen = delta.sqrMagnitude < sqrDist2;
			if (coroutine == null)
			{
				isInRange = true;
				Show();
				coroutine = StartCoroutine(Winding());
			}
		}
	}

	IEnumerator Winding()
	{
		while (isActiveAndEnabled)
		{
			// The integer overload excludes 5, so the wait is 1, 2, 3 or 4 whole seconds.
			yield return new WaitForSeconds(Random.Range(1, 5));

            if (isVisible)
            {
                // The push is at most force in size and is applied on x and z only, with no
                // vertical push.
                var shift = Random.insideUnitCircle * force;
                body.AddForce(shift.x, 0, shift.y , ForceMode.Force);
            }
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(sqrDistance));

        Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(sqrDist2));
    }

    void Reset()
    {
        HookDependencies();
    }

    [ContextMenu("Hook dependencies")]
    void HookDependencies()
    {
        bodies = GetComponentsInChildren<Rigidbody>(true);
        renderer = GetComponentInChildren<SkinnedMeshRenderer>(true);
    }
}

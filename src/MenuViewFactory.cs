/*
 * Asset holding UI templates. CreateElement clones the first template whose name matches,
 * activates the clone and returns its component of type T, or null when no name matches.
 */
using UnityEngine;

[CreateAssetMenu]
public class MenuViewFactory : ScriptableObject
{
	#region Inspector fields
	
	[SerializeField]
	protected GameObject[] _templates;	
	
	#endregion

	public T CreateElement<T>(string name)
		where T : Component
	{
		foreach (var template in _templates)
		{
			if(template.name == name)
			{
				GameObject instance = Instantiate<GameObject>(template);
				instance.gameObject.SetActive(true);
				return instance.GetComponent<T>();
			}
		}
		return null;
	}
}

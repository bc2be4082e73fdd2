using UnityEngine;

public class Usage : MonoBehaviour
{
	void Start()
	{
		SimpleMenuUtils.RegisterKnownOptions();
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}

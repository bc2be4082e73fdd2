using UnityEngine;

public class MenuBuilder : MonoBehaviour
{
	public MenuBuilder() {}
}

/*
 * Hides the assigned logo object as soon as the component wakes.
 */
using UnityEngine;

public class SecondaryLogoController : MonoBehaviour 
{
	public GameObject _Logo;

	void Awake()
	{
		_Logo.SetActive(false);
	}
}

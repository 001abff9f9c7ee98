/*
 * Spawns a copy of a light prefab and, in play mode, parents it to the main camera at zero local
 * offset and rotation; the copy is destroyed with this component.
 */
using UnityEngine;

public class MainCameraLightMaker : MonoBehaviour
{
	public GameObject sourceLight;
	private GameObject lightInstance;
	public bool applyLightOnStart = true;
	
	void Start()
	{
		if(applyLightOnStart)
		{
			ApplyLight();
		}
	}
	
	void OnDestroy()
	{
		DestroyLight();
	}
	
	public void ApplyLight()
	{
		if(sourceLight == null)
		{
			return;	
		}
		
		// Each call makes a new instance and replaces the stored reference, so DestroyLight
		// removes only the latest one.
		lightInstance = (GameObject) Instantiate(sourceLight);
		
		// Outside play mode the copy stays unparented, so the zeroed local position puts it at the
		// world origin.
		if(Application.isPlaying)
		{
			lightInstance.transform.parent = Camera.main.transform;
		}
				
		lightInstance.transform.localPosition = Vector3.zero;
		lightInstance.transform.localRotation = Quaternion.identity;
	}
	
	public void DestroyLight()
	{
		if(lightInstance != null)
		{
			DestroyImmediate(lightInstance);
		}
	}
}

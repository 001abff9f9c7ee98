/*
 * Swaps the scene's ambient light colour for the configured one on Start, and on destroy can
 * restore the colour that was captured at Start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AmbientLightSetter : MonoBehaviour
{
	private Color originalLight;
	public bool changeOnStart = true;
	public bool changeBackOnDestroy = true;
	
	public Color ambientLight = Color.gray;
	public Color OriginalLight { get { return originalLight; } }
	
	void Start()
	{
		originalLight = RenderSettings.ambientLight;
		if(changeOnStart)
		{
			RenderSettings.ambientLight = ambientLight;
		}
	}
	
	void OnDestroy()
	{
		if(changeBackOnDestroy)
		{
			RenderSettings.ambientLight = originalLight;
		}
	}
}

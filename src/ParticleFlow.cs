using UnityEngine;

/// <summary>
/// The burst of coins or cash that flows over the screen when currency is added: Play switches the
/// effect on and starts every particle system under it from the beginning.
/// </summary>
public class ParticleFlow : MonoBehaviour
{
	public void Play()
	{
		gameObject.SetActive(true);

		ParticleSystem[] lSystems = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < lSystems.Length; i++)
		{
			lSystems[i].Stop();
			lSystems[i].Clear();
			lSystems[i].Play();
		}
	}
}

using UnityEngine;

/*
 * Plays sounds that are heard everywhere on the island, not from a position
 */
public class AmbientSoundController : MonoBehaviour
{
	private static AmbientSoundController reference;

	private AudioSource audioSource;

	public static AmbientSoundController GetRef()
	{
		if (reference == null)
			reference = FindObjectOfType<AmbientSoundController>();

		return reference;
	}

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
	}

	public void PlayGlobal(AudioClip clip)
	{
		audioSource.PlayOneShot(clip);
	}
}

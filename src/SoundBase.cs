/*
 * Holds the clips the scripts play and hands out one shared SoundBase through Instance.
 * RequireComponent makes adding it add an AudioSource first.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundBase : MonoBehaviour {

	static SoundBase instance;

	public AudioClip click;
	public AudioClip btnClicked00;
	public AudioClip btnClicked01;
	public AudioClip bounce_sound00;

	// The scene's one, else one made on first use.
	public static SoundBase Instance
	{
		get
		{
			if(instance == null)
			{
				instance = FindObjectOfType(typeof(SoundBase)) as SoundBase;
				if(instance == null)
					instance = new GameObject("SoundBase").AddComponent<SoundBase>();
			}
			return instance;
		}
	}
}

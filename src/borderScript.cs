/*
 * Plays the shared bounce sound at full volume whenever any 2D collider hits this object.
 */
using UnityEngine;

public class borderScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}

	void OnCollisionEnter2D(Collision2D coll)
	{

		SoundBase.Instance.audio.PlayOneShot(SoundBase.Instance.bounce_sound00, 1f);
	}


	// Update is called once per frame
	void Update () {
	
	}
}

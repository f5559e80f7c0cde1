/*
 * Plays a named list of elements as a coroutine, one after another, waiting each element's delay
 * before and duration after its Play when those waits are switched on.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Sequence
{
	public string name = "NewSequence";
	public SequenceElement[] elementArray;
	public bool isPlaying;
	public bool foldOut;

	public Sequence() : this("NewSequence")
	{
	}

	public Sequence(string n)
	{
		name = n;
		elementArray = new SequenceElement[0];
	}

	public IEnumerator Play()
	{
		// isPlaying blocks a second run of the same sequence; a repeated call only logs a warning
		// and ends.
		if (!isPlaying) {
			isPlaying = true;
			foreach (SequenceElement e in elementArray) {
				if (!e.isPlaying && e.enabled) {
					e.isPlaying = true;
					if (e.waitDelay && e.delay > 0) {
						yield return new WaitForSeconds(e.delay);
					}
					try {
						e.Play();
					} catch {
						// A failed element ends the sequence, which may then play again.
						e.isPlaying = isPlaying = false;
						throw;
					}
					if (e.waitDuration && e.duration > 0) {
						yield return new WaitForSeconds(e.duration);
					}
					e.isPlaying = false;
				}
			}
			isPlaying = false;
		} else {
			Debug.LogWarning(name + " is already playing.");
		}
	}
}

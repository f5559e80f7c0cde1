/*
 * Places a child sprite slightly above this map level marker, picking it by the target type that
 * InitScript holds for this level's number.
 */
using UnityEngine;
using InitScriptName;
using Assets.Plugins.SmartLevelsMap.Scripts;

public class LevelTarget : MonoBehaviour {

	public Target target;
	public Sprite[] targetSprites;

	// Use this for initialization
	void Start () {
	
		GameObject goldStar = new GameObject ();
		goldStar.transform.parent = this.transform;
		goldStar.transform.localPosition = Vector3.zero + Vector3.up*0.17f;
		// The level's Number indexes InitScript's targets, and that value cast to int indexes
		// targetSprites, so both arrays must cover it.
		goldStar.AddComponent<SpriteRenderer> ().sprite = this.targetSprites [(int)InitScript.Instance.targets [this.GetComponent<MapLevel> ().Number]];
		goldStar.GetComponent<SpriteRenderer> ().sortingOrder = 2;

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

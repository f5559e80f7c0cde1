/*
 * Toggles a social content panel from a menu button and opens store or fan page links, each after
 * a click sound. The open state lives in StaticVar, so a menu that loads again starts expanded;
 * each toggle also switches SocialManager's plus button and the icon sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuSocialScript : MonoBehaviour {

	public Image iconSocial;
	public Sprite[] buttonSprites;
	public GameObject contentSocial;

	// Use this for initialization
	void Start () {
	
		// The panel must be inactive here, or this toggle would close it instead.
		if (StaticVar.isMenuSocialCollapse) {
			this.openContentSocial(contentSocial);
		}
	}

	public void openContentSocial(GameObject gameObject){
	
		SoundBase.Instance.audio.PlayOneShot (SoundBase.Instance.click);
		
		// activeInHierarchy is false while any parent is inactive, in which case this branch opens
		// the panel.
		if (gameObject.activeInHierarchy) {
			StaticVar.isMenuSocialCollapse = false;
			SocialManager.Instance.hidePlusButton();
			gameObject.SetActive (false);
			// buttonSprites[0] is the collapsed icon and [1] the expanded one, and SetNativeSize
			// resizes the Image to match.
			iconSocial.sprite = buttonSprites[0];
			iconSocial.SetNativeSize ();
		}else{
			StaticVar.isMenuSocialCollapse = true;
			gameObject.SetActive (true);
			SocialManager.Instance.showPlusButton();
			gameObject.GetComponent<SequencePlayer>().Play("openSequence");
			iconSocial.sprite = buttonSprites[1];
			iconSocial.SetNativeSize ();
		}

	}

	public void rateUs(){
		SoundBase.Instance.audio.PlayOneShot (SoundBase.Instance.btnClicked00);
		// Only these two store values open a link; any other value just plays the sound.
		if(StaticVar.store == "amazon"){
			Application.OpenURL("amzn://apps/android?p=com.example.puzzlegame");
		}else if(StaticVar.store == "google"){
			Application.OpenURL ("market://details?id=com.example.puzzlegame");
		}
	}
	
	public void facebookFanPage(){
		SoundBase.Instance.audio.PlayOneShot (SoundBase.Instance.btnClicked00);
		Application.OpenURL("https://www.facebook.com/examplegamepage");
	}



}

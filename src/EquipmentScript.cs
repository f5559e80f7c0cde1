/*
 * Drives a skin selection screen: reload reads the equipped skin and the owned-skin record from
 * PlayerPrefs, hides the lock of each owned skin and selects the equipped one. Both stored values
 * are encrypted with the device id appended, and are accepted only when the decrypted text
 * contains that id. Clicking a skin goes through changeCustom, which equips it when its lock is
 * inactive and otherwise opens the purchase panel. showBuySkin stores skinToBuy, which buySkin
 * later reads to record the purchase, save it and reload.
 */
using UnityEngine;
using Parse;
using InitScriptName;
using OnePF;
using System;
using UnityEngine.UI;

public class EquipmentScript : MonoBehaviour {

	public SkeletonAnimation frizzy;

	public GameObject SkinShop;
	public SpriteRenderer Description;
	public Sprite Desc2;
	public Sprite Desc3;

	public Image Skin1, Skin2, Skin3;
	public GameObject Lock1, Lock2, Lock3;

	public GameObject CheckList;

	public SpriteRenderer imgSkin;

	/// <summary>
	/// Number part of the skin name, such as "2", set by showBuySkin and read by buySkin.
	/// </summary>
	string skinToBuy;
	void Start () 
	{
		reload();

	}

	public void reload ()
	{
		try
		{
			string userSkin = PlayerPrefs.GetString("DefaultSkin" , string.Empty);
			if(userSkin != string.Empty)
			{
				userSkin = Encryption.Decrypt(userSkin);
				// A value without the device id is treated as belonging to another device, so the
				// default skin1 is used.
				if(userSkin.Contains(Synchronizer.deviceId))
				{
					userSkin = userSkin.Replace(Synchronizer.deviceId , string.Empty);
					StaticVar.skin = userSkin;
				}
				else StaticVar.skin = "skin1";
			}
			else
			{
				StaticVar.skin = "skin1";
			}
		}
		catch(Exception)
		{
			StaticVar.skin = "skin1";
			PlayerPrefs.SetString("DefaultSkin" , Encryption.Encrypt("skin1" + Synchronizer.deviceId));
		}
		try
		{
			string skin = PlayerPrefs.GetString("Skins", string.Empty);
			if(skin != string.Empty)
			{
				skin = Encryption.Decrypt(skin);
				if(skin.Contains(Synchronizer.deviceId))
				{
					skin = skin.Replace(Synchronizer.deviceId , string.Empty);
					JSON json = new JSON ();
					json.serialized = skin;

					StaticVar.Skins = json.serialized;
					
					// Only the skin2 and skin3 keys clear a lock. Example: {"skin2":true} hides
					// Lock2 and reports the skin2 achievement.
					foreach(string key in json.fields.Keys)
						if(key == "skin2")
					{
						if(json.ToBoolean(key))
						{
							Lock2.SetActive(false);
							SocialManager.Instance.updateAchievementId ("skin2");
						}
					}
						else if(key == "skin3")
					{
						if(json.ToBoolean(key))
						{
							Lock3.SetActive(false);
							SocialManager.Instance.updateAchievementId ("skin3");
						}
					}

				}
			}
		}
		catch(Exception)
		{
		}
		// The lock object is passed because changeCustom takes the skin name from its parent.
		if(StaticVar.skin == "skin1")
		{
			changeCustom(Lock1.gameObject);
		}
		else if(StaticVar.skin == "skin2")
		{
			changeCustom(Lock2.gameObject);
		}
		else if(StaticVar.skin == "skin3")
		{
			changeCustom(Lock3.gameObject);
		}


	}

	void changeSkin(string str)
	{

		if (str != string.Empty) {
			// Example: "Skin2" becomes "2", the name looked up in the skeleton data.
			string skin = str.ToLower ().Replace ("skin", string.Empty);
				
			try {
				//testing if this skin exists
				Spine.Skin testSkin = frizzy.skeleton.data.FindSkin (skin);
				// The name is recorded and saved even when FindSkin returns null; only the visual
				// update and the upload depend on it.
				StaticVar.skin = str.ToLower ();
				if (testSkin != null) {
					frizzy.skeleton.SetSkin (testSkin);
					frizzy.Update ();
					Synchronizer.Instance.uploadSkins ();
				}
				PlayerPrefs.SetString("DefaultSkin" , Encryption.Encrypt(StaticVar.skin + Synchronizer.deviceId));
			} catch (Exception) {

			}
		}
	}
	public void changeCustom(GameObject go)
	{
		SoundBase.Instance.audio.PlayOneShot (SoundBase.Instance.btnClicked01);

		// An inactive lock means the skin is owned, so it is equipped and the checkmark is moved
		// to the parent's position offset by (+20, -25).
		if(!go.activeInHierarchy)
		{
			changeSkin(go.transform.parent.gameObject.name);
			Vector3 vec = go.transform.parent.transform.localPosition;
			vec.x += 20 ;
			vec.y -= 25;
			CheckList.transform.localPosition = vec;
		}
		else 
		{

			showBuySkin(go.transform.parent.gameObject.name);

		}
	}

    void Update()
    {
    }


	public void buySkin(GameObject go)
	{
		SoundBase.Instance.audio.PlayOneShot (SoundBase.Instance.click);
		// The price is 75 gems; without enough gems this screen is hidden and go is opened
		// instead.
		if(InitScript.Gems.Value >= 75)
		{
			InitScript.Instance.SpendGems(75);
			JSON json = new JSON();
			try
			{
				string skin = PlayerPrefs.GetString("Skins" , string.Empty);
				if(skin != string.Empty)
				{
					skin = Encryption.Decrypt(skin);
					if(skin.Contains(Synchronizer.deviceId))
					{
						skin = skin.Replace(Synchronizer.deviceId , string.Empty);
						json.serialized = skin;
					}
				}
			}
			catch(Exception)
			{
			}
			// The stored record is loaded first so earlier purchases are kept; skin1 is marked
			// owned on every purchase.
			json["skin1"] = true;
			json ["skin"+skinToBuy] = true ;
			ParseObject receipt = new ParseObject("SkinReceipt");
			if(Synchronizer.Instance.userInfo != null && Synchronizer.Instance.userInfo.id != null && Synchronizer.Instance.userInfo.id != string.Empty)
			{
				receipt["facebookId"] = Synchronizer.Instance.userInfo.id;
			}
			receipt["deviceId"] = Synchronizer.deviceId;
			receipt["Skin"] = "Skin" + skinToBuy;
			receipt.SaveAsync();
			// Saved in the format reload expects, so the reload right after clears the new skin's
			// lock.
			PlayerPrefs.SetString("Skins" , Encryption.Encrypt(json.serialized + Synchronizer.deviceId));
			reload ();
			Synchronizer.Instance.uploadSkins();

            SkinShop.SetActive(false);


		}
		else
		{
			gameObject.SetActive(false);
			Synchronizer.Instance.openGameObject(go , 0.1f);
		}
	}

	public void showBuySkin(string str)
	{
		SoundBase.Instance.audio.PlayOneShot (SoundBase.Instance.click);
		//show buy skin Panel
		string skin = str.ToLower().Replace("skin" , string.Empty);

		// Names other than 2 and 3 keep the previous sprites but still open the panel.
		if(skin == "2")
		{
			Description.sprite = Desc2;
			imgSkin.sprite = Skin2.sprite; 
		}
		else if(skin == "3")
		{
			Description.sprite = Desc3;
			imgSkin.sprite = Skin3.sprite;
		}
		
		SkinShop.SetActive(true);
		skinToBuy = skin;
	}

	public void closeGameObject(GameObject go)
	{
		SoundBase.Instance.audio.PlayOneShot (SoundBase.Instance.click);
		go.SetActive(false);
	}

	public void Close()
	{
		SoundBase.Instance.audio.PlayOneShot (SoundBase.Instance.click);
		gameObject.SetActive(false);

	}

	void OnEnable()
	{
		// The purchase panel starts hidden each time this screen is enabled.
		SkinShop.gameObject.SetActive(false);
	}
	
}

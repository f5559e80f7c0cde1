using UnityEngine;
using OnePF;

public class SocialManager : MonoBehaviour {

	static SocialManager instance;

	// The game service's sign-in button, shown with the social panel.
	public GameObject plusButton;

	void Awake()
	{
		instance = this;
	}

	public static SocialManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject mObject = new GameObject("_socialManager");
				instance = mObject.AddComponent<SocialManager>();
				DontDestroyOnLoad(instance);
			}
			return instance;
		}
	}

	public void init()
	{
		if(StaticVar.isAutoLoginGameCenter)
			Social.localUser.Authenticate(success => { });
	}

	public string getGameCenterId()
	{
		return Social.localUser.authenticated ? Social.localUser.id : string.Empty;
	}

	// Reports the achievement and asks the server for its reward, once: Synchronizer marks it claimed.
	public void updateAchievementId(string id)
	{
		if(PlayerPrefs.GetInt(id, 0) == 1)
			return;
		Social.ReportProgress(id, 100.0, success => { });
		Synchronizer.Instance.getAchievement(id);
	}

	// The owned skins beyond the first are the achievements.
	public void updateAchievement()
	{
		try
		{
			JSON json = new JSON();
			json.serialized = StaticVar.Skins;
			foreach(string key in json.fields.Keys)
				if(key != "skin1" && json.ToBoolean(key))
					updateAchievementId(key);
		}
		catch(System.Exception)
		{
		}
	}

	public void showPlusButton()
	{
		if(plusButton != null)
			plusButton.SetActive(true);
	}

	public void hidePlusButton()
	{
		if(plusButton != null)
			plusButton.SetActive(false);
	}
}

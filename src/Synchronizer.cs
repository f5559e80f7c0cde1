/*
 * Keeps one persistent MonoBehaviour that ties locally stored progress (PlayerPrefs strings read
 * through AssemblingNumber) to Parse cloud functions, and also runs Chartboost ads, notifications,
 * screenshot posting and the quit dialog. Each request carries under "h" a SHA256 digest of its
 * values placed between fixed strings. Many replies are kept only when a digest rebuilt from their
 * fields matches their ObjectId or "h". Task continuations only fill the locked queues and status
 * fields below; LateUpdate drains them on the main thread and starts the coroutine that applies
 * each result. init must set deviceId, and Start must load the scoring XML, before syncing or
 * restoring.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.Xml;
using OnePF;
using Parse;
using InitScriptName;
using ChartboostSDK;

/* ----------------------------------------------
 * SYNCHRONIZER CLASS
---------------------------------------------- */
public class Synchronizer : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and, when no object exists yet, by the Instance getter. Coroutines are started
	/// on it so they keep running across scene loads.
	/// </summary>
	static Synchronizer instance;
	/// <summary>
	/// Gate for the sync loops. syncFacebookID starts _syncUser only while this is Completed,
	/// _syncUser and _forceSyncUser set it to Syncing, and _syncNotFacebook keeps looping only
	/// while it stays Completed.
	/// </summary>
	public SyncStatus facebookIdSyncStatus;
	public FacebookUserInfo userInfo = new FacebookUserInfo();
	/// <summary>
	/// Score lists returned by getScoreFromServer, appended under lock by the task continuation;
	/// LateUpdate removes one per frame and passes it to syncProcessFromServer.
	/// </summary>
	public List<IList<ParseObject>> paramsProc = new List<IList<ParseObject>>();
	/// <summary>
	/// Verified saveUser replies whose life and coin values LateUpdate applies, one per frame,
	/// through syncForce.
	/// </summary>
	public List<ParseObject> paramsForceSync = new List<ParseObject>();
	/// <summary>
	/// Verified getCoinAndLife replies, applied one per frame by syncCoinAndLife, which then
	/// requests the score list.
	/// </summary>
	public List<ParseObject> paramCoinAndLife = new List<ParseObject>();
	/// <summary>
	/// Interstitial locations filled in Awake; loadAds picks one of its four entries by index.
	/// </summary>
	public List<CBLocation> adsLocation = new List<CBLocation>();
	public List<CBLocation> moreGameLocation = new List<CBLocation>();
	/// <summary>
	/// Location chosen by the last loadAds draw that cached an ad; showAds only shows an
	/// interstitial cached for this same location.
	/// </summary>
	public CBLocation currentAdsLocation;
	/// <summary>
	/// Pref key and value pairs produced by task continuations; LateUpdate copies every entry into
	/// PlayerPrefs and then clears the dictionary.
	/// </summary>
	public Dictionary<string, string> listPref = new Dictionary<string, string>();
	/// <summary>
	/// Achievement replies keyed by achievementId. A duplicate id is ignored while an earlier one
	/// is still waiting, and LateUpdate hands each entry to _fetchAchievement.
	/// </summary>
	public Dictionary<string, ParseObject> achievements = new Dictionary<string, ParseObject>();
	/// <summary>
	/// Coins granted by the screenshot event reply; LateUpdate adds any positive amount through
	/// _addCoin and resets this to 0.
	/// </summary>
	public int paramAddCoin;
	public static string deviceId, deviceOS;
	/// <summary>
	/// -1 means nothing to report. The backup continuation sets 1 on success or 2 on fault, and
	/// LateUpdate shows the matching message, using the same number as the color index, then resets
	/// it.
	/// </summary>
	public int	backUpStatus = -1;
	public ScreenshotStatus screenshotStatus;
	public int adMobId;
	/// <summary>
	/// Raw restoreData reply, or "error:" followed by a message; LateUpdate starts readyToRestore
	/// when it is non-empty and then clears it.
	/// </summary>
	public string dataToRestore = string.Empty;
	/// <summary>
	/// Scoring table loaded in Start; the STAR1 to STAR3 thresholds under each ScoreN element give
	/// the star count for level N.
	/// </summary>
	XmlDocument doc = new XmlDocument();
	/// <summary>
	/// Restore payload held between the restore steps: readyToRestore copies it here,
	/// readyToShowRestore replaces it with its decrypted text, and fetchRestoreData parses that
	/// text and clears it.
	/// </summary>
	string tempDataRestore = string.Empty;
	/// <summary>
	/// getSkin reply waiting to be checked; set by the task continuation, then consumed and nulled
	/// by LateUpdate.
	/// </summary>
	ParseObject skin;
	/// <summary>
	/// True between a loadAds call that cached an interstitial and the showAds call that shows it.
	/// </summary>
	bool canLoadAds;
	/// <summary>
	/// 0 while idle or waiting. The confirm continuation sets 1 on success or 2 on fault, and
	/// LateUpdate passes it to fetchRestoreData, which writes the backup only for 1.
	/// </summary>
	public int confirmRestoreDataStatus;
	SyncStatus syncScoreStatus;
	/// <summary>
	/// Names of follow-up calls queued by task continuations; LateUpdate reads only the first entry
	/// and clears the list after running it.
	/// </summary>
	public List<string> actions = new List<string>();

	/* ----------------------------------------------
	 * AWAKE
	---------------------------------------------- */
	void Awake() 
	{ 
		// DontDestroyOnLoad keeps this object, its queues and its running coroutines alive when
		// fetchRestoreData or syncProcessFromServer reload the map scene.
		instance = this;
		DontDestroyOnLoad(instance);
		adsLocation.Add(CBLocation.Default);
		adsLocation.Add(CBLocation.GameOver);
		adsLocation.Add(CBLocation.GameScreen);
		adsLocation.Add(CBLocation.LevelComplete);
		moreGameLocation.Add(CBLocation.Default);
		moreGameLocation.Add(CBLocation.HomeScreen);
		// More-apps pages are cached for both locations up front, so showMoreApps can display
		// whichever one it draws.
		Chartboost.cacheMoreApps(moreGameLocation[0]);
		Chartboost.cacheMoreApps(moreGameLocation[1]);
	}

	public void openGameObject(GameObject go, float interval = 0)
	{
		// Even an interval of 0 defers activation to a later frame, because the coroutine yields
		// before SetActive.
		instance.StartCoroutine(_openGameObject(go, interval));
	}
	IEnumerator _openGameObject(GameObject go, float interval = 0) 
	{ 
		yield return new WaitForSeconds(interval); 
		go.SetActive(true);
	}

	public void loadAds()
	{
		// Integer Random.Range excludes its maximum, so this yields 1 or 2, and an interstitial is
		// cached on about half of the calls.
		if(UnityEngine.Random.Range(1,3) == 1)
		{
			// Gives 0 to 3, one of the four locations added in Awake.
			int index = UnityEngine.Random.Range(0,4);
			if(index > 3) index = 0;
			currentAdsLocation = adsLocation[index];
			Chartboost.cacheInterstitial(currentAdsLocation);
			canLoadAds = true;
		}
	}

	public void showAds()
	{
		// Shows only when loadAds chose a location and Chartboost reports it cached. Clearing
		// canLoadAds makes each cached interstitial show at most once per loadAds.
		if(canLoadAds && Chartboost.hasInterstitial(currentAdsLocation))
		{
			Chartboost.showInterstitial(currentAdsLocation);
			canLoadAds = false;
		}
	}

	public void initBanner()
	{
		UM_AdManager.instance.Init();
		// The banner id returned by the ad manager is kept in adMobId.
		adMobId = UM_AdManager.instance.CreateAdBanner(TextAnchor.LowerCenter);
	}

	public void showMoreApps()
	{
		// Gives 0 or 1, picking one of the two more-apps locations; nothing is shown if that
		// location is not cached yet.
		int index = UnityEngine.Random.Range(0,2);
		if(index > 1) index = 0;
		if(Chartboost.hasMoreApps(moreGameLocation[index]))
			Chartboost.showMoreApps(moreGameLocation[index]);
	}
	
	/* ================================================
	 * removed Ads Section
	================================================= */
	public void RequestAdsReceipt()
	{
		// check it first with preferences
		bool fetchServer = true;
		// The stored "RA" value is checked only while removeAds is 0. If it decrypts to this
		// deviceId, ads are marked removed and the server is not queried. A decrypt exception is
		// swallowed, and the server query runs instead.
		if(StaticVar.removeAds == 0)
		{
			string data = PlayerPrefs.GetString("RA", string.Empty);
			if(data != string.Empty)
			{
				try
				{
					string dec = Encryption.Decrypt(data);
					if(dec == deviceId)
					{
						StaticVar.removeAds = 1;
						fetchServer = false;
					}
				}
				catch(Exception)
				{
				}
			}
		}

		if(fetchServer)
		{
			if(Instance.userInfo != null)
			{
				if(Instance.userInfo.id != null)
				{
					// With a Facebook id, a receipt matches by UserId or by deviceId; the two
					// branches below match by deviceId alone.
					ParseQuery<ParseObject> userQuery = ParseObject.GetQuery("PaymentReceipt")
						.WhereEqualTo("UserId",Instance.userInfo.id);
					ParseQuery<ParseObject> deviceQuery = ParseObject.GetQuery("PaymentReceipt")
						.WhereEqualTo("deviceId",deviceId);
					ParseQuery<ParseObject> combinedQuery = userQuery.Or(new [] { deviceQuery });

					// On completion, removeAds becomes 1 if any receipt comes back and -1
					// otherwise. "RA" is queued in listPref as the encrypted deviceId or as an
					// empty string, and LateUpdate writes it to PlayerPrefs. A faulted or canceled
					// query leaves removeAds and "RA" unchanged.
					combinedQuery.FindAsync().ContinueWith( task => {
						if (task.IsFaulted || task.IsCanceled)
						{
						}
						else if (task.IsCompleted) 
						{
							StaticVar.removeAds = -1;
							foreach(ParseObject p in task.Result)
							{
								StaticVar.removeAds = 1;
								lock(listPref) listPref["RA"] = Encryption.Encrypt(deviceId);
								break;
							}
							
							if(StaticVar.removeAds == -1)
							{
								lock(listPref) listPref["RA"] = string.Empty;
							}
						}
					});
				}
				else
				{
					ParseQuery<ParseObject> deviceQuery = ParseObject.GetQuery("PaymentReceipt")
						.WhereEqualTo("deviceId",deviceId);
					deviceQuery.FindAsync().ContinueWith( task => {
						if (task.IsFaulted || task.IsCanceled)
						{
						}
						else if (task.IsCompleted) 
						{
							StaticVar.removeAds = -1;
							foreach(ParseObject p in task.Result)
							{
								StaticVar.removeAds = 1;
								lock(listPref) listPref["RA"] = Encryption.Encrypt(deviceId);
								break;
							}
							
							if(StaticVar.removeAds == -1)
							{
								lock(listPref) listPref["RA"] = string.Empty;
							}
						}
					});
				}
			}
			else
			{
				ParseQuery<ParseObject> deviceQuery = ParseObject.GetQuery("PaymentReceipt")
					.WhereEqualTo("deviceId",deviceId);
				deviceQuery.FindAsync().ContinueWith( task => {
					if (task.IsFaulted || task.IsCanceled)
					{
					}
					else if (task.IsCompleted) 
					{
						StaticVar.removeAds = -1;
						foreach(ParseObject p in task.Result)
						{
							StaticVar.removeAds = 1;
							lock(listPref) listPref["RA"] = Encryption.Encrypt(deviceId);
							break;
						}
						
						if(StaticVar.removeAds == -1)
						{
							lock(listPref) listPref["RA"] = string.Empty;
						}
					}
				});
			}
			
		}
	}
	
	/* ================================================
	 * upload skin to server
	================================================= */
	public void uploadSkins()
	{
		// Identifies the player by Facebook id when known and otherwise by deviceId, never both.
		Dictionary<string, object> ht = new Dictionary<string, object>();

		if(userInfo != null)
			if(userInfo.id != null)
				ht["facebookId"] = userInfo.id;
		if(!ht.ContainsKey("facebookId"))
			ht["deviceId"] = deviceId;

		ht["Skins"] = StaticVar.Skins;
		ht["defaultSkin"] = StaticVar.skin;

		// The digest covers every non-null value, in enumeration order, between fixed strings. "h"
		// is added afterwards, so it is not part of its own input, and any entry added before this
		// loop changes the digest.
		string forH = "h4shSk!n";
		foreach(KeyValuePair<string, object> kv in ht)
		{
			if(kv.Value == null)
				continue;
			forH += kv.Value.ToString();
		}
		forH += "ouT";
		forH = Encryption.SHA256(forH);

		ht["h"] = forH;

		// The reply of updateSkin is not inspected.
		ParseCloud.CallFunctionAsync<ParseObject>("updateSkin",ht).ContinueWith(taskUploadSkin => {
		});
	}


	/* ================================================
	 * load skin from server
	================================================= */
	public void loadSkin()
	{
		Dictionary<string, object> ht = new Dictionary<string, object>();
		if(userInfo != null)
			if(userInfo.id != null)
				ht["facebookId"] = userInfo.id;
		// Unlike uploadSkins, deviceId is sent even when a Facebook id is present.
		ht["deviceId"] = deviceId;

		string forH = "h4shSk!n22";
		foreach(KeyValuePair<string, object> kv in ht)
		{
			if(kv.Value == null)
				continue;
			forH += kv.Value.ToString();
		}
		forH += "ouT";
		forH = Encryption.SHA256(forH);
		
		ht["h"] = forH;

		// Cleared first, so LateUpdate only picks up this request's reply; a faulted or canceled
		// call leaves it null and nothing is applied.
		skin = null;
		ParseCloud.CallFunctionAsync<ParseObject>("getSkin",ht).ContinueWith(taskGetSkin => {
			if (taskGetSkin.IsFaulted || taskGetSkin.IsCanceled)
			{
			}
			else
			{
				skin = taskGetSkin.Result;
			}
		});
	}
	/// <summary>
	/// Rebuilds the digest from the keys present in the reply, in the fixed order of keys. It takes
	/// facebookId and deviceId from this client rather than from the reply, skips empty skin
	/// strings, and applies the skins only when the digest equals the reply's ObjectId.
	/// </summary>
	IEnumerator _loadSkin(ParseObject po)
	{
		string forH = "h4shSk!n";
		List<string> keys = new List<string>();
		keys.Add("facebookId");
		keys.Add("deviceId");
		keys.Add("Skins");
		keys.Add("defaultSkin");
		foreach(string key in keys)
		{
			if(po.Keys.Contains(key))
			{
				if(key == "facebookId")
				{
					if(userInfo != null)
						if(userInfo.id != null)
							forH += userInfo.id;
				}
				else if(key == "deviceId")
					forH += deviceId;
				else
				{
					if(po.Get<string>(key) != string.Empty)
						forH += po.Get<string>(key);
				}
			}
		}
		forH += "ouT";
		forH = Encryption.SHA256(forH);

		if(forH == po.ObjectId)
		{
			// Both values are stored encrypted with deviceId appended, and LoadSkin is set to 1;
			// the equipment screen is reloaded only when the map scene is open.
			PlayerPrefs.SetString("DefaultSkin",Encryption.Encrypt(po.Get<string>("defaultSkin")+deviceId));
			PlayerPrefs.SetString("Skins",Encryption.Encrypt(po.Get<string>("Skins") +deviceId));
			PlayerPrefs.SetInt("LoadSkin",1);
			PlayerPrefs.Save();
			if(InitScript.Instance != null)
				if(Application.loadedLevelName == "map")
					InitScript.Instance.equipmentScript.reload();
		}
		yield return new WaitForFixedUpdate();
	}

	// backupData
	public void backupData()
	{
		// Reset before the request so LateUpdate cannot show a result left over from an earlier
		// backup.
		backUpStatus = -1;
		showLoading("Sending Backup Data to Server . . .",0);
		Dictionary<string, object> ht = new Dictionary<string, object>();
		
		OnePF.JSON tempJSON = new OnePF.JSON();
		// Only levels with a positive score are included, and they are stored as plain numbers.
		// OpenLevel, LastOpenedLevel, Gems and Lifes are copied as their stored encoded strings.
		for(int i = 1; i <= 175; i++)
		{
			string key = "Score"+i.ToString();
			AssemblingNumber sv = new AssemblingNumber(key);
			sv.encValue = PlayerPrefs.GetString(key);
			if(sv.Value > 0)
				tempJSON[key] = sv.Value;
		}
		tempJSON["OpenLevel"] = PlayerPrefs.GetString("OpenLevel",string.Empty);
		tempJSON["LastOpenedLevel"] = PlayerPrefs.GetString("LastOpenedLevel",string.Empty);
		tempJSON["Gems"] = PlayerPrefs.GetString("Gems",string.Empty);
		tempJSON["Lifes"] = PlayerPrefs.GetString("Lifes",string.Empty);
		tempJSON["newBooster2"] = PlayerPrefs.GetInt("newBooster2",0);
		tempJSON["newBooster4"] = PlayerPrefs.GetInt("newBooster4",0);
		tempJSON["newBooster15"] = PlayerPrefs.GetInt("newBooster15",0);
		tempJSON["deviceId"] = deviceId;
		if(userInfo != null)
			if(userInfo.id != null)
				tempJSON["facebookId"] = userInfo.id;

		// The whole JSON is encrypted, and the digest below is taken over that encrypted text,
		// deviceId and the Facebook id when present.
		ht["data"] = Encryption.Encrypt(tempJSON.serialized);
		ht["deviceId"] = deviceId;
		if(userInfo != null)
			if(userInfo.id != null)
				ht["facebookId"] = userInfo.id;

		string forH = "Fr!zZy";
		forH += ht["data"];
		forH += ht["deviceId"];
		if(userInfo != null)
			if(userInfo.id != null)
				forH += ht["facebookId"];
		forH += "3nd";
		forH = Encryption.SHA256(forH);
		ht["h"] = forH;
		ht["server"] = StaticVar.store;

		// Only the status is set here; LateUpdate shows the result on the main thread.
		ParseCloud.CallFunctionAsync<string>("backupData",ht).ContinueWith(taskBackup => {
			if (taskBackup.IsFaulted)
			{
				backUpStatus = 2;
			}
			else
			{
				backUpStatus = 1;
			}
		});
	}


	// restoreData
	public void restoreData()
	{
		showLoading("Restoring Backup Data from Server . . .",0);
		// Both copies are cleared, so confirmRestoreData refuses to proceed until this request's
		// reply has passed through readyToRestore.
		dataToRestore = string.Empty;
		tempDataRestore = string.Empty;
		Dictionary<string, object> ht = new Dictionary<string, object>();
		ht["deviceId"] = deviceId;
		if(userInfo != null)
			if(userInfo.id != null)
				ht["facebookId"] = userInfo.id;
		
		string forH = "Fr!zZy";
		forH += ht["deviceId"];
		if(userInfo != null)
			if(userInfo.id != null)
				forH += ht["facebookId"];
		forH += "r3st0re";
		forH = Encryption.SHA256(forH);
		ht["h"] = forH;

		// Any exception becomes an "error:" string, which readyToRestore detects by that prefix
		// and shows with the prefix removed.
		ParseCloud.CallFunctionAsync<string>("restoreData",ht).ContinueWith(taskRestore => {
			if (taskRestore.Exception != null)
			{
				Debug.Log(taskRestore.Exception.Message);
				dataToRestore = "error:"+"Please Try Again.";
			}
			else
			{
				dataToRestore = taskRestore.Result;
			}
		});
	}

	void Start()
	{
		// doc must be loaded before fetchRestoreData or syncProcessFromServer compute star counts.
		TextAsset txt = Resources.Load("Levels/scoring") as TextAsset;
		doc.LoadXml(txt.text);
		ParseAnalytics.TrackAppOpenedAsync();
		// The not-Facebook sync loop started here exits after its first wait unless
		// facebookIdSyncStatus is already Completed.
		instance.StartCoroutine(_syncNotFacebook());
		SocialManager.Instance.init();
	}

	IEnumerator readyToRestore(string data)
	{
		// Must stay before the first yield. StartCoroutine runs this part synchronously and
		// LateUpdate clears dataToRestore right afterwards, so the field is read here while it
		// still holds the reply and the parameter is not used.
		tempDataRestore = dataToRestore;
		if(tempDataRestore.Contains("error:"))
		{
			showLoading(tempDataRestore.Replace("error:",string.Empty),2,1.5f);
		}
		else
		{
			// The preview is shown only on the map scene with all three restore labels assigned;
			// otherwise nothing is shown and tempDataRestore keeps the encrypted text.
			if(InitScript.Instance != null)
				 if(Application.loadedLevelName == "map")
			{
				if(InitScript.Instance.restoreGems != null)
				 	if(InitScript.Instance.restoreLevel != null)
				  		if(InitScript.Instance.restoreLifes != null)
						{
							readyToShowRestore();
						}
			}
		}
		yield return new WaitForFixedUpdate();
	}

	void readyToShowRestore()
	{
		try
		{
			OnePF.JSON tempJSON = new OnePF.JSON();
			// Replaces tempDataRestore with the decrypted JSON, which fetchRestoreData later
			// parses directly. A decrypt or parse failure lands in the catch and shows a failure
			// message.
			tempDataRestore = Encryption.Decrypt(tempDataRestore);
			int tempLastLevel = 0;
			tempJSON.serialized = tempDataRestore;
			// tempLastLevel ends as the latest level with a positive score or, if a ScoreN after
			// level 1 is missing, as that N. Example: Score1 to Score5 present and Score6 absent
			// gives 5 at i = 5, then 6 at i = 6, where the loop stops. A missing Score1 is skipped
			// without stopping.
			for(int i = 1; i <= 175; i++)
			{
				string key = "Score"+i.ToString();
				if(!tempJSON.fields.ContainsKey(key))
				{
					//finish loop
					if(i > 1)
					{
						tempLastLevel = i;
						break;
					}
				}
				else
				{
					int cScore = tempJSON.ToInt(key);
					if(cScore > 0)
						tempLastLevel = i;
					else
						{}
				}
			}

			// Gems and Lifes were backed up in their encoded form, so they go back through
			// encValue to get the numbers shown in the preview.
			AssemblingNumber cGems = new AssemblingNumber("Gems");
			AssemblingNumber cLifes = new AssemblingNumber("Lifes");
			cGems.encValue = tempJSON["Gems"].ToString();
			cLifes.encValue = tempJSON["Lifes"].ToString();

			InitScript.Instance.restoreGems.text = cGems.Value.ToString();
			InitScript.Instance.restoreLifes.text = cLifes.Value.ToString();
			InitScript.Instance.restoreLevel.text = tempLastLevel.ToString();
			// Activates the grandparent of the lifes label, the panel that holds the preview.
			InitScript.Instance.restoreLifes.gameObject.transform.parent.gameObject.
				transform.parent.gameObject.SetActive(true);
			hideLoading();
		}
		catch(Exception)
		{
			showLoading("Failed to fetch data.\nPlease try again.",2,1.5f);
		}
	}

	public void confirmRestoreData()
	{
		// tempDataRestore is non-empty only after a restoreData reply has reached readyToRestore
		// and has not yet been applied.
		if(tempDataRestore != string.Empty)
		{
			showLoading("Fetching Backup Data . . .",1);
			confirmRestoreDataStatus = 0;
			Dictionary<string, object> ht = new Dictionary<string, object>();
			ht["deviceId"] = deviceId;
			if(userInfo != null)
				if(userInfo.id != null)
					ht["facebookId"] = userInfo.id;

			string forH = "Fr!zZy";
			forH += ht["deviceId"];
			if(userInfo != null)
				if(userInfo.id != null)
					forH += ht["facebookId"];
			// A random integer from 2 to 44 is appended after the fixed text before hashing.
			forH += "r3st0re" + UnityEngine.Random.Range(2,45);
			forH = Encryption.SHA256(forH);
			ht["h"] = forH;

			// Only the status is stored; LateUpdate passes it to fetchRestoreData on the main
			// thread.
			ParseCloud.CallFunctionAsync<string>("confirmRestoreData",ht).ContinueWith(taskConfirmRestoreData => {
				if (taskConfirmRestoreData.IsFaulted)
				{
					confirmRestoreDataStatus = 2;
				}
				else
				{
					confirmRestoreDataStatus = 1;
				}
			});
		}
		else
		{
			showLoading("Failed to Fetch Backup Data . . .",2,1.5f);
		}
	}

	public void fetchRestoreData(int status)
	{
		// Writes the backup only for status 1 while data is still pending. Both fields are cleared
		// first, so the same data cannot be applied twice.
		if(tempDataRestore != string.Empty && status == 1)
		{
			showLoading("Fetching Backup Data . . .",1,1.5f);
			OnePF.JSON tempJSON = new OnePF.JSON();
			tempJSON.serialized = tempDataRestore;
			dataToRestore = string.Empty;
			tempDataRestore = string.Empty;
			PlayerPrefs.SetString("LastOpenedLevel",tempJSON["LastOpenedLevel"].ToString());
			PlayerPrefs.SetString("OpenLevel",tempJSON["OpenLevel"].ToString());
			PlayerPrefs.SetString("Gems",tempJSON["Gems"].ToString());
			PlayerPrefs.SetString("Lifes",tempJSON["Lifes"].ToString());
			PlayerPrefs.SetInt("newBooster2",tempJSON.ToInt("newBooster2"));
			PlayerPrefs.SetInt("newBooster4",tempJSON.ToInt("newBooster4"));
			PlayerPrefs.SetInt("newBooster15",tempJSON.ToInt("newBooster15"));
			// A level missing from the backup, or with score 0, has its score key deleted.
			// Otherwise the stars come from the doc thresholds. With STAR1 1000, STAR2 2000 and
			// STAR3 3000, a score of 2500 gives 2, stored under Level.007.StarsCount for level 7.
			// A level with no element in doc gets neither a score nor stars written.
			for(int i = 1; i <= 175; i++)
			{
				string key = "Score"+i.ToString();
				if(!tempJSON.fields.ContainsKey(key))
				{
					PlayerPrefs.DeleteKey(key);
				}
				else
				{
					if(tempJSON.ToInt(key) == 0)
					{
						PlayerPrefs.DeleteKey(key);
						continue;
					}
					AssemblingNumber score = new AssemblingNumber(key);
					score.Value = tempJSON.ToInt(key);
					int tempScore = score.Value;
					int star = 0;
					XmlNodeList elemList = doc.GetElementsByTagName(key);

					foreach (XmlElement element in elemList)
					{
						int t1 = int.Parse(element.GetElementsByTagName("STAR1").Item(0).InnerText);
						int t2 = int.Parse(element.GetElementsByTagName("STAR2").Item(0).InnerText);
						int t3 = int.Parse(element.GetElementsByTagName("STAR3").Item(0).InnerText);

						if(tempScore >= t3)
							star = 3;
						else if(tempScore >= t2)
							star = 2;
						else if(tempScore >= t1)
							star = 1;

						string keyStars = string.Format("Level.{0:000}.StarsCount",i);
						PlayerPrefs.SetInt(keyStars,star);
						PlayerPrefs.SetString(key,score.encValue);
					}
				}
			}
			PlayerPrefs.Save();
			// Reloading the map lets its scripts pick up the restored prefs; in other scenes the
			// prefs are only saved.
			if(Application.loadedLevelName == "map")
			{
				Application.LoadLevel("map");
			}
		}
		else
		{
			showLoading("Failed to Fetch Backup Data . . .",2,1.5f);
		}
	}

	// restoreNotification
	public void restoreNotification(int seconds)
	{
		// Schedules the lives-restored notification the given number of seconds from now.
		UM_NotificationController.instance.ScheduleLocalNotification(
            "Play Frizzy Now!",
            "Your lives are fully restored.",
            seconds); 
	}
	/* ================================================
	 * APP PAUSED
	================================================= */
	void OnApplicationPause(bool pauseStatus)
    {
        // abis kluar dari aplikasi(di minimize dgn menekan Home / Tutup aplikasi)
        if(pauseStatus)
        {
        	// On pause, the notification is scheduled only if the Notification pref is 1 (the
        	// default) and localTimer is positive, truncated to whole seconds. On resume the timer
        	// is reset and every pending notification is cancelled.
        	if(PlayerPrefs.GetInt("Notification",1) == 1)
        	{
	        	if(StaticVar.localTimer > 0)
	            {
	            	UM_NotificationController.instance.ScheduleLocalNotification(
		                "Play Frizzy Now!",
		                "Your lives are fully restored.",
		                (int)StaticVar.localTimer); 
	            }
            }
        }
        else
        {
        	StaticVar.localTimer = 0;
        	UM_NotificationController.instance.CancelAllLocalNotifications();
        }
    }

	/* ================================================
	 * INIT
	================================================= */
	public void init()
	{
		// Must run before any server call, since deviceId is static and every request and digest
		// includes it.
		deviceId = SystemInfo.deviceUniqueIdentifier;
		deviceOS = SystemInfo.operatingSystem;
	}

	/* ================================================
	 * INSTANCE
	================================================= */
	public static Synchronizer Instance
	{
		get
		{
			// Creates the host object on first access if none exists. AddComponent runs Awake,
			// which assigns instance, and it is then assigned again here.
			if (instance == null)
			{
				GameObject mObject = new GameObject("_synchronizer");
				instance = mObject.AddComponent<Synchronizer>();
				DontDestroyOnLoad(instance);
				ParseAnalytics.TrackAppOpenedAsync();
			}
			return instance;
		}
	}

	/* ================================================
	 * TRACK DATA
	================================================= */
	public void trackEventPlay(int level)
	{
		Dictionary<string,string> dict = new Dictionary<string, string>();
		// The track methods read userInfo.id without checking userInfo for null, and send
		// deviceId, deviceOS and the given text as event dimensions.
		if(userInfo.id != null)
			dict["facebookId"] = userInfo.id;
		dict["deviceId"] = deviceId;
		dict["level"] = level.ToString();
		dict["deviceOS"] = deviceOS;
		ParseAnalytics.TrackEventAsync("play",dict);
	}

	public void trackAdsOrMoregames(string param)
	{
		Dictionary<string,string> dict = new Dictionary<string, string>();
		if(userInfo.id != null)
			dict["facebookId"] = userInfo.id;
		dict["deviceId"] = deviceId;
		dict["deviceOS"] = deviceOS;
		dict["function"] = param;
		ParseAnalytics.TrackEventAsync("adsOrMoregames",dict);
	}

	public void trackEventData(string param)
	{
		Dictionary<string,string> dict = new Dictionary<string, string>();
		if(userInfo.id != null)
			dict["facebookId"] = userInfo.id;
		dict["deviceId"] = deviceId;
		dict["deviceOS"] = deviceOS;
		dict["event"] = param;
		ParseAnalytics.TrackEventAsync("eventData",dict);
	}

	public void trackEditedData(string param)
	{
		Dictionary<string,string> dict = new Dictionary<string, string>();
		if(userInfo.id != null)
			dict["facebookId"] = userInfo.id;
		dict["deviceId"] = deviceId;
		dict["deviceOS"] = deviceOS;
		dict["function"] = param;
		ParseAnalytics.TrackEventAsync("tryingEditData",dict);
	}

	/* ================================================
	 * PUSH ID
	================================================= */
	public void registerPushNotificationID()
	{
		// Nothing is registered for the amazon store. On other stores, the controller's
		// OnPushIdLoaded event, subscribed in OnEnable, delivers the token to OnPushIdLoaded.
		if(StaticVar.store != "amazon")
			UM_NotificationController.instance.RetrieveDevicePushId();
	}

	public void unregisterPushNotification()
	{
		if(StaticVar.store != "amazon")
			instance.StartCoroutine(_removePushNotificationID());
	}

	void OnPushIdLoaded(UM_PushRegistrationResult res) {
		// A failed push registration is ignored.
		if(res.IsSucceeded) 
		{
			instance.StartCoroutine(_registerPushNotificationID(res.deviceId));
		} else  {

		}
	}

	IEnumerator _registerPushNotificationID(string deviceToken)
	{
		yield return new WaitForSeconds(0.1f);
		Dictionary<string, object> push = new Dictionary<string, object>();
		push["server"] = StaticVar.store;
		// Login 0 sends the token without facebookID, Login 1 waits for the Facebook id first, and
		// any other value sends nothing. A null userInfo.id joins the digest as an empty string.
		if(PlayerPrefs.GetInt("Login") == 0)
		{
			push["deviceToken"] = deviceToken;
			push["deviceID"] = deviceId;
			push["h"] = Encryption.SHA256("pu$h"+deviceToken+deviceId+userInfo.id+"tok3n");
			ParseCloud.CallFunctionAsync<string>("registerPushNotification",push);
		}
		else if(PlayerPrefs.GetInt("Login") == 1)
		{
			// Polls every half second until the Facebook profile and its id are filled.
			while(userInfo == null)
				yield return new WaitForSeconds(0.5f);
			if(userInfo != null)
				while(userInfo.id == null)
					yield return new WaitForSeconds(0.5f);
			push["deviceToken"] = deviceToken;
			push["deviceID"] = deviceId;
			push["facebookID"] = userInfo.id;
			push["h"] = Encryption.SHA256("pu$h"+deviceToken+deviceId+userInfo.id+"tok3n");
			ParseCloud.CallFunctionAsync<string>("registerPushNotification",push);
		}
		yield return new WaitForFixedUpdate();
	}

	IEnumerator _removePushNotificationID()
	{
		yield return new WaitForSeconds(0.1f);
		Dictionary<string, object> push = new Dictionary<string, object>();
		push["server"] = StaticVar.store;
		if(PlayerPrefs.GetInt("Login") == 0)
		{
			// Unregistering reuses registerPushNotification with the token "removed"; the rest
			// mirrors _registerPushNotificationID.
			push["deviceToken"] = "removed";
			push["deviceID"] = deviceId;
			push["h"] = Encryption.SHA256("pu$hremoved"+deviceId+userInfo.id+"tok3n");
			ParseCloud.CallFunctionAsync<string>("registerPushNotification",push);
		}
		else if(PlayerPrefs.GetInt("Login") == 1)
		{
			while(userInfo == null)
				yield return new WaitForSeconds(0.5f);
			if(userInfo != null)
				while(userInfo.id == null)
					yield return new WaitForSeconds(0.5f);
			push["deviceToken"] = "removed";
			push["deviceID"] = deviceId;
			push["facebookID"] = userInfo.id;
			push["h"] = Encryption.SHA256("pu$hremoved"+deviceId+userInfo.id+"tok3n");
			ParseCloud.CallFunctionAsync<string>("registerPushNotification",push);
		}
		yield return new WaitForFixedUpdate();
	}

	/* ================================================
	 * Synchronizer and Parse SDK
	================================================= */
	public void syncFacebookID()
	{
		// Starts the repeating Facebook sync only when the status is Completed. _syncUser sets
		// Syncing straight away, so later calls do nothing while its loop runs.
		if(facebookIdSyncStatus == SyncStatus.Completed)
		{
			instance.StartCoroutine(_syncUser());
		}
	}

	public void forceSyncUser()
	{
		instance.StartCoroutine(_forceSyncUser());
	}

	/* ================================================
	 * Synchronizer even user not login to FB
	================================================= */
	IEnumerator _forceSyncUser()
	{
		yield return new WaitForSeconds(0.1f);
		// Setting Syncing makes a running _syncNotFacebook loop stop at its next check.
		facebookIdSyncStatus = SyncStatus.Syncing;
		if((userInfo.id != null) && (userInfo.id != string.Empty))
			instance.StartCoroutine(_syncFacebook());
		else
		{
			// the not-Facebook sync runs only while the status is Completed
			facebookIdSyncStatus = SyncStatus.Completed;
			instance.StartCoroutine(_syncNotFacebook());
		}

		yield return new WaitForFixedUpdate();
	}

	/// <summary>
	/// Picks the Facebook or not-Facebook sync like _forceSyncUser but leaves facebookIdSyncStatus
	/// alone, so the not-Facebook loop started here runs only if the status is already Completed.
	/// </summary>
	IEnumerator _syncUserForce()
	{
		yield return new WaitForSeconds(0.1f);
		if(userInfo != null)
		{
			if((userInfo.id != null) && (userInfo.id != string.Empty))
				instance.StartCoroutine(_syncFacebook());
			else
			{
				Debug.Log("userinfo not found");
				instance.StartCoroutine(_syncNotFacebook());
			}
		}
		else
		{
			Debug.Log("userinfo not found");
			instance.StartCoroutine(_syncNotFacebook());
		}
		
		yield return new WaitForSeconds(0.1f);
	}

	IEnumerator _syncUser()
	{
		yield return new WaitForSeconds(0.1f);
		// Never exits. Every 90 seconds it re-uploads the Facebook profile and progress, or only
		// logs when there is no id.
		while(true)
		{
			facebookIdSyncStatus = SyncStatus.Syncing;

			if(userInfo != null)
			{
				if((userInfo.id != null) && (userInfo.id != string.Empty))
					instance.StartCoroutine(_syncFacebook());
				else
				{
					Debug.Log("userinfo not found");
				}
			}
			else
			{
				Debug.Log("userinfo not found");
			}

			yield return new WaitForSeconds(90);
		}
	}

	IEnumerator _syncFacebook()
	{
		yield return new WaitForSeconds(0.1f);
		// The digest covers every non-null value in insertion order between fixed strings; null
		// values, such as a missing picture, are logged and skipped.
		Dictionary<string, object> dictUser = new Dictionary<string, object>();
		dictUser["facebookId"] = userInfo.id;
		dictUser["name"] = userInfo.firstName;
		dictUser["fullName"] = userInfo.name;
		if(userInfo.email != null)
			dictUser["email"] = userInfo.email.ToString();
		else
			dictUser["email"] = string.Empty;

		// Lives, gems and level progress are decoded from their stored strings and sent as
		// numbers.
		AssemblingNumber life = new AssemblingNumber("Lifes");
		AssemblingNumber coin = new AssemblingNumber("Gems");
		life.encValue = PlayerPrefs.GetString("Lifes",string.Empty);
		coin.encValue = PlayerPrefs.GetString("Gems",string.Empty);
		
		dictUser["life"] = life.Value;
		dictUser["coin"] = coin.Value;

		dictUser["picture"] = userInfo.profilePicture;
		dictUser["device"] = SystemInfo.deviceModel;

		AssemblingNumber openLevel = new AssemblingNumber("OpenLevel");
		AssemblingNumber lastOpenedLevel = new AssemblingNumber("LastOpenedLevel");
		openLevel.encValue = PlayerPrefs.GetString(openLevel.prefix,string.Empty);
		lastOpenedLevel.encValue = PlayerPrefs.GetString(lastOpenedLevel.prefix,string.Empty);
		
		dictUser["deviceId"] = deviceId;
		dictUser["deviceOS"] = deviceOS;
		dictUser["openLevel"] = openLevel.Value;
		dictUser["lastOpenedLevel"] = lastOpenedLevel.Value;

		string forHash = "Fr!zZy";
		foreach(KeyValuePair<string, object> kv in dictUser)
		{
			if(kv.Value == null)
			{
 				Debug.Log(kv.Key);
				continue;
			}
			forHash += kv.Value.ToString();
		}
		forHash += "fr!zzy";
		dictUser["h"] = Encryption.SHA256(forHash);

		ParseCloud.CallFunctionAsync<ParseObject>("saveUserFacebook",dictUser).ContinueWith(taskfbSync => 
        {
			if (taskfbSync.IsFaulted || taskfbSync.IsCanceled)
			{
				Debug.Log("syncFacebookId fault");
			}
			else if (taskfbSync.IsCompleted) 
			{
				Debug.Log("syncFacebookId completed ");
				ParseObject result = taskfbSync.Result;
				if (result != null)
				{
					Debug.Log("ready to fetch sync data");
					// The reply is accepted only if its ObjectId equals the SHA256 of "force",
					// life, coin and a fixed suffix; for life 5 and coin 120, the hashed text
					// starts with "force5120". A mismatch is reported through trackEditedData.
					string forceH = "force" + result.Get<int>("life").ToString() +
									result.Get<int>("coin").ToString()+"f0rC3sync";

					if (Encryption.SHA256(forceH) == result.ObjectId)
					{
						lock(paramsForceSync) paramsForceSync.Add(result);
					} 
					else 
					{
						Debug.Log("not pass");
						trackEditedData("forceSync");
					}
				}
			}
		});
		yield return new WaitForFixedUpdate();
	}

	IEnumerator _syncNotFacebook()
	{
		yield return new WaitForSeconds(0.1f);
		// Repeats every 90 seconds while the status stays Completed; unlike _syncFacebook, a
		// mismatched reply here is dropped without being reported.
		while(facebookIdSyncStatus == SyncStatus.Completed)
		{
			Dictionary<string, object> dictUser = new Dictionary<string, object>();
			// coin and life
			AssemblingNumber life = new AssemblingNumber("Lifes");
			AssemblingNumber coin = new AssemblingNumber("Gems");
			life.encValue = PlayerPrefs.GetString("Lifes",string.Empty);
			coin.encValue = PlayerPrefs.GetString("Gems",string.Empty);

			dictUser["life"] = life.Value;
			dictUser["coin"] = coin.Value;
			
			dictUser["device"] = SystemInfo.deviceModel;

			AssemblingNumber openLevel = new AssemblingNumber("OpenLevel");
			AssemblingNumber lastOpenedLevel = new AssemblingNumber("LastOpenedLevel");
			openLevel.encValue = PlayerPrefs.GetString(openLevel.prefix,string.Empty);
			lastOpenedLevel.encValue = PlayerPrefs.GetString(lastOpenedLevel.prefix,string.Empty);
			
			dictUser["deviceId"] = deviceId;
			dictUser["deviceOS"] = deviceOS;
			dictUser["openLevel"] = openLevel.Value;
			dictUser["lastOpenedLevel"] = lastOpenedLevel.Value;
			string forHash = "Fr!zZy";
			foreach(KeyValuePair<string, object> kv in dictUser)
			{
				if(kv.Value == null)
				{
					Debug.Log(kv.Key);
					continue;
				}
				forHash += kv.Value.ToString();
			}
			forHash += "fr!zzy";
			dictUser["h"] = Encryption.SHA256(forHash);

			ParseCloud.CallFunctionAsync<ParseObject>("saveUserNotFacebook",dictUser).ContinueWith(taskSyncNotFacebook => 
	        {
				if (taskSyncNotFacebook.IsFaulted || taskSyncNotFacebook.IsCanceled)
				{
					Debug.Log("syncNotFacebook fault");
				}
				else if (taskSyncNotFacebook.IsCompleted) 
				{
					Debug.Log("sync NOT FacebookId completed ");
					ParseObject result = taskSyncNotFacebook.Result;
					if (result != null)
					{
						Debug.Log("ready to fetch sync data");
						string forceH = "force" + result.Get<int>("life").ToString() +
										result.Get<int>("coin").ToString()+"f0rC3sync";
	
						if (Encryption.SHA256(forceH) == result.ObjectId)
						{
							lock(paramsForceSync) paramsForceSync.Add(result);
						}
					}
				}
			});

			yield return new WaitForSeconds(90);
		}
		yield return new WaitForFixedUpdate();
	}

	IEnumerator syncForce(ParseObject obj)
	{
		
		yield return new WaitForSeconds(0.1f);
		AssemblingNumber gems = new AssemblingNumber("Gems");
		AssemblingNumber lifes = new AssemblingNumber("Lifes");
		// Overwrites the local gems and lives with the server values by setting Value and storing
		// the resulting encValue, then refreshes the counters if the init script exists.
		gems.Value = obj.Get<int>("coin");
		lifes.Value = obj.Get<int>("life");
		PlayerPrefs.SetString(gems.prefix,gems.encValue);
		PlayerPrefs.SetString(lifes.prefix,lifes.encValue);
		if(InitScriptName.InitScript.Instance != null)
			InitScriptName.InitScript.Instance.reloadLifeAndGems();
		yield return new WaitForFixedUpdate();
	}

	public void saveScore(int score, int stage)
	{
		// Only players with a Facebook id submit scores; a null userInfo is skipped without a log.
		if(userInfo != null)
		{
			if((userInfo.id != null) && (userInfo.id != string.Empty))
			{
				instance.StartCoroutine(_saveScore(score,stage));
			}
			else
			{
				Debug.Log("userinfo not found");
			}
		}
	}

	IEnumerator _saveScore(int score, int stage)
	{
		yield return new WaitForSeconds(0.1f);

		Dictionary<string, object> dictScore = new Dictionary<string, object>();
		dictScore["score"] = score;
		dictScore["stage"] = stage;
		dictScore["name"] = userInfo.firstName;
		dictScore["playerID"] = userInfo.id;
		dictScore["device"] = SystemInfo.deviceModel;
		dictScore["deviceId"] = deviceId;
		dictScore["picture"] = userInfo.profilePicture;
		// Stars come from the saved star count of that stage, or 0 if none. Every value, stars
		// included, joins the digest, and none are skipped.
		dictScore.Add("stars",PlayerPrefs.GetInt(string.Format("Level.{0:000}.StarsCount",stage),0));
		string forHash = "Fr!zZySc0re";
		foreach(KeyValuePair<string, object> kv in dictScore)
		{
			forHash += kv.Value.ToString();
		}
		forHash += "fr!zzySc0re";
		dictScore["h"] = Encryption.SHA256(forHash);

		ParseCloud.CallFunctionAsync<string>("saveScore",dictScore).ContinueWith(t => 
        {
			if (t.IsFaulted)
			{
				Debug.Log("fault : " + t.Exception.Message);
			}
			else if (t.IsCompleted) 
			{
				Debug.Log("saveScore Completed");
			}
		});
		yield return new WaitForFixedUpdate();
	}
	/* ================================================
	 * Screenshot
	================================================= */

	public void screenShot()
	{
		StartCoroutine(_screenShot());
	}

	
	/// <summary>
	/// colorIndex picks one of three colors and must be 0, 1 or 2. Outside the map scene, or
	/// without the init script, nothing happens; otherwise the overlay shows and is hidden after
	/// timeToHide seconds.
	/// </summary>
	public void showLoading(string txt, int colorIndex, float timeToHide)
	{
		Color[] colors = new Color[3];
		colors[0] = new Color(1,244.0f/255.0f,99.0f/255.0f);
		colors[1] = new Color(75.0f/255.0f,244.0f/255.0f,51.0f/255.0f);
		colors[2] = new Color(1,51.0f/255.0f,89.0f/255.0f);
		if(InitScript.Instance != null)
			if(Application.loadedLevelName == "map")
		{
			if(InitScript.Instance.loadingText != null)
			{
				if(txt == string.Empty)
					InitScript.Instance.loadingText.text = "Please Wait . . .";
				else
					InitScript.Instance.loadingText.text = txt;
				InitScript.Instance.loadingText.color = colors[colorIndex];
			}
			if(InitScript.Instance.loadingSS != null)
				InitScript.Instance.loadingSS.SetActive(true);
			// The hide timer starts only when the overlay was shown, which means only in the map
			// scene.
			instance.StartCoroutine(timerHideLoading(timeToHide));
		}
	}
	IEnumerator timerHideLoading(float timer)
	{
		yield return new WaitForSeconds(timer);
		hideLoading();
	}

	/// <summary>
	/// Same display as the overload above but without the hide timer; the overlay stays until
	/// hideLoading is called.
	/// </summary>
	public void showLoading(string txt, int colorIndex = 0)
	{
		Color[] colors = new Color[3];
		colors[0] = new Color(1,244.0f/255.0f,99.0f/255.0f);
		colors[1] = new Color(75.0f/255.0f,244.0f/255.0f,51.0f/255.0f);
		colors[2] = new Color(1,51.0f/255.0f,89.0f/255.0f);
		if(InitScript.Instance != null)
			if(Application.loadedLevelName == "map")
		{
			if(InitScript.Instance.loadingText != null)
			{
				if(txt == string.Empty)
					InitScript.Instance.loadingText.text = "Please Wait . . .";
				else
					InitScript.Instance.loadingText.text = txt;
				InitScript.Instance.loadingText.color = colors[colorIndex];
			}
			if(InitScript.Instance.loadingSS != null)
				InitScript.Instance.loadingSS.SetActive(true);
		}
	}

	public void hideLoading()
	{
		if(InitScript.Instance != null)
			if(InitScript.Instance.loadingSS != null)
				if(Application.loadedLevelName == "map")
					InitScript.Instance.loadingSS.SetActive(false);
	}

	IEnumerator _screenShot()
	{
		// Waiting for the end of the frame lets ReadPixels capture the fully rendered screen.
		yield return new WaitForEndOfFrame();
		showLoading(string.Empty);
		string uploadURL = "http://screenshots.example/frizzy/fb_posted/upload.php";
		Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();
        // The JPEG is encoded at quality 80 and polled every fixed update until done; the texture
        // is destroyed once the bytes exist.
        JPGEncoder jpg = new JPGEncoder(texture, 80f);
        while(!jpg.isDone)
            yield return new WaitForFixedUpdate();
        Destroy(texture);
        
        if(jpg.isDone) 
        {
            WWWForm postForm = new WWWForm();
            string id = "not_registered";
            if(userInfo != null)
				if(userInfo.id != null)
					id = userInfo.id;
            // The image is sent base64 encoded inside a JSON body, together with the Facebook id
            // or not_registered.
            OnePF.JSON json = new OnePF.JSON();
            json.fields["id"] = id;
            json.fields["fileToUpload"] = Convert.ToBase64String(jpg.GetBytes());
            postForm.AddField("fileToUpload",json.serialized);

            var postHeader = new Hashtable();
            UTF8Encoding encoding = new UTF8Encoding();
            postHeader.Add("Content-Type","text/json");
            WWW upload = new WWW(uploadURL,encoding.GetBytes(json.serialized),postHeader);
            yield return upload;
            hideLoading();
            if(upload.error == null) 
            {
            	string link = upload.text;
            	// A reply naming a .jpg under photos is a relative path and gets the upload site
            	// prefixed; any other reply is used as the link unchanged.
            	if(link.Contains("photos") && link.Contains(".jpg"))
            	{
            		link = "http://www.screenshots.example/frizzy/fb_posted/" + link;
            	}
            	screenshotStatus = ScreenshotStatus.Ready;
            	// screenshotStatus becomes Ready only after a successful upload, and the feed
            	// dialog is then opened with the screenshot link.
            	FacebookSNS.Instance().PostStoryWithFeedDialog (userInfo.id , StaticVar.ssTitle, StaticVar.ssCaption, StaticVar.ssDescription, "https://www.facebook.com/frizzyseasonssaga", link, null);
            } 
            else 
            	Debug.Log("Error during upload: " + upload.error);
        }
	}

	public void getScreenshotEvent(string storyId)
	{
		instance.StartCoroutine(_screenshotEvent(storyId));
	}
	IEnumerator _screenshotEvent(string storyId)
	{
		yield return new WaitForSeconds(0.1f);

		Dictionary<string, object> dictEvent = new Dictionary<string, object>();
		dictEvent.Add("facebookId",userInfo.id);
		dictEvent.Add("storyId",storyId);
		string forHash = "evEnT"+userInfo.id+"12345678901234567890"+"fr!Fr!zzYco!n";
		dictEvent.Add("h",Encryption.SHA256(forHash));

		ParseCloud.CallFunctionAsync<ParseObject>("screenshotEvent",dictEvent).ContinueWith(taskScreenshotEvent => 
        {
			if (taskScreenshotEvent.IsFaulted)
			{
				Debug.Log("failed to fetch screenshotEvent");
			}
			else if (taskScreenshotEvent.IsCompleted) 
			{
				Debug.Log("ready to fetch screenshotEvent");
				ParseObject result = taskScreenshotEvent.Result;
				int GetCoin = 0;
				// The reply's ObjectId is compared with the digest for each coin amount from 1 to
				// 19. A match for 5, say, sets paramAddCoin to 5, which LateUpdate adds through
				// _addCoin. No match leaves 0 and is reported.
				for(int i = 1; i < 20; i++)
				{
					forHash = "g3tC01N"+i.ToString()+"4ndL!fes";
					forHash = Encryption.SHA256(forHash);
					if(result.ObjectId == forHash)
					{
						GetCoin = i;
					}
					else
					{

					}
				}
				paramAddCoin = GetCoin;
				if(GetCoin == 0)
					trackEditedData("getCoinScreenshotEvent");
			}
		});
		yield return new WaitForFixedUpdate();
	}

	/// <summary>
	/// Re-creates the Facebook user record and, on success, queues _getCoinAndLife. Because
	/// _getCoinAndLife queues this method when it faults, the two alternate until getCoinAndLife
	/// succeeds or this save fails. Unlike _syncFacebook, null values are not skipped in the
	/// digest.
	/// </summary>
	public void _userFacebookNotFound()
	{
		if(userInfo != null)
			if(userInfo.id != null)
		{
			Dictionary<string, object> dictUser = new Dictionary<string, object>();
			dictUser["facebookId"] = userInfo.id;
			dictUser["name"] = userInfo.firstName;
			dictUser["fullName"] = userInfo.name;
			if(userInfo.email != null)
				dictUser["email"] = userInfo.email.ToString();
			else
				dictUser["email"] = string.Empty;
			
			AssemblingNumber life = new AssemblingNumber("Lifes");
			AssemblingNumber coin = new AssemblingNumber("Gems");
			life.encValue = PlayerPrefs.GetString("Lifes",string.Empty);
			coin.encValue = PlayerPrefs.GetString("Gems",string.Empty);
			dictUser["life"] = life.Value;
			dictUser["coin"] = coin.Value;
			dictUser["picture"] = userInfo.profilePicture;
			dictUser["device"] = SystemInfo.deviceModel;
			
			AssemblingNumber openLevel = new AssemblingNumber("OpenLevel");
			AssemblingNumber lastOpenedLevel = new AssemblingNumber("LastOpenedLevel");
			openLevel.encValue = PlayerPrefs.GetString(openLevel.prefix,string.Empty);
			lastOpenedLevel.encValue = PlayerPrefs.GetString(lastOpenedLevel.prefix,string.Empty);
			
			dictUser["deviceId"] = deviceId;
			dictUser["deviceOS"] = deviceOS;
			dictUser["openLevel"] = openLevel.Value;
			dictUser["lastOpenedLevel"] = lastOpenedLevel.Value;
			string forHash = "Fr!zZy";
			foreach(KeyValuePair<string, object> kv in dictUser)
			{
				forHash += kv.Value.ToString();
			}
			forHash += "fr!zzy";
			dictUser["h"] = Encryption.SHA256(forHash);

			ParseCloud.CallFunctionAsync<ParseObject>("saveUserFacebook",dictUser).ContinueWith(taskfbSync => 
                                  {
				if (taskfbSync.IsFaulted || taskfbSync.IsCanceled)
				{
					Debug.Log("syncFacebookId fault");
				}
				else if (taskfbSync.IsCompleted) 
				{
					lock(actions) actions.Add("_getCoinAndLife");
				}
			});
		}
	}

	/* ================================================
	 * Achievement
	================================================= */
	public void getAchievement(string achievementId)
	{
		// Requires a non-empty game center id from SocialManager; otherwise it only logs.
		string gameCenterId = SocialManager.Instance.getGameCenterId();
		if((gameCenterId != string.Empty) && (gameCenterId != null))
		{
			StartCoroutine(_getAchievement(achievementId,gameCenterId));
		}
		else
		{
			Debug.Log("Id null");
		}
	}

	IEnumerator _getAchievement(string achievementId, string gameCenterId)
	{
		yield return new WaitForSeconds(0.1f);

		Dictionary<string, object> dictAchievment = new Dictionary<string, object>();
		dictAchievment.Add("gameCenterId",gameCenterId);
		dictAchievment.Add("achievementId",achievementId);
		dictAchievment.Add("deviceId",deviceId);
		// facebookId defaults to "not registered" and is replaced when a Facebook id is known.
		dictAchievment.Add("facebookId","not registered");
		if(userInfo != null)
			if(userInfo.id != null)
			dictAchievment["facebookId"] = userInfo.id;
		dictAchievment.Add("server",StaticVar.store);
		string forH = "p3mBuka";
		foreach(KeyValuePair<string,object> kv in dictAchievment)
		{
			// Skips a className entry, though none is added here.
			if(kv.Key != "className")
				forH += kv.Value.ToString();
		}
		forH+= "p3nuTup";
		dictAchievment.Add("h",Encryption.SHA256(forH));

		ParseCloud.CallFunctionAsync<ParseObject>("getAchievement",dictAchievment).ContinueWith(taskAchievement => 
        {
			if (taskAchievement.IsFaulted)
			{
				Debug.Log("failed to fetch achievement");
			}
			else if (taskAchievement.IsCompleted) 
			{
				Debug.Log("ready to fetch achievement");
				ParseObject result = taskAchievement.Result;
				// A reply is queued when its "h" matches the digest rebuilt from its own fields,
				// claimCoin included. An ObjectId of "claimed" is queued with claimCoin forced to
				// 0, and anything else is reported through trackEditedData.
				forH = "st4rt" + result.Get<string>("gameCenterId") + result.Get<string>("achievementId") +
					result.Get<string>("deviceId") + result.Get<int>("claimCoin") + "3nd";
				if(result.Get<string>("h") == Encryption.SHA256(forH))
				{
					lock(achievements)
					if(!achievements.ContainsKey(result.Get<string>("achievementId")))
						achievements.Add(result.Get<string>("achievementId"),result);
				}
				else if(result.ObjectId == "claimed")
				{
					result["claimCoin"] = 0;
					lock(achievements)
					if(!achievements.ContainsKey(result.Get<string>("achievementId")))
						achievements.Add(result.Get<string>("achievementId"),result);
				}
				else
				{
					trackEditedData("getAchievement");
				}

			}

		});
		yield return new WaitForFixedUpdate();
	}

	/// <summary>
	/// Marks the achievement key as done with pref value 1. An unclaimed one also adds claimCoin to
	/// the stored gems and refreshes the counters. The Remove runs after the first yield, by which
	/// time LateUpdate has already cleared the dictionary.
	/// </summary>
	IEnumerator _fetchAchievement(string key, ParseObject obj)
	{
		yield return new WaitForSeconds(0.1f);

		if(obj.ObjectId == "claimed")
		{
			PlayerPrefs.SetInt(key,1);
		}
		else
		{
			AssemblingNumber gems = new AssemblingNumber("Gems");
			gems.encValue = PlayerPrefs.GetString(gems.prefix);
			gems.Value += obj.Get<int>("claimCoin");
			PlayerPrefs.SetString(gems.prefix,gems.encValue);
			PlayerPrefs.SetInt(key,1);
			lock(achievements) achievements.Remove(key);
			if(InitScript.Instance != null)
				InitScript.Instance.reloadLifeAndGems();
		}

		yield return new WaitForFixedUpdate();
	}


	/// <summary>
	/// Needs a Facebook id. A faulted call queues _userFacebookNotFound. A reply whose ObjectId
	/// equals the digest of its coin and life goes to paramCoinAndLife; otherwise the mismatch is
	/// reported.
	/// </summary>
	IEnumerator _getCoinAndLife()
	{
		yield return new WaitForSeconds(0.1f);

		Dictionary<string, object> dictCoinAndLife = new Dictionary<string, object>();
		dictCoinAndLife.Add("facebookId",userInfo.id);
		string forHash = "Fr!zzYco!n"+userInfo.id+"12345678901234567890"+"fr!Fr!zzYco!n";
		dictCoinAndLife.Add("h",Encryption.SHA256(forHash));

		ParseCloud.CallFunctionAsync<ParseObject>("getCoinAndLife",dictCoinAndLife).ContinueWith(taskCoinAndLife => 
        {
			if (taskCoinAndLife.IsFaulted)
			{
				Debug.Log("failed to fetch coin life");
				lock(actions) actions.Add("_userFacebookNotFound");
			}
			else if (taskCoinAndLife.IsCompleted) 
			{
				Debug.Log("ready to fetch coin and life");
				ParseObject result = taskCoinAndLife.Result;
				forHash = "g3tC01N"+result.Get<int>("coin").ToString()+result.Get<int>("life").ToString()+"4ndL!fes";
				if(result.ObjectId == Encryption.SHA256(forHash))
				{
					lock(paramCoinAndLife) paramCoinAndLife.Add(result);
				}
				else
				{
					trackEditedData("getCoinAndLife");
				}

			}

		});
		yield return new WaitForFixedUpdate();
	}

	IEnumerator syncCoinAndLife(ParseObject obj)
	{
		yield return new WaitForSeconds(0.1f);
		// Applies the server gems and lives only for a Facebook user and then requests the level
		// scores; without an id, the reply is dropped.
		if(userInfo != null)
			if(userInfo.id != null)
		{
			AssemblingNumber gems = new AssemblingNumber("Gems");
			AssemblingNumber lifes = new AssemblingNumber("Lifes");
			gems.Value = obj.Get<int>("coin");
			lifes.Value = obj.Get<int>("life");
			PlayerPrefs.SetString(gems.prefix,gems.encValue);
			PlayerPrefs.SetString(lifes.prefix,lifes.encValue);
			instance.StartCoroutine(_getScoreFromServer());
			if(InitScript.Instance != null)
				InitScript.Instance.reloadLifeAndGems();
		}
		yield return new WaitForFixedUpdate();
	}

	IEnumerator _addCoin(int value)
	{
		yield return new WaitForSeconds(0.1f);
		// Coins are added only for a logged-in Facebook user (Login pref 1). Otherwise the reward
		// is lost, because LateUpdate has already reset paramAddCoin.
		if(userInfo != null)
			if(userInfo.id != null)
				if(PlayerPrefs.GetInt("Login") == 1)
		{
			AssemblingNumber gems = new AssemblingNumber("Gems");
			gems.encValue = PlayerPrefs.GetString(gems.prefix);
			gems.Value += value;
			PlayerPrefs.SetString(gems.prefix,gems.encValue);
			if(InitScript.Instance != null)
			{
				InitScript.Instance.reloadLifeAndGems();
				InitScript.Instance.GetMessages();
			}
		}
		yield return new WaitForFixedUpdate();
	}

	public void getScoreFromServer()
	{
		if(userInfo != null)
		{
			// The dontLoad pref becomes 1 once syncProcessFromServer has verified every row; after
			// that, this method does nothing.
			if((userInfo.id != null) && (userInfo.id != string.Empty) && (PlayerPrefs.GetInt("dontLoad",0) == 0))
			{
				instance.StartCoroutine(_getCoinAndLife());
			}
			else
			{
				Debug.Log("user not found");
			}
		}
	}

	IEnumerator _getScoreFromServer()
	{
		yield return new WaitForSeconds(0.1f);

		Dictionary<string, object> dictScore = new Dictionary<string, object>();
		dictScore.Add("playerId",userInfo.id);
		string forHash = "Fr!zZySc0re";
		forHash += userInfo.id;
		forHash += "12345678901234567890";
		forHash += "fr!zzySc0re";
		dictScore.Add("h",Encryption.SHA256(forHash));

		// The list is checked and applied later by syncProcessFromServer, through paramsProc.
		ParseCloud.CallFunctionAsync<IList<ParseObject>>("getScoreFromServer",dictScore).ContinueWith(taskScoreFromServer => 
        {
			if (taskScoreFromServer.IsFaulted)
			{
				Debug.Log("failed to fetch");
			}
			else if (taskScoreFromServer.IsCompleted) 
			{
				Debug.Log("ready to fetch score from Server");
				IList<ParseObject> result = taskScoreFromServer.Result;
				lock(paramsProc) paramsProc.Add(result);
			}

		});
		yield return new WaitForFixedUpdate();
	}

	IEnumerator syncProcessFromServer(IList<ParseObject> obj)
	{
		yield return new WaitForSeconds(0.1f);
		if(userInfo != null)
			if(userInfo.id != null)
		{
			bool dontLoadAgain = true;
			int lastOpen = 0;
			foreach(ParseObject data in obj)
			{

				// A row is accepted only when its ObjectId equals the digest of its score, stage
				// and this player's id. A single mismatch keeps dontLoad at 0, so the download can
				// run again.
				int score = int.Parse(data["score"].ToString());
				int stage = int.Parse(data["stage"].ToString());
				string forHash = "Fr!zZySc0re";
				forHash += score.ToString();
				forHash += stage.ToString();
				forHash += userInfo.id;
				forHash += "fr!zzySc0re";

				forHash = Encryption.SHA256(forHash);
				if(forHash == data.ObjectId)
				{
					// Stars use the same doc thresholds as fetchRestoreData, and the server score
					// replaces the local one even when it is lower.
					int stars = 0;
					XmlNodeList elemList = doc.GetElementsByTagName("Score"+stage.ToString());

					foreach (XmlElement element in elemList)
					{
						int t1 = int.Parse(element.GetElementsByTagName("STAR1").Item(0).InnerText);
						int t2 = int.Parse(element.GetElementsByTagName("STAR2").Item(0).InnerText);
						int t3 = int.Parse(element.GetElementsByTagName("STAR3").Item(0).InnerText);

						if(score >= t3)
							stars = 3;
						else if(score >= t2)
							stars = 2;
						else if(score >= t1)
							stars = 1;

						string keyStars = string.Format("Level.{0:000}.StarsCount",stage);
						PlayerPrefs.SetInt(keyStars,stars);

						string key = "Score"+stage.ToString();
						AssemblingNumber an = new AssemblingNumber(key);
						an.Value = score;
						PlayerPrefs.SetString(key,an.encValue);
						// lastOpen counts accepted rows that have a scoring element, not the
						// highest stage; rows for stages 1, 2 and 9 give 3.
						lastOpen +=1;
					}
				}
				else
				{
					dontLoadAgain = false;
					Debug.Log("failed pass");
					trackEditedData("syncProcessFromServer");
				}
			}
			yield return new WaitForFixedUpdate();
			if(dontLoadAgain)
			{
				// LastOpenedLevel and OpenLevel are only ever raised to lastOpen, never lowered.
				// The periodic score and profile uploads start only after a fully verified
				// download.
				PlayerPrefs.SetInt("dontLoad",1);
				AssemblingNumber last = new AssemblingNumber("LastOpenedLevel");
				if(last.Value < lastOpen)
					last.Value = lastOpen;

				AssemblingNumber open = new AssemblingNumber("OpenLevel");
				if(open.Value < lastOpen)
					open.Value = lastOpen;

				PlayerPrefs.SetString(last.prefix,last.encValue);
				PlayerPrefs.SetString(open.prefix,open.encValue);
				
				syncScore();
				Instance.syncFacebookID();
			}
			if(Application.loadedLevelName == "map")
				Application.LoadLevel("map");
		}
		// Runs for every call, with or without a user. It raises StaticVar.lastOpenedLevel to the
		// highest level with a positive stored score; for example, scores on levels 1 to 12 lift
		// it to 12 if it is lower.
		for(int i = 1; i <= 175; i++)
		{
			string key = "Score"+i.ToString();
			AssemblingNumber score = new AssemblingNumber(key);
			score.encValue = PlayerPrefs.GetString(key,string.Empty);
			if(score.Value > 0)
			{
				if(i > StaticVar.lastOpenedLevel.Value)
					StaticVar.lastOpenedLevel.Value = i;
			}
		}
		SocialManager.Instance.updateAchievement();
		yield return new WaitForFixedUpdate();
	}

	public void syncScore()
	{
		if(userInfo != null)
		{
			// Starts the 200-second upload loop only when syncScoreStatus is Completed. The loop
			// sets Syncing straight away, so repeat calls are refused.
			if((userInfo.id != string.Empty) && (syncScoreStatus == SyncStatus.Completed))
			{
				instance.StartCoroutine(_syncScore(userInfo));
			}
			else
			{
				Debug.Log("SYNSCORE not work");
			}
		}
		else
		{
			Debug.Log("userinfo not found");
		}
	}

	IEnumerator _syncScore(FacebookUserInfo userInfo)
	{
		yield return new WaitForSeconds(0.1f);
		while(true)
		{
			syncScoreStatus = SyncStatus.Syncing;
			Dictionary<string, object> dictScore = new Dictionary<string, object>();
			// Each scored level becomes an entry a1 to a175 with its own digest, className
			// excluded, while total and h1 cover the count. If levels 1, 2 and 5 are scored, the
			// entries are a1, a2 and a5 with total 3. With no scored level, nothing is sent that
			// round.
			for(int i = 1; i <= 175; i++)
			{
				string keyScore = "Score"+i.ToString();
				AssemblingNumber score = new AssemblingNumber(keyScore);
				score.encValue = PlayerPrefs.GetString(keyScore,string.Empty);
				if(score.Value > 0)
				{
					Dictionary<string, object> dict = new Dictionary<string, object>();
					dict.Add("className","Leadboard");
					dict["score"] = score.Value;
					dict.Add("stage",i);
					dict.Add("name",userInfo.firstName);
					dict.Add("playerID",userInfo.id);
					dict["device"] = SystemInfo.deviceModel;
					dict["deviceId"] = deviceId;
					dict["picture"] = userInfo.profilePicture;
					int stars = PlayerPrefs.GetInt(string.Format("Level.{0:000}.StarsCount",i),0);
					dict.Add("stars",stars);
					string forHash = "Fr!zZySc0re";
					foreach(KeyValuePair<string, object> kv in dict)
					{
						if(kv.Key != "className")
						forHash += kv.Value.ToString();
					}
					forHash += "fr!zzySc0re";
					dict.Add("h",Encryption.SHA256(forHash));
					dictScore.Add("a"+i.ToString(),dict);
				}
			}
			if(dictScore.Count > 0)
			{
				int tempC = dictScore.Count;
				dictScore.Add("total",tempC);
				dictScore.Add("h1",Encryption.SHA256(tempC.ToString()+"fr!zzy"));
				ParseCloud.CallFunctionAsync<string>("syncScore",dictScore).ContinueWith(taskSyncScore => 
				{
		        	if (taskSyncScore.IsFaulted)
					{
						Debug.Log("faukt");
					}
					else if (taskSyncScore.IsCompleted) 
					{	
						Debug.Log("syncScore Completed");
					}
				});
			}
			yield return new WaitForSeconds(200);
		}
	}

	MobileNativeDialog dialog = null;

	public void onCompleteDialog(MNDialogResult result) {

		// The handler unsubscribes itself and drops the dialog, so each dialog completes only
		// once.
		dialog.OnComplete -= onCompleteDialog;
		dialog = null;

		if(result == MNDialogResult.YES) 
		{
			// YES quits from the menu or the map; on the map it first schedules the lives
			// notification and saves the exit time as DateOfExit. In the game scene, YES returns
			// to the map instead.
			if(Application.loadedLevelName == "menu" || Application.loadedLevelName == "map")
        	{
        		if(Application.loadedLevelName == "map")
				{
				if(PlayerPrefs.GetInt("Notification",1) == 1)
					if(StaticVar.localTimer > 0)
			            {
			            	UM_NotificationController.instance.ScheduleLocalNotification(
				                "Play Frizzy Now!",
				                "Your lives are fully restored.",
				                (int)StaticVar.localTimer); 
			            }
	        	PlayerPrefs.SetString("DateOfExit",DateTime.Now.ToString());
	            PlayerPrefs.Save();
	        	}

	            Application.Quit();
	        }
	        else if(Application.loadedLevelName == "game")
	        {
	        	Application.LoadLevel("map");
	        }
		}
	}

	public void confirmExit()
	{
		dialog = new MobileNativeDialog("Info", "Are you sure want to quit?");
		dialog.OnComplete += onCompleteDialog;
	}

	void LateUpdate () 
	{
		// An Escape release only opens the dialog and returns, so the queues below wait one more
		// frame.
		if(Input.GetKeyUp (KeyCode.Escape))
		{
			if(Application.loadedLevelName == "menu" || Application.loadedLevelName == "map")
			{
				dialog = new MobileNativeDialog("Info", "Are you sure want to quit?");
				dialog.OnComplete += onCompleteDialog;
	        }
	        else if(Application.loadedLevelName == "game")
			{
				dialog = new MobileNativeDialog("Info", "Are you sure want to leave this level?");
				dialog.OnComplete += onCompleteDialog;
	        }
			return;
		}

		// paramsProc, paramsForceSync and paramCoinAndLife each start at most one coroutine per
		// frame, in arrival order; the remaining queues drain fully.
		lock(paramsProc)
		if(paramsProc.Count > 0)
		{
			instance.StartCoroutine(syncProcessFromServer(paramsProc[0]));
			paramsProc.Remove(paramsProc[0]);
		}

		lock(paramsForceSync)
		if(paramsForceSync.Count > 0)
		{
			instance.StartCoroutine(syncForce(paramsForceSync[0]));
			paramsForceSync.Remove(paramsForceSync[0]);
		}

		lock(paramCoinAndLife)
		if(paramCoinAndLife.Count > 0)
		{
			instance.StartCoroutine(syncCoinAndLife(paramCoinAndLife[0]));
			paramCoinAndLife.Remove(paramCoinAndLife[0]);
		}

		if(paramAddCoin > 0)
		{
			instance.StartCoroutine(_addCoin(paramAddCoin));
			paramAddCoin = 0;
		}
		// Only actions[0] is read, and Clear also drops any entries queued behind it.
		lock(actions)
		if(actions.Count > 0)
		{
			if(actions[0] == "_userFacebookNotFound")
			{
				_userFacebookNotFound();
				actions.Clear();
			}
			else if(actions[0] == "_getCoinAndLife")
			{
				instance.StartCoroutine(_getCoinAndLife());
				actions.Clear();
			}
		}
		lock(listPref)
		if(listPref.Count > 0)
		{
			foreach(KeyValuePair<string, string> kv in listPref)
			{
				PlayerPrefs.SetString(kv.Key,kv.Value);
				// When the stored value equals a freshly encrypted deviceId, the ad script is
				// refreshed with 1.
				if(kv.Key == "RA" && kv.Value == Encryption.Encrypt(deviceId))
					if(InitScriptName.InitScript.Instance != null)
					   	InitScriptName.InitScript.Instance.adsScript.refresh(1);
			}
			listPref.Clear();
		}

		lock(achievements)
		if(achievements.Count > 0)
		{
			// _fetchAchievement yields before touching the dictionary, so starting it inside this
			// loop does not change the collection being enumerated.
			foreach(KeyValuePair<string, ParseObject> kv in achievements)
			{
				instance.StartCoroutine(_fetchAchievement(kv.Key, kv.Value));
			}
			achievements.Clear();
		}

		if(backUpStatus > -1)
		{
			if(backUpStatus == 1)
				showLoading("Backup Success!",backUpStatus,1.5f);
			else if(backUpStatus == 2)
				showLoading("Backup Failed!"+"\n" +"Please Try Again",backUpStatus,1.5f);
			backUpStatus = -1;
		}

		// readyToRestore copies dataToRestore before its first yield, so clearing it right after
		// StartCoroutine does not lose the reply.
		if(dataToRestore != string.Empty)
		{
			instance.StartCoroutine(readyToRestore(dataToRestore));
			dataToRestore = string.Empty;
		}

		if(confirmRestoreDataStatus > 0)
		{
			fetchRestoreData(confirmRestoreDataStatus);
			confirmRestoreDataStatus = 0;
		}
		// The reply object is passed as an argument, so nulling the field right away does not
		// affect _loadSkin.
		if(skin != null)
		{
			instance.StartCoroutine(_loadSkin(skin));
			skin = null;
		}
	}


	/* ================================================
	 * Event
	================================================= */
	/* ================================================
	 * ON ENABLE
	================================================= */
	void OnEnable() 
	{
		// Subscribes the push-token handler while enabled; OnDisable removes it and first checks
		// that the controller still exists.
		UM_NotificationController.instance.OnPushIdLoaded += OnPushIdLoaded;
	}

	/* ================================================
	 * ON DISABLE
	================================================= */
	void OnDisable() 
	{
		if(UM_NotificationController.instance != null)
		{
			UM_NotificationController.instance.OnPushIdLoaded -= OnPushIdLoaded;
		}
	}
}

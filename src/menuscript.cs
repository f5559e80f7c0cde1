/*
 * Sets up the main menu: applies the saved music and sound settings, converts saved progress
 * values into the encoded string form of AssemblingNumber, restores the chosen skin and the owned
 * skins, and seeds defaults on first launch. It follows Facebook login through FacebookSNSAgent
 * events, greying the Facebook button and showing the logout control while logged in. Logging out
 * after confirmation wipes all saved data and writes the same starting values as a first launch.
 * The conversion in Awake finishes before Start reads the data, because a coroutine runs
 * synchronously up to its first yield.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using OnePF;

public class menuscript : MonoBehaviour
{
    public GameObject logout;
    public Image facebookButton;
    public GameObject confirmation;
    /// <summary>
    /// Preference keys for the conversion pass, handled in this order; Awake fills them in.
    /// </summary>
    public string[] checkingEnc = new string[5];

    void Awake()
    {
        // Each setting is stored as 0 or 1 and used directly as the volume, so 0 mutes and 1 plays
        // at full volume; both default to on.
        var music = PlayerPrefs.GetInt("Music", 1);
        var sound = PlayerPrefs.GetInt("Sound", 1);
        // Needs a GameObject named Music with an AudioSource in the scene.
        GameObject.Find("Music").GetComponent<AudioSource>().volume = music;
        SoundBase.Instance.GetComponent<AudioSource>().volume = sound;
        checkingEnc[0] = "Lifes";
        checkingEnc[1] = "Gems";
        checkingEnc[2] = "Score";
        checkingEnc[3] = "OpenLevel";
        checkingEnc[4] = "LastOpenedLevel";
        StartCoroutine(encrypted());
    }

    /// <summary>
    /// Converts each key from a plain int entry to an encoded string entry, or checks the string
    /// entry that is already there. GetInt returns the default -11 when no int is stored under the
    /// key, so any other result means an old int entry, which is read, deleted and rewritten as a
    /// string.
    /// </summary>
    private IEnumerator encrypted()
    {
        foreach (var s in checkingEnc)
        {
            // Scores are stored per level, so keys Score1 to Score175 are each handled separately.
            if (s.Contains("Score")) 
            {
                for (var i = 1; i <= 175; i++)
                {
                    var key = s + i;
                    if (PlayerPrefs.GetInt(key, -11) != -11)
                    {
                        var converted = new AssemblingNumber(key);
                        converted.Value = PlayerPrefs.GetInt(key, 0);
                        PlayerPrefs.DeleteKey(key);
                        PlayerPrefs.SetString(key, converted.encValue);
                    }
                    else
                    {
                        var stored = new AssemblingNumber(key);
                        stored.encValue = PlayerPrefs.GetString(key, string.Empty);
                        // Unlike the other keys, a score's prefix is repaired only when its
                        // decoded value is positive.
                        if (stored.Value > 0)
                        {
                            // A string with no prefix gets one added and is saved; a string whose
                            // prefix fails checkPrefix is saved again with whatever encValue now
                            // holds.
                            if (!stored.hasPrefix())
                            {
                                stored.addPrefix();
                                PlayerPrefs.SetString(key, stored.encValue);
                            }
                            else if (!stored.checkPrefix())
                            {
                                PlayerPrefs.SetString(key, stored.encValue);
                            }
                        }

                        // When reSave is set, the current encValue is written back; scores keep
                        // their decoded value, unlike the two level keys.
                        if (stored.reSave)
                        {
                            PlayerPrefs.SetString(key, stored.encValue);
                        }

                        // Raises the last opened level to the highest level with a positive score;
                        // positive scores on Score1 to Score12 give at least 12.
                        if (stored.Value > 0 && i > StaticVar.lastOpenedLevel.Value)
                        {
                            StaticVar.lastOpenedLevel.Value = i;
                        }
                    }
                }
            }
            else if (s == "LastOpenedLevel")
            {
                if (PlayerPrefs.GetInt(s, -11) != -11)
                {
                    var converted = new AssemblingNumber(s);
                    converted.Value = (PlayerPrefs.GetInt(s, 1));
                    PlayerPrefs.DeleteKey(s);
                    PlayerPrefs.SetString(s, converted.encValue);
                }
                else
                {
                    var stored = new AssemblingNumber(s);
                    stored.encValue = PlayerPrefs.GetString(s, string.Empty);
                    if (!stored.hasPrefix())
                    {
                        stored.addPrefix();
                        PlayerPrefs.SetString(s, stored.encValue);
                    }
                    else if (!stored.checkPrefix())
                    {
                        PlayerPrefs.SetString(s, stored.encValue);
                    }

                    // When reSave is set, this key is reset to 1 before saving, and OpenLevel
                    // below does the same.
                    if (stored.reSave)
                    {
                        stored.Value = 1;
                        PlayerPrefs.SetString(s, stored.encValue);
                    }
                }
            }
            else if (s == "OpenLevel")
            {
                if (PlayerPrefs.GetInt(s, -11) != -11)
                {
                    var converted = new AssemblingNumber(s);
                    converted.Value = (PlayerPrefs.GetInt(s, 1));
                    PlayerPrefs.DeleteKey(s);
                    PlayerPrefs.SetString(s, converted.encValue);
                }
                else
                {
                    var stored = new AssemblingNumber(s);
                    stored.encValue = PlayerPrefs.GetString(s, string.Empty);
                    if (!stored.hasPrefix())
                    {
                        stored.addPrefix();
                        PlayerPrefs.SetString(s, stored.encValue);
                    }
                    else if (!stored.checkPrefix())
                    {
                        PlayerPrefs.SetString(s, stored.encValue);
                    }

                    if (stored.reSave)
                    {
                        stored.Value = 1;
                        PlayerPrefs.SetString(s, stored.encValue);
                    }
                }
            }
            else if (s != string.Empty)
            {
                if (PlayerPrefs.GetInt(s, -11) != -11)
                {
                    var converted = new AssemblingNumber(s);
                    converted.Value = PlayerPrefs.GetInt(s, 0);
                    PlayerPrefs.DeleteKey(s);
                    PlayerPrefs.SetString(s, converted.encValue);
                }
                else
                {
                    var stored = new AssemblingNumber(s);
                    stored.encValue = PlayerPrefs.GetString(s, string.Empty);
                    if (!stored.hasPrefix())
                    {
                        stored.addPrefix();
                        PlayerPrefs.SetString(s, stored.encValue);
                    }
                    else if (!stored.checkPrefix())
                    {
                        PlayerPrefs.SetString(s, stored.encValue);
                    }

                    if (stored.reSave)
                    {
                        PlayerPrefs.SetString(s, stored.encValue);
                    }
                }
            }
        }
        // All of the work above runs in the coroutine's first step; Save flushes it to disk before
        // the single wait.
        PlayerPrefs.Save();
        yield return new WaitForFixedUpdate();
    }

    // Use this for initialization
    void Start()
    {
        // OnDestroy removes these subscriptions; both lists must stay matched, or a destroyed menu
        // keeps receiving events.
        FacebookSNSAgent.OnSSOLoginStatusArrived += this.detectLogin;
        FacebookSNSAgent.OnUserLoggedIn += this.onUserLoggedIn;
        FacebookSNSAgent.OnUserLoggedOut += this.onUserLoggedOut;

        StartCoroutine(_start());
        Application.targetFrameRate = 60;
        StaticVar.skin = PlayerPrefs.GetString("DefaultSkin", string.Empty);
        try
        {
            // The stored skin is the encrypted skin name followed by the device id, so a decrypted
            // "skin2" plus the id gives skin2. A value saved for another device falls back to
            // skin1 without rewriting the preference.
            StaticVar.skin = Encryption.Decrypt(StaticVar.skin);
            if (StaticVar.skin.Contains(Synchronizer.deviceId))
            {
                StaticVar.skin = StaticVar.skin.Replace(Synchronizer.deviceId, string.Empty);
            }
            else
            {
                StaticVar.skin = "skin1";
            }
        }
        catch (System.Exception)
        {
            // If decryption throws, the skin resets to skin1 and the preference is rewritten in
            // the expected form.
            StaticVar.skin = "skin1";
            PlayerPrefs.SetString("DefaultSkin", Encryption.Encrypt("skin1" + Synchronizer.deviceId));
        }

        try
        {
            // Owned skins are a JSON string stored the same way. A stored value without this
            // device id leaves StaticVar.Skins unchanged, and a missing value seeds a set that
            // holds only skin1.
            var skinInfo = PlayerPrefs.GetString("Skins", string.Empty);
            if (skinInfo != string.Empty)
            {
                skinInfo = Encryption.Decrypt(skinInfo);
                if (skinInfo.Contains(Synchronizer.deviceId))
                {
                    skinInfo = skinInfo.Replace(Synchronizer.deviceId, string.Empty);
                    StaticVar.Skins = skinInfo;
                }
            }
            else
            {
                JSON js = new JSON();
                js["skin1"] = true;
                StaticVar.Skins = js.serialized;
                PlayerPrefs.SetString("Skins", Encryption.Encrypt(js.serialized + Synchronizer.deviceId));
            }

            // When not logged in, the owned skins are uploaded, and the skin is fetched as well
            // unless LoadSkin is set.
            if (PlayerPrefs.GetInt("Login", 0) == 0)
            {
                Synchronizer.Instance.uploadSkins();

                if (PlayerPrefs.GetInt("LoadSkin", 0) == 0)
                {
                    Synchronizer.Instance.loadSkin();
                }
            }
        }
        catch (System.Exception)
        {
            // Any failure above, such as a decryption error, replaces the owned skins with skin1
            // alone.
            JSON js = new JSON();
            js["skin1"] = true;
            StaticVar.Skins = js.serialized;
            PlayerPrefs.SetString("Skins", Encryption.Encrypt(js.serialized + Synchronizer.deviceId));
        }
    }

    private IEnumerator _start()
    {
        Synchronizer.Instance.init();
        Synchronizer.Instance.initBanner();
        // A saved login re-checks the Facebook session, and detectLogin resets the UI if the
        // session has ended; the greyed button marks the logged-in state.
        if (PlayerPrefs.GetInt("Login") == 1)
        {
            FacebookSNS.Instance().DetectSSOLoginStatus();
            logout.SetActive(true);
            facebookButton.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else
        {
            facebookButton.color = new Color(1, 1, 1);
        }

        // Lauched (spelled as stored) reads 0 until it is set here or in confirmYes, and only then
        // are the starting values written: 5 Lifes, 12 Gems, and level 1 as both opened and last
        // opened.
        if (PlayerPrefs.GetInt("Lauched") == 0)
        {
            var Gems = new AssemblingNumber("Gems");
            var Lifes = new AssemblingNumber("Lifes");
            Lifes.Value = 5;
            Gems.Value = 12;
            PlayerPrefs.SetString("Gems", Gems.encValue);
            PlayerPrefs.SetString("Lifes", Lifes.encValue);
            var openLevel = new AssemblingNumber("OpenLevel");
            var lastOpenedLevel = new AssemblingNumber("LastOpenedLevel");
            openLevel.Value = 1;
            lastOpenedLevel.Value = 1;
            PlayerPrefs.SetString("OpenLevel", openLevel.encValue);
            PlayerPrefs.SetString("LastOpenedLevel", lastOpenedLevel.encValue);
            PlayerPrefs.SetInt("Lauched", 1);
            PlayerPrefs.SetInt("Music", 1);
            PlayerPrefs.SetInt("Sound", 1);
            PlayerPrefs.Save();
        }

        StaticVar.tutorial = PlayerPrefs.GetInt("showTutorial", 0);
        Synchronizer.Instance.registerPushNotificationID();

        // This can only turn Game Center auto-login off; a stored 0 leaves StaticVar's current
        // value as it is.
        if (PlayerPrefs.GetInt("notAutoLoginGC", 0) == 1)
        {
            StaticVar.isAutoLoginGameCenter = false;
        }
        yield return new WaitForFixedUpdate();
    }

    void OnDestroy()
    {
        FacebookSNSAgent.OnSSOLoginStatusArrived -= this.detectLogin;
        FacebookSNSAgent.OnUserLoggedIn -= this.onUserLoggedIn;
        FacebookSNSAgent.OnUserLoggedOut -= this.onUserLoggedOut;
    }

    public void onUserLoggedOut()
    {
        logout.SetActive(false);
        Synchronizer.Instance.userInfo = new FacebookUserInfo();
        facebookButton.color = new Color(1, 1, 1);
    }

    public void onUserLoggedIn()
    {
        logout.SetActive(true);
        PlayerPrefs.SetInt("Login", 1);
        Synchronizer.Instance.userInfo = FacebookSNS.Instance().userInfo;
        facebookButton.color = new Color(0.5f, 0.5f, 0.5f);

    }

    public void detectLogin(bool loggedIn, int errorCode, int subErrorCode,
                                string errorMessage)
    {
        // Reacts only to a logged-out status, restoring the logged-out UI; a logged-in status
        // changes nothing here.
        if (!loggedIn)
        {
            logout.SetActive(false);
            facebookButton.color = new Color(1, 1, 1);
        }
    }

    public void Login()
    {
        SoundBase.Instance.audio.PlayOneShot(SoundBase.Instance.click);
        // An active logout control means the user is logged in, so this asks to confirm logout
        // instead of logging in again.
        if (logout.activeInHierarchy)
        {
            confirmation.SetActive(true);
        }
        else
        {
            StaticVar.isLoggedOut = false;
            FacebookSNS.Instance().Login();
        }
    }

    public void confirmYes(GameObject go)
    {
        SoundBase.Instance.audio.PlayOneShot(SoundBase.Instance.click);
        Synchronizer.Instance.userInfo = null;
        // Logging out erases every preference, including scores, skins and the Login flag, then
        // rewrites the first-launch values along with Lauched so that _start does not seed them
        // again.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("Lauched", 1);
        PlayerPrefs.SetInt("Music", 1);
        PlayerPrefs.SetInt("Sound", 1);
        var Gems = new AssemblingNumber("Gems");
        var Lifes = new AssemblingNumber("Lifes");
        Lifes.Value = 5;
        Gems.Value = 12;
        PlayerPrefs.SetString("Gems", Gems.encValue);
        PlayerPrefs.SetString("Lifes", Lifes.encValue);
        var openLevel = new AssemblingNumber("OpenLevel");
        var lastOpenedLevel = new AssemblingNumber("LastOpenedLevel");
        openLevel.Value = 1;
        lastOpenedLevel.Value = 1;
        PlayerPrefs.SetString("OpenLevel", openLevel.encValue);
        PlayerPrefs.SetString("LastOpenedLevel", lastOpenedLevel.encValue);
        PlayerPrefs.Save();
        StaticVar.isLoggedOut = true;
        FacebookSNS.Instance().Logout();
        confirmation.SetActive(false);
    }

    public void confirmNo(GameObject go)
    {
        SoundBase.Instance.audio.PlayOneShot(SoundBase.Instance.click);
        confirmation.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }
}

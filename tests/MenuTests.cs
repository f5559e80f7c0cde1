/*
 * Tests of the menu scene: how saved data are checked and re-encrypted on load, first-launch
 * values, the skin bound to the device, Facebook login and logout, the social panel, store and
 * fan-page links, the menu buttons, the bounce sound and the Escape quit dialog. Link openings and
 * sounds are checked as text among the lines the host has shown.
 */
using System.Linq;
using OnePF;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void MenuLoadEncryptsAndChecksTheSaveData()
	{
		// Each value is saved in a wrong form: Gems as a plain int, Lifes encrypted without a
		// prefix, and LastOpenedLevel with the Gems prefix. Loading rewrites the first two with
		// their own prefix and resets the mismatched level to 1. With only Score7 saved, the last
		// opened level in memory becomes 7.
		PlayerPrefs.SetInt("Lauched", 1);
		PlayerPrefs.SetInt("Gems", 30);
		PlayerPrefs.SetString("Lifes", Encryption.Encrypt("4"));
		PlayerPrefs.SetString("LastOpenedLevel", Enc("Gems", 9));
		PlayerPrefs.SetString("Score7", Enc("Score7", 100));
		// Music 0 mutes only the music source, and sound effects stay at full volume.
		PlayerPrefs.SetInt("Music", 0);
		Menu();
		Assert.Equal(Enc("Gems", 30), PlayerPrefs.GetString("Gems"));
		Assert.Equal(Enc("Lifes", 4), PlayerPrefs.GetString("Lifes"));
		Assert.Equal(Enc("LastOpenedLevel", 1), PlayerPrefs.GetString("LastOpenedLevel"));
		Assert.Equal(7, StaticVar.lastOpenedLevel.Value);
		Assert.Equal(0, Get<AudioSource>("Music").volume);
		Assert.Equal(1, SoundBase.Instance.audio.volume);
	}

	[Fact]
	public void FirstLaunchStoresTheStartingValues()
	{
		Menu();
		// With nothing saved the game starts with 12 gems, 5 lives and level 1, shows a banner,
		// and has registered for push notifications by half a second.
		Assert.Equal(new[] { 12, 5, 1, 1 }, new[] { "Gems", "Lifes", "OpenLevel", "LastOpenedLevel" }.Select(Num));
		Assert.Equal(DeviceId, Synchronizer.deviceId);
		Assert.Equal(new[] { Sync.adMobId }, UM_AdManager.instance.banners);
		Seconds(0.5f);
		Assert.Equal(DeviceId, Sent("registerPushNotification")["deviceID"]);
		Assert.False(Scenes.Find("Logout").activeSelf);
	}

	[Fact]
	public void LoggedInPlayerSeesLogoutAndAGreyButton()
	{
		PlayerPrefs.SetInt("Login", 1);
		Menu();
		Assert.True(Scenes.Find("Logout").activeSelf);
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f), Get<Image>("FacebookButton").color);
	}

	[Fact]
	public void MenuStartReadsTheSkinBoundToThisDevice()
	{
		// The default skin is kept only when its decrypted text ends with this device's id. One
		// saved with another id falls back to skin1.
		PlayerPrefs.SetString("DefaultSkin", Encryption.Encrypt("skin2" + DeviceId));
		Menu();
		Assert.Equal("skin2", StaticVar.skin);
		Host.Reset(); Scenes.Register();
		PlayerPrefs.SetString("DefaultSkin", Encryption.Encrypt("skin2" + "another device"));
		Menu();
		Assert.Equal("skin1", StaticVar.skin);
	}

	[Fact]
	public void MenuStartRewritesAForeignSkinAndLoadsSkinsFromTheServer()
	{
		// A DefaultSkin that does not decrypt resets the skin to skin1 and the owned list to skin1
		// alone, which is sent to updateSkin. The getSkin answer carries a SHA-256 hash of the
		// device id, skins and default skin between two fixed texts. Once it is accepted, its
		// values are saved bound to the device and LoadSkin becomes 1.
		PlayerPrefs.SetString("DefaultSkin", "foreign");
		string skins = "{\"skin1\":true,\"skin3\":true}";
		Define("getSkin", p => Answer(H("h4shSk!n" + DeviceId + skins + "skin3ouT"), "deviceId", DeviceId, "Skins", skins, "defaultSkin", "skin3"));
		Menu();
		Assert.Equal("skin1", StaticVar.skin);
		Assert.Equal("{\"skin1\":true}", StaticVar.Skins);
		Assert.Equal("{\"skin1\":true}", Sent("updateSkin")["Skins"]);
		Assert.Equal(1, PlayerPrefs.GetInt("LoadSkin"));
		Assert.Equal("skin3" + DeviceId, Encryption.Decrypt(PlayerPrefs.GetString("DefaultSkin")));
		Assert.Equal(skins + DeviceId, Encryption.Decrypt(PlayerPrefs.GetString("Skins")));
	}

	[Fact]
	public void FacebookLoginLogoutAndConfirmation()
	{
		Menu();
		menuscript m = Get<menuscript>("Menu");
		// Login toggles. Logged out, it logs in. Logged in, it first asks for confirmation: No
		// keeps the session, and Yes logs out and resets the save to the starting values.
		Run(m.Login);
		Assert.True(m.logout.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("Login"));
		Assert.NotNull(Sync.userInfo.id);
		Assert.Equal(FacebookSNS.Instance().userInfo.id, Sync.userInfo.id);
		Run(m.Login);
		Assert.True(m.confirmation.activeSelf);
		Run(() => m.confirmNo(null));
		Assert.False(m.confirmation.activeSelf);
		Assert.True(m.logout.activeSelf);
		Run(m.Login);
		Run(() => m.confirmYes(null));
		Assert.False(m.confirmation.activeSelf);
		Assert.False(m.logout.activeSelf);
		Assert.False(FacebookSNS.Instance().loggedIn);
		Assert.Equal(new[] { 12, 5, 1, 1 }, new[] { "Gems", "Lifes", "OpenLevel", "LastOpenedLevel" }.Select(Num));
		Assert.Equal(0, PlayerPrefs.GetInt("Login"));
		// After logout, play events no longer carry a facebookId.
		Sync.trackEventPlay(3);
		Assert.False(ParseAnalytics.events.Last().Value.ContainsKey("facebookId"));
	}

	[Fact]
	public void SocialPanelOpensWithItsSequenceClosesAndReopens()
	{
		Menu();
		MenuSocialScript s = Get<MenuSocialScript>("SocialButton");
		// Opening shows the panel, the plus button and the second icon sprite. It also keeps the
		// open state in a static, so a menu loaded later opens the panel again.
		Run(() => s.openContentSocial(s.contentSocial));
		Assert.True(s.contentSocial.activeSelf);
		Assert.True(Scenes.Find("PlusButton").activeSelf);
		Assert.Same(s.buttonSprites[1], s.iconSocial.sprite);
		Assert.True(StaticVar.isMenuSocialCollapse);
		// The panel slides to local position zero within half a second.
		Seconds(0.5f);
		Assert.Equal(Vector3.zero, s.contentSocial.transform.localPosition);
		Run(() => s.openContentSocial(s.contentSocial));
		Assert.False(s.contentSocial.activeSelf);
		Assert.False(Scenes.Find("PlusButton").activeSelf);
		Assert.Same(s.buttonSprites[0], s.iconSocial.sprite);
		Assert.False(StaticVar.isMenuSocialCollapse);
		StaticVar.isMenuSocialCollapse = true;
		Menu();
		Assert.True(Get<MenuSocialScript>("SocialButton").contentSocial.activeSelf);
	}

	[Fact]
	public void LinksOpenTheStorePageForTheStoreAndTheFanPage()
	{
		Menu();
		MenuSocialScript s = Get<MenuSocialScript>("SocialButton");
		// Each store opens its own rate page, and an unknown store opens none, so three rateUs
		// calls and the fan page give three URLs.
		foreach (string store in new[] { "google", "amazon", "other" })
		{
			StaticVar.store = store;
			Run(s.rateUs);
		}
		Run(s.facebookFanPage);
		Assert.Equal(new[] { "OpenURL market://details?id=com.example.puzzlegame", "OpenURL amzn://apps/android?p=com.example.puzzlegame", "OpenURL https://www.facebook.com/examplegamepage" },
			Host.shown.Where(l => l.StartsWith("OpenURL")));
	}

	[Fact]
	public void GuiPlayPlaysTheFirstSequenceAndRestartLoadsSceneZero()
	{
		Menu();
		GameObject content = Get<MenuSocialScript>("SocialButton").contentSocial;
		content.SetActive(true);
		// Play runs the first sequence. Restart, with the menu in Restart mode, reloads the menu
		// scene on the next frame and destroys the old Menu.
		Host.Click("Play");
		Seconds(0.6f);
		Assert.Equal(Vector3.zero, content.transform.localPosition);
		Menu old = Get<Menu>("Menu");
		old.menuMode = MenuMode.Restart;
		Host.Click("Restart");
		Host.Step(1);
		Assert.True(old == null);
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.NotNull(Get<Menu>("Menu"));
	}

	[Fact]
	public void BorderCollisionPlaysTheBounceSound()
	{
		Menu();
		// Sends the collision message directly with an empty Collision2D, in place of a physics
		// contact.
		new GameObject("Border").AddComponent<borderScript>().gameObject.SendMessage("OnCollisionEnter2D", new Collision2D());
		Assert.Equal("Sound bounce_sound00", Host.shown.Last());
	}

	[Fact]
	public void EscapeOpensTheQuitDialogAndYesQuits()
	{
		Menu();
		// On the menu, No keeps the game running. On the map, Yes quits, schedules one
		// notification with localTimer 50 as its third item, and saves DateOfExit. In the game
		// scene, Yes returns to the map a frame later instead.
		Host.KeyUp(KeyCode.Escape);
		Host.Step(1);
		Run(() => MobileNativeDialog.open.Answer(MNDialogResult.NO));
		Assert.False(Host.quit);
		Host.Load("map");
		StaticVar.localTimer = 50;
		Host.KeyUp(KeyCode.Escape);
		Host.Step(1);
		Assert.Equal("Are you sure want to quit?", MobileNativeDialog.open.message);
		Run(() => MobileNativeDialog.open.Answer(MNDialogResult.YES));
		Assert.True(Host.quit);
		Assert.Equal(50, UM_NotificationController.instance.scheduled.Single().Item3);
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("DateOfExit"));
		Host.quit = false;
		// An empty game scene is registered so that Load has a scene of that name.
		Host.AddScene("game", () => { });
		Host.Load("game");
		Host.KeyUp(KeyCode.Escape);
		Host.Step(1);
		Run(() => MobileNativeDialog.open.Answer(MNDialogResult.YES));
		Host.Step(1);
		Assert.Equal("map", Application.loadedLevelName);
	}
}

/*
 * Tests of the map scene: the skin shop and skin purchases, the target icon on a level, the
 * loading screen, and the server-backed remove-ads receipt, backup and restore. Each test goes
 * through the menu into the map. It then calls the scripts inside Run and steps frames, so
 * coroutines waiting on cloud answers finish before the checks.
 */
using System.Linq;
using InitScriptName;
using OnePF;
using Parse;
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
	[Fact]
	public void SkinShopShowsOwnedSkinsEquipsAnUnlockedOneAndOffersALockedOne()
	{
		// Owned skins are saved as encrypted JSON followed by the device id, and the assertions
		// below expect the same binding after changes.
		PlayerPrefs.SetString("Skins", Encryption.Encrypt("{\"skin1\":true,\"skin2\":true}" + DeviceId));
		Map();
		EquipmentScript e = InitScript.Instance.equipmentScript;
		Assert.False(e.Lock2.activeSelf);
		Assert.True(e.Lock3.activeSelf);
		// Choosing an unlocked skin equips it and saves it bound to this device. It also sends it
		// to updateSkin and moves the check mark 20 right and 25 down from the skin's slot.
		Run(() => e.changeCustom(e.Lock2));
		Assert.Equal("2", e.frizzy.skeleton.Skin.name);
		Assert.Equal("skin2" + DeviceId, Encryption.Decrypt(PlayerPrefs.GetString("DefaultSkin")));
		Assert.Equal("skin2", Sent("updateSkin")["defaultSkin"]);
		Assert.Equal(e.Lock2.transform.parent.localPosition + new Vector3(20, -25, 0), e.CheckList.transform.localPosition);
		// A locked skin opens the shop with its description and picture instead of equipping it.
		Run(() => e.changeCustom(e.Lock3));
		Assert.True(e.SkinShop.activeSelf);
		Assert.Same(e.Desc3, e.Description.sprite);
		Assert.Same(e.Skin3.sprite, e.imgSkin.sprite);
	}

	[Fact]
	public void BuyingASkinSpendsGemsOrOpensTheGemShop()
	{
		// Lauched marks a later launch, so the 80 gems set here are kept rather than replaced by
		// the starting values.
		PlayerPrefs.SetInt("Lauched", 1);
		PlayerPrefs.SetString("Gems", Enc("Gems", 80));
		Map();
		EquipmentScript e = InitScript.Instance.equipmentScript;
		GameObject gemShop = Scenes.Find("GemShop");
		Run(() => e.showBuySkin("Skin3"));
		Run(() => e.buySkin(gemShop));
		// Skin3 costs 75 of the 80 gems, leaving 5. It is added to the owned list, and a receipt
		// for this device is saved on the server.
		Assert.Equal(5, Num("Gems"));
		Assert.Equal("{\"skin1\":true,\"skin3\":true}" + DeviceId, Encryption.Decrypt(PlayerPrefs.GetString("Skins")));
		Assert.Equal("Skin3", ParseObject.GetQuery("SkinReceipt").WhereEqualTo("deviceId", DeviceId).FindAsync().Result.Single()["Skin"]);
		Assert.False(e.SkinShop.activeSelf);
		Assert.False(e.Lock3.activeSelf);
		// With 5 gems a second purchase cannot be paid. The equipment panel closes at once, and
		// the gem shop opens only on the sixth frame after.
		Run(() => e.buySkin(gemShop));
		Assert.False(e.gameObject.activeSelf);
		Host.Step(5);
		Assert.False(gemShop.activeSelf);
		Host.Step(1);
		Assert.True(gemShop.activeSelf);
	}

	[Fact]
	public void LevelTargetShowsTheSpriteOfTheLevelsTarget()
	{
		Map();
		// Single fails unless exactly one live object is parented to Level2, so the map must
		// create just one target icon there.
		GameObject star = Host.Live().Single(g => g.transform.parent == Scenes.Find("Level2").transform);
		Assert.Equal("target_collect", star.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal(2, star.GetComponent<SpriteRenderer>().sortingOrder);
		Assert.Equal(Vector3.up * 0.17f, star.transform.localPosition);
	}

	[Fact]
	public void LoadingScreenShowsUnderTheCanvasAndHides()
	{
		Map();
		LoadingManager l = LoadingManager.Instance;
		Run(l.showLoading);
		Assert.True(l.loadingScreen.activeInHierarchy);
		Assert.Equal("Canvas", l.loadingScreen.transform.parent.name);
		Run(l.hideLoading);
		Assert.False(l.loadingScreen.activeSelf);
		Host.Reset();
		LoadingManager.Instance.showLoading();
		// The == test lets an engine object count as null once destroyed, which Assert.Null would
		// not.
		Assert.True(LoadingManager.Instance.loadingScreen == null);
	}

	[Fact]
	public void RemoveAdsReceiptFromPreferencesOrTheServer()
	{
		Map();
		// An encrypted device id under RA sets removeAds to 1. With neither RA nor a server
		// receipt, it becomes -1. A PaymentReceipt saved for this device restores RA, sets 1 and
		// hides the banner.
		PlayerPrefs.SetString("RA", Encryption.Encrypt(DeviceId));
		Run(Sync.RequestAdsReceipt);
		Host.Step(2);
		Assert.Equal(1, StaticVar.removeAds);
		StaticVar.removeAds = 0;
		PlayerPrefs.DeleteKey("RA");
		Run(Sync.RequestAdsReceipt);
		Host.Step(2);
		Assert.Equal(-1, StaticVar.removeAds);
		// The default none shows that RA was written as an empty string, not deleted.
		Assert.Equal(string.Empty, PlayerPrefs.GetString("RA", "none"));
		StaticVar.removeAds = 0;
		ParseObject receipt = new ParseObject("PaymentReceipt");
		receipt["deviceId"] = DeviceId;
		receipt.SaveAsync();
		Run(Sync.RequestAdsReceipt);
		Host.Step(2);
		Assert.Equal(Encryption.Encrypt(DeviceId), PlayerPrefs.GetString("RA"));
		Assert.Equal(1, StaticVar.removeAds);
		Assert.Equal(new[] { Sync.adMobId }, UM_AdManager.instance.hidden);
	}

	[Fact]
	public void BackupSendsTheEncryptedSaveAndShowsTheOutcome()
	{
		Map();
		PlayerPrefs.SetString("Score3", Enc("Score3", 1500));
		PlayerPrefs.SetInt("newBooster2", 4);
		Define("backupData", p => "saved");
		Run(Sync.backupData);
		Host.Step(2);
		Assert.Equal("Backup Success!", InitScript.Instance.loadingText.text);
		JSON data = new JSON { serialized = Encryption.Decrypt((string)Sent("backupData")["data"]) };
		// Keys come in this fixed order. Score3 is there because it was saved, while the level,
		// gem, life and booster keys are always sent, and Gems keeps its encrypted saved form.
		Assert.Equal(new[] { "Score3", "OpenLevel", "LastOpenedLevel", "Gems", "Lifes", "newBooster2", "newBooster4", "newBooster15", "deviceId" }, data.fields.Keys);
		Assert.Equal(1500, data.ToInt("Score3"));
		Assert.Equal(PlayerPrefs.GetString("Gems"), data["Gems"]);
		Assert.Equal(4, data.ToInt("newBooster2"));
		Assert.Equal(DeviceId, data["deviceId"]);
		// With no cloud function defined the call fails, which shows the failure text.
		ParseCloud.functions.Clear();
		Run(Sync.backupData);
		Host.Step(2);
		Assert.Equal("Backup Failed!\nPlease Try Again", InitScript.Instance.loadingText.text);
	}

	[Fact]
	public void RestoreFillsThePanelAndRewritesTheSave()
	{
		Map();
		JSON backup = new JSON();
		backup["Score1"] = 1200;
		backup["Score2"] = 6000;
		// The backup mixes plain scores with encrypted level, gem and life values. After
		// confirming, a score missing from it, such as Score5, becomes 0. Stars follow from the
		// scores: 1200 gives 1 and 6000 gives 3.
		foreach (string key in new[] { "Gems", "Lifes", "OpenLevel", "LastOpenedLevel" }) backup[key] = Enc(key, 40);
		foreach (string key in new[] { "newBooster2", "newBooster4", "newBooster15" }) backup[key] = 2;
		Define("restoreData", p => Encryption.Encrypt(backup.serialized));
		Define("confirmRestoreData", p => "ok");
		PlayerPrefs.SetString("Score5", Enc("Score5", 100));
		InitScript old = InitScript.Instance;
		Run(Sync.restoreData);
		Host.Step(2);
		Assert.Equal(new[] { "40", "40", "3" }, new[] { old.restoreGems, old.restoreLifes, old.restoreLevel }.Select(t => t.text));
		Assert.True(Scenes.Find("RestorePanel").activeSelf);
		Run(Sync.confirmRestoreData);
		Host.Step(2);
		Assert.Equal(new[] { 1200, 6000, 0, 40 }, new[] { "Score1", "Score2", "Score5", "Gems" }.Select(Num));
		Assert.Equal(new[] { 1, 3 }, new[] { "Level.001.StarsCount", "Level.002.StarsCount" }.Select(k => PlayerPrefs.GetInt(k)));
		Assert.Equal(2, PlayerPrefs.GetInt("newBooster15"));
		// Confirming reloads the scene, so the old InitScript is destroyed and a new one takes its
		// place.
		Assert.True(old == null && InitScript.Instance != null);
		ParseCloud.functions.Clear();
		Run(Sync.restoreData);
		Host.Step(2);
		Assert.Equal("Please Try Again.", InitScript.Instance.loadingText.text);
	}
}

/*
 * Keeps the map scene's shared references and the player's gem and life counts. Awake publishes
 * the instance and loads both counts from PlayerPrefs. SpendGems writes the gem count back and
 * saves it at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace InitScriptName
{
	// The kinds of level goal; LevelTarget's targetSprites follow this order.
	public enum Target { Score, Collect, Clear }

	public class InitScript : MonoBehaviour {

		public static InitScript Instance;
		public static AssemblingNumber Gems = new AssemblingNumber("Gems");
		public static AssemblingNumber Lifes = new AssemblingNumber("Lifes");

		// The goal of each level, by the level's number.
		public Target[] targets;
		public EquipmentScript equipmentScript;
		public Text restoreGems, restoreLevel, restoreLifes;
		public Text loadingText;
		public GameObject loadingSS;
		public AdsScript adsScript;

		void Awake()
		{
			// Set in Awake, so a script that reads Instance before this object wakes sees null or
			// an older instance.
			Instance = this;
			reloadLifeAndGems();
		}

		public void reloadLifeAndGems()
		{
			// An empty string is the default when no value was ever saved under the prefix.
			Gems.encValue = PlayerPrefs.GetString(Gems.prefix, string.Empty);
			Lifes.encValue = PlayerPrefs.GetString(Lifes.prefix, string.Empty);
		}

		public void SpendGems(int count)
		{
			Gems.Value -= count;
			// Storing encValue right after the change keeps PlayerPrefs in step with Value;
			// without it, the next reloadLifeAndGems would bring back the old count.
			PlayerPrefs.SetString(Gems.prefix, Gems.encValue);
			PlayerPrefs.Save();
		}

		public void GetMessages()
		{
			Synchronizer.Instance.showLoading("You have " + Gems.Value + " gems now.", 1, 1.5f);
		}
	}
}

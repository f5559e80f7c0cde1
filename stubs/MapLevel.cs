// Stand-in of the level map plug-in's level marker.
using UnityEngine;

namespace Assets.Plugins.SmartLevelsMap.Scripts
{
	public class MapLevel : MonoBehaviour
	{
		public int Number;
	}
}

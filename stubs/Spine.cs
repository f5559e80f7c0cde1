// Stand-in of the Spine skeletal animation runtime: a skeleton with named skins; nothing is animated
// or drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class Skin
	{
		public readonly string name;
		public Skin(string name) { this.name = name; }
	}

	public class SkeletonData
	{
		public readonly List<Skin> skins = new List<Skin>();
		public Skin FindSkin(string skinName) { return skins.Find(s => s.name == skinName); }
	}

	public class Skeleton
	{
		public readonly SkeletonData data;
		public Skin Skin { get; private set; }
		public Skeleton(SkeletonData data) { this.data = data; }
		public void SetSkin(Skin newSkin) { Skin = newSkin; }
	}
}

public class SkeletonAnimation : MonoBehaviour
{
	public Spine.Skeleton skeleton;
	/// <summary>Advances and poses the skeleton; there is no animation to play here.</summary>
	public void Update() { }
}

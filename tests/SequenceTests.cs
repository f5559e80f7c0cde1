/*
 * Tests of the sequence player and its helpers. One sequence sets, tweens and calls members of a
 * Probe over game time. Others cover the sorted member popup, a look-at turn, a text colour set
 * through the renderer, and a map header read by XmlSerializer.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

public class SequenceTests : GameTest
{
	/// <summary>
	/// Builds an element aimed at the Probe on target's first slot, with the member kind and
	/// argument given.
	/// </summary>
	static SequenceElement Element(GameObject target, string member, ReflectionTargetType type, PolyTypeObject arg)
	{
		SequenceElement e = new SequenceElement { componentTarget = "Probe", reflTarget = member, reflTargetType = type, argTarget = arg };
		e.goTargets[0] = target;
		return e;
	}

	/// <summary>
	/// Absolute dot product of two unit quaternions, which is 1 for the same rotation whatever the
	/// sign.
	/// </summary>
	static float Dot(Quaternion a, Quaternion b) { return System.Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w); }

	[Fact]
	public void SequenceSetsTweensAndCallsInGameTime()
	{
		GameObject go = new GameObject("Target");
		Probe probe = go.AddComponent<Probe>();
		SequencePlayer player = go.AddComponent<SequencePlayer>();
		player.playAtStart = false;
		// The tween moves field from 0 to 10 over one second, and the next element waits for it,
		// so field is 5 at half a second.
		SequenceElement tween = Element(go, "field", ReflectionTargetType.Field, 10f);
		tween.tween = true;
		tween.startArgTarget = 0f;
		tween.waitDuration = true;
		tween.duration = 1;
		// This call waits 0.5 seconds after the tween ends, so it fires 30 frames later, together
		// with the Restart call after it. The plain Ping before it runs at once.
		SequenceElement number = Element(go, "Ping", ReflectionTargetType.Method, 3);
		number.waitDelay = true;
		number.delay = 0.5f;
		player.sequenceArray = new[] { new Sequence { elementArray = new[] {
			Element(go, "Prop", ReflectionTargetType.Property, new Color(1, 0, 0)), tween,
			Element(go, "Ping", ReflectionTargetType.Method, new PolyTypeObject()), number,
			Element(go, "Ping", ReflectionTargetType.Method, new PolyTypeObject.PolyEnum(typeof(MenuMode), "Restart")) } } };
		Run(player.Play);
		Assert.Equal(new Color(1, 0, 0), probe.Prop);
		Seconds(0.5f);
		Assert.Equal(5f, probe.field, 3);
		Seconds(0.5f);
		Assert.Equal(10f, probe.field);
		Assert.Equal(new object[] { "ping" }, probe.calls);
		Host.Step(29);
		Assert.Single(probe.calls);
		Host.Step(1);
		Assert.Equal(new object[] { "ping", 3, MenuMode.Restart }, probe.calls);
		// Only the target remains live, so the player leaves no helper objects behind.
		Assert.Single(Host.Live());
		// An element whose value does not fit its member fails, and the sequence can play again.
		SequenceElement wrong = Element(go, "field", ReflectionTargetType.Field, "text");
		player.sequenceArray[0].elementArray = new[] { wrong };
		Run(player.Play);
		wrong.argTarget = 2f;
		Run(player.Play);
		Assert.Equal(2f, probe.field);
	}

	[Fact]
	public void PopupContentSortsByKeyAndKeepsTheSelection()
	{
		PopupContent content = new PopupContent();
		content.Add(new PopupLine("Probe", ReflectionTargetType.Method, "Ping", typeof(int)));
		content.Add(new PopupLine("Probe", ReflectionTargetType.Field, "field", typeof(float)));
		content.Add(new PopupLine("Probe", ReflectionTargetType.Property, "Prop", typeof(Color)));
		content.selection = 1;
		// Building the array puts a .Nothing line first and sorts the rest by key. The selection
		// moves with its line, so index 1, the int Ping, becomes 2.
		GUIContent[] shown = content.BuildPopupContentArray(content.GetPopupLine().key);
		Assert.Equal(new[] { ".Nothing", "Probe/Fields/Single field", "Probe/Methods/Ping (Int32)", "Probe/Properties/Color Prop" }, shown.Select(c => c.text));
		Assert.Equal(2, content.selection);
		Assert.Equal(typeof(int), content.GetPopupLine().targetType);
		// A selection past the last index gives the .Nothing line.
		content.selection = 4;
		Assert.Equal(".Nothing", content.GetPopupLine().key);
	}

	[Fact]
	public void LookAtTurnsTowardTheTargetOverFrames()
	{
		LookAt look = new GameObject("Eye").AddComponent<LookAt>();
		look.lookAtTarget = new GameObject("Target").transform;
		look.lookAtTarget.position = new Vector3(10, 0, 0);
		// Each frame turns closer: the match grows after one frame and, after sixty more, is
		// within 0.0001 of facing the target.
		Quaternion goal = Quaternion.LookRotation(new Vector3(10, 0, 0));
		float start = Dot(look.transform.rotation, goal);
		Host.Step(1);
		float first = Dot(look.transform.rotation, goal);
		Host.Step(60);
		Assert.True(start < first && first < Dot(look.transform.rotation, goal));
		Assert.True(Dot(look.transform.rotation, goal) > 0.9999f);
	}

	[Fact]
	public void SetTextColorGoesThroughTheRenderersMaterial()
	{
		SetTextColor text = new GameObject("Label").AddComponent<SetTextColor>();
		text.color = new Color(0, 1, 0);
		// The colour set on the component is written into the renderer's material and reads back
		// unchanged.
		Assert.Equal(new Color(0, 1, 0), text.GetComponent<Renderer>().material.color);
		Assert.Equal(new Color(0, 1, 0), text.color);
	}

	[Fact]
	public void MapHeaderIsReadFromXmlAttributes()
	{
		// The header fields are strings read from XML attributes, so numbers stay as written.
		map m = (map)new XmlSerializer(typeof(map)).Deserialize(new StringReader("<map version=\"1.0\" orientation=\"orthogonal\" width=\"20\" height=\"15\" tilewidth=\"32\" tileheight=\"16\"/>"));
		Assert.Equal(new[] { "1.0", "orthogonal", "20", "15", "32", "16" }, new[] { m.version, m.orientation, m.width, m.height, m.tilewidth, m.tileheight });
	}
}

/*
 * Unit tests of encrypted save numbers, the encryption helpers, interpolation by value kind and
 * overload choice in sequence elements. They call the classes directly, without loading a scene.
 */
using System;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
	[Fact]
	public void AssemblingNumberDecodesEachStoredForm()
	{
		// A value saved with its own key's prefix decodes cleanly. Encrypted text without a prefix
		// still decodes, and addPrefix rewrites it into the keyed form.
		AssemblingNumber n = new AssemblingNumber("Gems");
		n.encValue = Enc("Gems", 7);
		Assert.Equal(new object[] { 7, true, true, false }, new object[] { n.Value, n.hasPrefix(), n.checkPrefix(), n.reSave });
		n.encValue = Encryption.Encrypt("8");
		Assert.Equal(8, n.Value);
		Assert.False(n.hasPrefix());
		n.addPrefix();
		Assert.True(n.hasPrefix());
		Assert.Equal(Enc("Gems", 8), n.encValue);
		// With another key's prefix, Value still decodes 9, but checkPrefix fails, after which
		// Value is 0 and reSave is set. Text that does not decrypt does the same, while an empty
		// string gives 0 without a resave.
		n.encValue = Enc("Lifes", 9);
		Assert.Equal(9, n.Value);
		Assert.False(n.checkPrefix());
		Assert.Equal(new object[] { 0, true }, new object[] { n.Value, n.reSave });
		n.encValue = "not encrypted";
		Assert.Equal(new object[] { 0, true }, new object[] { n.Value, n.reSave });
		n.encValue = string.Empty;
		Assert.Equal(new object[] { 0, true, false }, new object[] { n.Value, n.hasPrefix(), n.reSave });
	}

	[Fact]
	public void EncryptionIsDeterministicAndDecryptThrowsOnForeignText()
	{
		// Encrypt has no random part, so equal texts give equal output. A changed first character,
		// foreign text or short text makes Decrypt throw rather than return a value.
		Assert.Equal(Encryption.Encrypt("skin2abc"), Encryption.Encrypt("skin2abc"));
		Assert.Equal("skin2abc", Encryption.Decrypt(Encryption.Encrypt("skin2abc")));
		string altered = "A" + Encryption.Encrypt("skin2abc").Substring(1);
		Assert.ThrowsAny<Exception>(() => Encryption.Decrypt(altered));
		Assert.ThrowsAny<Exception>(() => Encryption.Decrypt("foreign"));
		Assert.ThrowsAny<Exception>(() => Encryption.Decrypt("AAAA"));
		// SHA256 gives the lowercase hex digest; this is the well-known digest of hello.
		Assert.Equal("2cf24dba5fb0a30e26e83b2ac5b9e29e1b161e5c1fa7425e73043362938b9824", Encryption.SHA256("hello"));
	}

	[Fact]
	public void PolyTypeLerpForEachKind()
	{
		// Integer results are rounded: 0.26 of the way from 0 to 10 is 2.6, which becomes 3.
		Assert.Equal(3, PolyTypeObject.Lerp(0, 10, 0.26f, PolyTypeObject.PolyType.Integer));
		Assert.Equal(2.5f, PolyTypeObject.Lerp(0f, 5f, 0.5f, PolyTypeObject.PolyType.Float));
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), PolyTypeObject.Lerp(new Color(0, 0, 0), Color.white, 0.5f, PolyTypeObject.PolyType.Color));
		Assert.Equal(new Vector2(1, 2), PolyTypeObject.Lerp(Vector2.zero, new Vector2(2, 4), 0.5f, PolyTypeObject.PolyType.Vec2));
		Assert.Equal(new Vector3(1, 2, 3), PolyTypeObject.Lerp(Vector3.zero, new Vector3(2, 4, 6), 0.5f, PolyTypeObject.PolyType.Vec3));
		Assert.Equal(new Vector4(1, 1, 1, 1), PolyTypeObject.Lerp(Vector4.zero, new Vector4(2, 2, 2, 2), 0.5f, PolyTypeObject.PolyType.Vec4));
		// Kinds that cannot be blended switch from start to end at t = 0.5, so 0.4 still gives a.
		// A null end, or the None kind, gives null.
		foreach (PolyTypeObject.PolyType stepped in new[] { PolyTypeObject.PolyType.String, PolyTypeObject.PolyType.Bool, PolyTypeObject.PolyType.Enum, PolyTypeObject.PolyType.Unity })
		{
			Assert.Equal("a", PolyTypeObject.Lerp("a", "b", 0.4f, stepped));
			Assert.Equal("b", PolyTypeObject.Lerp("a", "b", 0.5f, stepped));
		}
		Assert.Null(PolyTypeObject.Lerp(1f, null, 0.5f, PolyTypeObject.PolyType.Float));
		Assert.Null(PolyTypeObject.Lerp(1f, 2f, 0.5f, PolyTypeObject.PolyType.None));
	}

	[Fact]
	public void SequenceElementChoosesTheOverloadByTheArgumentsType()
	{
		GameObject go = new GameObject("Target");
		Probe probe = go.AddComponent<Probe>();
		// A float of 2.5 and the text 3 match no Ping overload, so only the enum and int calls are
		// recorded: MenuMode picks Ping(MenuMode) and 4 picks Ping(int).
		foreach (PolyTypeObject arg in new PolyTypeObject[] { 2.5f, "3", new PolyTypeObject.PolyEnum(typeof(MenuMode), "Play"), 4 })
		{
			SequenceElement e = new SequenceElement { componentTarget = "Probe", reflTarget = "Ping", reflTargetType = ReflectionTargetType.Method, argTarget = arg };
			e.goTargets[0] = go;
			e.Play();
		}
		Assert.Equal(new object[] { MenuMode.Play, 4 }, probe.calls);
	}
}

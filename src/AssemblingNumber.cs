using System;

// A number kept in PlayerPrefs as encrypted text, marked with its key, so that a value copied from
// another key is found out. Older saves hold the number without the mark.
public class AssemblingNumber {

	public string prefix;
	public bool reSave;
	string mark;

	public AssemblingNumber(string key)
	{
		prefix = key;
		mark = key;
	}

	public int Value { get; set; }

	public string encValue
	{
		get { return Encryption.Encrypt(prefix + ":" + Value); }
		set
		{
			clear(false);
			if (string.IsNullOrEmpty(value)) return;
			try
			{
				string text = Encryption.Decrypt(value);
				int colon = text.LastIndexOf(':');
				mark = colon < 0 ? null : text.Substring(0, colon);
				Value = int.Parse(text.Substring(colon + 1));
			}
			catch (Exception)
			{
				clear(true);
			}
		}
	}

	public bool hasPrefix()
	{
		return mark != null;
	}

	public void addPrefix()
	{
		mark = prefix;
	}

	// A value marked with another key was copied there: it counts as tampered and is reset.
	public bool checkPrefix()
	{
		if (mark == prefix) return true;
		clear(true);
		return false;
	}

	void clear(bool resave)
	{
		Value = 0;
		mark = prefix;
		reSave = resave;
	}
}

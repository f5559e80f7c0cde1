using System;

// A number kept in PlayerPrefs as encrypted text, marked with its key, so that a value copied from
// another key is found out. Older saves hold the number without the mark.
public class AssemblingNumber {

	public string prefix;
	public bool reSave;
	int number;
	string mark;

	public AssemblingNumber(string key)
	{
		prefix = key;
		mark = key;
	}

	public int Value
	{
		get { return number; }
		set { number = value; }
	}

	public string encValue
	{
		get { return Encryption.Encrypt(prefix + ":" + number); }
		set
		{
			number = 0;
			mark = prefix;
			reSave = false;
			if (string.IsNullOrEmpty(value)) return;
			try
			{
				string text = Encryption.Decrypt(value);
				int colon = text.LastIndexOf(':');
				mark = colon < 0 ? null : text.Substring(0, colon);
				number = int.Parse(text.Substring(colon + 1));
			}
			catch (Exception)
			{
				number = 0;
				mark = prefix;
				reSave = true;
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
		number = 0;
		mark = prefix;
		reSave = true;
		return false;
	}
}

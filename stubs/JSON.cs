// Replacement of the OnePF JSON helper: a flat object of fields, parsed and written by System.Text.Json.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace OnePF
{
	public class JSON
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		public Dictionary<string, object> fields = new Dictionary<string, object>();

		public object this[string key] { get { return fields[key]; } set { fields[key] = value; } }

		public string serialized
		{
			get { return JsonSerializer.Serialize(fields, options); }
			set
			{
				Dictionary<string, object> parsed = new Dictionary<string, object>();
				using (JsonDocument doc = JsonDocument.Parse(value))
					foreach (JsonProperty p in doc.RootElement.EnumerateObject()) parsed[p.Name] = Plain(p.Value);
				fields = parsed;
			}
		}

		static object Plain(JsonElement e)
		{
			int i;
			switch (e.ValueKind)
			{
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt32(out i) ? (object)i : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Null: return null;
				default: return e.GetRawText();
			}
		}

		public bool ToBoolean(string key) { return Convert.ToBoolean(fields[key]); }
		public int ToInt(string key) { return Convert.ToInt32(fields[key]); }
	}
}

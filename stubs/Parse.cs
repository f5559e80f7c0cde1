// Stand-in of the Parse client and of the game's server behind it. Saved objects are kept in memory
// and queries really filter them; a cloud function runs only if it was defined in ParseCloud.functions
// (nothing is defined by default), else the call fails as a server without that function fails.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseObject
	{
		internal static readonly List<ParseObject> saved = new List<ParseObject>();
		readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public ParseObject(string className) { ClassName = className; }
		public string ClassName { get; private set; }
		public string ObjectId { get; set; }
		public ICollection<string> Keys { get { return data.Keys; } }
		public object this[string key] { get { return data[key]; } set { data[key] = value; } }
		public T Get<T>(string key) { object v = data[key]; return v is T ? (T)v : (T)Convert.ChangeType(v, typeof(T)); }

		public Task SaveAsync()
		{
			lock (saved)
			{
				if (ObjectId == null) ObjectId = "obj" + (saved.Count + 1);
				if (!saved.Contains(this)) saved.Add(this);
			}
			return Task.CompletedTask;
		}

		public static ParseQuery<ParseObject> GetQuery(string className) { return new ParseQuery<ParseObject>(o => o.ClassName == className); }
	}

	public class ParseQuery<T> where T : ParseObject
	{
		readonly Func<T, bool> match;
		internal ParseQuery(Func<T, bool> match) { this.match = match; }

		public ParseQuery<T> WhereEqualTo(string key, object value) { return new ParseQuery<T>(o => match(o) && o.Keys.Contains(key) && Equals(o[key], value)); }
		public ParseQuery<T> Or(IEnumerable<ParseQuery<T>> queries) { List<ParseQuery<T>> all = queries.ToList(); return new ParseQuery<T>(o => match(o) || all.Any(q => q.match(o))); }
		public Task<IEnumerable<T>> FindAsync() { lock (ParseObject.saved) return Task.FromResult<IEnumerable<T>>(ParseObject.saved.OfType<T>().Where(match).ToList()); }
	}

	public static class ParseCloud
	{
		/// <summary>The server's cloud functions by name: each takes the call's parameters and gives its answer.</summary>
		public static readonly Dictionary<string, Func<IDictionary<string, object>, object>> functions = new Dictionary<string, Func<IDictionary<string, object>, object>>();
		/// <summary>Every call made, in order: the function's name and its parameters.</summary>
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> calls = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			calls.Add(new KeyValuePair<string, IDictionary<string, object>>(name, parameters));
			Func<IDictionary<string, object>, object> function;
			try
			{
				if (!functions.TryGetValue(name, out function)) throw new InvalidOperationException("Invalid function: " + name);
				return Task.FromResult((T)function(parameters));
			}
			catch (Exception e) { return Task.FromException<T>(e); }
		}

		internal static void Reset()
		{
			functions.Clear();
			calls.Clear();
			ParseAnalytics.events.Clear();
			lock (ParseObject.saved) ParseObject.saved.Clear();
		}
	}

	public static class ParseAnalytics
	{
		/// <summary>Every event tracked: its name and dimensions (none for an app opening).</summary>
		public static readonly List<KeyValuePair<string, IDictionary<string, string>>> events = new List<KeyValuePair<string, IDictionary<string, string>>>();

		public static Task TrackAppOpenedAsync() { return TrackEventAsync("AppOpened", null); }
		public static Task TrackEventAsync(string name, IDictionary<string, string> dimensions)
		{
			events.Add(new KeyValuePair<string, IDictionary<string, string>>(name, dimensions));
			return Task.CompletedTask;
		}
	}
}

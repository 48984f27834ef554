// Stand-in for the Clan of the Cloud SDK and server: Bundle (a JSON value) and the result types built on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace CotcSdk
{
	public class Bundle
	{
		public enum DataType
		{
			None, Boolean, Integer, Double, String, Array, Object
		}

		DataType type;
		object value;
		Dictionary<string, Bundle> dict;
		List<Bundle> list;

		public DataType Type
		{
			get { return type; }
		}

		public Bundle(bool v)
		{
			type = DataType.Boolean;
			value = v;
		}

		public Bundle(long v)
		{
			type = DataType.Integer;
			value = v;
		}

		public Bundle(double v)
		{
			type = DataType.Double;
			value = v;
		}

		public Bundle(string v)
		{
			type = v == null ? DataType.None : DataType.String;
			value = v;
		}

		Bundle(DataType t)
		{
			type = t;
			if (t == DataType.Object)
			{
				dict = new Dictionary<string, Bundle>();
			}
			if (t == DataType.Array)
			{
				list = new List<Bundle>();
			}
		}

		// Deep copy of another bundle, for the types derived from Bundle.
		protected Bundle(Bundle source)
		{
			Bundle c = FromJson(source.ToJson());
			type = c.type;
			value = c.value;
			dict = c.dict;
			list = c.list;
		}

		public static Bundle CreateObject()
		{
			return new Bundle(DataType.Object);
		}

		internal static Bundle CreateArray()
		{
			return new Bundle(DataType.Array);
		}

		// A missing key, or a key of something that is not an object, reads as an empty bundle.
		public Bundle this[string key]
		{
			get
			{
				Bundle b;
				if (dict != null && dict.TryGetValue(key, out b))
				{
					return b;
				}
				return new Bundle(DataType.None);
			}
			set
			{
				if (type == DataType.None)
				{
					type = DataType.Object;
					dict = new Dictionary<string, Bundle>();
				}
				if (dict == null)
				{
					throw new InvalidOperationException("Bundle of type " + type + " has no keys");
				}
				dict[key] = value ?? new Bundle(DataType.None);
			}
		}

		public bool Has(string key)
		{
			return dict != null && dict.ContainsKey(key);
		}

		public string GetString(string key, string defaultValue = null)
		{
			return Has(key) && dict[key].type != DataType.None ? (string)dict[key] : defaultValue;
		}

		public bool GetBool(string key, bool defaultValue = false)
		{
			return Has(key) && dict[key].type != DataType.None ? (bool)dict[key] : defaultValue;
		}

		public List<Bundle> AsArray()
		{
			if (list == null)
			{
				throw new InvalidCastException("Bundle of type " + type + " is not an array");
			}
			return list;
		}

		internal IEnumerable<string> Keys
		{
			get { return dict != null ? new List<string>(dict.Keys) : new List<string>(); }
		}

		// The object under key, made when missing.
		internal Bundle Obj(string key)
		{
			if (!Has(key) || dict[key].type != DataType.Object)
			{
				this[key] = CreateObject();
			}
			return dict[key];
		}

		// The array under key, made when missing.
		internal List<Bundle> Arr(string key)
		{
			if (!Has(key) || dict[key].type != DataType.Array)
			{
				this[key] = CreateArray();
			}
			return dict[key].list;
		}

		internal Bundle Clone()
		{
			return FromJson(ToJson());
		}

		public static implicit operator Bundle(bool v)
		{
			return new Bundle(v);
		}

		public static implicit operator Bundle(long v)
		{
			return new Bundle(v);
		}

		public static implicit operator Bundle(string v)
		{
			return new Bundle(v);
		}

		public static implicit operator string(Bundle b)
		{
			if (b == null || b.type == DataType.None)
			{
				return null;
			}
			switch (b.type)
			{
				case DataType.String: return (string)b.value;
				case DataType.Boolean: return (bool)b.value ? "true" : "false";
				case DataType.Integer: return ((long)b.value).ToString(CultureInfo.InvariantCulture);
				case DataType.Double: return ((double)b.value).ToString(CultureInfo.InvariantCulture);
				default: return b.ToJson();
			}
		}

		public static implicit operator double(Bundle b)
		{
			if (b == null)
			{
				return 0;
			}
			switch (b.type)
			{
				case DataType.Boolean: return (bool)b.value ? 1 : 0;
				case DataType.Integer: return (long)b.value;
				case DataType.Double: return (double)b.value;
				case DataType.String:
					double d;
					return double.TryParse((string)b.value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
				default: return 0;
			}
		}

		public static implicit operator long(Bundle b)
		{
			if (b != null && b.type == DataType.Integer)
			{
				return (long)b.value;
			}
			return (long)(double)b;
		}

		public static implicit operator bool(Bundle b)
		{
			if (b != null && b.type == DataType.String)
			{
				return string.Equals((string)b.value, "true", StringComparison.OrdinalIgnoreCase);
			}
			return b != null && b.type == DataType.Boolean ? (bool)b.value : (double)b != 0;
		}

		public static Bundle FromJson(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				return From(doc.RootElement);
			}
		}

		static Bundle From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Bundle o = CreateObject();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						o.dict[p.Name] = From(p.Value);
					}
					return o;
				case JsonValueKind.Array:
					Bundle a = CreateArray();
					foreach (JsonElement item in e.EnumerateArray())
					{
						a.list.Add(From(item));
					}
					return a;
				case JsonValueKind.String: return new Bundle(e.GetString());
				case JsonValueKind.Number:
					long l;
					return e.TryGetInt64(out l) ? new Bundle(l) : new Bundle(e.GetDouble());
				case JsonValueKind.True: return new Bundle(true);
				case JsonValueKind.False: return new Bundle(false);
				default: return new Bundle(DataType.None);
			}
		}

		public string ToJson()
		{
			return ToJson(false);
		}

		internal string ToJson(bool indented)
		{
			using (var stream = new MemoryStream())
			{
				using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = indented }))
				{
					Write(w);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		void Write(Utf8JsonWriter w)
		{
			switch (type)
			{
				case DataType.Object:
					w.WriteStartObject();
					foreach (var kv in dict)
					{
						w.WritePropertyName(kv.Key);
						kv.Value.Write(w);
					}
					w.WriteEndObject();
					break;
				case DataType.Array:
					w.WriteStartArray();
					foreach (Bundle b in list)
					{
						b.Write(w);
					}
					w.WriteEndArray();
					break;
				case DataType.String: w.WriteStringValue((string)value); break;
				case DataType.Boolean: w.WriteBooleanValue((bool)value); break;
				case DataType.Integer: w.WriteNumberValue((long)value); break;
				case DataType.Double: w.WriteNumberValue((double)value); break;
				default: w.WriteNullValue(); break;
			}
		}
	}

	// The answer of a request that only reports success, with the server's data.
	public class Done
	{
		readonly Bundle data;

		public Done(Bundle data)
		{
			this.data = data ?? Bundle.CreateObject();
		}

		public bool Successful
		{
			get { return data.GetBool("done", true); }
		}

		public Bundle AsBundle()
		{
			return data;
		}

		public string ToJson()
		{
			return data.ToJson();
		}
	}

	// A copy of a gamer's profile (displayName, lang, avatar, ...).
	public class GamerProfile : Bundle
	{
		internal GamerProfile(Bundle profile) : base(profile)
		{
		}
	}

	// Another gamer as the server shows him: { "gamer_id": ..., "profile": { ... } }.
	public class GamerInfo : Bundle
	{
		internal GamerInfo(Bundle info) : base(info)
		{
		}

		public string GamerId
		{
			get { return this["gamer_id"]; }
		}
	}

	public class NonpagedList<T> : List<T>
	{
		internal NonpagedList(IEnumerable<T> items) : base(items)
		{
		}
	}
}

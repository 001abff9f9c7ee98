// Stand-in for the GameSparks SDK's GSData: the SDK's key/value data object, kept here as a JSON
// object (Newtonsoft JObject). What is added can be read back, nested objects and lists included,
// and JSON gives the object as a JSON string.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	public class GSData
	{
		internal readonly JObject mData;

		public GSData() : this(new JObject())
		{
		}

		public GSData(IDictionary<string, object> data) : this(data == null ? new JObject() : JObject.FromObject(data))
		{
		}

		internal GSData(JObject data)
		{
			mData = data ?? new JObject();
		}

		/// <summary>The object as JSON text.</summary>
		public string JSON
		{
			get { return mData.ToString(Formatting.None); }
		}

		public override string ToString()
		{
			return JSON;
		}

		#region Add

		public GSData AddString(string name, string value)
		{
			mData[name] = value;
			return this;
		}

		public GSData AddNumber(string name, long value)
		{
			mData[name] = value;
			return this;
		}

		public GSData AddNumber(string name, double value)
		{
			mData[name] = value;
			return this;
		}

		public GSData AddBoolean(string name, bool value)
		{
			mData[name] = value;
			return this;
		}

		public GSData AddObject(string name, GSData value)
		{
			mData[name] = value == null ? (JToken)JValue.CreateNull() : value.mData;
			return this;
		}

		public GSData AddStringList(string name, IList<string> value)
		{
			mData[name] = value == null ? (JToken)JValue.CreateNull() : new JArray(value);
			return this;
		}

		#endregion

		#region Get

		JToken Token(string name)
		{
			JToken token;
			if (name == null || !mData.TryGetValue(name, out token) || token.Type == JTokenType.Null)
				return null;
			return token;
		}

		static bool IsNumber(JToken token)
		{
			return token != null && (token.Type == JTokenType.Integer || token.Type == JTokenType.Float);
		}

		public string GetString(string name)
		{
			JToken token = Token(name);
			return token != null && token.Type == JTokenType.String ? (string)token : null;
		}

		public long? GetLong(string name)
		{
			JToken token = Token(name);
			if (!IsNumber(token))
				return null;
			return token.Type == JTokenType.Integer ? (long)token : (long)(double)token;
		}

		public long? GetNumber(string name)
		{
			return GetLong(name);
		}

		public int? GetInt(string name)
		{
			long? value = GetLong(name);
			return value.HasValue ? (int?)(int)value.Value : null;
		}

		public bool? GetBoolean(string name)
		{
			JToken token = Token(name);
			return token != null && token.Type == JTokenType.Boolean ? (bool?)(bool)token : null;
		}

		public GSData GetGSData(string name)
		{
			JObject obj = Token(name) as JObject;
			return obj == null ? null : new GSData(obj);
		}

		public List<GSData> GetGSDataList(string name)
		{
			JArray array = Token(name) as JArray;
			if (array == null)
				return null;
			List<GSData> list = new List<GSData>();
			foreach (JToken item in array)
			{
				JObject obj = item as JObject;
				if (obj != null)
					list.Add(new GSData(obj));
			}
			return list;
		}

		public List<GSData> GetObjectList(string name)
		{
			return GetGSDataList(name);
		}

		public List<int> GetIntList(string name)
		{
			JArray array = Token(name) as JArray;
			if (array == null)
				return null;
			List<int> list = new List<int>();
			foreach (JToken item in array)
			{
				if (IsNumber(item))
					list.Add(item.Type == JTokenType.Integer ? (int)(long)item : (int)(double)item);
			}
			return list;
		}

		public List<string> GetStringList(string name)
		{
			JArray array = Token(name) as JArray;
			if (array == null)
				return null;
			List<string> list = new List<string>();
			foreach (JToken item in array)
			{
				if (item.Type == JTokenType.String)
					list.Add((string)item);
			}
			return list;
		}

		#endregion

		/// <summary>The object as plain .NET values: strings, long/double, bool, nested dictionaries and lists.</summary>
		internal IDictionary<string, object> ToDictionary()
		{
			return (IDictionary<string, object>)ToPlain(mData);
		}

		static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties())
						dict[property.Name] = ToPlain(property.Value);
					return dict;
				case JTokenType.Array:
					List<object> list = new List<object>();
					foreach (JToken item in (JArray)token)
						list.Add(ToPlain(item));
					return list;
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}

		/// <summary>Reads a JSON object; date-like strings stay strings.</summary>
		internal static JObject ParseObject(string json)
		{
			using (JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(json)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				return JObject.Load(reader);
			}
		}
	}
}

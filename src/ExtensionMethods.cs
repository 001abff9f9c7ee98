using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelneRa;

/// <summary>
/// JSON in and out of the game's objects (Newtonsoft.Json). A value read into an `object` slot
/// comes back as a plain value, as the game reads it: an object is a Dictionary&lt;string, object&gt;,
/// an array an object[], a whole number an int (a long when it does not fit), any other number a
/// double.
/// </summary>
public static class ExtensionMethods
{
    class PlainValueConverter : JsonConverter
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(object);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return ToPlainValue(JToken.ReadFrom(reader));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        static object ToPlainValue(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                        dictionary[property.Name] = ToPlainValue(property.Value);
                    return dictionary;

                case JTokenType.Array:
                    JArray array = (JArray)token;
                    object[] values = new object[array.Count];
                    for (int i = 0; i < values.Length; i++)
                        values[i] = ToPlainValue(array[i]);
                    return values;

                case JTokenType.Integer:
                    object number = ((JValue)token).Value;
                    long whole = Convert.ToInt64(number);
                    if (whole >= int.MinValue && whole <= int.MaxValue)
                        return (int)whole;
                    return whole;

                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value);

                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;

                default:
                    return ((JValue)token).Value;
            }
        }
    }

    static readonly JsonSerializerSettings mSettings = new JsonSerializerSettings
    {
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        Converters = new List<JsonConverter> { new PlainValueConverter() }
    };

    public static string ToJson(this object inObject, bool inIndented = false)
    {
        return JsonConvert.SerializeObject(inObject, inIndented ? Formatting.Indented : Formatting.None, mSettings);
    }

    public static T FromJson<T>(this string inJson)
    {
        return JsonConvert.DeserializeObject<T>(inJson, mSettings);
    }

    public static void ShuffleList<T>(this List<T> inList)
    {
        Utilities.ShuffleList(inList);
    }

    /// <summary>
    /// The player's currency that a store currency type adds to or takes from; real money and gifts have none.
    /// </summary>
    public static CurrencyType GetUserDataCurrencyTypeFor(this StorePurchaseCurrencyType inType)
    {
        switch (inType)
        {
            case StorePurchaseCurrencyType.SoftCurrency: return CurrencyType.SoftCurrency;
            case StorePurchaseCurrencyType.HardCurrency: return CurrencyType.HardCurrency;
            case StorePurchaseCurrencyType.Energy: return CurrencyType.Energy;
            case StorePurchaseCurrencyType.Ads: return CurrencyType.Ads;
            default: return CurrencyType.None;
        }
    }
}

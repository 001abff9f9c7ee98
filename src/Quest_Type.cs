/*
 * Quest kinds, which Json.NET reads and writes by name, such as "SHOOT" rather than 1, through
 * StringEnumConverter.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine.Serialization;

/// <summary>
/// Quest  Type
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum Quest_Type
{
    NONE,
    SHOOT,
    TIMER
}

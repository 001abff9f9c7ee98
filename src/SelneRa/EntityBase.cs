/*
 * Defines a base behaviour with keyed property accessors that, unless a subclass overrides them,
 * return the supplied default and ignore writes. Name and UserID read and write through those
 * accessors under fixed keys. The public FCALL methods hand incoming property and room-property
 * dictionaries to protected hooks that subclasses override.
 */
using System.Collections.Generic;
using UnityEngine;

#region PROP_KEYS

#endregion

namespace SelneRa
{
public class EntityBase : BaseBehaviour
{
	#region Unity

	#endregion

	#region Implementation

    public const string NameKey = "Name";

    public const string UserIdKey = "ID";

    public string UserID
    {
        get
        {
            return GetProperty<string>(UserIdKey);
        }

        set
        {
            SetProperty(UserIdKey,value);
        }
    }

	public T GetProperty<T> (string key)
	{
		// The fallback is default(T), so an absent key gives null for strings and 0 for ints.
		return GetProperty<T> (key, default(T));
	}

	virtual public int ID { 
		get;
		protected set;
	}

	virtual public string Name { 
		get
		{
			return GetProperty<string>(NameKey);
		}
		set
		{
			SetProperty(NameKey, value);
        }
		
	}

	virtual public T GetProperty<T> (string key, T defaultValue)
	{
		return defaultValue;
	}

	virtual public void SetProperty (string key, object value)
	{

	}

	virtual public void SetProperty (Dictionary<string, object> properties)
	{
		
	}

	virtual protected void OnPropertiesUpdated (Dictionary<string, object> properties)
	{

	}

	virtual protected void OnRoomPropertiesUpdated (Dictionary<string, object> properties)
	{
		
	}
		


	virtual public void Init ()
	{

		#region GENDR

		#endregion
	}

	virtual public void Reset ()
	{
	}

	virtual public void StartPlaying()
	{

	}

	virtual protected void Update ()
	{
		
	}

	/// <summary>
	/// Public entry point that only relays to the overridable hook, so subclasses can react to
	/// updates while the hooks stay protected.
	/// </summary>
	public void FCALLPropertyUpdated (Dictionary<string, object> updatedproperties)
	{
		OnPropertiesUpdated (updatedproperties);
	}

	public void FCALLRoomPropertyUpdated (Dictionary<string, object> updatedproperties)
	{
		OnRoomPropertiesUpdated (updatedproperties);
	}

	#endregion
}
}

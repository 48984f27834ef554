/*
 * Persistent float, int and string settings that follow the boolean pattern. Each class keeps its
 * own static name-keyed dictionary. GetValue loads from PlayerPrefs on its first call, or writes
 * the default when the key is missing, and SetValue updates the cache and PlayerPrefs together.
 * Floats are stored as strings. UserDatas is a MonoBehaviour whose init does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
public class FloatUserData{
	static private Dictionary<string,FloatUserData> floatUserDataDict;
	private float defaultValue;
	private float currentValue;
	private bool valueLoaded = false;
	private string name;

	public FloatUserData(string name, float defaultValue)
	{
		this.name = name;
		this.defaultValue = defaultValue;

		if(floatUserDataDict == null)
		{
			floatUserDataDict = new Dictionary<string,FloatUserData>();
		}
		floatUserDataDict[name] = this;
	}
	
	/// <summary>
	/// Returns null for an unknown name, while the int and string versions throw instead.
	/// </summary>
	static public FloatUserData FindByName(string name)
	{
		if(floatUserDataDict.ContainsKey(name))
		{
			return floatUserDataDict[name];
		}
		return null;
	}

	/// <summary>
	/// Adds an entry only when the name is absent, so an existing entry keeps its default. Like the
	/// other types, it needs the dictionary to exist already.
	/// </summary>
	static public void RegisterData(string name, float defaultValue)
	{
		if(!floatUserDataDict.ContainsKey(name))
		{
			FloatUserData newData = new FloatUserData(name,defaultValue);
			floatUserDataDict[name] = newData;
		}
	}
	public void Register()
	{
		if(floatUserDataDict == null)
		{
			floatUserDataDict = new Dictionary<string,FloatUserData>();
		}
		floatUserDataDict[name] = this;
	}
	public float GetValue()
	{
		if(!valueLoaded)
		{
			if(!PlayerPrefs.HasKey(name))
			{
				// float.ToString and float.Parse both use the current culture, so the same culture
				// must be active when the value is saved and when it is read.
				PlayerPrefs.SetString(name,defaultValue.ToString());
				currentValue = defaultValue;
			}
			else
			{

				// Parse throws FormatException if the stored string is not a number.
				currentValue = float.Parse(PlayerPrefs.GetString(name,defaultValue.ToString()));
			}
			valueLoaded = true;
		}
		return currentValue;
	}
	public void SetValue(float v)
	{
		currentValue = v;
		
		PlayerPrefs.SetString(name,v.ToString());
	}
}

public class IntUserData{
	static private Dictionary<string,IntUserData> intUserDataDict;
	private int defaultValue;
	private int currentValue;
	private bool valueLoaded = false;
	private string name;

	public IntUserData(string name, int defaultValue)
	{
		this.name = name;
		this.defaultValue = defaultValue;
		
		if(intUserDataDict == null)
		{
			intUserDataDict = new Dictionary<string,IntUserData>();
		}
		intUserDataDict[name] = this;
	}
	
	static public IntUserData FindByName(string name)
	{
		return intUserDataDict[name];
	}
	static public void RegisterData(string name, int defaultValue)
	{
		if(!intUserDataDict.ContainsKey(name))
		{
			IntUserData newData = new IntUserData(name,defaultValue);
			intUserDataDict[name] = newData;
		}
	}
	public void Register()
	{
		if(intUserDataDict == null)
		{
			intUserDataDict = new Dictionary<string,IntUserData>();
		}
		intUserDataDict[name] = this;
	}
	
	
	/// <summary>
	/// Loads the value first, so an increment on a value never read still starts from the stored
	/// number. For example, a stored 5 followed by Inc(3) writes 8.
	/// </summary>
	public void Inc(int value)
	{
		int nv = GetValue()+value;
		SetValue(nv);
	}
	public int GetValue()
	{
		if(!valueLoaded)
		{
			if(!PlayerPrefs.HasKey(name))
			{
				PlayerPrefs.SetInt(name,defaultValue);
				currentValue = defaultValue;
			}
			else
			{
				// The default argument cannot apply here, since HasKey has already confirmed the
				// key exists.
				currentValue = PlayerPrefs.GetInt(name,defaultValue);
			}
			valueLoaded = true;
		}
		return currentValue;
	}
	public void SetValue(int v)
	{
		currentValue = v;
		
		PlayerPrefs.SetInt(name,v);
	}
}
public class StringUserData{
	static private Dictionary<string,StringUserData> stringUserDataDict;

	private string defaultValue;
	private string currentValue;
	private bool valueLoaded = false;
	private string name;

	public StringUserData(string name, string defaultValue)
	{
		this.name = name;
		this.defaultValue = defaultValue;
		
		if(stringUserDataDict == null)
		{
			stringUserDataDict = new Dictionary<string,StringUserData>();
		}
		stringUserDataDict[name] = this;
	}
	
	static public StringUserData FindByName(string name)
	{
		// Throws for a name that was never registered.
		return stringUserDataDict[name];
	}
	static public void RegisterData(string name, string defaultValue)
	{
		if(!stringUserDataDict.ContainsKey(name))
		{
			StringUserData newData = new StringUserData(name,defaultValue);
			stringUserDataDict[name] = newData;
		}
	}
	public void Register()
	{
		if(stringUserDataDict == null)
		{
			stringUserDataDict = new Dictionary<string,StringUserData>();
		}
		stringUserDataDict[name] = this;
	}

	public string GetValue()
	{
		if(!valueLoaded)
		{
			if(!PlayerPrefs.HasKey(name))
			{
				PlayerPrefs.SetString(name,defaultValue);
				currentValue = defaultValue;
			}
			else
			{
				currentValue = PlayerPrefs.GetString(name,defaultValue);
			}
			valueLoaded = true;
		}
		return currentValue;
	}
	public void SetValue(string v)
	{
		currentValue = v;
		
		PlayerPrefs.SetString(name,v);
	}
}

public class UserDatas : MonoBehaviour {
	private bool __initialized = false;


	static public void init()
	{

	}
}

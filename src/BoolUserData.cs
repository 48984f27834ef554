/*
 * Keeps one named boolean setting in PlayerPrefs as the int 0 or 1. Each instance is also indexed
 * by name in a static dictionary so it can be found later. GetValue reads the stored value only on
 * its first call, or writes the default if the key is absent, and returns the cached value after
 * that. SetValue updates the cache and PlayerPrefs together.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoolUserData{
	static private Dictionary<string,BoolUserData> boolUserDataDict;
	private bool defaultValue;
	private bool currentValue;
	private bool valueLoaded = false;
	private string name;

	public BoolUserData(string name, bool defaultValue)
	{
		this.name = name;
		this.defaultValue = defaultValue;
		
		if(boolUserDataDict == null)
		{
			boolUserDataDict = new Dictionary<string,BoolUserData>();
		}
		// A later instance with the same name replaces the earlier entry.
		boolUserDataDict[name] = this;
	}

	static public BoolUserData FindByName(string name)
	{
		// Throws when the name was never registered.
		return boolUserDataDict[name];
	}
	static public void RegisterData(string name, bool defaultValue)
	{
		// Needs the dictionary to exist already, and only the constructor or Register creates it.
		if(!boolUserDataDict.ContainsKey(name))
		{
			BoolUserData newData = new BoolUserData(name,defaultValue);
			boolUserDataDict[name] = newData;
		}
	}
	public void Register()
	{
		if(boolUserDataDict == null)
		{
			boolUserDataDict = new Dictionary<string,BoolUserData>();
		}
		boolUserDataDict[name] = this;
	}
	
	
	public bool GetValue()
	{
		if(!valueLoaded)
		{
			if(!PlayerPrefs.HasKey(name))
			{
				int intValue = 0;
				if(defaultValue)
				{
					intValue = 1;
				}
				PlayerPrefs.SetInt(name,intValue);
				currentValue = defaultValue;
			}
			else
			{
				int intDefault = 0;
				if(defaultValue)
				{
					intDefault = 1;
				}
				// Any stored int other than 1 reads as false.
				currentValue = (PlayerPrefs.GetInt(name,intDefault) == 1);
			}
			valueLoaded = true;
		}
		return currentValue;
	}
	public void SetValue(bool b)
	{
		currentValue = b;
		int intValue = 0;
		if(b)
		{
			intValue = 1;
		}
		PlayerPrefs.SetInt(name,intValue);
	}
}

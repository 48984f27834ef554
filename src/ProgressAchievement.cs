/*
 * Keeps a capped, PlayerPrefs-backed counter for one incremental achievement, loaded lazily on the
 * first read or increment.
 */
using UnityEngine;

class ProgressAchievement
{
	private string id;
	private int maxCount;

	private int _currentValue;

	private bool dataLoaded = false;

	public ProgressAchievement (string id, int maxCount)
	{
		this.id = id;
		this.maxCount = maxCount;
	}

	private void LoadData ()
	{
		if (dataLoaded) {
			return;
		}

		_currentValue = PlayerPrefs.GetInt ("progress_" + id, 0);

		dataLoaded = true;
	}
	
	public int currentValue {
		get { 
			LoadData ();
			return _currentValue;
		}
	}

	public void Increment (int value)
	{
		LoadData ();
		// Clamps at maxCount: a counter at 48 of 50 incremented by 5 stores 50, and GetPercent
		// then returns 100.
		_currentValue = Mathf.Min (maxCount, _currentValue + value);
		PlayerPrefs.SetInt ("progress_" + id, _currentValue);
	}

	public float GetPercent ()
	{
		return ((float)currentValue) / maxCount * 100f;
	}

	public string GetID ()
	{
		return id;
	}
}

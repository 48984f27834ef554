using System;

/// <summary>
/// A start-up step run by Initializer one after another: Initialize reports success or failure
/// through its callback, GetName and GetStatus feed the status display.
/// </summary>
public interface IInitializer
{
	void Initialize(Action<bool> success);
	string GetName();
	string GetStatus();
}

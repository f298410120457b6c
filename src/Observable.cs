using System;
using System.Collections.Generic;

/// <summary>
/// Keeps a list of observers and tells each of them an id.
/// </summary>
public abstract class Observable
{
	private List<Action<int>> mObservers = new List<Action<int>>();

	public void AddObserver(Action<int> observer)
	{
		if (!mObservers.Contains(observer))
		{
			mObservers.Add(observer);
		}
	}

	public void RemoveObserver(Action<int> observer)
	{
		mObservers.Remove(observer);
	}

	public void NotifyObservers(int id)
	{
		foreach (Action<int> observer in mObservers.ToArray())
		{
			observer(id);
		}
	}
}

using System;
using System.Collections.Generic;

/// <summary>
/// Game-wide event bus. Any class can raise an event object, and every listener added for that
/// event's type is called with it. It is a plain object, so it lives across scene loads.
/// </summary>
public class EventMessenger
{
	private static EventMessenger _instance;
	/// <summary>
	/// The one messenger, made on first use.
	/// </summary>
	public static EventMessenger Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new EventMessenger();
			}
			return _instance;
		}
	}

	private Dictionary<Type, Delegate> listeners = new Dictionary<Type, Delegate>();

	/// <summary>
	/// Calls listener each time an event of type T is raised.
	/// </summary>
	public void AddListener<T>(Action<T> listener)
	{
		Delegate current;
		listeners.TryGetValue(typeof(T), out current);
		listeners[typeof(T)] = Delegate.Combine(current, listener);
	}

	/// <summary>
	/// Stops calling listener. Removing a listener that was never added does nothing.
	/// </summary>
	public void RemoveListener<T>(Action<T> listener)
	{
		Delegate current;
		if(listeners.TryGetValue(typeof(T), out current))
		{
			current = Delegate.Remove(current, listener);
			if(current == null)
				listeners.Remove(typeof(T));
			else
				listeners[typeof(T)] = current;
		}
	}

	/// <summary>
	/// Sends gameEvent to the listeners of its type. Listeners added or removed by a listener take
	/// effect from the next raise.
	/// </summary>
	public void Raise<T>(T gameEvent)
	{
		Delegate current;
		if(listeners.TryGetValue(typeof(T), out current))
		{
			((Action<T>)current)(gameEvent);
		}
	}
}

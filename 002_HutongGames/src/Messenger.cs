// The maker's messenger: named events with typed listeners (the Callback delegates with 0, 1, 2 or 4 arguments), broadcast to every
// listener of that name. One event name has one signature; adding, removing or broadcasting with another throws.
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps one combined delegate per event name in eventTable. AddListener runs OnListenerAdding to
/// create the entry and check the delegate type, then combines the handler in. RemoveListener
/// checks with OnListenerRemoving, subtracts the handler, and OnListenerRemoved drops the name once
/// no listener is left. Broadcast fetches the list through GetListeners, which gives null for an
/// unknown or emptied name, so a broadcast with no listeners does nothing. All state is static and
/// shared by every caller.
/// </summary>
public static class Messenger
{
	/// <summary>
	/// Event name to its listeners. A name stays in the table while it has listeners; callers test ContainsKey before
	/// removing.
	/// </summary>
	public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

	/// <summary>
	/// Forgets every listener (MessengerHelper calls it when the app tears down).
	/// </summary>
	public static void Cleanup()
	{
		// Names and listeners go together, so any later RemoveListener for a name added before
		// this throws ListenerException.
		eventTable.Clear();
	}

	#region Checks

	/// <summary>
	/// The entry is created as null first so the cast-and-combine in AddListener always finds a
	/// key, and a null entry accepts any type. Types are compared exactly: adding a
	/// Callback&lt;int&gt; to a name holding Callback&lt;string&gt; throws, and the old listeners
	/// stay.
	/// </summary>
	private static void OnListenerAdding(string eventType, Delegate listenerBeingAdded)
	{
		if (!eventTable.ContainsKey(eventType))
		{
			eventTable.Add(eventType, null);
		}

		Delegate d = eventTable[eventType];
		if (d != null && d.GetType() != listenerBeingAdded.GetType())
		{
			throw new ListenerException(string.Format("Attempting to add listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being added has type {2}", eventType, d.GetType().Name, listenerBeingAdded.GetType().Name));
		}
	}

	/// <summary>
	/// Removal is strict: an unknown name, a null entry or a different delegate type throws
	/// ListenerException. A handler of the right type that was never added passes these checks, and
	/// the subtraction leaves the list as it was.
	/// </summary>
	private static void OnListenerRemoving(string eventType, Delegate listenerBeingRemoved)
	{
		if (!eventTable.ContainsKey(eventType))
		{
			throw new ListenerException(string.Format("Attempting to remove listener for type \"{0}\" but Messenger doesn't know about this event type.", eventType));
		}

		Delegate d = eventTable[eventType];
		if (d == null)
		{
			throw new ListenerException(string.Format("Attempting to remove listener with for event type \"{0}\" but current listener is null.", eventType));
		}
		if (d.GetType() != listenerBeingRemoved.GetType())
		{
			throw new ListenerException(string.Format("Attempting to remove listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being removed has type {2}", eventType, d.GetType().Name, listenerBeingRemoved.GetType().Name));
		}
	}

	/// <summary>
	/// Runs after the subtraction: when the last listener is gone the entry is null and the name
	/// leaves the table, so a further removal of that name throws.
	/// </summary>
	private static void OnListenerRemoved(string eventType)
	{
		if (eventTable[eventType] == null)
		{
			eventTable.Remove(eventType);
		}
	}

	/// <summary>
	/// The listeners of an event, or null when nobody listens: a broadcast nobody hears does nothing.
	/// </summary>
	private static T GetListeners<T>(string eventType) where T : class
	{
		Delegate d;
		if (!eventTable.TryGetValue(eventType, out d) || d == null)
		{
			return null;
		}

		// The as cast fails only when the stored type differs from T, e.g. Broadcast<int> on a
		// name whose listeners are Callback<float>, which throws rather than skipping.
		T callback = d as T;
		if (callback == null)
		{
			throw new BroadcastException(string.Format("Broadcasting message \"{0}\" but listeners have a different signature than the broadcaster.", eventType));
		}
		return callback;
	}

	public class BroadcastException : Exception
	{
		public BroadcastException(string msg) : base(msg) { }
	}

	public class ListenerException : Exception
	{
		public ListenerException(string msg) : base(msg) { }
	}

	#endregion

	#region AddListener

	public static void AddListener(string eventType, Callback handler)
	{
		OnListenerAdding(eventType, handler);
		// Combining with a null entry yields the handler itself. Adding the same handler twice
		// lists it twice, so each broadcast calls it twice and one RemoveListener takes out one
		// copy.
		eventTable[eventType] = (Callback)eventTable[eventType] + handler;
	}

	public static void AddListener<T>(string eventType, Callback<T> handler)
	{
		OnListenerAdding(eventType, handler);
		eventTable[eventType] = (Callback<T>)eventTable[eventType] + handler;
	}

	public static void AddListener<T, U>(string eventType, Callback<T, U> handler)
	{
		OnListenerAdding(eventType, handler);
		eventTable[eventType] = (Callback<T, U>)eventTable[eventType] + handler;
	}

	public static void AddListener<T, U, V, W>(string eventType, Callback<T, U, V, W> handler)
	{
		OnListenerAdding(eventType, handler);
		eventTable[eventType] = (Callback<T, U, V, W>)eventTable[eventType] + handler;
	}

	#endregion

	#region RemoveListener

	public static void RemoveListener(string eventType, Callback handler)
	{
		OnListenerRemoving(eventType, handler);
		eventTable[eventType] = (Callback)eventTable[eventType] - handler;
		OnListenerRemoved(eventType);
	}

	public static void RemoveListener<T>(string eventType, Callback<T> handler)
	{
		OnListenerRemoving(eventType, handler);
		eventTable[eventType] = (Callback<T>)eventTable[eventType] - handler;
		OnListenerRemoved(eventType);
	}

	public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler)
	{
		OnListenerRemoving(eventType, handler);
		eventTable[eventType] = (Callback<T, U>)eventTable[eventType] - handler;
		OnListenerRemoved(eventType);
	}

	public static void RemoveListener<T, U, V, W>(string eventType, Callback<T, U, V, W> handler)
	{
		OnListenerRemoving(eventType, handler);
		eventTable[eventType] = (Callback<T, U, V, W>)eventTable[eventType] - handler;
		OnListenerRemoved(eventType);
	}

	#endregion

	#region Broadcast

	public static void Broadcast(string eventType)
	{
		Callback callback = GetListeners<Callback>(eventType);
		if (callback != null)
		{
			// Calls the listeners in the order they were added; an exception from one leaves
			// Broadcast, and the listeners after it are not called.
			callback();
		}
	}

	public static void Broadcast<T>(string eventType, T arg1)
	{
		Callback<T> callback = GetListeners<Callback<T>>(eventType);
		if (callback != null)
		{
			callback(arg1);
		}
	}

	public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
	{
		Callback<T, U> callback = GetListeners<Callback<T, U>>(eventType);
		if (callback != null)
		{
			callback(arg1, arg2);
		}
	}

	public static void Broadcast<T, U, V, W>(string eventType, T arg1, U arg2, V arg3, W arg4)
	{
		Callback<T, U, V, W> callback = GetListeners<Callback<T, U, V, W>>(eventType);
		if (callback != null)
		{
			callback(arg1, arg2, arg3, arg4);
		}
	}

	#endregion
}

/*
 * Reports whether a given callback is already among the handlers combined into a delegate, for
 * example to avoid subscribing the same handler twice. Every overload runs the same scan over the
 * source's invocation list and differs only in the action type it compares against. A match uses
 * delegate equality, so the entry must have the same delegate type, method and target as the
 * action being looked for.
 */
using System;

namespace SVGImporter.Utils
{
	/// <summary>
	/// Utility to simplfy working with delegates
	/// </summary>
	public static class SVGDeleagate
	{
		public static bool IsRegistered(Delegate source, Action compare)
		{
			// A null source means no handler is subscribed, and a null action can never be found,
			// so both give false.
			if (source == null || compare == null)
				return false;

			Delegate[] callbackList = source.GetInvocationList();
			if (callbackList == null || callbackList.Length == 0)
				return false;

			for (int i = 0; i < callbackList.Length; i++)
			{
				// Each entry of the invocation list is a single handler, so a multicast source is
				// checked one subscriber at a time.
				if(callbackList[i].Equals(compare))
				{
					return true;
				}
			}

			return false;
		}

		public static bool IsRegistered<T>(Delegate source, Action<T> compare)
		{
			if (source == null || compare == null)
				return false;

			Delegate[] callbackList = source.GetInvocationList();
			if (callbackList == null || callbackList.Length == 0)
				return false;

			for (int i = 0; i < callbackList.Length; i++)
			{
				if(callbackList[i].Equals(compare))
				{
					return true;
				}
			}

			return false;
		}

		public static bool IsRegistered<T1, T2>(Delegate source, Action<T1, T2> compare)
		{
			if (source == null || compare == null)
				return false;

			Delegate[] callbackList = source.GetInvocationList();
			if (callbackList == null || callbackList.Length == 0)
				return false;

			for (int i = 0; i < callbackList.Length; i++)
			{
				if(callbackList[i].Equals(compare))
				{
					return true;
				}
			}
			
			return false;
		}

		public static bool IsRegistered<T1, T2, T3>(Delegate source, Action<T1, T2, T3> compare)
		{
			if (source == null || compare == null)
				return false;

			Delegate[] callbackList = source.GetInvocationList();
			if (callbackList == null || callbackList.Length == 0)
				return false;

			for (int i = 0; i < callbackList.Length; i++)
			{
				if(callbackList[i].Equals(compare))
				{
					return true;
				}
			}
			
			return false;
		}

		public static bool IsRegistered<T1, T2, T3, T4>(Delegate source, Action<T1, T2, T3, T4> compare)
		{
			if (source == null || compare == null)
				return false;

			Delegate[] callbackList = source.GetInvocationList();
			if (callbackList == null || callbackList.Length == 0)
				return false;

			for (int i = 0; i < callbackList.Length; i++)
			{
				if(callbackList[i].Equals(compare))
				{
					return true;
				}
			}
			
			return false;
		}
	}
}

/*
 * Wraps a native Java messaging class in static calls that send, read and clear message queues,
 * picking the Java method from the SendAction. Each public method first calls isInited, which
 * looks up the Java class and the current Unity activity on first use and reuses them afterwards.
 * If that lookup fails once, _noJavaClass stays set and every later call returns early with no
 * effect or null.
 */
using System;
using UnityEngine;

namespace RENNOVIA.Services.Android
{
	public static class AndroidMessages
	{
        public enum SendAction
        {
			defaults,
			IAPShares,
            IAPShareRequest,
        }

        private static AndroidJavaClass _messageClass;
		private static AndroidJavaObject _unityActivityObject;
		/// <summary>
		/// Only ever set to true in this class, so a failed lookup is never retried.
		/// </summary>
		private static bool _noJavaClass = false;

        public static void SendMessage(SendAction sendAction, string message)
        {
            // A non-empty message is required even for IAPShareRequest, which does not pass it to
            // Java.
            if (string.IsNullOrEmpty(message) || !isInited()) {
                return;
            }

            switch (sendAction) {
                case SendAction.defaults:
                    _messageClass.CallStatic("SendMessage", message, _unityActivityObject);
                    break;
                case SendAction.IAPShares:
                    _messageClass.CallStatic("SendIAPSHARE", message, _unityActivityObject);
                    break;
                case SendAction.IAPShareRequest:
                    _messageClass.CallStatic("SendIAPSHARERequest", _unityActivityObject);
                    break;
            }
        }

		/// <summary>
		/// Returns null when the native class is unavailable, and also for IAPShareRequest, which
		/// has no read case.
		/// </summary>
		public static string[] ReadMessages(SendAction sendAction)
        {
            if (!isInited()) {
                return null;
            }

            switch (sendAction) {
                case SendAction.defaults:
                    return _messageClass.CallStatic<string[]>("GetMessages", _unityActivityObject);
                case SendAction.IAPShares:
                    return _messageClass.CallStatic<string[]>("GetIAPSHARE", _unityActivityObject);
            }
            return null;
        }

		/// <summary>
		/// IAPShareRequest has no clean case and is ignored.
		/// </summary>
		public static void CleanMessages(SendAction sendAction)
        {
            if (!isInited()) {
                return;
            }

            switch (sendAction) {
                case SendAction.defaults:
                    _messageClass.CallStatic("CleanMessages", _unityActivityObject);
                    break;
                case SendAction.IAPShares:
                    _messageClass.CallStatic("CleanIAPSHARE", _unityActivityObject);
                    break;
            }
        }

		public static void CleanAllMessages()
        {
            if (!isInited()) {
                return;
            }
            _messageClass.CallStatic("CleanAll", _unityActivityObject);
        }

		private static bool isInited()
        {
            if (_noJavaClass) {
                return false;
            }
            
            // If either reference is null, both are looked up again.
            if (_messageClass == null || _unityActivityObject == null) {
                try {
                    _messageClass = new AndroidJavaClass("com.mage.messagesevice.messenger");
                    AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    _unityActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                } catch (Exception e) {
                    Debug.Log("AndroidMessages: Can't get android class or activity. " + e.Message);
                    _noJavaClass = true;
                    return false;
                }
                
                // Handles lookups that return null without throwing, in the same way as an
                // exception.
                if (_messageClass == null || _unityActivityObject == null) {
                    Debug.Log("AndroidMessages: Can't get android class or activity.");
                    _noJavaClass = true;
                    return false;
                }
            }
            return true;
        }
	}
}

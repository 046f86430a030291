/*
 * Bridges C# calls to a Java class on Android through Unity's JNI wrappers, so share-info data can
 * be sent, read, requested and cleared by type. Each public method checks its arguments and
 * IsInitialized before calling into Java. IsInitialized looks up the Java class and the current
 * Unity activity on first use and caches both in static fields. Every Java call then passes that
 * activity as its first argument.
 */
using System;
using UnityEngine;


public static class AndroidShareInfoController
{
    private static AndroidJavaClass _controller;
    private static AndroidJavaObject _unityActivityObject;
    /// <summary>
    /// Remembers a failed lookup: once it is set, IsInitialized returns false at once and does not
    /// retry for the rest of the process.
    /// </summary>
    private static bool _noJavaClass;


    public static void SendData(string type, string data)
    {
        if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(type) || IsInitialized() == false)
            return;

        // The trailing null fills the fourth argument of the Java SendData method.
        _controller.CallStatic("SendData", _unityActivityObject, type, data, null);
    }

    public static string[] GetData(string type)
    {
        // Returns null, not an empty array, when the bridge is not initialized or type is empty.
        return IsInitialized() == false || string.IsNullOrEmpty(type) ? null : _controller.CallStatic<string[]>("GetData", _unityActivityObject, type);
    }

    public static void RequestData(string type)
    {
        if (string.IsNullOrEmpty(type) || IsInitialized() == false)
            return;

        _controller.CallStatic("SendRequest", _unityActivityObject, type);
    }

    public static void CleanData(string type)
    {
        if(IsInitialized() == false || string.IsNullOrEmpty(type))
            return;

        _controller.CallStatic("CleanData", _unityActivityObject, type);
    }

    private static bool IsInitialized()
    {
        if (_noJavaClass)
            return false;

        if (_controller != null && _unityActivityObject != null)
            return true;

        try
        {
            _controller = new AndroidJavaClass("com.beldero.services.infoshare.Controller");

            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _unityActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }
        catch(Exception exc)
        {
            Debug.Log("AndroidMessages: Can't get android class or activity. " + exc.Message);
            _noJavaClass = true;
            return false;
        }

        if (_controller != null && _unityActivityObject != null)
            return true;

        Debug.Log("AndroidMessages: Can't get android class or activity.");

        _noJavaClass = true;
        return false;
    }
}

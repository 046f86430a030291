// Stand-in for the device the game runs on (an Android phone, as the shipped settings are): the apps installed on it,
// which the host lists, and the apps started on it. SysUtilsProxy asks it; the maker's Java plug-ins on it are in
// MakerPlugins.cs. A reset gives a new device.
using System.Collections.Generic;
using UnityEngine;

public static class Device
{
    /// <summary>
    /// Package ids of the apps installed on the device; set by the host.
    /// </summary>
    public static readonly HashSet<string> installedApps = new HashSet<string>();

    /// <summary>
    /// The apps started on the device, newest last.
    /// </summary>
    public static readonly List<string> openedApps = new List<string>();

    static Device()
    {
        EngineHost.Resetting += () =>
        {
            installedApps.Clear();
            openedApps.Clear();
        };
    }
}

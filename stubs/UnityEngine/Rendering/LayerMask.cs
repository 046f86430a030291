// Stand-in for UnityEngine.LayerMask: the engine's built-in layer names.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] names = new string[32];

        // Like the project's settings, the names stay across resets of the scene.
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
        }

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }
}

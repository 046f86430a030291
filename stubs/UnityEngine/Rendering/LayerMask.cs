// Stand-in for UnityEngine.LayerMask: the engine's built-in layer names.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] names = new string[32];
        private int m_Mask;

        // Like the project's settings, the names stay across resets of the scene.
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }
}

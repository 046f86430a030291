/*
 * Holds only a serializable name, type and value record; no behaviour.
 */
using UnityEngine;

public class RSProp : MonoBehaviour {
    [System.Serializable]
    public class RSProperties
    {
        public string name = "RSName";
        public string Type;
        public string RSValue;
    }
}

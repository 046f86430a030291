/*
 * Keeps the first instance's GameObject across scene loads, recording it in a static field. Later
 * copies destroy themselves unless the kept object has been renamed "ok".
 */
using UnityEngine;

public class RM_DontDestroyOnLoad : MonoBehaviour {

    public static GameObject checkDuplication = null;
    // Use this for initialization
    void Awake () {
        
        if (checkDuplication == null)
        {
            DontDestroyOnLoad(transform.gameObject);
            checkDuplication = transform.gameObject;
        }
        else
        {
            if (checkDuplication.name != "ok")
                Destroy(transform.gameObject);
        }
    }
}

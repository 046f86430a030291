/*
 * Moves direct children named ChildName. At Start it places them once at the world position
 * Position. When EveryFrame is set, it then places them each frame at the local Position, or at
 * OtherChild's local position one unit lower in z.
 */
using UnityEngine;

public class SetChildPosition : MonoBehaviour {

    [SerializeField]
    string ChildName;

    [SerializeField]
    Vector3 Position;

    GameObject Child;

    [SerializeField]
    bool EveryFrame;

    [SerializeField]
    bool GetPositionOfOtherChild;
    [SerializeField]
    GameObject OtherChild;

    void Start () {
        if (gameObject.transform.childCount > 0)
        {
            foreach (Transform t in gameObject.transform)
            {
                if (t.name == ChildName)
                {
                    // Every direct child with a matching name is moved, not just the first; deeper
                    // descendants are not searched.
                    t.position = Position;
                }
            }
        }
    }

    void Update()
    {
        if (EveryFrame && gameObject.transform.childCount > 0)
        {
            foreach (Transform t in gameObject.transform)
            {
                if (t.name == ChildName)
                {
                    if (GetPositionOfOtherChild && OtherChild != null)
                    {
                        Vector3 temp = OtherChild.transform.localPosition;
                        // OtherChild's local position is copied with z lowered by one, so (2, 3,
                        // 5) becomes (2, 3, 4).
                        t.localPosition = new Vector3(temp.x, temp.y, temp.z - 1);
                    }
                    else
                        t.localPosition = Position;
                }
            }
        }
    }
}

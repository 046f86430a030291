/*
 * Draws an effect object that follows the pointer while the screen is touched. The object is
 * created on the first touching frame, moved each frame after that, and destroyed half a second
 * after all touches end. It is rendered by the camera on this GameObject.
 */
using UnityEngine;
using System.Collections;

public class TouchEffect : MonoBehaviour
{
    public GameObject effectTouch;
    GameObject _touchGO;

    void Update()
    {
        if (Input.touchCount > 0)
        {
            if (_touchGO)
            {
                // The current position of the dragged object relative to the camera.
                Vector3 pos = gameObject.GetComponent<Camera>().ScreenToWorldPoint (Input.mousePosition);
                // z is fixed at 5 so the effect sits at a set depth in front of the camera.
                pos = new Vector3(pos.x, pos.y, 5);
                _touchGO.transform.position = pos;
            }
            else
            {
                CreateTouchGO();
            }
        }
        // The reference is cleared at once, so a new touch during the 0.5 second delay creates a
        // fresh object while the old one is still waiting to be destroyed.
        if (Input.touchCount <= 0 && _touchGO != null)
        {
            StartCoroutine(DestroyTouchGO(_touchGO, 0.5f));
            _touchGO = null;
        }
    }

    void CreateTouchGO()
    {
        // Matching the main camera's size keeps screen-to-world positions the same, and depth + 10
        // draws this camera after it.
        gameObject.GetComponent<Camera>().orthographicSize = Camera.main.orthographicSize;
        gameObject.GetComponent<Camera>().depth = Camera.main.depth + 10;
        // Removes the TransparentFX layer from the main camera's culling mask, so only cameras
        // that still include it draw that layer.
        Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("TransparentFX"));

        // The current position of the dragged object relative to the camera.
        Vector3 pos = gameObject.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
        pos = new Vector3(pos.x, pos.y, 5);

        // The prefab is moved too, so the clone is created at the pointer before its own position
        // is set.
        effectTouch.transform.position = pos;
        _touchGO = Instantiate(effectTouch) as GameObject;
        _touchGO.transform.parent = gameObject.transform;
        _touchGO.transform.position = pos;
        _touchGO.SetActive(true);
    }

    IEnumerator DestroyTouchGO(GameObject go, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Destroy(go);
        go = null;
    }
}

/*
 * Drags the object in x and y by the world-space pointer movement between successive drag frames,
 * leaving z unchanged.
 */
using UnityEngine;

public class TestDrag : MonoBehaviour
{
    private bool _isTouch;
    private Vector3 _prevPos = Vector3.zero;

    // Use this for initialization
    void Start()
    {

    }

    void OnMouseDown()
    {
        // A press while already dragging is ignored, so the reference point is not reset mid-drag.
        if (_isTouch) return;
        _isTouch = true;
        // Storing the press point makes the first drag frame move only by the distance from the
        // press.
        _prevPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

    }

    void OnMouseUp()
    {
        _isTouch = false;
    }

    void OnMouseDrag()
    {
        if (_isTouch == false) return;

        var m_newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // This is a world-space delta added to localPosition, so the object follows the pointer
        // exactly only when its parent has no scale or rotation.
        var m_moveAmount = m_newPos - _prevPos;

        _prevPos = m_newPos;
        var newPos = transform.localPosition;

        newPos.x += m_moveAmount.x;
        newPos.y += m_moveAmount.y;

        transform.localPosition = newPos;
    }

    // Update is called once per frame
    void Update()
    {

    }
}

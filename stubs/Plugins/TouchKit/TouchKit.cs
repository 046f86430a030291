// Stand-in for TouchKit: a hidden component that each frame turns UnityEngine.Input's touches (else the left mouse button as one touch) into TKTouch objects and feeds them to the gesture recognizers added to it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TouchKit : MonoBehaviour
{
    private static TouchKit _instance;
    private readonly List<TKAbstractGestureRecognizer> _recognizers = new List<TKAbstractGestureRecognizer>();
    private readonly Dictionary<int, TKTouch> _touches = new Dictionary<int, TKTouch>();

    internal static float pixelsPerCm { get { return Screen.dpi / 2.54f; } }

    private static TouchKit instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("TouchKit");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TouchKit>();
            }
            return _instance;
        }
    }

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        if (!instance._recognizers.Contains(recognizer)) instance._recognizers.Add(recognizer);
    }

    public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        if (_instance != null) _instance._recognizers.Remove(recognizer);
    }

    /// <summary>Not in the stock kit: switches every recognizer added so far on or off.</summary>
    public static void enabledGestureRecognizers(bool enabled)
    {
        if (_instance != null) foreach (var recognizer in _instance._recognizers) recognizer.enabled = enabled;
    }

    private void Update()
    {
        var live = new List<TKTouch>();
        if (Input.touchCount > 0)
        {
            for (var i = 0; i < Input.touchCount; i++)
            {
                var t = Input.GetTouch(i);
                live.Add(Touch(t.fingerId, t.position, t.phase));
            }
        }
        else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            Vector2 position = Input.mousePosition;
            var phase = Input.GetMouseButtonDown(0) ? TouchPhase.Began : Input.GetMouseButtonUp(0) ? TouchPhase.Ended
                : _touches.TryGetValue(0, out var last) && last.position == position ? TouchPhase.Stationary : TouchPhase.Moved;
            live.Add(Touch(0, position, phase));
        }
        foreach (var recognizer in _recognizers.ToArray()) if (recognizer.enabled) recognizer.recognizeTouches(live);
        foreach (var id in _touches.Keys.ToArray())
            if (!live.Contains(_touches[id]) || _touches[id].phase == TouchPhase.Ended || _touches[id].phase == TouchPhase.Canceled) _touches.Remove(id);
    }

    // One TKTouch per finger for as long as it is down, so recognizers see it move.
    private TKTouch Touch(int fingerId, Vector2 position, TouchPhase phase)
    {
        if (phase == TouchPhase.Began || !_touches.TryGetValue(fingerId, out var touch)) _touches[fingerId] = touch = new TKTouch();
        touch.position = position;
        touch.phase = phase;
        return touch;
    }
}

/// <summary>A finger on the screen as the recognizers see it, in screen pixels.</summary>
public class TKTouch
{
    public Vector2 position;
    public TouchPhase phase;
}

/// <summary>A screen area in pixels (origin bottom left, as Input's positions).</summary>
public struct TKRect
{
    private readonly float x, y, width, height;

    public TKRect(float x, float y, float width, float height)
    {
        this.x = x; this.y = y; this.width = width; this.height = height;
    }

    internal bool contains(Vector2 point) { return point.x >= x && point.x <= x + width && point.y >= y && point.y <= y + height; }
}

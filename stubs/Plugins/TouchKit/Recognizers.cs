// Stand-in for TouchKit's gesture recognizers: a base that tracks touches begun inside its boundary and raises the recognized event as its state becomes Recognized(AndStillRecognizing); the pan (fingers moved together past a distance) and the tap (a short touch that barely moves).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class TKAbstractGestureRecognizer
{
    public bool enabled = true;
    public TKRect? boundaryFrame;
    protected readonly List<TKTouch> _trackingTouches = new List<TKTouch>();
    private TKGestureRecognizerState _state;

    /// <summary>Set to Recognized or RecognizedAndStillRecognizing, it raises gestureRecognizedEvent; it goes back to Possible when the touches are lifted.</summary>
    public TKGestureRecognizerState state
    {
        get { return _state; }
        set
        {
            _state = value;
            if (value == TKGestureRecognizerState.Recognized || value == TKGestureRecognizerState.RecognizedAndStillRecognizing) fireRecognizedEvent();
        }
    }

    /// <summary>The middle of the touches being tracked, in screen pixels.</summary>
    public Vector2 touchLocation()
    {
        if (_trackingTouches.Count == 0) return Vector2.zero;
        var sum = Vector2.zero;
        foreach (var touch in _trackingTouches) sum += touch.position;
        return sum / _trackingTouches.Count;
    }

    internal void recognizeTouches(List<TKTouch> touches)
    {
        // Touches lifted while the recognizer was switched off are forgotten.
        if (_trackingTouches.RemoveAll(t => !touches.Contains(t)) > 0 && _trackingTouches.Count == 0) _state = TKGestureRecognizerState.Possible;

        var began = touches.Where(t => t.phase == TouchPhase.Began && (!boundaryFrame.HasValue || boundaryFrame.Value.contains(t.position))).ToList();
        if (began.Count > 0 && _state != TKGestureRecognizerState.FailedOrEnded && _state != TKGestureRecognizerState.Recognized) touchesBegan(began);
        var moved = touches.Where(t => t.phase == TouchPhase.Moved && _trackingTouches.Contains(t)).ToList();
        if (moved.Count > 0) touchesMoved(moved);
        var ended = touches.Where(t => (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) && _trackingTouches.Contains(t)).ToList();
        if (ended.Count == 0) return;
        touchesEnded(ended);
        _trackingTouches.RemoveAll(ended.Contains);
        if (_trackingTouches.Count == 0) _state = TKGestureRecognizerState.Possible;
    }

    protected abstract void touchesBegan(List<TKTouch> touches);
    protected abstract void touchesMoved(List<TKTouch> touches);
    protected abstract void touchesEnded(List<TKTouch> touches);
    protected abstract void fireRecognizedEvent();
}

public class TKPanRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKPanRecognizer> gestureRecognizedEvent;
    public event Action<TKPanRecognizer> gestureCompleteEvent;
    public int minimumNumberOfTouches = 1;
    private readonly float _minPanDistanceCm;
    private Vector2 _startPoint;

    public TKPanRecognizer(float minPanDistanceCm) { _minPanDistanceCm = minPanDistanceCm; }

    // The pan begins once enough fingers are down; the start point is their middle then.
    protected override void touchesBegan(List<TKTouch> touches)
    {
        _trackingTouches.AddRange(touches);
        if (state == TKGestureRecognizerState.Possible && _trackingTouches.Count >= minimumNumberOfTouches)
        {
            state = TKGestureRecognizerState.Began;
            _startPoint = touchLocation();
        }
    }

    // Recognized once the middle has moved the distance, and raised again on each later move.
    protected override void touchesMoved(List<TKTouch> touches)
    {
        if (state == TKGestureRecognizerState.RecognizedAndStillRecognizing
            || (state == TKGestureRecognizerState.Began && (touchLocation() - _startPoint).magnitude >= _minPanDistanceCm * TouchKit.pixelsPerCm))
            state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
    }

    // Ends when fewer fingers than needed remain; a pan that was recognized raises gestureCompleteEvent.
    protected override void touchesEnded(List<TKTouch> touches)
    {
        if (_trackingTouches.Count - touches.Count >= minimumNumberOfTouches || state == TKGestureRecognizerState.Possible) return;
        var recognized = state == TKGestureRecognizerState.RecognizedAndStillRecognizing;
        state = TKGestureRecognizerState.FailedOrEnded;
        if (recognized) gestureCompleteEvent?.Invoke(this);
    }

    protected override void fireRecognizedEvent() { gestureRecognizedEvent?.Invoke(this); }
}

public class TKTapRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKTapRecognizer> gestureRecognizedEvent;
    private readonly float _maxDuration, _maxDeltaMovementCm;
    private float _startTime;
    private Vector2 _startPoint;

    public TKTapRecognizer(float maxDurationForTapConsideration, float maxDeltaMovementForTapConsiderationCm)
    {
        _maxDuration = maxDurationForTapConsideration;
        _maxDeltaMovementCm = maxDeltaMovementForTapConsiderationCm;
    }

    // One finger is tracked; others that come down during the tap are left alone.
    protected override void touchesBegan(List<TKTouch> touches)
    {
        if (state != TKGestureRecognizerState.Possible) return;
        _trackingTouches.Add(touches[0]);
        _startTime = Time.time;
        _startPoint = touches[0].position;
        state = TKGestureRecognizerState.Began;
    }

    protected override void touchesMoved(List<TKTouch> touches)
    {
        if (state == TKGestureRecognizerState.Began && (touchLocation() - _startPoint).magnitude > _maxDeltaMovementCm * TouchKit.pixelsPerCm)
            state = TKGestureRecognizerState.FailedOrEnded;
    }

    // Lifted within the time and near where it came down, the tap is recognized (the event sees it Recognized).
    protected override void touchesEnded(List<TKTouch> touches)
    {
        if (state != TKGestureRecognizerState.Began) return;
        var inPlace = (touches[0].position - _startPoint).magnitude <= _maxDeltaMovementCm * TouchKit.pixelsPerCm;
        state = inPlace && Time.time - _startTime <= _maxDuration ? TKGestureRecognizerState.Recognized : TKGestureRecognizerState.FailedOrEnded;
    }

    protected override void fireRecognizedEvent() { gestureRecognizedEvent?.Invoke(this); }
}

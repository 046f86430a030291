/*
 * Serializable float range whose min is never above its max, from which random values are drawn.
 */
using System;
using System.Linq;
using RENNOVIA.FileStorage;
using RENNOVIA.Services.Monetisation;
using Random = UnityEngine.Random;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {
  [Serializable]
  public struct FloatInterval {
    [HideInInspector]
    [SerializeField]
    private float _min;
    public float min { get { return _min; } }

    [HideInInspector]
    [SerializeField]
    private float _max;
    public float max { get { return _max; } }

    public FloatInterval(float value)
    {
      _min = value;
      _max = value;
    }

    /// <summary>
    /// Arguments are put in order, so (5, 2) gives [2, 5].
    /// </summary>
    public FloatInterval(float minValue, float maxValue)
    {
      _min = Mathf.Min(minValue, maxValue);
      _max = Mathf.Max(minValue, maxValue);
    }

    /// <summary>
    /// Unity's float Random.Range includes both ends, so a single-value interval always returns
    /// that value, and a default one returns 0.
    /// </summary>
    public float GetRandomValue()
    {
      return Random.Range(_min, _max);
    }

    public override string ToString()
    {
      return String.Format("[{0}, {1}]", _min, _max);
    }
  }
}

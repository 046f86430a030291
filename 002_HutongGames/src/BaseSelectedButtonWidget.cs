/*
 * Tints a renderer's material while it is pressed and runs DoAction when the press ends on it.
 * Awake caches the material and its original "_Color", either at once or after a delay. A down
 * message tints the material with selectingColor and an exit restores the original. An up message
 * runs the click sound, DoAction and the reset, but only if no exit came in between.
 */
using UnityEngine;

public class BaseSelectedButtonWidget : MonoBehaviour
{
    public Color selectingColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public Renderer renderObject;
    public int waitFrameBeforeInit;

    private Color _baseColor = Color.white;

    private Material _mat;
    private bool _isLeaveMouse;

    /// <summary>
    /// The flag is recorded before the material checks, so the press is still tracked when there is
    /// no material or no "_Color" property.
    /// </summary>
    protected void SetSelectedState(bool isLeaveMouse)
    {
        _isLeaveMouse = isLeaveMouse;

        if (_mat == null)
        {
            return;
        }

        if (!_mat.HasProperty("_Color"))
        {
            return;
        }

        if (isLeaveMouse)
        {
            _mat.SetColor("_Color", selectingColor);
        }
        else
        {
            _mat.SetColor("_Color", _baseColor);
        }
    }

    protected virtual void DoAction() { }

    private void TouchAction()
    {
        MgAudioHelper.Click(1f, null);

        DoAction();

        SetSelectedState(false);
    }

    /// <summary>
    /// Falls back to this object's Renderer when none is assigned; without any renderer, _mat stays
    /// null and presses still work with no tint.
    /// </summary>
    private void Init()
    {
        if (renderObject == null)
        {
            renderObject = gameObject.GetComponent<Renderer>();
        }

        if (renderObject != null)
        {
            _mat = renderObject.material;
        }
        else
        {
            _mat = null;
        }

        if (_mat != null)
        {
            if(_mat.HasProperty("_Color"))
            {
                // Only a material with a "_Color" property updates the base colour; otherwise it
                // stays white.
                _baseColor = _mat.GetColor("_Color");
            }
        }
    }

    protected virtual void Awake()
    {
        // Zero or negative runs Init at once; otherwise Init is deferred through
        // MgCoroutineHelper.WaitThenCallback, and presses before then only record the flag.
        if (waitFrameBeforeInit <= 0)
        {
            Init();
        }
        else
        {
            StartCoroutine(
                MgCoroutineHelper.WaitThenCallback(waitFrameBeforeInit, () =>
                {
                    Init();
                })
            );
        }
    }

    void OnMouseDownMT()
    {
        SetSelectedState(true);
    }

    void OnMouseExitMT()
    {
        SetSelectedState(false);
    }

    /// <summary>
    /// _isLeaveMouse is true only after a down message with no exit since, so releasing after
    /// moving off does nothing.
    /// </summary>
    void OnMouseUpAsButtonMT()
    {
        if (_isLeaveMouse)
        {
            TouchAction();
        }
    }
}

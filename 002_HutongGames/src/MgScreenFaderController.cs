/*
 * Singleton that runs screen fades through one lazily created MgScreenFader instance. It keeps its
 * own FadingParams, copied from AppSettings on awake. Fades start from the static Run overloads or
 * from the "mg_uiRunFading" message. The FadingView bit of AppState.uiViewMode is set before a run
 * and cleared again when no controller instance exists to carry the fade out.
 */
using UnityEngine;
using Mage.Effects;


public class MgScreenFaderController : GlobalSingletonBehaviour<MgScreenFaderController>
{
    #region Constructors and Destructors

    protected override void DoAwake()
    {
        base.DoAwake();

        this.fadingParams=AppSettings.instance.effect.fading.ShallowCopy();
        Messenger.AddListener<CyreDorFadingMode>("mg_uiRunFading", this.OnFading);
    }

    protected override void DoDestroy()
    {
        if (Messenger.eventTable.ContainsKey("mg_uiRunFading"))
        {
            Messenger.RemoveListener<CyreDorFadingMode>("mg_uiRunFading", this.OnFading);
        }
    }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// Clears the FadingView bit whoever set it, then calls Release(false).
    /// </summary>
    public static void Stop()
    {
        GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~CyreDorUIViewMode.FadingView;
        Release(false);
    }


    /// <summary>
    /// Replaces the controller's stored params with a copy of the given ones, so later Run(mode)
    /// calls reuse them.
    /// </summary>
    public static void Run(FadingParams aFadingParams)
    {
        if (aFadingParams.isAutoSetUIViewMode)
        {
            GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= CyreDorUIViewMode.FadingView;
        }

        MgScreenFaderController ctrl = instance;
        if (ctrl != null)
        {
            ctrl.fadingParams=aFadingParams.ShallowCopy();
            ctrl.OnFading(ctrl.fadingParams.mode);
        }
        else
        {
            if (aFadingParams.isAutoSetUIViewMode)
            {
                GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~CyreDorUIViewMode.FadingView;
            }
        }
    }

    /// <summary>
    /// Reuses the stored params with a new mode. A positive duration overwrites the stored duration
    /// and keeps it for later runs; the default -1 leaves it unchanged.
    /// </summary>
    public static void Run(Mage.Effects.CyreDorFadingMode mode, float duration=-1)
    {
        if (AppSettings.instance.effect.fading.isAutoSetUIViewMode)
        {
            GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= CyreDorUIViewMode.FadingView;
        }

        MgScreenFaderController ctrl = instance;
        if (ctrl != null)
        {
            if (duration>0)ctrl.fadingParams.duration=duration;
            // The bit was set from the AppSettings flag. When the stored params don't auto-set it,
            // it is cleared here, so the bit follows the params actually used.
            if (!ctrl.fadingParams.isAutoSetUIViewMode && AppSettings.instance.effect.fading.isAutoSetUIViewMode)
            {
                GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~CyreDorUIViewMode.FadingView;
            }
            ctrl.OnFading(mode);
        }
        else
        {
            if (AppSettings.instance.effect.fading.isAutoSetUIViewMode)
            {
                GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~CyreDorUIViewMode.FadingView;
            }
        }
    }

    #endregion

    #region Methods

    void OnFading(CyreDorFadingMode fadingMode)
    {
        // Loads and instantiates the fader prefab only once; later fades reuse the same object.
        if (_hFader == null)
        {
            var srcF = Resources.Load<GameObject>("UI/MgScreenFader");
            if (srcF != null)
                _hFader = Instantiate(srcF);

            if (_hFader == null) return;

            _hFader.name = "_fvtAuto_" + srcF.name;
        }

        var fader = _hFader.GetComponent<MgScreenFader>();
        if (fader == null) return;

        this.fadingParams.mode = fadingMode;
        fader.Fading(this.fadingParams);
    }

    #endregion
    #region Public variables

    /// <summary> フェーディング！
    /// </summary>
    public FadingParams fadingParams;

    #endregion
    #region Private variables

    GameObject _hFader;

    #endregion
}

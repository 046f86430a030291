/*
 * On tap, fades the screen out, opens an info view, then fades back in. DoTouch goes to OnAction
 * directly or through the parental gate. After the fade, OnAction either loads a prefab chosen by
 * language and orientation from Resources via CreateUIView, or broadcasts "mg_cpCreateUIView" for
 * a listener to build the view. DoStart defaults the parent to AppState.uiContainer. DoBreakTouch
 * refuses taps while a UI view is shown or widgets are locked. The flag added to
 * AppState.uiViewMode must be cleared by whatever closes the view.
 */
using Mage.Effects;
using System;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

[DisallowMultipleComponent]
public class InfoButton : ButtonWidget
{
    #region InspectorSettings
    [Serializable]
    public class InfoButtonSettings : BaseObject
    {
        [InspectorOrder(1.0f)]
        public bool customInfoUIView = true;

        /// <summary>
        /// Flag OR-ed into AppState.uiViewMode when the view is created; the view's CloseUIView
        /// clears it.
        /// </summary>
        [InspectorOrder(2.0f)]
        [InspectorComment(CommentType.Info, "Необходимо сбрасывать значение флага infoUIViewMode при закрытии infoUIView, например скриптом CloseUIView")]
        [InspectorShowIf("customInfoUIView")]
        public CyreDorUIViewMode infoUIViewMode = CyreDorUIViewMode.InfoView;

        [InspectorOrder(3.0f)]
        [InspectorShowIf("customInfoUIView")]
        [ShowInInspector]
        public Dictionary<CyreDorUILang, string> UriPrefabs
        {
            // The getter refills the map with defaults whenever it is null or empty, so it never
            // returns an empty map; both defaults use the same path.
            get {
                if (_uriPrefabs == null || _uriPrefabs.Count < 1)
                {
                    _uriPrefabs = new Dictionary<CyreDorUILang, string> {
                        { CyreDorUILang.en, "UI/InfoUIViewControl" },
                        { CyreDorUILang.ru, "UI/InfoUIViewControl" }
                    };
                }
                return _uriPrefabs;
            }

            set {
                _uriPrefabs = value;
            }
        }
        [InspectorHidePrimary]
        [InspectorOrder(5.5)]
        [SerializeField]
        Dictionary<CyreDorUILang, string> _uriPrefabs;
        
        /// <summary>
        /// Filled from AppState.uiContainer in DoStart when unset; if that is also missing, the
        /// view is created without a parent.
        /// </summary>
        [InspectorOrder(4.0f)]
        public GameObject parentUIView;
        /// <summary>
        /// The fade-out time also sets the delay before the view is created.
        /// </summary>
        [InspectorOrder(5.1f)]
        public float fadingOutTime = 0.5f;
        [InspectorOrder(5.2f)]
        public float fadingInTime = 0.5f;
    }

    [InspectorCategory("Action")]
    [InspectorHeader("Настройки InfoView")]
    [InspectorMargin(18)]
    public InfoButtonSettings infoSettings;
    #endregion

    #region Private
    /// <summary>
    /// Returns false only when the prefab cannot be loaded, and in that case uiViewMode is left
    /// unchanged; OnAction ignores the result.
    /// </summary>
    private bool CreateUIView(GameObject parentUIView)
    {
        Dictionary<CyreDorUILang, string> uriPrefabs;
        uriPrefabs = infoSettings.UriPrefabs;

        // The key is the current language, with the default language passed as the second argument
        // to SafeGetByDefKey.
        string uriPrefab = uriPrefabs.SafeGetByDefKey(GlobalSingletonBehaviour<AppState>.instance.currentLang, AppSettings.instance.ui.defaultLang);

        // Portrait screens use a "_P" variant, so "UI/InfoUIViewControl" becomes
        // "UI/InfoUIViewControl_P"; without that prefab nothing opens.
        if(Screen.width < Screen.height)
        {
            uriPrefab += "_P";
        }

        GameObject objPrefab = Resources.Load(uriPrefab) as GameObject;
        if (objPrefab == null)
        {
            return false;
        }

        GameObject newInfoUIView = Instantiate(objPrefab);
        // Set only after the prefab has loaded and been instantiated.
        GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= infoSettings.infoUIViewMode;

        // Drops the "(Clone)" suffix that Unity adds, so the view carries the prefab's name.
        newInfoUIView.name = objPrefab.name;

        if (parentUIView)
        {
            // Parenting keeps the world transform, so the prefab's local position and scale are
            // reapplied under the new parent.
            newInfoUIView.transform.parent = parentUIView.transform;
            newInfoUIView.transform.localPosition = objPrefab.transform.localPosition;
            newInfoUIView.transform.localScale = objPrefab.transform.localScale;
        }

        return true;
    }
    #endregion

    #region Action
    protected void OnAction()
    {
        MgScreenFaderController.Run(CyreDorFadingMode.OutContinued, infoSettings.fadingOutTime);

        StartCoroutine(
            MgCoroutineHelper.WaitThenCallback(infoSettings.fadingOutTime + 0.25f, () =>
            {
                if (infoSettings.customInfoUIView)
                {
                    CreateUIView(infoSettings.parentUIView);
                }
                else
                {
                    // Broadcasts only when something is registered for the message; otherwise no
                    // view is created, but the fade-in still runs.
                    if (Messenger.eventTable.ContainsKey("mg_cpCreateUIView"))
                    {
                        Messenger.Broadcast<GameObject>("mg_cpCreateUIView", infoSettings.parentUIView);
                    }
                }

                MgScreenFaderController.Run(CyreDorFadingMode.In, infoSettings.fadingInTime);
            })
        );
    }

    #endregion

    #region Actions Private
    protected override void DoStart()
    {
        if (infoSettings.parentUIView == null)
        {
            GameObject uiContainer = GlobalSingletonBehaviour<AppState>.instance.uiContainer;
            if (uiContainer)
            {
                infoSettings.parentUIView = uiContainer;
            }
        }
    }

    protected override bool DoBreakTouch()
    {
        // Unlike BaseOpenUrlButton, lockWidgets cannot be bypassed here, and taps are also refused
        // while AppState reports a shown UI view, which stops a second info view from opening.
        return !widgetSettings.canExecute
                || GlobalSingletonBehaviour<AppState>.instance.isShowUIView
                || GlobalSingletonBehaviour<AppState>.instance.lockWidgets
            ;
    }

    protected override void DoTouch()
    {
        if (widgetSettings.parentalGate)
        {
            // OnAction runs only from the gate's first callback; the second callback does nothing.
            GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView(
                delegate (MonoBehaviour p)
                {
                    OnAction();
                },
                delegate (MonoBehaviour r)
                {

                });
        }
        else
        {
            OnAction();
        }
    }
    #endregion
}

/*
 * Same language-switch flow as BaseLangSwitcher, for FullInspector-serialized components.
 * base.Awake runs first, then DoInitAwake, then the current language is applied and the change
 * message is subscribed. OnDestroy unsubscribes only while the Messenger table still holds the
 * event key.
 */
using UnityEngine;
using FullInspector;

public class BaseLangSwitcherFI : BaseBehavior<FullSerializerSerializer>
{
    #region Methods

    protected virtual void OnChangeLangUI(CyreDorUILang newLang)
    {
    }

    protected virtual void DoInitAwake()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        DoInitAwake();
        OnChangeLangUI(GlobalSingletonBehaviour<AppState>.instance.currentLang);
        Messenger.AddListener<CyreDorUILang>(_langEventType, OnChangeLangUI);
    }

    void OnDestroy()
    {
        if (Messenger.eventTable.ContainsKey(_langEventType))
        {
            Messenger.RemoveListener<CyreDorUILang>(_langEventType, OnChangeLangUI);
        }
    }

    #endregion

    #region Private variables

    const string _langEventType = "CyreDorUIViewEvent.LangUI";

    #endregion
}

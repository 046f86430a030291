/*
 * Base component that keeps UI in step with the app language. Subclasses override DoInitAwake for
 * setup and OnChangeLangUI to apply a language. OnChangeLangUI runs once in Awake with the current
 * language and again on every language-change message.
 */
using UnityEngine;

public class BaseLangSwitcher : MonoBehaviour
{
    #region Methods

    protected virtual void OnChangeLangUI(CyreDorUILang newLang)
    {
    }

    protected virtual void DoInitAwake()
    {
    }

    void Awake()
    {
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

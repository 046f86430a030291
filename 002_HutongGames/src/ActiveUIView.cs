/*
 * Button widget that shows or hides an existing UIView object when touched. DoTouch records the
 * change in the shared AppState.uiViewMode flags and broadcasts a matching Messenger event, then
 * calls OnAction either directly or only after the parental gate accepts. OnAction either toggles
 * the object at once through DoAction or wraps the toggle in a screen fade, and keeps the widget
 * disabled until the fade has finished.
 */
using System;
using UnityEngine;
using Mage;
using Mage.Effects;

[DisallowMultipleComponent]
public class ActiveUIView : ButtonWidget
{
	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorHeader("Параметры Active UIView")]
	[FullInspector.InspectorMargin(16)]
	[FullInspector.InspectorOrder(1)]
	public CyreDorUIViewMode	modeUIView;

	[FullInspector.InspectorOrder(1.1)]
	[FullInspector.InspectorCategory("Action")]
	public GameObject			UIView;

	[FullInspector.InspectorOrder(1.2)]
	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorComment(FullInspector.CommentType.Info, "Если makeActive == true то UIView делается активным")]
	public bool					makeActive = true;

	[FullInspector.InspectorComment(FullInspector.CommentType.None, "Эффект перехода")]
	[FullInspector.InspectorCategory("Action")]
	public bool					fading;

	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorShowIf("fading")]
	public float				fadingOutTime = 0.5f;

	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorShowIf("fading")]
	public float				fadingInTime = 0.5f;

	private AppState			_appState;

	/// <summary>
	/// Caches AppState.instance; DoBreakTouch and DoTouch use _appState with no null check, so they
	/// rely on this having run first.
	/// </summary>
	protected override void DoAwake()
	{
		base.DoAwake();

		_appState = AppState.instance;
	}

	protected override bool DoBreakTouch()
	{
		// Blocked while this widget is disabled, which includes the whole fade sequence, or while
		// widgets are locked app-wide; DoTouch repeats the same test.
		return !widgetSettings.canExecute || _appState.lockWidgets;
	}

	protected void DoAction()
	{
		if (UIView != null)
			UIView.SetActive(makeActive);
	}

	protected void OnAction()
	{
		if (!fading)
		{
			DoAction();
		}
		else
		{
			widgetSettings.canExecute = false;

			// With both times at 0.5 the fade-out starts now, the toggle happens at 0.7 s, the
			// fade-in starts then, and canExecute comes back at 0.7 + 1 + 0.5 = 2.2 s.
			MgScreenFaderController.Run(CyreDorFadingMode.OutContinued, fadingOutTime);
			StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingOutTime + 0.2f, () => 
			{
				DoAction();

				MgScreenFaderController.Run(CyreDorFadingMode.In, fadingInTime);
				StartCoroutine(MgCoroutineHelper.WaitThenCallback(1, () => 
				{
					StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingInTime, () => 
					{
						widgetSettings.canExecute = true;
					}));
				}));
			}));
		}
	}

	// virtual methods

	protected override void DoTouch()
	{
		if (UIView == null)
			return;

		if (!widgetSettings.canExecute || _appState.lockWidgets)
			return;

		if (makeActive)
		{
			_appState.uiViewMode |= modeUIView;
			Messenger.Broadcast("CyreDorUIViewEvent.BeforeCreateUIView", modeUIView);
		}
		else
		{
			_appState.uiViewMode &= ~modeUIView;
			Messenger.Broadcast("CyreDorUIViewEvent.CloseUIView", modeUIView);
		}

		if (widgetSettings.parentalGate)
		{
			_appState.parentalGateSvc.CreateUIView(
				p => {
					OnAction();
				},
				r => {
					if (makeActive)
					{
						// The bit is always rolled back; the cancel event is only raised when
						// someone listens for it.
						_appState.uiViewMode &= ~modeUIView;
						if (Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.CancelCreateUIView"))
						{
							Messenger.Broadcast("CyreDorUIViewEvent.CancelCreateUIView", modeUIView);
						}
					}
				});
		}
		else
		{
			OnAction();
		}
	}
}

/*
 * Button widget that closes a UIView by destroying its GameObject, which defaults to the widget's
 * parent when none is assigned. DoTouch clears the view's bit in AppState.uiViewMode and sends
 * CloseUIView before destruction and AfterCloseUIView after it. With fading on, destruction waits
 * for the fade-out while all widgets stay locked. Releasing Esc can trigger the same path through
 * Update.
 */
using System;
using UnityEngine;
using Mage.Effects;

[DisallowMultipleComponent]
public class CloseUIView : ButtonWidget
{
	[FullInspector.InspectorMargin(16)]
	[FullInspector.InspectorHeader("Настройки закрытия UIView")]
	[FullInspector.InspectorCategory("Action")]
	public GameObject				UIView;

	[FullInspector.InspectorCategory("Action")]
	public CyreDorUIViewMode		UIViewMode;

	[FullInspector.InspectorCategory("Action")]
	public bool						callUnloadAssets;

	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorComment(FullInspector.CommentType.None, "Обрабатывать Esc")]
	public bool						isHookEsc;

	[FullInspector.InspectorComment(FullInspector.CommentType.None, "Эффект перехода")]
	[FullInspector.InspectorCategory("Action")]
	public bool						fading;

	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorShowIf("fading")]
	public float					fadingOutTime = 0.5f;

	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorShowIf("fading")]
	public float					fadingInTime = 0.5f;

	// properties

	public Action<UnityEngine.MonoBehaviour>	beforePrefabCloseEvent;

	protected override void DoAwake()
	{
		// Needs a parent transform whenever UIView is left unassigned.
		if (UIView == null)
			UIView = transform.parent.gameObject;
	}

	protected void OnAction()
	{
		if (UIView != null)
		{
			Destroy(UIView);
			// Clearing the reference makes any later DoTouch return early instead of destroying a
			// second time.
			UIView = null;
		}
	}

	protected override bool DoBreakTouch()
	{
		bool isBreakTouch = base.DoBreakTouch();

		if (isBreakTouch)
			Messenger.Broadcast("CyreDorUIViewEvent.breakCloseUIView", UIViewMode);

		return isBreakTouch;
	}

	protected override void DoTouch()
	{
		if (UIView == null)
			return;
		
		AppState.instance.uiViewMode &= ~UIViewMode;
		if (!fading)
		{
			if (beforePrefabCloseEvent != null)
				beforePrefabCloseEvent(this);

			Messenger.Broadcast("CyreDorUIViewEvent.CloseUIView", UIViewMode);

			OnAction();

			Messenger.Broadcast("CyreDorUIViewEvent.AfterCloseUIView", UIViewMode);
		}
		else
		{
			if (beforePrefabCloseEvent != null)
				beforePrefabCloseEvent(this);

			Messenger.Broadcast("CyreDorUIViewEvent.CloseUIView", UIViewMode);

			widgetSettings.canExecute = false;

			// The prior lock state and the mode are captured so that the delayed callback restores
			// the lock and reports the mode as they were at touch time.
			bool lockState = AppState.instance.lockWidgets;
			CyreDorUIViewMode mode = UIViewMode;

			AppState.instance.lockWidgets = true;

			MgScreenFaderController.Run(CyreDorFadingMode.OutContinued, fadingOutTime);
			StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingOutTime + 0.2f, () => 
			{
				widgetSettings.canExecute = true;
				AppState.instance.lockWidgets = lockState;

				OnAction();

				Messenger.Broadcast("CyreDorUIViewEvent.AfterCloseUIView", mode);
			}));
		}
	}

	protected override void DoDestroy()
	{
		// Destroying a parent UIView also destroys this child widget, so this teardown also runs
		// after a close.
		AppState.instance.breakScroll = false;

		if (callUnloadAssets)
			Resources.UnloadUnusedAssets();
	}

	private void Update()
	{
		if (!isHookEsc)
			return;

		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (!AppState.instance.isShowParentalGate)
			{
				// Clears all input for the rest of the frame, so other Esc handlers that run later
				// in the same frame see no key release.
				Input.ResetInputAxes();

				Touch();
			}
		}
	}
}

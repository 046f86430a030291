/*
 * Button widget that instantiates a UIView prefab from Resources under a container object. DoTouch
 * sets the view's bit in AppState.uiViewMode and broadcasts BeforeCreateUIView, then goes straight
 * to OnAction or waits for parental-gate approval. OnAction runs DoAction at once or inside a
 * screen fade that keeps the widget disabled. After creation the bit stays set until a CloseUIView
 * event with the same mode reaches OnCloseUIView.
 */
using System;
using UnityEngine;
using Mage.Effects;

[DisallowMultipleComponent]
public class OpenUIView : ButtonWidget
{
	[FullInspector.InspectorName("Auto Bind UIContainer")]
	[FullInspector.InspectorCategory("Action")]
	public bool					autoBindUIContainer = true;

	[FullInspector.InspectorTooltip("Родительский объект для загружаемого префаба UIView")]
	[FullInspector.InspectorName("UIContainer")]
	[FullInspector.InspectorHeader("Настройки создания UIView")]
	[FullInspector.InspectorCategory("Action")]
	public GameObject			UIContainer;
	
	[FullInspector.InspectorCategory("Action")]
	public string				uriUIView = "UI/infoUIView";
	
	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorComment(FullInspector.CommentType.None, "Режим отображения UIView")]
	public CyreDorUIViewMode	modeUIView;

	[FullInspector.InspectorTooltip("Относительно родительский объект UIContainer")]
	[FullInspector.InspectorName("Position UIView")]
	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorShowIf("isUIContainer")]
	public Vector3 				positionUIView = Vector3.zero;

	[FullInspector.InspectorTooltip("Относительно родительский объект UIContainer")]
	[FullInspector.InspectorName("Scale UIView")]
	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorShowIf("isUIContainer")]
	public Vector3 				scaleUIView = Vector3.one;

	[FullInspector.InspectorTooltip("Относительно родительский объект UIContainer")]
	[FullInspector.InspectorName("Rotation UIView")]
	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorShowIf("isUIContainer")]
	public Quaternion			rotationUIView = Quaternion.identity;

	[FullInspector.InspectorComment(FullInspector.CommentType.None, "Эффект перехода")]
	[FullInspector.InspectorCategory("Action")]
	public bool					fading;

	[FullInspector.InspectorShowIf("fading")]
	[FullInspector.InspectorCategory("Action")]
	public float				fadingOutTime = 0.5f;

	[FullInspector.InspectorShowIf("fading")]
	[FullInspector.InspectorCategory("Action")]
	public float				fadingInTime = 0.5f;

	/// <summary>
	/// Cached prefab asset, not an instance; it stays null after a failed load, so the next call
	/// tries again.
	/// </summary>
	private GameObject			_handleView;
	private AppState			_appState;

	/// <summary>
	/// Drives the inspector's visibility of the transform fields above.
	/// </summary>
	private bool isUIContainer
	{
		get { return UIContainer != null || autoBindUIContainer; }
	}

	private GameObject GetHandleUIView()
	{
		if (_handleView != null)
			return _handleView;

		// Free builds try the free-suffixed path, then the "Lite" suffix, then the plain path;
		// other builds load only the plain path.
		if (AppSettings.instance.appInfo.activeAppType == CyreDorType.free)
		{
			_handleView = Resources.Load<GameObject>(uriUIView + MgUnityExtension.ConvertToString(CyreDorType.free));
			if (_handleView == null)
				_handleView = Resources.Load<GameObject>(uriUIView + "Lite");
			if (_handleView == null)
				_handleView = Resources.Load<GameObject>(uriUIView);
		} 
		else
		{
			_handleView = Resources.Load<GameObject>(uriUIView);
		}

		return _handleView;
	}

	private void OnCloseUIView(CyreDorUIViewMode mode)
	{
		// Exact match only, so a mode value with extra bits is ignored.
		if (mode != modeUIView)
			return;
		
		_appState.uiViewMode &= ~modeUIView;
	}

	protected override void DoAwake()
	{
		base.DoAwake();

		_appState = AppState.instance;

		Messenger.AddListener<CyreDorUIViewMode>("CyreDorUIViewEvent.CloseUIView", OnCloseUIView);

		// Auto-binding runs only when no container is assigned and looks up an active object named
		// UIContainer; the field stays null if none is found.
		if (UIContainer == null)
		if (autoBindUIContainer)
			UIContainer = GameObject.Find("UIContainer");
	}


	protected override bool DoBreakTouch()
	{
		// Also blocked while AppState reports a UIView as shown.
		return !widgetSettings.canExecute || _appState.isShowUIView || _appState.lockWidgets;
	}

	protected void DoAction()
	{
		if (_handleView == null)
			_handleView = GetHandleUIView();

		// A missing prefab skips instantiation, but ShowUIView is still broadcast with false when
		// a listener exists.
		bool isShowUIView = _handleView != null;

		if (isShowUIView)
		{
			GameObject goUIView = Instantiate(_handleView);

			if (UIContainer)
			{
				// The parent is set first and the local values after, so position, rotation and
				// scale end up relative to the container whatever its own transform is; without a
				// container the instance keeps the prefab's transform at the scene root.
				goUIView.transform.parent = UIContainer.transform;
				goUIView.transform.localPosition = positionUIView;
				goUIView.transform.localRotation = rotationUIView;
				goUIView.transform.localScale = scaleUIView;
			}
		}
		
		if (Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.ShowUIView"))
			Messenger.Broadcast("CyreDorUIViewEvent.ShowUIView", modeUIView, isShowUIView);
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

			MgScreenFaderController.Run(CyreDorFadingMode.OutContinued, fadingOutTime);
			// With both times at 0.5 the view appears at 0.7 s and the widget re-enables at 0.7 +
			// 1 + 0.5 = 2.2 s.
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
		// Fills _appState lazily in case DoTouch runs before DoAwake.
		if (_appState == null)
			_appState = AppState.instance;

		if (!widgetSettings.canExecute || _appState.isShowUIView || _appState.lockWidgets)
			return;
		
		_appState.uiViewMode |= modeUIView;

		Messenger.Broadcast("CyreDorUIViewEvent.BeforeCreateUIView", modeUIView);

		if (widgetSettings.parentalGate)
		{
			_appState.parentalGateSvc.CreateUIView(
				p => {
					OnAction();
				}, 
				r => {
					// A rejected gate undoes the bit set above and announces the cancel; no view
					// is created.
					_appState.uiViewMode &= ~modeUIView;

					Messenger.Broadcast("CyreDorUIViewEvent.CancelCreateUIView", modeUIView);
				});
		}
		else
		{
			OnAction();
		}
	}

	protected override void DoDestroy()
	{
		// Balances the AddListener in DoAwake, guarded by the event-table lookup.
		if (Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.CloseUIView"))
			Messenger.RemoveListener<CyreDorUIViewMode>("CyreDorUIViewEvent.CloseUIView", OnCloseUIView);
	}
}

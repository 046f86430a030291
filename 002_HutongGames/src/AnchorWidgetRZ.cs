/*
 * Moves an object that has a renderer to an edge, corner or centre of the work camera's view, or
 * right beside another anchored widget. It then adds an offset chosen by aspect ratio and can also
 * multiply its scale by a coefficient chosen by aspect ratio. Start runs the placement after a
 * delay of waitFrameToResize, through a coroutine helper. ResizeWidget lets a widget that depends
 * on this one have it placed first, and it skips the work once a placement has run.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;



public class AnchorWidgetRZ : BaseBehavior
{
	// Make it friendly to the inspector
	[System.Serializable]
	public enum AnchorType
	{
		/// <summary>
		/// None leaves the anchored position where it is, so only the aspect offset moves the
		/// object.
		/// </summary>
		None,
		TopLeft,
		TopMidle,
		TopRight,
		BottomLeft,
		BottomMidle,
		BottomRight,
		Center,
		LeftMidle,
		RightMidle,
		RelativeLeft,
		RelativeRight,
		RelativeBottom,
		RelativeTop


	}
		
		
	/// <summary>
	/// Handed to the coroutine helper in Start as the delay before _ResizeWidget runs.
	/// </summary>
	[InspectorOrder(1)]
	[InspectorTooltip("кол-во кадров ожидания перед изменением размера. Hеобходим для синхронизации с корректным значением камеры!")]
	public int waitFrameToResize = 1;

	[InspectorOrder(2)]
	public AnchorType anchor = AnchorType.TopRight;

	[InspectorOrder(1.1f)]
	public GameObject relativeWidget;


	[HideInInspector]
	[SerializeField]
	private Dictionary<CyreDorAspectRatio, Vector3> _offset;
	/// <summary>
	/// The getter never returns null and always holds an AspectOthers entry (zero by default), so
	/// _ResizeWidget can fall back to that key without a missing-key exception.
	/// </summary>
	[InspectorOrder(3)]
	[ShowInInspector]
	public Dictionary<CyreDorAspectRatio, Vector3> offset
	{
		get
		{
			if (_offset == null)
			{
				_offset = new Dictionary<CyreDorAspectRatio, Vector3>();
			}
			if (!_offset.ContainsKey(CyreDorAspectRatio.AspectOthers))
			{
				_offset.Add(CyreDorAspectRatio.AspectOthers, Vector3.zero);
			}
				
			return _offset;
		}

		set
		{
			_offset = value;
		}
	}


	public bool applyScaleCoef = false;

	[HideInInspector]
	[SerializeField]
	private Dictionary<CyreDorAspectRatio, Vector3> _scaleCoef;
	/// <summary>
	/// Same guarantee as offset, but the fallback value is Vector3.one, which leaves the scale
	/// unchanged.
	/// </summary>
	[InspectorOrder(3)]
	[ShowInInspector][InspectorShowIf("applyScaleCoef")]
	public Dictionary<CyreDorAspectRatio, Vector3> scaleCoef
	{
		get
		{
			if (_scaleCoef == null)
			{
				_scaleCoef = new Dictionary<CyreDorAspectRatio, Vector3>();
			} 
			if (!_scaleCoef.ContainsKey(CyreDorAspectRatio.AspectOthers))
			{
				_scaleCoef.Add(CyreDorAspectRatio.AspectOthers, Vector3.one);
			}
			return _scaleCoef;
		}

		set
		{
			_scaleCoef = value;
		}
	}

	[InspectorOrder(4)]
	public Camera WorkCamera
	{
		// Falls back to Camera.main while no camera is set; the setter is private, so only this
		// class can assign one.
		get
		{
			if (_workCamera == null)
			{
				_workCamera = Camera.main;
			}

			return _workCamera;
		}
		private set
		{ 
			_workCamera = value;
		}
	}
	private Camera _workCamera;


	/// <summary>
	/// Set at the end of every placement; ResizeWidget checks it and _ResizeWidget does not.
	/// </summary>
	private bool __isResize;

	private void _ResizeWidget()
	{
		// The key falls back to AspectOthers when it is missing. Any camera wider than 1.85 (for
		// example 2.0) also uses AspectOthers, whatever the computed ratio.
		CyreDorAspectRatio aspectRatio = MgCommonUtils.GetAspectRatio (WorkCamera);
		if (!offset.ContainsKey (aspectRatio)) {
			aspectRatio = CyreDorAspectRatio.AspectOthers;
		}
		if (WorkCamera.aspect > 1.85f) {
			aspectRatio = CyreDorAspectRatio.AspectOthers;
		}
		var setOffset = offset [aspectRatio];
		Vector3 workOffset = transform.position;
		Vector3 delta = Vector3.zero;

		AnchorWidgetRZ aw = null;
		Renderer rend = GetComponent<Renderer>();
		Renderer rendRelative = null;
		// The reference widget is placed first so that delta reads its final position. Its
		// renderer is used only when it also has this component, so the Relative anchors need
		// both.
		if (relativeWidget) {
			 aw = relativeWidget.GetComponent<AnchorWidgetRZ>();
			if (aw) {
				aw.ResizeWidget ();
				rendRelative = relativeWidget.GetComponent<Renderer>();
			}
			delta = relativeWidget.transform.position;
		}

		// Without a Renderer on this object no anchor is applied, and only the offset moves it.
		if (rend) {
			Vector3 __tmpPos;
			switch (anchor) {
			case AnchorType.None:
				break;
			case AnchorType.BottomLeft:
				// A screen corner is converted to world space, then moved inward by half the
				// bounds size so the whole renderer stays on screen; with bounds 2 wide and a left
				// edge at -5, x becomes -4.
				__tmpPos = WorkCamera.ScreenToWorldPoint (Vector3.zero);
				workOffset.x = __tmpPos.x + 0.5f * rend.bounds.size.x;
				workOffset.y = __tmpPos.y + 0.5f * rend.bounds.size.y;
				break;
			case AnchorType.BottomMidle:
				__tmpPos = WorkCamera.ScreenToWorldPoint (0.5f * Screen.width * Vector3.right);
				workOffset.x = __tmpPos.x;
				workOffset.y = __tmpPos.y + 0.5f * rend.bounds.size.y;
				break;
			case AnchorType.BottomRight:
				__tmpPos = WorkCamera.ScreenToWorldPoint (Screen.width * Vector3.right);
				workOffset.x = __tmpPos.x - 0.5f * rend.bounds.size.x;
				workOffset.y = __tmpPos.y + 0.5f * rend.bounds.size.y;
				break;
			case AnchorType.TopLeft:
				__tmpPos = WorkCamera.ScreenToWorldPoint (Screen.height * Vector3.up );
				workOffset.x = __tmpPos.x + 0.5f * rend.bounds.size.x;
				workOffset.y = __tmpPos.y - 0.5f * rend.bounds.size.y;
				break;
			case AnchorType.TopMidle:
				__tmpPos = WorkCamera.ScreenToWorldPoint (new Vector3 (0.5f * Screen.width, Screen.height, 0));
				workOffset.x = __tmpPos.x;
				workOffset.y = __tmpPos.y - 0.5f * rend.bounds.size.y;
				break;
			case AnchorType.TopRight:
				__tmpPos = WorkCamera.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, 0));
				workOffset.x = __tmpPos.x - 0.5f * rend.bounds.size.x;
				workOffset.y = __tmpPos.y - 0.5f * rend.bounds.size.y;
				break;
			case AnchorType.Center:
				__tmpPos = WorkCamera.ScreenToWorldPoint (new Vector3 (0.5f * Screen.width, 0.5f * Screen.height, 0));
				workOffset.x = __tmpPos.x;
				workOffset.y = __tmpPos.y;
				break;
			case AnchorType.LeftMidle:
				__tmpPos = WorkCamera.ScreenToWorldPoint (0.5f * Screen.height * Vector3.up);
				workOffset.x = __tmpPos.x + 0.5f * rend.bounds.size.x;
				workOffset.y = __tmpPos.y;
				break;
			case AnchorType.RightMidle:
				__tmpPos = WorkCamera.ScreenToWorldPoint (new Vector3 (Screen.width, 0.5f * Screen.height, 0));
				workOffset.x = __tmpPos.x - 0.5f * rend.bounds.size.x;
				workOffset.y = __tmpPos.y;
				break;
			case AnchorType.RelativeLeft:
				if (relativeWidget && rendRelative) {
					// RelativeLeft sets x to the right of the reference. With the reference at x
					// 0, a reference width of 2 and an own width of 4, x = 0 + 0.5*(2+4) = 3.
					// RelativeRight mirrors this.
					workOffset.x = delta.x + 0.5f * (rendRelative.bounds.size.x + rend.bounds.size.x);
					workOffset.y = delta.y;
				}
				break;
			case AnchorType.RelativeRight:
				if(relativeWidget && rendRelative)
				{
					workOffset.x = delta.x - 0.5f * (rendRelative.bounds.size.x+rend.bounds.size.x);
					workOffset.y = delta.y;
				}
				break;
			case AnchorType.RelativeBottom:
				if(relativeWidget && rendRelative)
				{
					workOffset.x = delta.x;
					workOffset.y = delta.y -0.5f * (rendRelative.bounds.size.y + rend.bounds.size.y);
				}
				break;
			case AnchorType.RelativeTop:
				if(relativeWidget && rendRelative)
				{
					workOffset.x = delta.x;
					workOffset.y = delta.y + 0.5f *(rendRelative.bounds.size.y  + rend.bounds.size.y); 
				}
				break;
			}

		}
		// The anchor result is written as a world position, then the offset is added to
		// localPosition, so it is measured in the parent's space.
		transform.position = workOffset;

		transform.localPosition += setOffset;

		// The scale is multiplied, not assigned: a coefficient of (0.5,0.5,1) applied by two runs
		// quarters x and y. This key ignores the 1.85 width rule.
		if (applyScaleCoef)
		{
			aspectRatio = MgCommonUtils.GetAspectRatio(WorkCamera);
			if (!scaleCoef.ContainsKey(aspectRatio))
			{
				aspectRatio = CyreDorAspectRatio.AspectOthers;
			}
			var setScale = scaleCoef[aspectRatio];

			transform.localScale = Vector3.Scale(transform.localScale, setScale);
		}
			
		__isResize = true;
	}

	/// <summary>
	/// Public entry for dependent widgets; it does nothing once a placement has run.
	/// </summary>
	public void ResizeWidget()
	{
		if (__isResize)
		{
			return;
		}
		_ResizeWidget();
	}

	/// <summary>
	/// Calls _ResizeWidget directly, so the delayed run does not check __isResize.
	/// </summary>
	void Start () {
		//Сбрасывать на начало. Необходим для синхронизации с корректным значением камеры!
		StartCoroutine(MgCoroutineHelper.WaitThenCallback(waitFrameToResize, _ResizeWidget));
	}
}

// The maker's anchor widget: pins the object to a corner, an edge middle or the centre of the camera's view (its
// renderer's bounds kept inside the screen), then adds an offset; placed once, a few frames after start or when another
// widget asks (ResizeWidget).
using UnityEngine;

public class AnchorWidget : MonoBehaviour
{
	public enum AnchorType
	{
		None,
		TopLeft,
		TopMidle,
		TopRight,
		BottomLeft,
		BottomMidle,
		BottomRight,
		Center,
		LeftMidle,
		RightMidle
	}

	public AnchorType anchor = AnchorType.TopRight;

	/// <summary>
	/// Added to the local position after anchoring.
	/// </summary>
	public Vector3 offset = Vector3.zero;

	/// <summary>
	/// Frames to wait before placing, so that the camera has its final size.
	/// </summary>
	public int waitFrameToResize = 1;

	/// <summary>
	/// The camera whose view the widget is pinned to; the main camera when unset.
	/// </summary>
	public Camera workCamera;

	private bool _isResize;

	public void ResizeWidget()
	{
		if (_isResize)
		{
			return;
		}
		_isResize = true;

		Camera cam = workCamera != null ? workCamera : Camera.main;
		if (anchor != AnchorType.None && cam != null)
		{
			// Screen point as a share of width and height, and which way half the widget's size moves it inward.
			float vx = 0.5f, vy = 0.5f, ix = 0f, iy = 0f;
			switch (anchor)
			{
				case AnchorType.TopLeft: vx = 0f; vy = 1f; ix = 1f; iy = -1f; break;
				case AnchorType.TopMidle: vy = 1f; iy = -1f; break;
				case AnchorType.TopRight: vx = 1f; vy = 1f; ix = -1f; iy = -1f; break;
				case AnchorType.BottomLeft: vx = 0f; vy = 0f; ix = 1f; iy = 1f; break;
				case AnchorType.BottomMidle: vy = 0f; iy = 1f; break;
				case AnchorType.BottomRight: vx = 1f; vy = 0f; ix = -1f; iy = 1f; break;
				case AnchorType.LeftMidle: vx = 0f; ix = 1f; break;
				case AnchorType.RightMidle: vx = 1f; ix = -1f; break;
			}

			Vector3 size = Vector3.zero;
			Renderer rend = GetComponent<Renderer>();
			if (rend != null)
			{
				size = rend.bounds.size;
			}

			Vector3 point = cam.ScreenToWorldPoint(new Vector3(vx * Screen.width, vy * Screen.height, 0f));
			Vector3 position = transform.position;
			position.x = point.x + 0.5f * ix * size.x;
			position.y = point.y + 0.5f * iy * size.y;
			transform.position = position;
		}
		transform.localPosition += offset;
	}

	void Start()
	{
		StartCoroutine(MgCoroutineHelper.WaitThenCallback(waitFrameToResize, ResizeWidget));
	}
}

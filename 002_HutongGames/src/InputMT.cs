// The maker's multi-touch input: the pointer (the first touch, else the mouse) for code that reads it, and the relay
// that sends OnMouseEnterMT, OnMouseDownMT, OnMouseUpAsButtonMT and OnMouseExitMT to the collider under each touch
// (or under the mouse when nothing touches the screen). The relay is a global singleton that any use of InputMT starts.
using System.Collections.Generic;
using UnityEngine;

public class InputMT : GlobalSingletonBehaviour<InputMT>
{
	/// <summary>
	/// One finger (or the mouse, id -1): the object it is over and the object it went down on.
	/// </summary>
	class Pointer
	{
		public GameObject over;
		public GameObject pressed;
	}

	const int mouseId = -1;

	readonly Dictionary<int, Pointer> _pointers = new Dictionary<int, Pointer>();
	readonly List<int> _seen = new List<int>();

	#region Pointer state

	public static Vector3 mousePosition
	{
		get
		{
			Run();
			return Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
		}
	}

	/// <summary>
	/// Button 0 is held while any finger touches the screen or the left mouse button is down.
	/// </summary>
	public static bool GetMouseButton(int button)
	{
		Run();
		return button == 0 && Input.touchCount > 0 || Input.GetMouseButton(button);
	}

	public static bool GetMouseButtonDown(int button)
	{
		Run();
		return button == 0 && AnyTouchIn(TouchPhase.Began, TouchPhase.Began) || Input.GetMouseButtonDown(button);
	}

	public static bool GetMouseButtonUp(int button)
	{
		Run();
		return button == 0 && AnyTouchIn(TouchPhase.Ended, TouchPhase.Canceled) || Input.GetMouseButtonUp(button);
	}

	static bool AnyTouchIn(TouchPhase phase1, TouchPhase phase2)
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			TouchPhase phase = Input.GetTouch(i).phase;
			if (phase == phase1 || phase == phase2)
			{
				return true;
			}
		}
		return false;
	}

	#endregion

	#region Relay

	void Update()
	{
		_seen.Clear();
		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				bool up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
				Relay(touch.fingerId, touch.position, touch.phase == TouchPhase.Began, up, up);
			}
		}
		else
		{
			Relay(mouseId, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0), false);
		}

		// A finger that is gone without an end phase leaves what it was over.
		List<int> gone = null;
		foreach (int id in _pointers.Keys)
		{
			if (!_seen.Contains(id))
			{
				(gone = gone ?? new List<int>()).Add(id);
			}
		}
		if (gone != null)
		{
			foreach (int id in gone)
			{
				Send(_pointers[id].over, "OnMouseExitMT");
				_pointers.Remove(id);
			}
		}
	}

	/// <summary>
	/// Enter/exit as the pointer moves over objects, down where it is pressed, up-as-button when it is released over
	/// the object it was pressed on; a lifted finger then leaves that object.
	/// </summary>
	void Relay(int id, Vector3 screenPosition, bool down, bool up, bool lifted)
	{
		_seen.Add(id);
		Pointer pointer;
		if (!_pointers.TryGetValue(id, out pointer))
		{
			pointer = new Pointer();
			_pointers.Add(id, pointer);
		}

		GameObject hit = HitTest(screenPosition);
		if (hit != pointer.over)
		{
			Send(pointer.over, "OnMouseExitMT");
			pointer.over = hit;
			Send(hit, "OnMouseEnterMT");
		}

		if (down)
		{
			pointer.pressed = hit;
			Send(hit, "OnMouseDownMT");
		}

		if (up)
		{
			if (hit != null && hit == pointer.pressed)
			{
				Send(hit, "OnMouseUpAsButtonMT");
			}
			pointer.pressed = null;
		}

		if (lifted)
		{
			Send(pointer.over, "OnMouseExitMT");
			_pointers.Remove(id);
		}
	}

	/// <summary>
	/// The nearest collider (3D or 2D) under the screen point, seen from the main camera.
	/// </summary>
	static GameObject HitTest(Vector3 screenPosition)
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			return null;
		}

		Ray ray = camera.ScreenPointToRay(screenPosition);
		GameObject result = null;
		float distance = float.PositiveInfinity;

		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
		{
			result = hit.collider.gameObject;
			distance = hit.distance;
		}

		RaycastHit2D hit2D = Physics2D.GetRayIntersection(ray, float.PositiveInfinity);
		if (hit2D.collider != null && hit2D.distance < distance)
		{
			result = hit2D.collider.gameObject;
		}
		return result;
	}

	static void Send(GameObject target, string message)
	{
		if (target != null)
		{
			target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}

	#endregion
}

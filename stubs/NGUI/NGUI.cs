// Small replacement for the NGUI classes the scripts use (an outside Unity asset, not served by any
// registry), written for this project from its callers: buttons, the event listener and the UI camera.
using System.Linq;
using UnityEngine;

public class UIButton : MonoBehaviour { }

public class UIButtonScale : MonoBehaviour { }

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public object parameter;
	public VoidDelegate onClick;
	public BoolDelegate onSelect;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	void OnSelect(bool selected)
	{
		if (onSelect != null) onSelect(gameObject, selected);
	}
}

public class UICamera : MonoBehaviour
{
	/// <summary>The camera of the object that holds UICamera.</summary>
	public static Camera mainCamera
	{
		get
		{
			UICamera ui = Object.FindObjectOfType(typeof(UICamera)) as UICamera;
			return ui == null ? null : ui.camera;
		}
	}

	/// <summary>
	/// A click at a screen point: OnClick goes to the nearest active listener whose position
	/// projects within 40 pixels of it through the UI camera.
	/// </summary>
	public static bool Tap(float x, float y)
	{
		Input.mousePosition = new Vector3(x, y, 0);
		Camera cam = mainCamera;
		UIEventListener target = Object.FindObjectsOfType(typeof(UIEventListener)).Cast<UIEventListener>()
			.Select(l => new { listener = l, point = cam.WorldToScreenPoint(l.transform.position) })
			.Where(p => p.point.z > 0)
			.Select(p => new { p.listener, distance = (new Vector2(p.point.x, p.point.y) - new Vector2(x, y)).magnitude })
			.Where(p => p.distance <= 40f)
			.OrderBy(p => p.distance)
			.Select(p => p.listener).FirstOrDefault();
		if (target == null) return false;
		target.SendMessage("OnClick");
		return true;
	}
}

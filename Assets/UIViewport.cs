using UnityEngine;

/// <summary>
/// Attach this script to a camera and it will follow the chosen target, only rendering within the specified rectangle.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			// WorldToScreenPoint gives pixel coordinates with y growing upward, so the rectangle's
			// bottom comes from bottomRight and its top from topLeft.
			Vector3 v0 = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 v1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Converts to a 0..1 viewport rect. On a 1000x500 screen with v0=(100,400) and
			// v1=(300,100) this gives x 0.1, y 0.2, width 0.2, height 0.6.
			Rect rect = new Rect(v0.x / Screen.width, v1.y / Screen.height,
				(v1.x - v0.x) / Screen.width, (v0.y - v1.y) / Screen.height);

			// Scales the orthographic size with the rect's height so a full-height rect uses
			// fullSize.
			float size = fullSize * rect.height;

			// Camera properties are assigned only when they change.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}

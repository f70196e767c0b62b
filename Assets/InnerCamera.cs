using UnityEngine;

public class InnerCamera : MonoBehaviour {
	
	// Current using camera
	public Camera targetCamera;
	public GameObject rotateObject;
	
	// Camera movement parameters
	public float speedFactor = 10.0f;  // for keyboard, if 1, fast
	public float zoomSpeedFactor = 0.5f;  // for keyboard, if 1, fast
	public bool enableSmooth = true;	// if true, camera movement can be smoothing for pleasant effect
	public float smoothFactor = 0.3f; // for smooth movement, 0.1(slow) ~ 1(fast)
	public float tiltAngleLimitMax = 45.0f;  // if camera tilts over this angle, camera position will fixed
	public float tiltAngleLimitMin = -5.0f;  // if camera is tilts lower than this angle, camera position will fixed
	public float zoomDistanceLimitMax = 70.0f; // limits distance before car
	public float zoomDistanceLimitMin = 50.0f; // limits distance before car
	
	// Movement modify variables
	float rotateAnglePerPixel = 0; // calculated in editor runtime
	float tiltAnglePerPixel = 0; // calculated in editor runtime
	float zoomDistancePerPixel = 0;
	
	float currentAngle;
	float targetAngle;
	float smoothTargetAngle;
	float rotateVelocity;
	
	public float currentTiltAngle;
	public float targetTiltAngle;
	float smoothTargetTiltAngle;
	float tiltVelocity;
	
	float currentZoomDistance;
	float targetZoomDistance;
	float smoothTargetZoomDistance;
	float zoomVelocity;
	
	// Mouse control
	bool isMouseDragging = false;
	Vector3 currentMousePoint;
	Vector3 mouseDragOffset;
	
	// Camera movement controll
	float x, y, z;
	float diffAngle, rtAngle;
	
	// Use this for initialization
	void Start () {
		// Calculation rotate and tilt angle per pixel
		rotateAnglePerPixel = 360.0f / Screen.width;
		// Dragging across the full screen height tilts 120°. At 1080 px this is about 0.111° per
		// pixel.
		tiltAnglePerPixel = 120.0f / Screen.height;
		// The zoom range is spread over the screen diagonal. At 1920x1080 (diagonal ≈ 2203) with
		// the default limits this is (70-50)/2203 ≈ 0.0091 per pixel.
		zoomDistancePerPixel = (zoomDistanceLimitMax - zoomDistanceLimitMin) / 
				(Mathf.Sqrt(Mathf.Pow(Screen.width, 2.0f) + Mathf.Pow(Screen.height, 2.0f)));
		
		// Android platform only
		if(Application.platform == RuntimePlatform.Android) {
			zoomDistancePerPixel *= 5.0f; // x5 faster zoom
		}
		
		// Targets start equal to the current pose, so smoothing starts with no motion.
		currentAngle = rotateObject.transform.localRotation.eulerAngles.y;
		smoothTargetAngle = currentAngle;
		targetAngle = currentAngle;
		
		currentTiltAngle = rotateObject.transform.localRotation.eulerAngles.x;
		smoothTargetTiltAngle = currentTiltAngle;
		targetTiltAngle = currentTiltAngle;
		
		// The zoom value is used as the camera's fieldOfView (see ZoomCamera).
		currentZoomDistance = zoomDistanceLimitMax;
		smoothTargetZoomDistance = currentZoomDistance;
		targetZoomDistance = currentZoomDistance;
	}
	
	/// <summary>
	/// Sets this object's position and rotation. RotateCamera drives rotateObject. With animation
	/// true, only the targets change and the angles ease toward them.
	/// </summary>
	public void UpdateCameraTransform(Vector3 position, Quaternion rotation, bool animation = false) {
		transform.localPosition = position;
		
		Vector3 angle = rotation.eulerAngles;
		targetAngle = rotation.eulerAngles.y;
		targetTiltAngle = rotation.eulerAngles.x;
		
		if(!animation) {
			currentAngle = rotation.eulerAngles.y;
			currentTiltAngle = rotation.eulerAngles.x;
			transform.localRotation = rotation;
		}
	}
	
	// Camera position is limited and for UI   IPHONE TAP CONTROL
	void UpdateCameraAngle() {
		float x = Input.GetAxis("Horizontal");
		float y = Input.GetAxis("Vertical");
		
		RotateCamera(x, y);
	}
	
	// Rotate camera angle by user input
	void RotateCamera(float axisX, float axisY) {
		float smoothRotationAngle = 0;
		float smoothTiltAngle = 0;
		
		// Horizontal move
		if(enableSmooth) {
			// target angle calculation   // + continued dragging
			targetAngle += axisX;
			// SmoothDampAngle handles the 0/360 wrap, so targetAngle may briefly exceed 360 before
			// the modulo below folds it back.
			smoothTargetAngle = Mathf.SmoothDampAngle(currentAngle, targetAngle, 
				ref rotateVelocity, smoothFactor);
			// For example, 370 becomes 10 and -10 becomes 350.
			targetAngle = (targetAngle + 360) % 360;
			// Applies one frame's worth of the damped velocity to the current angle.
			smoothRotationAngle = currentAngle + rotateVelocity * Time.deltaTime;
		}
		
		// Vertical move
		Vector3 rotation = rotateObject.transform.localRotation.eulerAngles;
		// eulerAngles.x is always in 0..360, so a tilt of -5° reads as 355. ClampAngle works on
		// these wrapped values.
		float tiltAngle = rotation.x + axisY;
		float clampedTiltAngle = ClampAngle(tiltAngle, 0, tiltAngleLimitMin, tiltAngleLimitMax);
		// When the clamp changed the angle, the tilt target is pinned to the limit instead of
		// accumulating input.
		bool fixedTarget = (tiltAngle != clampedTiltAngle);

		if(enableSmooth) {
			if(fixedTarget) {
				targetTiltAngle = clampedTiltAngle;
			}
			else {
				targetTiltAngle += axisY;
			}
			smoothTargetTiltAngle = Mathf.SmoothDampAngle(currentTiltAngle, targetTiltAngle, 
				ref tiltVelocity, smoothFactor);
			smoothTiltAngle = currentTiltAngle + tiltVelocity * Time.deltaTime;
		}

		// Yaw is applied first and tilt second, so tilt turns about the yawed x axis without
		// adding roll. This writes world rotation while the reads use localRotation, so they agree
		// only if the parent has no rotation.
		rotateObject.transform.rotation = Quaternion.Euler(new Vector3(0, smoothRotationAngle, 0)) 
			* Quaternion.Euler(new Vector3(smoothTiltAngle, 0, 0));
	}
	
	void Update() {
		// Update current angle 
		currentAngle = rotateObject.transform.localRotation.eulerAngles.y;
		currentTiltAngle = rotateObject.transform.localRotation.eulerAngles.x;
		// The zoom state is read back from fieldOfView every frame.
		currentZoomDistance = targetCamera.camera.fieldOfView;
		
		// Mouse rotation detection
		UpdateMouseInput();
		
		// Read user input
		float tX = InputRotation();
		this.x = tX;
		
		float tY = InputTilt();
		y = tY;
		
		RotateCamera(tX, tY);
		
		// detect zoom
		float zoomDistance = InputZoom();
		z = zoomDistance;
		ZoomCamera(zoomDistance);
	}
	
	void UpdateMouseInput() {
		bool isMousePressed = Input.GetKey(KeyCode.Mouse0);
		if (isMousePressed) {
			Vector3 curMousePoint = Input.mousePosition;
			// On the first pressed frame only the start point is recorded, so no stale offset
			// causes a jump.
			if(isMouseDragging) {
				mouseDragOffset = curMousePoint - currentMousePoint;
				currentMousePoint = curMousePoint;
			}
			else {
				mouseDragOffset = Vector3.zero;
				currentMousePoint = curMousePoint; // Save start point
				isMouseDragging = true;
			}
		}
		else {
			mouseDragOffset = Vector3.zero;
			currentMousePoint = Vector3.zero;
			isMouseDragging = false;
		}
	}
	
	void OnMouseDown() {
		print("mousedown");
	}
	
	void OnMouseDrag() {
		print("mousedrag");
	}
	
	float InputRotation() {
		int touchCount = Input.touchCount;
		float angle = 0.0f;
		
		// Touch input takes precedence. Mouse and keyboard are read only when no finger is down.
		if(touchCount == 0) {
			// mouse horizontal drag
			if(isMouseDragging) {
				// The sign is negated so that dragging right turns the view the other way.
				return -mouseDragOffset.x * rotateAnglePerPixel;
			}
			
			// The keyboard value is per frame and is not scaled by deltaTime.
			return Input.GetAxis("Horizontal") * speedFactor;
		}
		// 1 finger drag
		else if(touchCount == 1) {
			Touch touch = Input.GetTouch(0);
			if(touch.phase == TouchPhase.Moved) {
				angle = -touch.deltaPosition.x * rotateAnglePerPixel; 
			}
		}
		
		// Two or more touches give no rotation. That gesture is used for zoom.
		return angle;
	}
	
	float InputTilt() {
		int touchCount = Input.touchCount;
		float angle = 0.0f;
		
		if(touchCount == 0) {
			// mouse vertical drag
			if(isMouseDragging) {
				return mouseDragOffset.y * tiltAnglePerPixel;
			}
			
			// Shift or Ctrl moves the Vertical axis over to zoom (see InputZoom), so tilt gets
			// nothing.
			if (Input.GetKey(KeyCode.RightShift) || 
				Input.GetKey(KeyCode.LeftShift) || 
				Input.GetKey(KeyCode.RightControl) || 
				Input.GetKey(KeyCode.LeftControl)) {
				return 0.0f;
			}			
			return Input.GetAxis("Vertical") * speedFactor;
		}
		// 1 finger drag
		else if(touchCount == 1) {
			Touch touch = Input.GetTouch(0);
			if(touch.phase == TouchPhase.Moved) {
				angle = touch.deltaPosition.y * tiltAnglePerPixel; 
			}
		}
		
		return angle;
	}
	
	float InputZoom() {
		int touchCount = Input.touchCount;
		float angle = 0.0f;
		
		if(touchCount == 0) {
			// mouse scroll
			if(Input.GetAxis("Mouse ScrollWheel") != 0f) {
				return Input.GetAxis("Mouse ScrollWheel") * zoomSpeedFactor;
			}
			// keyboard scroll
			if (Input.GetKey(KeyCode.RightShift) || 
				Input.GetKey(KeyCode.LeftShift) || 
				Input.GetKey(KeyCode.RightControl) || 
				Input.GetKey(KeyCode.LeftControl)) {
				return Input.GetAxis("Vertical") * zoomSpeedFactor;
			}
			return 0.0f;
		}
		// 2 finger drag
		else if(touchCount == 2) {
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);
			// Calculate zoom strength
			if(touchZero.phase == TouchPhase.Moved && touchOne.phase == TouchPhase.Moved) {
				// get vector between first finger and second finger
				Vector3 currVector = touchZero.position - touchOne.position;
				// Last frame's finger positions are rebuilt by subtracting each touch's
				// deltaPosition.
				Vector3 prevVector = (touchZero.position - touchZero.deltaPosition) - 
					(touchOne.position - touchOne.deltaPosition);
				
				float currDistance = currVector.magnitude;
				float prevDistance = prevVector.magnitude;
				
				// substract the size of the current vector and the movement
				float zDist = prevDistance - currDistance;
				// Spreading the fingers gives a positive value. For example, a distance of 200
				// growing to 250 gives 50.
				angle = -zDist;
			}
		}
		
		// Only the pinch result reaches this scaling. Mouse and keyboard values returned above are
		// scaled by zoomSpeedFactor alone.
		return angle * zoomDistancePerPixel;
	}
	
	void ZoomCamera(float zoomDistance) {
		// if limit
		float distance = currentZoomDistance - zoomDistance;
		bool isFixedTarget = 
			distance < zoomDistanceLimitMin || zoomDistanceLimitMax < distance;

		if(enableSmooth) {
			if(isFixedTarget) {
				targetZoomDistance = Mathf.Clamp(targetZoomDistance, zoomDistanceLimitMin, zoomDistanceLimitMax);
			}
			else {
				targetZoomDistance -= zoomDistance;
			}
			
			smoothTargetZoomDistance = Mathf.SmoothDampAngle(currentZoomDistance, targetZoomDistance, 
				ref zoomVelocity, smoothFactor);
			targetCamera.camera.fieldOfView = smoothTargetZoomDistance;
		}
		else {
			if(isFixedTarget) {
				return;
			}
			
			// Without smoothing, the camera moves along its forward axis instead of changing
			// fieldOfView.
			targetCamera.transform.position += targetCamera.transform.forward * zoomDistance * Time.deltaTime;
		}
	}
	
	// Clamps a given angle, do not support negative angle now
	float ClampAngle(float angle, float baseAngle, float minAngle, float maxAngle) {
		// The limits are wrapped into 0..360. With base 0, min -5 and max 45 they become 355 and
		// 45.
		float dividedBaseAngle = (baseAngle + minAngle + 360) % 360;
		float dividedMaxAngle = (baseAngle + maxAngle + 360) % 360;
		
		// Angle measured from the wrapped minimum. For angle 10: (10-355+360)%360 = 15.
		float diffAngle = (angle - dividedBaseAngle + 360) % 360;
		
		// if angle is in suitable, keep angle!
		if(diffAngle >= 0 && diffAngle <= (dividedMaxAngle - minAngle)) {
			return angle;
		}
		
		// Returns the raw minAngle or maxAngle, not its wrapped form.
		return (Mathf.Abs(dividedBaseAngle - angle) % 360 < Mathf.Abs(dividedMaxAngle - angle) % 360 ?
			minAngle : maxAngle);
	}
}

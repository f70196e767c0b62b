/*
 * Orbits a camera around a look target using mouse drag, keyboard axes and touch. Horizontal input
 * spins the camera around world up through the target, vertical input tilts it around its own
 * right axis, and scroll, pinch or modified vertical input moves it along its forward axis. Each
 * Update rereads the current angles and distance from the camera transform, collects input, then
 * runs the rotate, tilt and zoom steps in that order. In smooth mode deltas accumulate into target
 * values, and the camera moves by the SmoothDampAngle velocity times deltaTime; otherwise deltas
 * apply directly. UpdateCameraTransform sets targets and flags a reset that skips smoothing for
 * one frame.
 */
using UnityEngine;

public class OutsideCamera : MonoBehaviour {
	
	/// <summary>
	/// Scales keyboard axes in the range -1 to 1, so 10 gives up to 10 degrees per frame in direct
	/// mode.
	/// </summary>
	public float speedFactor = 10;
	/// <summary>
	/// Scales scroll-wheel and modifier+Vertical zoom into world units per frame.
	/// </summary>
	public float zoomSpeedFactor = 0.5f;
	
	public GameObject targetCamera;
	public GameObject lookTarget;
	
	// Smooth Mode
	public bool enableSmooth =  true;
	/// <summary>
	/// Smooth time in seconds passed to SmoothDampAngle.
	/// </summary>
	public float smoothFactor = 0.3f;
	
	// タッチ点が一本指の時はデルタ位置の x かける pixel to angle
	private float rotateAnglePerPixel;
	// タッチ点が一本指の時はデルタ位置の y かける pixel to angle
	private float tiltAnglePerPixel;
	// タッチ点が二本指の時は二本指の距離の差分にかける intessity
	// 横縦対角線の長さにかけると、画面全体が横対角線、縦対角線区増減させたときだけズームするように成る
	// Mathf.Sqrt(Mathf.Pow(Screen.width, 2) + Mathf.Pow(Screen.height,2))
	private float zoomDistancePerPixel;
	
	// 最終的なTarget Camera の現在のAngle( / Position)
	// 真値
	// Y軸周りの回転
	public float currentAngle;
	/// <summary>
	/// Accumulated only in smooth mode and wrapped into 0 to 360.
	/// </summary>
	public float targetAngle;
	// Smooth Mode が有効の時の中間Angle
	private float smoothTargetAngle;
	// rotate のスピード
	private float rotateVelocity;
	// X軸周りの回転
	public float currentTiltAngle;
	public float targetTiltAngle;
	// Smooth Mode が有効の時の中間TiltAngle
	private float smoothTargetTiltAngle;
	// Tilt のスピード
	private float tiltVelocity;
	
	// tilt の角度制限
	public float tiltAngleLimitMax = +45f;
	/// <summary>
	/// Tilt limits in degrees around 0, applied through ClampAngle.
	/// </summary>
	public float tiltAngleLimitMin = -5f;
	
	// ターゲットの見る先とカメラの距離
	// zoom
	public float currentZoomDistance;
	public float targetZoomDistance;
	// ズーム距離制限
	public float zoomDistanceLimitMax = 5f;
	/// <summary>
	/// Limits on the camera-to-target distance after a zoom step.
	/// </summary>
	public float zoomDistanceLimitMin = 3f;
	// Smooth Mode が有効の時の近似 Distance
	private float smoothTargetZoomDistance;
	// zoom のスピード
	private float zoomVelocity;
	
	// マウスのドラッグ状態
	private bool isMouseDragging = false;
	// マウスのドラッグ開始時の位置
	private Vector3 currentMousePoint;
	// マウスのドラッグのドラッグ中の Offset 値
	private Vector3 mouseDragOffset;
	
	// 入力値
	private float x;
	private float y;
	private float z;
	
	/// <summary>
	/// Set by UpdateCameraTransform and cleared at the end of every Update.
	/// </summary>
	private bool resetPosition = false;
	
	private float diffAngle;
	private float rtAngle;
	
	public void SetTargetAngle(float angle)
	{
		targetAngle = angle;
	}
	
	public void SetTargetTiltAngle(float tiltAngle)
	{
		targetTiltAngle = tiltAngle;
	}
	
	public void SetTargetZoomDistance(float distance)
	{
		targetZoomDistance = distance;
	}
	
	/// <summary>
	/// Sets the targets from the rotation's Euler angles (0 to 360); when animation is false it
	/// also zeroes all velocities and snaps the rotation at once.
	/// </summary>
	public void UpdateCameraTransform(Vector3 position, Quaternion rotation, bool animation)
	{
		transform.localPosition = position;
		Vector3 angle = rotation.eulerAngles;
		targetAngle = rotation.eulerAngles.y;
		targetTiltAngle = rotation.eulerAngles.x;
		
		if(!animation){
			rotateVelocity = 0;
			tiltVelocity = 0;
			zoomVelocity = 0;
			currentAngle = rotation.eulerAngles.y;
			currentTiltAngle = rotation.eulerAngles.x;
			transform.localRotation = rotation;
		}
		resetPosition = true;
	}
	
	// Use this for initialization
	private void Start () {
		// Overrides the inspector value, so smooth mode runs only if enabled after Start.
		enableSmooth = false;
		
		// At 1920 px wide this gives 0.1875 degrees per pixel, so a full-width drag turns 360
		// degrees.
		rotateAnglePerPixel = 360f / Screen.width;
		// A full-height drag tilts 120 degrees.
		tiltAnglePerPixel = 120f / Screen.height;
		// At 1920x1080 the diagonal is about 2203 px, so a pinch spanning the whole diagonal zooms
		// 4 units.
		zoomDistancePerPixel = 4f / Mathf.Sqrt(Mathf.Pow(Screen.width, 2) + Mathf.Pow(Screen.height,2));
	
		currentAngle = targetCamera.transform.localRotation.eulerAngles.y;
		smoothTargetAngle = currentAngle;
		targetAngle = currentAngle;
		
		currentTiltAngle = targetCamera.transform.localRotation.eulerAngles.x;
		smoothTargetTiltAngle = currentAngle;
		targetTiltAngle = currentTiltAngle;
		
		currentZoomDistance = Vector3.Distance(targetCamera.transform.position, lookTarget.transform.position);
		smoothTargetZoomDistance = currentZoomDistance;
		targetZoomDistance = currentZoomDistance;
	}
	
	// Update is called once per frame
	private void Update() {
		// Current values are read back from the transform each frame, so moves made elsewhere are
		// picked up.
		currentAngle = targetCamera.transform.localRotation.eulerAngles.y;
		currentTiltAngle = targetCamera.transform.localRotation.eulerAngles.x;
		currentZoomDistance = Vector3.Distance(targetCamera.transform.position, lookTarget.transform.position);
	
		bool resetValue = false;
		// For one frame after a reset, input applies directly rather than through the damped
		// velocities; smoothing is then restored.
		if(resetPosition && enableSmooth){
			enableSmooth = false;
			resetValue = true;
		}
		
		UpdateMouseInput();
		
		float rotation = InputRotation();
		x = rotation;
		RotateCamera(rotation);
		
		float tilt = InputTilt();
		y = tilt;
		TiltCamera(tilt);
		
		float zoom = InputZoom();
		z = zoom;
		ZoomCamera(zoom);
		
		if(resetValue){
			enableSmooth = true;
		}
		resetPosition = false;
	}
	
	/// <summary>
	/// マウスの入力状態を更新する
	/// </summary>
	private void UpdateMouseInput()
	{
		bool leftMouseDown = Input.GetKey(KeyCode.Mouse0);
		if(leftMouseDown){
			Vector3 tempMousePosition = Input.mousePosition;
			if(isMouseDragging){//ドラッグしてる
				// Per-frame offset between successive mouse positions; the first frame of a drag
				// yields zero.
				mouseDragOffset = tempMousePosition - currentMousePoint;
				currentMousePoint = tempMousePosition;
			}else{//フレームドラッグ開始
				mouseDragOffset = Vector3.zero;
				currentMousePoint = tempMousePosition;
				isMouseDragging = true;
			}
		}else{
			mouseDragOffset = Vector3.zero;
			currentMousePoint = Vector3.zero;
			isMouseDragging = false;
		}
	}

	//マウスがクリックされたときに呼び出される
	void OnMouseDown()
	{
	    // Unity calls this only when the pointer is over this object's collider; it just prints.
	    print("mousedown");
	}

	//マウスがドラッグされたときに呼び出される
	void OnMouseDrag()
	{
	    print("mousedrag");
	}


	private float InputRotation()
	{
		// Touch takes priority; with no touches a mouse drag beats the keyboard; one moving finger
		// rotates, and any other count gives 0.
		int validTouchCount = Input.touchCount;
		float rotation = 0;
		if(validTouchCount == 0){
			if(isMouseDragging){//マウスのドラッグ状態ならマウスの入力を使う
				return mouseDragOffset.x * rotateAnglePerPixel;
			}else{
				return Input.GetAxis("Horizontal") * speedFactor;
			}
		}else if(validTouchCount == 1){
			Touch firstTouch = Input.GetTouch(0);
			if(firstTouch.phase == TouchPhase.Moved){
				rotation = firstTouch.deltaPosition.x * rotateAnglePerPixel;
			}
		}
		return rotation;
	}

	private float InputTilt()
	{
		int validTouchCount = Input.touchCount;
		float tilt = 0;
		if(validTouchCount == 0){
			if(isMouseDragging){//マウスのドラッグ状態ならマウスの入力を使う
				// The sign is inverted relative to screen y.
				return -mouseDragOffset.y * tiltAnglePerPixel;
			}else{
				// Shift or Ctrl hands the Vertical axis over to InputZoom instead of tilt.
				if(Input.GetKey(KeyCode.LeftShift)
				   || Input.GetKey(KeyCode.RightShift)
				   || Input.GetKey(KeyCode.LeftControl)
				   || Input.GetKey(KeyCode.RightControl)){
					return 0;
				}
				return Input.GetAxis("Vertical") * speedFactor;
			}
		}else if(validTouchCount == 1){
			Touch firstTouch = Input.GetTouch(0);
			if(firstTouch.phase == TouchPhase.Moved){
				tilt = -firstTouch.deltaPosition.y * tiltAnglePerPixel;
			}
		}
		return tilt;
	}

	private float InputZoom()
	{
		int validTouchCount = Input.touchCount;
		float zoom = 0;
		if(validTouchCount == 0){
			// The scroll wheel is checked before the modifier+Vertical fallback.
			if(Input.GetAxis("Mouse ScrollWheel") != 0){
				return Input.GetAxis("Mouse ScrollWheel") * zoomSpeedFactor;
			}else{
				if(Input.GetKey(KeyCode.LeftShift)
				   || Input.GetKey(KeyCode.RightShift)
				   || Input.GetKey(KeyCode.LeftControl)
				   || Input.GetKey(KeyCode.RightControl)){
					return Input.GetAxis("Vertical") * zoomSpeedFactor;
				}
				return 0;
			}
		}else if(validTouchCount == 2){
			Touch firstTouch = Input.GetTouch(0);
			Touch secondTouch = Input.GetTouch(1);
			
			// Both fingers must move this frame.
			if(firstTouch.phase == TouchPhase.Moved && secondTouch.phase == TouchPhase.Moved){
				Vector2 firstPosition = firstTouch.position;
				Vector2 secondPosition = secondTouch.position;
				Vector2 firstPrevPosition = firstTouch.position - firstTouch.deltaPosition;
				Vector2 secondPrevPosition = secondTouch.position - secondTouch.deltaPosition;
				Vector2 p2subp1 = secondPosition - firstPosition;
				Vector2 preP2subPrevP1 = secondPrevPosition - firstPrevPosition;
				//http://msdn.microsoft.com/ja-jp/library/bb203905(v=xnagamestudio.20).aspx
				float deltaP = preP2subPrevP1.magnitude - p2subp1.magnitude;
				// Positive when the fingers spread: 200 px apart going to 260 px gives deltaP -60
				// and zoom 60.
				zoom = -deltaP;
			}
		}
		// Only the pinch result reaches this scaling; the mouse and keyboard branches return
		// early.
		return zoom * zoomDistancePerPixel;
	}

	private void RotateCamera(float rotateAngle)
	{
		if(enableSmooth){
			//1フレーム前のカメラの角度にdelta[Angle]追加する
			//制限値 10度
			if(Mathf.Abs(rotateAngle) > 10f) {
				// In smooth mode each step is capped at ±10 degrees.
				rotateAngle = 10f * Mathf.Sign(rotateAngle);
			}
			targetAngle += rotateAngle;
			smoothTargetAngle = Mathf.SmoothDampAngle(currentAngle, targetAngle, ref rotateVelocity, smoothFactor);
			// Wraps, for example -5 to 355 and 370 to 10.
			targetAngle = (targetAngle + 360f) % 360f;
			
			//滑らかに回転移動する 次のフレームには遅延した角度になる
			//SmoothDampAngle(float初期角, float目標角, ref float角速度,float smooth Time 近似時間)
			//指定した角度を近似値に変換する Timeで指定した増分になるようにする
			
			//カメラを回転移動させる
			//Time.deltaTime = 前のフレームからの経過時間[s]
			float rotate = rotateVelocity * Time.deltaTime;
			// Logs unusually large per-frame steps.
			if(Mathf.Abs(rotate) > 10){
				DebugView.Log(string.Format("rotate:{0}", rotate));
			}
			// Rotating about the target's position keeps the camera's distance from it.
			targetCamera.transform.RotateAround(lookTarget.transform.position, Vector3.up, rotate);
		}else{
		
			//現在のカメラの角度に直接 delta[Angle] 足してRotationを計算する
			targetCamera.transform.RotateAround(lookTarget.transform.position, Vector3.up, rotateAngle);
		}
	}

	/// <summary>
	/// Returns the angle if it lies in the band from base+min to base+max, otherwise the nearer of
	/// minAngle and maxAngle. With base 0, min -5 and max 45 the band runs from 355 to 45: 30 gives
	/// temp 35 (within 50) and returns 30; 350 gives temp 355, nearer 355, so it returns -5; 60 is
	/// nearer 45, so it returns 45.
	/// </summary>
	private float ClampAngle(float angle, float baseAngle, float minAngle, float maxAngle){
		//-45度〜+45度までの範囲
		//0度が中央の場合は 315度〜45度
		
		//比較しやすいように360度に丸める
		float normalMinAngle = (baseAngle + minAngle + 360f) % 360f;
		float normalMaxAngle = (baseAngle + maxAngle + 360f) % 360f;
		
		//求めたい角度も同様に
		float tempAngle = (angle - normalMinAngle + 360f) % 360f;
		
		//範囲内ならそのまま
		if(0 <= tempAngle && tempAngle <= (normalMaxAngle - minAngle)) {
			return angle;
		}else{
			//境界からの距離を求めて近いほうを返す
			if(Mathf.Abs(normalMinAngle - angle) % 360 < Mathf.Abs(normalMaxAngle - angle) % 360 ){
				return minAngle;
			}else{
				return maxAngle;
			}
		}
	}

	private void TiltCamera(float tiltAngle){
		
		//ピッチ角度制限
		Vector3 angle = targetCamera.transform.localRotation.eulerAngles;
		// Euler x lies in 0 to 360, so 359 plus 3 gives 362, which ClampAngle accepts as in range.
		float target = (angle.x + tiltAngle);
		float clampAngle = ClampAngle(target, 0, tiltAngleLimitMin, tiltAngleLimitMax);
		bool pitchLimit = (target != clampAngle);

		
		//当然のことながら、1回張ったら目標は次に張るまで固定、毎フレーム張りなおせば動き続ける
		if(enableSmooth){
			if(pitchLimit){
				// At the limit the target is pinned and the velocity is set to the overshoot back
				// toward it.
				targetTiltAngle = clampAngle;
				//制限でかけたら、この方向にはこれ以上スムース化させない
				tiltVelocity = clampAngle - target;
			}else{
				targetTiltAngle += tiltAngle;
			}
			smoothTargetTiltAngle = Mathf.SmoothDampAngle(currentTiltAngle, targetTiltAngle, ref tiltVelocity, smoothFactor);
			
			targetCamera.transform.RotateAround(lookTarget.transform.position, targetCamera.transform.right,
			                                    tiltVelocity * Time.deltaTime);
		}else{
			if(pitchLimit){
				// In direct mode a step that would leave the range is dropped entirely, and the
				// LookAt below is skipped as well.
				return;
			}
			targetCamera.transform.RotateAround(lookTarget.transform.position, targetCamera.transform.right,
			                                    tiltAngle);
		}
		// Re-aims at the target after rotating around the camera's own right axis.
		targetCamera.transform.LookAt(lookTarget.transform.position);
	}

	private void ZoomCamera(float targetZoom){
		
		//カメラ距離制限
		float currZoomSubTarg = currentZoomDistance - targetZoom;
		// Tests the distance after the step: current 4 with step 1.5 gives 2.5, below the default
		// minimum of 3.
		bool distanceLimit = (currZoomSubTarg < zoomDistanceLimitMin || zoomDistanceLimitMax < currZoomSubTarg);//スムースじゃなくても制限する
		
		if(enableSmooth){
			if(distanceLimit){
				targetZoomDistance = Mathf.Clamp(targetZoomDistance, zoomDistanceLimitMin, zoomDistanceLimitMax);
			}else{
				targetZoomDistance -= targetZoom;
			}
			// The damped zoomVelocity drives the forward move below.
			smoothTargetZoomDistance = Mathf.SmoothDampAngle(currentZoomDistance, targetZoomDistance, ref zoomVelocity, smoothFactor);
			targetCamera.transform.position +=
				targetCamera.transform.forward * (-zoomVelocity * Time.deltaTime);
		}else if(!distanceLimit){
			// The camera faces the target, so a positive value moves it closer.
			targetCamera.transform.position +=
				targetCamera.transform.forward * targetZoom;
		}
	}
}

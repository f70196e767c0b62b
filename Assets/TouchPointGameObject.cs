/*
 * Keeps a world-space touch point in sync with an NGUI button: each frame it decides whether the
 * point can be seen and moves the button over the point's screen position. Init creates the object
 * with a small sphere collider. CreateTouchPointGUI must run next to build the button and hook up
 * its click handler. Each Update calls Reflesh, which updates state, then visibility, then
 * position. A click gathers the details for this position, drops those that don't fit the selected
 * grade, and passes their names and links to the view controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchPointGameObject : MonoBehaviour
{
	GameObject guiObj = null;
	Vector3 pointScreen;

	UIButton uiButton = null;

	public bool visible = true;
	public bool isReachable = false;
	/// <summary>
	/// Starts true, so the button's components are switched only when the scene's interaction
	/// setting differs from true or later changes.
	/// </summary>
	private bool currentInteraction = true;

	TouchPointPosition touchPointPosition;

	public bool IsActive {
		get {
			// Having no button yet counts as inactive.
			if (uiButton == null) return false;
			return uiButton.gameObject.active;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
	}

	// 毎フレーム 点の位置を更新
	void Update()
	{
		Reflesh();
	}

	/// <summary>
	/// リフレッシュする
	/// </summary>
	public void Reflesh() {

		// The order matters: visibility reads the isReachable value set here, and the position
		// step skips a button that has ended up inactive.
		UpdateState();

		UpdateTouchpointVisibility();
		UpdateTouchpointPosition();
	}

	/// <summary>
	/// タップポイントの状態更新を行う
	/// </summary>
	private void UpdateState() {
		if (visible) {
			if (currentInteraction != SceneStatus.Instance.IsEnableUnityEnteraction) {
				uiButton.GetComponent<UIButton>().enabled			= SceneStatus.Instance.IsEnableUnityEnteraction;
				uiButton.GetComponent<UIButtonScale>().enabled		= SceneStatus.Instance.IsEnableUnityEnteraction;
			}
			currentInteraction = SceneStatus.Instance.IsEnableUnityEnteraction;//操作可否情報を保持

			Camera camera = Camera.mainCamera;

			isReachable = IsReachableTouchPoint(camera, this.transform);
		} else {
			isReachable = false;
		}
	}

	/// <summary>
	/// タップポイントを可視化する
	/// </summary>
	private void UpdateTouchpointVisibility() {
		//可視設定か
		if (!visible) {
			//タップポイントがアクティブなら
			if (IsActive) {
				//非アクティブにする
				uiButton.gameObject.SetActive(false);
			}
		} else {
			//視野にあるか
			if (isReachable) {
				//カメラにいて、壁に隠れていない場合はアクティブにする
				if (!IsActive) {
					uiButton.gameObject.SetActive(true);
				}
			} else {
				//可視なタップポイントが見えなくなった場合は非アクティブにする
				if (IsActive) {
					uiButton.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// タッチポイントの位置を更新する
	/// </summary>
	private void UpdateTouchpointPosition() {
		if (!IsActive) return;

		if (guiObj == null) return;

		// 原点 → タップポイント
		Camera camera = Camera.mainCamera;
		pointScreen = camera.WorldToScreenPoint(this.transform.position);//スクリーン座標系 厳密には2次元

		// GUI用カメラ
		Camera guiCamera = UICamera.mainCamera;
		// Keeps the GUI object's current depth from the GUI camera, so only x and y follow the
		// point.
		float z = guiCamera.WorldToScreenPoint(guiObj.transform.position).z;

		//スクリーン座標系 → GUIカメラのワールド座標系
		guiObj.transform.position = guiCamera.ScreenToWorldPoint(new Vector3(pointScreen.x, pointScreen.y, z));
	}

	// タッチポイント作成
	public static TouchPointGameObject Init(TouchPointPosition position)
	{
		TouchPointGameObject obj = GameObjectUtil.CreateObjectAddNumber<TouchPointGameObject>("TouchPointGameObject", null); 
		obj.touchPointPosition = position;

		//接触用コライダー
		SphereCollider sphereCollider = obj.gameObject.AddComponent<SphereCollider>();
		// The linecast in IsReachableTouchPoint must hit this collider for the point to count as
		// visible.
		sphereCollider.radius = 0.01f;

		return obj;
	}

	/// <summary>
	/// カメラに収まっているか
	/// </summary>
	/// <param name="camera">カメラ</param>
	/// <param name="targetObj">ターゲットとなるオブジェクト</param>
	/// <returns></returns>
	private bool IsInCamera(Camera camera, Transform targetObj )
	{
		Vector3 targetNormalisedPostion = camera.WorldToViewportPoint(targetObj.position);

		// Viewport x and y in 0..1 mean inside the frame, and z >= 0 rules out points behind the
		// camera; for example (0.5, 0.5, -3) returns false.
		if ((0 <= targetNormalisedPostion.x) && (targetNormalisedPostion.x <= 1) &&
			(0 <= targetNormalisedPostion.y) && (targetNormalisedPostion.y <= 1) &&
			(0 <= targetNormalisedPostion.z)) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// カメラ視野に入っているか
	/// </summary>
	/// <param name="camera">カメラ</param>
	/// <param name="targetObj">ターゲットとなるオブジェクト</param>
	/// <returns></returns>
	private bool IsReachableTouchPoint(Camera camera, Transform targetObj)
	{
		if ( !IsInCamera(camera, targetObj)) {
			return false;
		}
		
		RaycastHit checkHit ;
		Vector3 start = camera.gameObject.transform.position;
		bool isTargetHit = false;
		// The linecast returns the first collider between the camera and the point. If a wall is
		// hit first, or nothing is hit, the result is false.
		if (Physics.Linecast(start, targetObj.position, out checkHit)) {
			isTargetHit = (targetObj.gameObject == checkHit.collider.gameObject);
		}

		return isTargetHit;
	}
	
	// タッチポイント作成
	public void CreateTouchPointGUI(Transform container, Object touchPointPrefab)
	{
		this.guiObj = Object.Instantiate(touchPointPrefab) as GameObject;
		this.guiObj.transform.parent = container;
		this.guiObj.transform.localPosition = Vector3.zero;
		this.guiObj.transform.localRotation = Quaternion.identity;
		this.guiObj.transform.localScale = Vector3.one;
		this.guiObj.name = "[GUI]" + this.name;

		// UIEventListener を初期化
		UIEventListener listener = UIEventListener.Get(this.guiObj);
		listener.onClick    = this.OnItemClick;
		listener.onSelect    = this.OnItemSelect;

		//文字列に何か入れておく
		listener.parameter = this.name;


		uiButton = this.guiObj.GetComponent<UIButton>();
	}
	
	//選択
	private void OnItemSelect(GameObject go, bool isSelected)
	{
		DebugView.Log("TouchPointUtil#OnItemSelect:[name:" + go.name + "][isSelected:" + isSelected + "]");
	}
	//クリック
	private void OnItemClick(GameObject go)
	{
		if(SceneStatus.Instance.IsEnableUnityEnteraction == false){
			return;
		}


		DebugView.Log("TouchPointUtil#OnItemClick:[name:" + go.name + "]");

		ViewController vc = ViewController.Instance;
		if (vc != null) {
			List<TouchPointDetail> details = TouchPointManager.Instance.GetTouchPointDetail(touchPointPosition);
			List<string> names = new List<string>();
			List<string> links = new List<string>();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			// A grade of -1 turns off filtering: there is no CarSetting, or gradeId is not an
			// integer.
			int grade = -1;//ユーザーの選択しているグレード(０始まり)
			if( SceneStatus.Instance.CarSetting != null ){
				if( !int.TryParse(SceneStatus.Instance.CarSetting.gradeId,out grade) ){
					grade = -1;
				}
			}

			foreach (TouchPointDetail detail in details) {
				//選択中のグレードにフィットしているかどうかチェックする
				if( 0 <= grade ){
					//nullチェック
					if(detail.gradeFitFlag != null){
						// A detail is skipped only when its flag at index grade is false. Null or
						// too-short flag lists are kept. For grade 2, [true, true, false] is
						// skipped but [true] is kept.
						if( detail.gradeFitFlag.Count > grade ){
							if( ! detail.gradeFitFlag[grade] ){
								//フラグがたっていないので飛ばす
								continue;
							}
						}
					}
				}

				//フラグが立っているものだけ追加
				names.Add(detail.displayName);
				links.Add(detail.link);
				sb.AppendLine(detail.displayName);
			}

			float x = Input.mousePosition.x;
			// Input.mousePosition counts from the bottom-left, so y is flipped to count from the
			// top. For example, mouse y 100 on a 768-high screen gives 668.
			float y = Screen.height - Input.mousePosition.y;
			DebugView.Info("Call ShowTouchPointList [" + sb.ToString() + "]");
			vc.ShowTouchPointList(x, y, names.ToArray(), links.ToArray());
		} else {
			DebugView.Error("ViewControllerが取得できません");
		}
	}

	/// <summary>
	/// タッチポイントを破棄する
	/// </summary>
	public void Destroy() {
		// The GUI object is parented to the container given to CreateTouchPointGUI, so it is
		// destroyed on its own.
		DestroyImmediate(this.guiObj);
		DestroyImmediate(this.gameObject);
	}
}

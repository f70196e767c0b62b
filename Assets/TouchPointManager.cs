/*
 * Keeps one scene-wide controller that turns parsed touch-point data into marker objects. Parse
 * stores a TouchPointInfo, UpdateTouchpoint filters it by grade, emanual switch and side and
 * rebuilds the markers, and Hide/Show toggle the GUI container, with Show rebuilding first when
 * the emanual switch changes. The last filter settings are kept so a later rebuild can reuse them.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchPointManager : MonoBehaviour {

	public GameObject touchPointContainer;
	public GameObject guiContainer;
	public GameObject touchPointPrefab;
	public GameObject touchPointPrefabBig;
	private int gradeId;
	private bool hasEmanual;
	private bool isExterior;

	public TouchPointInfo touchPointInfo;
	public List<TouchPointPosition> currentVisiblePointList;
	
	private List<TouchPointGameObject> currentTouchPointGameObject = new List<TouchPointGameObject>();

	public static TouchPointManager Instance{ get; private set; }

	/// <summary>
	/// A second manager removes only its own component, leaving the first one as Instance.
	/// </summary>
	private void Awake() {
		if (Instance != null && Instance != this) {
			Destroy (this);
			return;
		}
		
		Instance = this;
	}



	/// <summary>
	/// タッチポイントのJSON文字列からパースし、パース結果を保持する
	/// </summary>
	/// <param name="jsonstr">Jsonstr.</param>
	public bool Parse( string jsonstr )
	{

		if (string.IsNullOrEmpty (jsonstr)) {
			return false;
		}

		TouchPointInfo ret = new TouchPointInfo ();
		bool result = ret.Parse (jsonstr);
		if (!result) {
			DebugView.Error ("タッチポイントJSONのパースに失敗しました\n" + jsonstr);
		}

		// The new info replaces the old even when its Parse failed, so sections read before the
		// failure are used by later updates.
		this.touchPointInfo = ret;

		return true;
	}

	/// <summary>
	/// タッチポイントの内容をグレード及び属性で判定し差し替える
	/// </summary>
	public void UpdateTouchpoint( int grade , bool hasEmanual , bool isExterior)
	{
		// Without parsed data the call does nothing, and the stored grade, emanual and side
		// settings stay unchanged.
		if (this.touchPointInfo == null)
		{
			return;
		}
		
		this.gradeId = grade;
		this.hasEmanual = hasEmanual;
		this.isExterior = isExterior;
		DebugView.Log (string.Format ("TouchPointManager - UpdateTouchpoint[grade:{0}][hasEmanual:{1}][isExterior:{2}]", grade, hasEmanual, isExterior));

		List<TouchPointPosition> visibleList = this.touchPointInfo.FindVisiblePoint(grade,hasEmanual, isExterior);
		this.currentVisiblePointList = visibleList;
		this.RefleshTouchPoint ();
	}

	/// <summary>
	/// タッチポイントを非表示にします。
	/// </summary>
	public void HideTouchoint()
	{
		this.guiContainer.SetActive (false);
	}

	/// <summary>
	/// タッチポイントを表示します。
	/// </summary>
	public void ShowTouchpoint(bool hasEmanual)
	{
		// Only a changed emanual switch triggers a rebuild, reusing the grade and side from the
		// last update.
		if (this.hasEmanual != hasEmanual) {	//前回設定値と違ってたら自己アップデートする
			UpdateTouchpoint(this.gradeId, hasEmanual, this.isExterior);
		}
		this.guiContainer.SetActive (true);
	}

	/// <summary>
	/// タッチポイントが使用可能かどうか
	/// </summary>
	public bool IsTouchpointAvailable
	{
		get{
			// False before any update and when no position survived the filter.
			return (this.currentVisiblePointList != null && this.currentVisiblePointList.Count > 0);
		}
	}

	/// <summary>
	/// 与えられたタッチポイント配置情報から詳細情報を取得します
	/// </summary>
	/// <returns>The touch point detail.</returns>
	/// <param name="position">タッチポイント配置情報</param>
	public List<TouchPointDetail> GetTouchPointDetail(TouchPointPosition position)
	{
		if (this.touchPointInfo == null) {
			return null;
		}
		return this.touchPointInfo.GetTouchPointDetail (position);
	}


	#region private method

	/// <summary>
	/// 使用するタッチポイントのPrefabを返却する
	/// </summary>
	/// <returns>The touch point prefab.</returns>
	GameObject GetTouchPointPrefab()
	{
		return this.touchPointPrefabBig;
	}


	/// <summary>
	/// Old markers are destroyed before new ones are built, so each rebuild leaves one marker per
	/// visible position; it relies on currentVisiblePointList having been set by UpdateTouchpoint.
	/// </summary>
	void RefleshTouchPoint()
	{
		foreach (var existTouchPoint in currentTouchPointGameObject) {
			existTouchPoint.Destroy();
		}
		this.currentTouchPointGameObject.Clear ();

		//使用するPrefabをセットする
		GameObject usePrefab = this.GetTouchPointPrefab ();

		//タッチポイントをフック用オブジェクトに配置する
		foreach (var touchPointPosition in currentVisiblePointList) {
			TouchPointGameObject touchPoint = TouchPointGameObject.Init(touchPointPosition);

			touchPoint.gameObject.transform.parent = this.touchPointContainer.transform;
			// Coordinates are local to the touch-point container, so moving the container moves
			// every marker with it.
			touchPoint.gameObject.transform.localPosition = new Vector3 (
				touchPointPosition.x, touchPointPosition.y, touchPointPosition.z);
			touchPoint.gameObject.transform.rotation = Quaternion.identity;

			touchPoint.CreateTouchPointGUI(this.guiContainer.transform, usePrefab);


			this.currentTouchPointGameObject.Add (touchPoint);
			touchPoint.Reflesh ();
		}
	}

	#endregion
}

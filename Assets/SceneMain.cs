/*
 * Runs the main car scene as a single registered instance. Start creates the car, environment and
 * viewpoint managers. InitRoutine then takes a 3D path when car and model contents are both
 * installed, and otherwise a 2D path that offers downloads. The 3D path loads the setting asset
 * bundle, instantiates it, copies its named marker objects into the cameras, viewpoints and
 * touchpoint container, then reads touchpoint.json. Later calls switch between exterior and
 * interior, or change the background, viewpoint or car. Each model load goes through
 * LoadModelFileRoutine, and the flags isExteriorScene, isNeedEnvLoad and isNeedChengeExteriorScene
 * carry state between these calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

/// <summary>
/// メインシーンクラス
/// </summary>
public class SceneMain : BaseSceneMain
{
	/// <summary>メインシーンクラスのインスタンス</summary>
	private static SceneMain _instance;
	/// <summary>車のアセット達</summary>
	public GameObject carAssetContainer;
	/// <summary>コライダー</summary>
	public GameObject colliderObject;
	/// <summary>タッチポイントマネージャー</summary>
	private TouchPointManager touchPointManager;
	/// <summary>車のマネージャー</summary>
	protected CarManager carManager;
	/// <summary>背景マネージャー</summary>
	public EnvManager envManager{get;private set;}
	/// <summary>ビューポイントマネージャ</summary>
	public ViewpointManager viewpointManager{get;private set;}
	/// <summary>タッチポイントを見せるかどうか</summary>
	private bool touchpointVisibility = false;
	/// <summary>背景のロードが必要かどうか</summary>
	private bool isNeedEnvLoad = false;
	/// <summary>外装シーンに切り替える必要があるかどうか</summary>
	private bool isNeedChengeExteriorScene = false;
	/// <summary>外装のシーンを表示するかどうか</summary>
	private bool isExteriorScene = true;
	/// <summary>現在の車のセッティング</summary>
	private CarSetting currentCarSetting = null;
	/// <summary>setting.assetbundle内のUnityのアセット</summary>
	private UnityEngine.Object settingAsset = null;


	//--------------------------------------------------
	// プロパティ
	//--------------------------------------------------
	/// <summary>
	/// メインシーンクラスのインスタンス取得用プロパティ
	/// </summary>
	/// <value>メインシーンのインスタンス</value>
	public static SceneMain Instance{get{return _instance;}}

	/// <summary>
	/// インスタンスが登録された直後に呼ばれるメソッド
	/// </summary>
	void Awake()
	{
		// すでにゲームオブジェクトの登録がされている場合、現在のゲームオブジェクトを消す
		if( _instance != null ) {
			// A second SceneMain in the scene removes only this component, not its GameObject, and
			// returns before ContentsManager and SceneStatus are set up again; Instance keeps
			// pointing at the first one.
			Debug.LogError("SceneMainを1つのシーン内に複数を配置することはできません。");
			DestroyImmediate(this);
			return;
		}
		else {
			_instance = this;
		}

		//コンテンツマネージャ生成
		ContentsManager = new ContentsManager(gameObject);

		// SceneStatus の初期化
		SceneStatus.Init(gameObject);

		//アセットのキャッシュクリアしちゃう
		Caching.CleanCache();
	}

	/// <summary>
	/// 初期化メソッド
	/// </summary>
	void Start ()
	{
		// The three managers read with GetComponent must sit on this same GameObject. carManager
		// is created before LoadSurround below, which hands the new environment's reflection to
		// it, and viewpointManager must be set before InitViewpoint uses it.
		touchPointManager = GetComponent<TouchPointManager>();
		carManager = new CarManager();
		// carAssetContainer must be assigned in the inspector; its transform is passed to InitCar,
		// and UpdateEnvWithAssetSetting later parents the setting clone to the same parent.
		carManager.InitCar(carAssetContainer.transform);
		envManager = GetComponent<EnvManager>();
		viewpointManager = GetComponent<ViewpointManager>();

		// 背景初期化
		LoadSurround(0);

		// ビューポイント初期化
		InitViewpoint();

		// 共通の初期化処理
		StartCoroutine(InitRoutine());
	}

	/// <summary>メインシーンのリロード</summary>
	public void ReloadScene()
	{
		// Loads the scene named by SCENE_TOP with Application.LoadLevel, so this scene's objects,
		// including this component and its in-memory flags, are replaced.
		Application.LoadLevel(SCENE_TOP);
	}

	/// <summary>ビューポイント初期化</summary>
	private void InitViewpoint()
	{
		viewpointManager.LoadViewpoint();
	}

	/// <summary>
	/// ビューポイント変更処理
	/// </summary>
	/// <param name="index">ビューポイントのインデックス</param>
	private void ChangeInnerViewpoint(int index)
	{
		// Selects the viewpoint in the manager, reads back CurrentViewpoint, and copies its local
		// position and rotation to the InnerCamera on the current inner camera.
		print("ChangeInnerViewpoint-"+index);
		viewpointManager.ChangeViewpoint(index);
		Transform selected = viewpointManager.CurrentViewpoint;
		print("selected:"+selected);
		DebugView.Log("innerCamera:"+CameraChanger.Current.innerCamera.camera);
		InnerCamera InCam = CameraChanger.Current.innerCamera.GetComponent<InnerCamera>();
		InCam.UpdateCameraTransform(selected.localPosition, selected.localRotation);
	}

	/// <summary>
	/// 背景初期化処理
	/// </summary>
	/// <param name="index">背景のインデックス</param>
	private void LoadSurround(int index)
	{
		// The environment is switched first so that GetCurrentReflection returns the new
		// environment's reflection, which the car then uses as its cubemap; Start calls this with
		// index 0.
		envManager.ChangeEnv(index);
		carManager.ChangeCubemap(envManager.GetCurrentReflection());

	}

	/// <summary>車表示</summary>
	/// <param name="carSetting">車のセッティング</param>
	public void ShowCar(CarSetting carSetting)
	{
		DebugView.Log("ShowCar");
		// A null setting only logs an error; no state and no touchpoints change.
		if(carSetting == null) 
		{
			DebugView.Error("ShowCar：選択された車のセッティングがnullです");
			return;
		}
		
		// モデルファイル読み込み
		currentCarSetting = carSetting;
		// Stored both here and on SceneStatus, because GetCurrentGradeIndex reads
		// currentCarSetting to choose touchpoints for the grade.
		SceneStatus.Instance.CarSetting = carSetting;
		// ChangeCar sets isNeedChengeExteriorScene, so the next ShowCar with a setting switches to
		// the exterior view and clears the flag.
		if(isNeedChengeExteriorScene)
		{
			isNeedChengeExteriorScene = false;
			touchPointManager.HideTouchoint();
			// ChangeExterior loads the current setting, and only when the view is not exterior yet.
			SceneStatus.Instance.CarStatus.CurrentCarSetting = carSetting;
			// Setting this to false lets ChangeExterior pass its guard even when the view already
			// was exterior, so it switches to the outer camera and reloads with isChangeScene
			// true.
			isExteriorScene = false;
			ChangeExterior();
		}
		else
		{
			EmanualDownloadContents emanualDC = new EmanualDownloadContents();
			// Without a pending car change, touchpoints are refreshed for the new grade in the
			// current view. The model then loads with isChangeScene left false, so touchpoints are
			// not hidden and restored around the load.
			touchPointManager.UpdateTouchpoint(GetCurrentGradeIndex(), emanualDC.IsInstalled(), isExteriorScene);
			StartCoroutine(LoadModelFileRoutine(carSetting, isExteriorScene));
		}
	}

	/// <summary>外装のTouchPointの表示切替</summary>
	/// <param name="isVisible">TouchPointを表示するかどうか</param>
	public void SwitchingExteriorTouchPoint(bool isVisible)
	{
		// Same body as SwitchingInteriorTouchPoint: both forward to ShowTouchPoint, which does not
		// look at the current view.
		ShowTouchPoint(isVisible);
	}

	/// <summary>内装のTouchPointの表示切替</summary>
	/// <param name="isVisible">TouchPointを表示するかどうか</param>
	public void SwitchingInteriorTouchPoint(bool isVisible)
	{
		ShowTouchPoint(isVisible);
	}

	/// <summary>
	/// TouchPointの表示非表示切替
	/// </summary>
	/// <param name="isVisible">TouchPointを表示するかどうか</param>
	public void ShowTouchPoint(bool isVisible)
	{
		// When touchpoints are unavailable the method returns before touchpointVisibility is set,
		// so the remembered flag keeps its previous value.
		if(!touchPointManager.IsTouchpointAvailable)
		{
			return;
		}
		if(isVisible)
		{
			EmanualDownloadContents emanualDC = new EmanualDownloadContents();
			touchPointManager.ShowTouchpoint(emanualDC.IsInstalled());
		}
		else
		{
			touchPointManager.HideTouchoint();
		}
		// LoadModelFileRoutine reads this flag to decide whether to hide touchpoints during a view
		// change and show them again afterwards.
		touchpointVisibility = isVisible;
	}

	/// <summary>
	/// 外装と内装の画面を切り替える
	/// </summary>
	/// <param name="viewPoint">表示するのが外装か、内装か</param>
	public void SwitchingInExterior(string viewPoint)
	{
		DebugView.Log("SceneMain#SwitchingInExterior - " + viewPoint);
		touchPointManager.HideTouchoint();
		// The match is exact and case-sensitive; any other value, including null, selects the
		// interior.
		if(viewPoint == "exterior")
		{
			ChangeExterior();
		}
		else
		{
			ChangeInterior();
		}
	}

	/// <summary>
	/// 外装画面表示
	/// </summary>
	public void ChangeExterior()
	{
		DebugView.Log("exec ChangeExterior");
		// If the view is already exterior, nothing happens: there is no camera change and no model
		// reload.
		if(isExteriorScene)
		{
			return;
		}
		CameraChanger.Current.ChangeCamera(CameraChanger.CameraType.OUTER);
		isExteriorScene = true;
		// isExteriorScene is set before the routine starts, and the routine sets it again from its
		// isExteria argument. Passing isChangeScene true makes it hide visible touchpoints during
		// the load and show them again afterwards.
		StartCoroutine(LoadModelFileRoutine(SceneStatus.Instance.CarStatus.CurrentCarSetting, true, true));
		EmanualDownloadContents emanualDC = new EmanualDownloadContents();
		touchPointManager.UpdateTouchpoint(GetCurrentGradeIndex(), emanualDC.IsInstalled(), true);
	}
	
	/// <summary>
	/// 内装画面表示
	/// </summary>
	public void ChangeInterior()
	{
		DebugView.Log("exec ChangeInterior");
		// Mirror of ChangeExterior: it switches to the inner camera and reloads the current car
		// setting as interior, but only when the exterior view was showing.
		if(!isExteriorScene)
		{
			return;
		}
		CameraChanger.Current.ChangeCamera(CameraChanger.CameraType.INNER);
		isExteriorScene = false;
		StartCoroutine(LoadModelFileRoutine(SceneStatus.Instance.CarStatus.CurrentCarSetting, false, true));
		EmanualDownloadContents emanualDC = new EmanualDownloadContents();
		touchPointManager.UpdateTouchpoint(GetCurrentGradeIndex(), emanualDC.IsInstalled(), false);
	}
	
	//--------------------------------------------------
	// 各種初期化
	//--------------------------------------------------
	/// <summary>
	/// 初期化処理の時間差実行。
	/// シーンロード直後はクラスの変数が中途半端にしかインスタンスされていない可能性があるので、
	/// 一時停止して様子を見る。
	/// </summary>
	IEnumerator InitRoutine()
	{
		DebugView.Log("InitRoutine【開始】");


		//--------------------------------------------------
		// バージョン情報読み込み
		//--------------------------------------------------
		DebugView.Info("(1/6)バージョン情報読み込み【開始】");
		// Each step is yielded, so version data and then native data are fully loaded before the
		// installed checks below run.
		yield return StartCoroutine(LoadVersionRoutine());
		DebugView.Info("(1/6)バージョン情報読み込み【終了】");

		//--------------------------------------------------
		// native取得データダウンロード
		//--------------------------------------------------
		DebugView.Info("ネイティブ取得データDL - 【開始】");
		yield return StartCoroutine(DownloadNativeData());
		DebugView.Info("ネイティブ取得データDL - 【終了】");

		//--------------------------------------------------
		// Car情報・モデルファイル取得
		// ダウンロード済みだったらいらないもの
		// ダウンロード未の場合、EasyUIの表示だけして終わり。
		//--------------------------------------------------
		BaseDownloadContents carDC = new CarContentsDownloadContents();
		BaseDownloadContents modelDC = new ModelDownloadContents();

		// Both contents must report installed for the 3D path; if either is missing, the 2D path
		// runs.
		if (carDC.IsInstalled() && modelDC.IsInstalled())
		{
			DebugView.Info("3D初期化に入ります");
			
			// ３Ｄ周りの初期化
			yield return StartCoroutine(InitWithContentsRoutine());
			
		}
		else
		{
			DebugView.Info("2D初期化に入ります");

			// コンテンツ未DLの時の初期化処理
			yield return StartCoroutine(InitWithoutContentsRoutine());
			
		}

		DebugView.Log("InitRoutine【終了】");

	}


	//--------------------------------------------------
	// 以下は InitRoutine で状況に応じて分岐して実行される
	//--------------------------------------------------

	/// <summary>
	/// コンテンツがある場合の初期化処理
	/// </summary>
	IEnumerator InitWithContentsRoutine()
	{
		//--------------------------------------------------
		// コンテンツ取得ステータス確認・表示OKならダウンロード開始
		//--------------------------------------------------
		BaseDownloadContents carDC = new CarContentsDownloadContents();
		BaseDownloadContents modelDC = new ModelDownloadContents();

		// InitRoutine calls this only after the same check has passed; when it still holds, the
		// car contents update runs before the setting bundle is loaded.
		if (carDC.IsInstalled() && modelDC.IsInstalled())
		{
			DebugView.Log("SceneMain - 初期化 - 車々情報Download確認・更新【開始】");
			yield return StartCoroutine(DownloadCarContentsRoutine());
			DebugView.Log("SceneMain - 初期化 - 車々情報Download確認・更新【終了】");
		}	
		

		//------------------------------------------------
		// setting.assetbundle取得・シーン追加
		//------------------------------------------------
		DebugView.Log("SceneMain - タッチポイントデータ取得【開始】");
		// The setting bundle loads first, so viewpoint markers from it may already have replaced
		// viewpointManager.viewpointList before UIInit receives the counts below.
		yield return StartCoroutine(InitSettingAsset());
		DebugView.Log("SceneMain - タッチポイントデータ取得【終了】");
		
	
		DebugView.Log("SceneMain - UI初期化処理開始");
		yield return StartCoroutine(UIInit(viewpointManager.ViewpointCount, envManager.EnvCount));
		DebugView.Log("SceneMain - UI初期化処理終了");
	
		DebugView.Info("SceneMain - フィールド・カメラ初期化処理");
		// InitFieldRoutine runs last; it attaches the outer camera and reads touchpoint.json from
		// the installed car contents.
		yield return StartCoroutine(InitFieldRoutine());
		DebugView.Info("SceneMain - フィールド・カメラ初期化処理");
		
	}


	/// <summary>
	/// コンテンツがダウンロードされていない場合の初期化処理
	/// </summary>
	IEnumerator InitWithoutContentsRoutine()
	{
		//--------------------------------------------------
		// UI初期化処理
		//--------------------------------------------------
		DebugView.Log("SceneMain - UI初期化(Init2D) 【開始】");
		yield return StartCoroutine(UIInit2D());
		DebugView.Log("SceneMain - UI初期化(Init2D) 【終了】");

		//--------------------------------------------------
		// コンテンツ取得ステータス確認・表示OKならダウンロード開始
		//--------------------------------------------------
		BaseDownloadContents carDC = new CarContentsDownloadContents();
		BaseDownloadContents modelDC = new ModelDownloadContents();


		// A download runs when either contents object lists at least one version to fetch; when
		// both lists are empty, only a log line is written.
		if (modelDC.GetDownloadVersion().Count > 0 || carDC.GetDownloadVersion().Count > 0)
		{
			DebugView.Log("SceneMain - 初期化 - 車々情報Download確認・更新【開始】");
			yield return StartCoroutine(DownloadCarContentsRoutine());
			DebugView.Log("SceneMain - 初期化 - 車々情報Download確認・更新【終了】");
		}
		else
		{
			DebugView.Log("SceneMain - 初期化 - 更新情報無し？");
		}
		
		//--------------------------------------------------
		// 本当にダウンロード出来たかどうかを確認
		//--------------------------------------------------
		if (!modelDC.IsInstalled() || !carDC.IsInstalled())
		{
			// コンテンツのダウンロード・インストールをしてもらうためにボタンは見せておく
			DebugView.Log("SceneMain - コンテンツが足りないみたいです");
			// After the optional download, both contents are checked again. If either is still
			// missing, the download button is shown; otherwise SCENE_TOP is loaded so that
			// InitRoutine starts over with the contents in place.
			viewController.ShowContentsDownloadButton();
		}
		else
		{
			// インストールが完了したので(ダウンロード＆インストール済みだったっぽい?)
			// もう一度初期化処理を行う
			Application.LoadLevel(SCENE_TOP);
		}
	}
	
	/// <summary>
	/// setting.assetbundleを取得してシーンに読み込む
	/// </summary>
	IEnumerator InitSettingAsset()
	{
		DebugView.Log("Start load setting.assetbundle");
		// The loader's callback stores the loaded GameObject in settingAsset, or null when it
		// receives none, and the code below reads that field.
		AssetBundleManager manager = new AssetBundleManager();
		IEnumerator ie;
		ie = manager.LoadMainAsset<GameObject>("setting",
		                                       delegate(GameObject go)
		{
			if (go != null)
			{
				DebugView.Log("[OK]setting.bundle load success");
				DebugView.Log(go.ToString());
				settingAsset = go;
			}
			else
			{
				DebugView.Log("[NG]setting.assetbundle load error.");
				settingAsset = null;
			}

			return;
		}
		                                    );


		// The loader's enumerator is stepped by hand, one step per frame, rather than handed to
		// StartCoroutine; the loop ends when it has no more steps.
		while (ie.MoveNext())
		{
			yield return null;
		}

		// The preset angle, tilt and zoom apply only in the exterior view;
		// UpdateEnvWithAssetSetting may set angle and zoom again from the bundle's camera markers.
		if(isExteriorScene)
		{
			//起動直後はカメラ視点だとリアフェンダーが中に入り込んで
			//汚く見えるので、ここだけアングルを変えておく。
			OutsideCamera outCam = Camera.mainCamera.gameObject.GetComponent<OutsideCamera>();
			outCam.SetTargetAngle(240);
			outCam.SetTargetTiltAngle(8);
			outCam.SetTargetZoomDistance(5);
		}

		if (settingAsset != null)
		{
			//--------------------------------------------------
			// 読み込みの終わった assetbundle の資産を走査して
			// 適切なものをシーンにインスタンスして追加する
			//--------------------------------------------------
			DebugView.Log("シーン上にタッチポイントオブジェクト生成");
			GameObject go = Instantiate(settingAsset) as GameObject;
			if(go == null) 
			{
				DebugView.Log("GameObject is null");
				UnityEngine.Object obj = Instantiate(settingAsset);
				DebugView.Log(obj.ToString());
			}
			// The name is copied before the loaded asset is destroyed on the next line, so the
			// clone loses Unity's (Clone) suffix. Destroying with allowDestroyingAssets true
			// removes the bundle's asset itself, leaving only the clone in the scene.
			go.name = settingAsset.name;
			DestroyImmediate(settingAsset, true);
			
			yield return null;
			// The markers are applied one frame after the clone is created; with no asset loaded,
			// this whole block is skipped and the cameras keep their current settings.
			UpdateEnvWithAssetSetting(go);
		}

		DebugView.Log("setting.assetbundle取得ルーチン完了");

		yield return null;
	}

	/// <summary>
	/// assetbundleから得られた情報が初めて来た時の設定。
	/// </summary>
	/// <param name="go">assetbundleファイルから得られたゲームオブジェクト</param>
	void UpdateEnvWithAssetSetting(GameObject go)
	{
		// Only one setting instance is kept: a previous colliderObject, whether set in the
		// inspector or by an earlier load, is destroyed and replaced by the new clone.
		if(colliderObject != null)
		{
			if(!colliderObject.Equals(go))
			{
				DebugView.Log("DESTROY***");
				DestroyImmediate(colliderObject, true);
				colliderObject = go;
			}
		}
		else
		{
			colliderObject = go;
		}

		//--------------------------------------------------
		// シーン上にインスタンスして追加したアセットの中身から
		// UnityEditor上でセットされていた値を、現在動かしているゲームオブジェクトにコピーする
		// この操作を行わないと起動状態（ユーザー操作）によるUnity側調整値がリセットされてしまう。
		//--------------------------------------------------
		go.transform.parent = carAssetContainer.transform.parent;
		// Each marker below is found by exact name; if several children share a name, the last one
		// visited wins.
		GameObject ground = null; // アセットの中から出てきた背景の箱オブジェクト
		GameObject center = null; // アセットの中から出てきた車の回転軸オブジェクト
		//アセットの中から出てきた設定用アタッチメント
		GameObject oExtCameraGo = null;
		GameObject oExtCameraMinGo = null;
		GameObject oExtCameraMaxGo = null;
		GameObject intCameraLookTarget = null;
		// Interior viewpoints are keyed by full name and kept in string order, so
		// IntCameraPosition-10 comes before IntCameraPosition-2; a repeated name overwrites the
		// earlier entry.
		SortedList<string, GameObject> intCameraGoList =
			new SortedList<string, GameObject>();
		// GetComponentsInChildren includes the root object itself and, with this overload, skips
		// inactive children, so disabled markers are ignored.
		foreach (Transform t in go.GetComponentsInChildren(typeof(Transform)))
		{
			GameObject child = t.gameObject;
			if (child.name == "CarCenter")
			{
				center = child;
			}
			else if (child.name == "Ground")
			{
				ground = child;
			}
			else if (child.name == "ExtCameraPosition")
			{
				oExtCameraGo = child;
			}
			else if (child.name == "ExtCameraPositionMin")
			{
				oExtCameraMinGo = child;
			}
			else if (child.name == "ExtCameraPositionMax")
			{
				oExtCameraMaxGo = child;
			}
			else if (child.name.StartsWith("IntCameraPosition-"))
			{
				//ビュー用のマウントポイントは、名前で
				//ソートできるリストに格納する
				intCameraGoList[child.name] = child;
			}
			// The tag is tested apart from the name chain, so any object, including a named
			// marker, can be the look target; the last tagged one found wins.
			if (child.CompareTag("LookTarget"))
			{
				intCameraLookTarget = child;
			}

		}
		//--------------------------------------------------
		// 車の補助欄のオブジェクトを車の設定用としてセット
		// 背景オブジェクトを環境オブジェクトとしてコピー
		//--------------------------------------------------

		if (ground != null)
		{
			DebugView.Log("背景の大地オブジェクトセット");
			// Only the surround container's position follows the Ground marker; its rotation and
			// scale are left as they are.
			envManager.surroundContainer.transform.position = ground.transform.position;
		}

		if (intCameraLookTarget != null)
		{
			//アウターカメラに注視点を設定
			OutsideCamera outCam = CameraChanger.Current.outerCamera;
			if (outCam != null)
			{
				DebugView.Log("アウタカメラ視点生成");
				// The old look target object is destroyed when it differs from the new one, so
				// repeated setting loads do not leave earlier targets behind.
				if(outCam.lookTarget != intCameraLookTarget)
				{
					DestroyImmediate(outCam.lookTarget, true);
				}
				
				outCam.lookTarget = intCameraLookTarget;

				//フェールセーフで、このターゲットにタグ付けしておく
				intCameraLookTarget.tag = "LookTarget";
			}
			if (oExtCameraGo != null)
			{
				//アウターカメラ本体ポジションもあって、かつ注視点もあるなら
				//そこからアングル割り出して更新する。

				outCam.transform.position = oExtCameraGo.transform.position;

				// The camera faces from the ExtCameraPosition marker toward the look target, and
				// that rotation's yaw becomes the orbit angle. For example, a target one unit
				// along +X from the camera gives a yaw of 90, so SetTargetAngle(90) is called.
				Quaternion lookAroundRotation =
					Quaternion.LookRotation(
						outCam.lookTarget.transform.position - oExtCameraGo.transform.position);
				outCam.transform.rotation = lookAroundRotation;
				outCam.SetTargetAngle(lookAroundRotation.eulerAngles.y);

				//カメラの最小限アングルにおけるズームアウト値は、アセットから取得したものをセット
				if(oExtCameraMinGo != null)
				{
					Vector3 minLook = oExtCameraMinGo.transform.position;
					// Height is flattened to the look target's, so only horizontal distance
					// counts; a marker at (3, 2, 4) and a target at (0, 1, 0) give a minimum zoom
					// of 5.
					minLook.y = outCam.lookTarget.transform.position.y;
					float minDistance = Vector3.Distance( minLook,
					                           outCam.lookTarget.transform.position);
					outCam.zoomDistanceLimitMin = minDistance;
				}
				
				//カメラの最大アングルにおけるズームアウト値は、アセットから取得したものをセット
				if(oExtCameraMaxGo != null)
				{
					Vector3 maxLook = oExtCameraMaxGo.transform.position;
					// Uses the same horizontal distance rule as the minimum to set the outer
					// camera's maximum zoom.
					maxLook.y = outCam.lookTarget.transform.position.y;
					float maxDistance = Vector3.Distance( maxLook,
					                          outCam.lookTarget.transform.position);
					outCam.zoomDistanceLimitMax = maxDistance;
				}

				//車との距離を算出して、距離の更新をしておく
				outCam.SetTargetZoomDistance(Vector3.Distance(outCam.transform.position,
				                                          outCam.lookTarget.transform.position));

			}
			InnerCamera InCam = CameraChanger.Current.innerCamera;
			// Interior viewpoints from the bundle replace the manager's list only when the inner
			// camera exists and at least one IntCameraPosition- marker was found. They are applied
			// only when a LookTarget was found, since this block sits inside that check.
			if (InCam != null && intCameraGoList.Count > 0)
			{
				DebugView.Log("設定ファイルよりインナー画面を断面");

				List<Transform> ViewList = viewpointManager.viewpointList;
				ViewList.Clear();
				foreach(GameObject vgo in intCameraGoList.Values)
				{
					DebugView.Log("オプション注視点生成："+vgo.name);
					ViewList.Add(vgo.transform);
				}
				// The first viewpoint in name order is selected and its local transform copied to
				// the inner camera, as ChangeInnerViewpoint does for later selections.
				viewpointManager.ChangeViewpoint(0);

				Transform selected = viewpointManager.CurrentViewpoint;
				InCam.UpdateCameraTransform(selected.localPosition, selected.localRotation);

			}

		}
		// The touchpoint container moves to the CarCenter marker's world position, whether or not
		// a look target was found.
		if (center != null)
		{
			GameObject touchPoints = touchPointManager.touchPointContainer;
			touchPoints.transform.position = center.transform.position;
		}
		
	}


	/// <summary>モデルファイルの読み込みメソッド。</summary>
	protected IEnumerator LoadModelFileRoutine(CarSetting carSetting, bool isExteria, bool isChangeScene = false)
	{
		// Set only when this routine hides touchpoints itself, so it restores exactly what it
		// removed.
		bool isTemporaryOffTouchpoint = false; //TouchPointを一時的に切っておくかどうか

		// シーンが変わる場合は、TouchPointがあったらいったん消しておく
		if(isChangeScene && touchpointVisibility)
		{
			isTemporaryOffTouchpoint = true; //終わりで復活させる
			touchPointManager.HideTouchoint();
		}

		// Timing marks are taken at the start, after the part change and after unloading unused
		// assets, and are logged at the end.
		DebugTimeCounter dt = new DebugTimeCounter();
		dt.Add();

		//設定ファイル待避
		AppConfig config = SceneStatus.Instance.AppConfig;
		//カレント状態更新
		SceneStatus.Instance.CarStatus.CurrentCarSetting = carSetting;
		//外装のリモデルかどうか(内装とはまるで別の扱い)
		isExteriorScene = isExteria;

		DefaultProgress progress = new DefaultProgress();
		progress.Message = "0%";
		// ShowProgress is started but not awaited, so it runs alongside the load and shares the
		// same progress object that ChangeParts receives.
		if(isNeedEnvLoad || carManager.isShowProgress(carSetting, isExteria))
		{
			StartCoroutine(ShowProgress(progress, Messages.ModelLoadMessage, false, false));
		}

		// リソース読み込みが必要な場合はリソース類を再ロード
		if(isNeedEnvLoad)
		{
			// A pending environment reload from ChangeCar runs before the parts change, so the
			// setting bundle and touchpoint data for the new car are reloaded first.
			yield return StartCoroutine(ReloadEnvRoutine());
		}

		yield return StartCoroutine(carManager.ChangeParts(carSetting, isExteria, progress));

		// Unused assets are unloaded only after ChangeParts finishes, and that unload is awaited
		// before touchpoints return and the completion callback fires.
		dt.Add();
		// 未使用リソースをすべて開放
		yield return Resources.UnloadUnusedAssets();
		dt.Add();

		//タッチポイント再表示
		if (isTemporaryOffTouchpoint)
		{
			// Touchpoints come back with the e-manual install state as read at this moment.
			EmanualDownloadContents emanualDC = new EmanualDownloadContents();
			touchPointManager.ShowTouchpoint(emanualDC.IsInstalled());
		}

		//ローディング完了を通知
		viewController.ShowCarCompleteCallback();

		DebugView.Log(dt.ToString());
		print(dt.ToString());

	}

	/// <summary>モデルファイルによって背景更新が必要な場合に再ロードする</summary>
	IEnumerator ReloadEnvRoutine()
	{
		// Cleared before the waits below, so a model load that starts while this reload runs does
		// not start a second one; unlike InitWithContentsRoutine, no UI setup is repeated.
		isNeedEnvLoad = false;

		//--------------------------------------------------
		// setting.assetbundle取得・シーン追加
		//--------------------------------------------------
		DebugView.Log("SceneMain - タッチポイントデータ取得【開始】");
		yield return StartCoroutine(InitSettingAsset());
		DebugView.Log("SceneMain - タッチポイントデータ取得【終了】");
		

		DebugView.Info("SceneMain - フィールド・カメラ初期化処理");
		yield return StartCoroutine(InitFieldRoutine());
		DebugView.Info("SceneMain - フィールド・カメラ初期化処理");
	}

	/// <summary>フィールド・カメラ初期化</summary>
	IEnumerator InitFieldRoutine()
	{
		Camera cam = Camera.mainCamera;
		
		//--------------------------------------------------
		// アウターカメラの動作対象に、シーンの中に入っている
		// LookTarget タグのついたゲームオブジェクトを探して適用する。
		//--------------------------------------------------
		DebugView.Log("LookTarget検索");
		// Prefers an object tagged LookTarget and falls back to one tagged Car; if neither exists,
		// the outer camera gets a null target.
		GameObject lookTarget = GameObject.FindGameObjectWithTag("LookTarget");
		if (lookTarget == null)
		{
			//見つからなかったのでフォールバック
			DebugView.Log("LookTargetが不在だよ");
			lookTarget = GameObject.FindGameObjectWithTag("Car");
		}
		else
		{
			DebugView.Log("LookTarget発見なしたよ");
		}
		
		//--------------------------------------------------
		// メインカメラに、アウターカメラを追加して設定する
		//--------------------------------------------------
		OutsideCamera outCam = cam.gameObject.GetComponent<OutsideCamera>();
		// An existing OutsideCamera is reused and re-enabled, or a new one is added, so the main
		// camera ends up with an enabled component.
		if (outCam == null)
		{
			outCam = cam.gameObject.AddComponent<OutsideCamera>();
		}
		else
		{
			// コンポーネントはあったけど Enebled が False になっているかもしれないので
			// 強制的に回す
			outCam.enabled = true;
		}
		outCam.targetCamera = cam.gameObject;
		outCam.lookTarget = lookTarget;
		outCam.enableSmooth = true;

		yield return null;

		string car = SceneStatus.Instance.CarStatus.Car;
		string generation = SceneStatus.Instance.CarStatus.Generation;
		// The JSON path comes from the car and generation saved in CarStatus, so it follows the
		// last ChangeCar.
		string path = ResourceUtil.URLConcat(
			ResourceUtil.GetLocalCarContentsPath(car, generation),
				"root", "jsonData", "touchpoint.json");

		// A missing or empty file logs an error and ends the routine before touchpoints are hidden
		// or parsed, leaving the previous touchpoints in place.
		if (!File.Exists(path))
		{
			DebugView.Error("タッチポイント定義JSONファイルがありません。初期化は終了いたします。\n" + path);
			yield break;
		}

		string jsonstr = System.IO.File.ReadAllText(path);
		if (string.IsNullOrEmpty(jsonstr))
		{
			DebugView.Error("タッチポイント定義JSONファイルが不正でした。初期化は終了致します。\n" + path);
			yield break;
		}

		touchPointManager.HideTouchoint();
		// Touchpoints are hidden before parsing, then refreshed for the current grade with the
		// exterior flag passed as true.
		touchPointManager.Parse(jsonstr);

		EmanualDownloadContents emanualDC = new EmanualDownloadContents();
		touchPointManager.UpdateTouchpoint(GetCurrentGradeIndex(), emanualDC.IsInstalled(), true);
		
		DebugView.Log("このルートはもう使用していません。確実に使わないことが分かれば削除して構わない。");
	}

	/// <summary>Emanualのダウンロードが完了した時の処理</summary>
	protected override void OnEmanualDownloadComplete()
	{
		EmanualDownloadContents emanualDC = new EmanualDownloadContents();
		touchPointManager.UpdateTouchpoint(GetCurrentGradeIndex(), emanualDC.IsInstalled(), isExteriorScene);
	}

	/// <summary>CarSettingに元づいてグレード入手切り替えをする処理</summary>
	public int GetCurrentGradeIndex()
	{
		// -1 means no car has been shown yet; ConvertGradeIdToIndex also returns -1 for ids it
		// cannot use.
		if(currentCarSetting == null)
		{
			return -1;
		}
		return ConvertGradeIdToIndex(currentCarSetting.gradeId);
	}

	/// <summary>TouchPointのDetailファイルで登録されているGradeIdと、実際のIndexを対応させる処理。</summary>
	public int ConvertGradeIdToIndex(string gradeId)
	{

		int gid;
		// The grade id is used directly as the index: "3" gives 3 and "0" gives 0, while "-2",
		// "abc" or null give -1.
		if (!Int32.TryParse(gradeId, out gid))
		{
			gid = -1; //エラー判定用数値
		}
		if (gid < 0)
		{
			gid = -1; //エラー判定用数値
		}
		return gid;
	}

	/// <summary>
	/// 背景変更
	/// </summary>
	/// <param name="index">背景のインデックス </param>
	private IEnumerator ChangeBackgroundRoutine(int index)
	{
		// The background switch itself is immediate; the routine waits one frame before telling
		// the view controller it has finished.
		LoadSurround(index);
		yield return null;
		viewController.ChangeBackgroundCompleteCallback();
		yield return null;
	}
	/// <summary>
	/// 背景変更メソッド
	/// </summary>
	/// <param name="index">背景のインデックス</param>
	public void ChangeBackground(int index)
	{
		DebugView.Log("background:" + index);
		StartCoroutine(ChangeBackgroundRoutine(index));
	}
	
	/// <summary>ビューポイント変更メソッド</summary>
	/// <param name="index">ビューポイントのインデックス</param>
	public void ChangeViewpoint(int index)
	{
		DebugView.Log("viewpoint:"+index);
		// The viewpoint changes synchronously, so the completion callback fires within the same
		// call.
		ChangeInnerViewpoint(index);
		viewController.ChangeViewpointCompleteCallback();
	}

	/// <summary>車変更メソッド</summary>
	/// <param name="args">変更する車の車種・世代</param>
	public void ChangeCar(Dictionary<string, object> args)
	{
		// The Car and Generation keys must be present. ReloadScene is optional, and when it is
		// absent a full scene reload happens. This overload always passes callbackToNative as
		// true.
		string car        = args["Car"].ToString();
		string generation = args["Generation"].ToString();
		bool reloadScene = true; //指定がなければ強制リロードがデフォルト
		if(args.ContainsKey("ReloadScene"))
		{
			reloadScene = (args["ReloadScene"] as bool?).Value;
		}

		ChangeCar(car, generation, reloadScene, true);
	}

	/// <summary>車変更メソッド</summary>
	/// <param name="carName">変更する車の車種</param>
	/// <param name="generationName">変更する車の世代</param>
	public void ChangeCar(string carName, string generationName, bool reloadScene = false, bool callbackToNative = false)
	{
		DebugView.Log(string.Format("ChangeCar:[{0}][{1}]", carName, generationName));

		//webversion.json判定処理
		VersionConfig.CarGenerationVersion cgv = null;
		// Takes the first entry in the web version list that matches both car and generation; only
		// listed pairs can be loaded.
		foreach(var cargen in SceneStatus.Instance.webVersionConfig.CarGenerationVersionList)
		{
			DebugView.Log(string.Format("ChangeCar: find[{0}][{1}]", cargen.Car, cargen.Generation));
			if(cargen.Car == carName && cargen.Generation == generationName)
			{
				cgv = cargen;
				break;
			}
		}

		//車が特定できなかったらエラー
		if(cgv == null)
		{
			// An unknown pair changes nothing; native is told of the failure only when
			// callbackToNative is set.
			DebugView.Log("車変更失敗。ネイティブコールバック");
			if(callbackToNative)
			{
				viewController.ChangeCarCallback(false, carName, generationName);
			}
			return;
		}
		else
		{
			DebugView.Log("車変更成功。読み込みを開始します。");
		}


		// Current parts are unloaded and the new car is saved to CarStatus before any reload, so
		// the next scene or model load reads the new car.
		carManager.UnloadAll();

		// Makes the next ShowCar switch to the exterior view.
		isNeedChengeExteriorScene = true;
		SceneStatus.Instance.CarStatus.Car = carName;
		SceneStatus.Instance.CarStatus.Generation = generationName;
		SceneStatus.Instance.CarStatus.Save();
		if(callbackToNative)
		{
			viewController.ChangeCarCallback(true, carName, generationName);
		}

		//リロード指定がなければ、次のモデル読み込み時に背景を再ロードする
		if (reloadScene)
		{
			// On the reload path, the exterior flag is set and the scene is loaded from SCENE_TOP
			// again.
			isExteriorScene = true;
			ReloadScene();
		}
		else
		{
			// Without a reload, this defers the setting bundle and field reload to the next
			// LoadModelFileRoutine.
			isNeedEnvLoad = true;
		}
	}
}

/*
 * Loads Unity asset bundles for the current car and generation from a local folder, as coroutines
 * that report staged progress through IProgressable. Each loader builds its path from SceneStatus,
 * checks that the file exists, opens the bundle by the strategy in loadType, then takes assets out
 * of it. The common bundle stays open with its loaded objects cached until it is unloaded or
 * replaced. Part bundles are unloaded with Unload(false) right after the callback, so the objects
 * handed out stay alive. Each load replaces stepProgress with a new three-step tracker, so
 * Progress and IsFinish follow only the most recently started load, and two concurrent loads share
 * it.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アセットバンドルのローダー
/// 
/// loadAllのソートがアルファベット、数字順なので、
/// Kit01右,02左,右になるならKitを01b,02a,01aにする
/// もしReplacement(関数の置き換え)が使いたければ（遅い）基本型に戻せば行けると思う
/// </summary>
public class AssetBundleManager : IProgressable {
	
	/// <summary>
	/// The open common bundle, kept until UnloadCommonAsset or the next LoadCommonAsset; it is
	/// assigned only after LoadAll has run on it.
	/// </summary>
	private AssetBundle sharedAssetBundle = null;
	/// <summary>
	/// Holds the LoadAll result of the common bundle so its objects stay referenced while that
	/// bundle is open.
	/// </summary>
	private UnityEngine.Object[] cachedCommonAsset;
	
	/// <summary>
	/// Null until the first load starts; until then Progress reports 0 and IsFinish reports false.
	/// </summary>
	private StepProgress stepProgress = null;
	
	/// <summary>
	/// Each loader branches on this identically; the last member falls through to the synchronous
	/// CreateFromFile branch.
	/// </summary>
	private enum LoadType
	{
		LoadFromAssetBundleCreateRequest,
		LoadFromWWW,
		LoadFromOtherOter,
	};
	
	private LoadType loadType =
		LoadType.LoadFromWWW;
	
	/// <summary>
	/// With this set, the WWW branch goes through Unity's bundle cache with a fixed version of 1,
	/// which is keyed by URL and version, so a file replaced at the same path still matches the
	/// cached entry.
	/// </summary>
	private bool enableWWWLoadFromCacheOrDownload = true;
	
	/// <summary>
	/// Read only by LoadAsset, where it picks LoadAsync with per-frame progress over a blocking
	/// Load.
	/// </summary>
	private bool _isAsyncLoad = true;
	
	public bool IsAsyncLoad
	{
		set {
			_isAsyncLoad = value;
		}
		get {
			return _isAsyncLoad;
		}
	}
	
	/// <summary>
	/// Passing true also destroys every object loaded from the common bundle, even ones still in
	/// use.
	/// </summary>
	public void UnloadAllAsset()
	{
		UnloadCommonAsset(true);
	}

	/// <summary>
	/// 共通アセットだけを読む
	/// </summary>
	/// <param name="isExterior">Is exterior.</param>
	public IEnumerator LoadCommonAsset(bool isExterior)
	{
		// Chooses between the base_ext and base_int bundle files.
		string suffix = (isExterior)? "ext" : "int";
	
		//３ステップ
		stepProgress = new StepProgress(3);
		
		// Collects timing marks; the part loaders print them at the end.
		DebugTimeCounter dt = new DebugTimeCounter();
		dt.Prefix = ">";
		
		//現在のアセットを解放する
		if(cachedCommonAsset != null) {
			cachedCommonAsset = null;
			// Unloads with true before loading the replacement, so objects from the previous
			// common load become invalid.
			sharedAssetBundle.Unload(true);
		}
		
		dt.Add();
		
		string car = SceneStatus.Instance.CarStatus.Car;
		string generation = SceneStatus.Instance.CarStatus.Generation;
		
		string path = ResourceUtil.URLConcat(new string[]{
				ResourceUtil.GetLocalCarModelPath(car, generation),
				"base_"+suffix+".assetbundle"
		});
		
		// A missing file ends the coroutine with only the first step begun.
		if(!File.Exists(path))
		{
			DebugView.Error("ファイルが存在しません : \n" + path);
			yield break;
		}
		
		dt.Add();

		// Step one (path check) is complete.
		stepProgress.NextStep();
		AssetBundle bundle = null;

		if(loadType == LoadType.LoadFromAssetBundleCreateRequest){
			byte[] data = File.ReadAllBytes(path);
			// Reads the whole file into memory and creates the bundle asynchronously, copying
			// request progress into the tracker each frame.
			AssetBundleCreateRequest req = AssetBundle.CreateFromMemory(data);
			//データの明示的破棄
			data = null;
			while (req.isDone == false){
				stepProgress.CurrentStepProgress = req.progress;
				yield return null;
			}
			bundle = req.assetBundle;
			req = null;
		}else if(loadType == LoadType.LoadFromWWW){
			WWW www = null;

			// WWW needs a URL, so the local path is converted to a file URL.
			string url = ResourceUtil.GetFileURLFromLocalPath(path);
			if (enableWWWLoadFromCacheOrDownload) {
				www = WWW.LoadFromCacheOrDownload(url, 1);
			} else {
				www = new WWW(url);
			}
			// This branch does not set CurrentStepProgress while waiting.
			while(!www.isDone){
				yield return null;
			}
			// On error the bundle stays null, so the null check below ends the load.
			if (www.error != null) {
				DebugView.Error(string.Format("Download Fail - \n URL:\n[{0}]\nReason:\n[{1}]", www.url, www.error));
			} else {
				bundle = www.assetBundle;
			}
			// Disposing releases the request; the bundle already taken from it is kept.
			www.Dispose();
		}else{
			// Synchronous open, so the step is marked complete at once.
			bundle = AssetBundle.CreateFromFile(path);
			stepProgress.CurrentStepProgress = 1f;
		}
		// A bundle that could not be opened ends the load, as a missing file does.
		if(bundle == null) {
			yield break;
		}


		dt.Add();

		stepProgress.NextStep();
		// Yields one frame between opening the bundle and loading all of its contents.
		yield return null;
		
		DebugView.Info("共通アセットバンドルをロード:" + path);
		
		// 共通アセットを読む
		cachedCommonAsset= bundle.LoadAll();
		sharedAssetBundle = bundle;
		// Third step complete; the common assets are now available.
		stepProgress.NextStep();
	}

	/// <summary>
	/// 共通アセットがロードされているか
	/// </summary>
	/// <returns><c>true</c>, if common asset loaded was ised, <c>false</c> otherwise.</returns>
	public bool IsCommonAssetLoaded()
	{
		// True once LoadCommonAsset has stored a bundle.
		return (sharedAssetBundle != null);
	}

	/// <summary>
	/// 共通アセットのアンロード
	/// </summary>
	public void UnloadCommonAsset(bool removeUsingAssets)
	{
		cachedCommonAsset = null;
		
		// The cast uses UnityEngine.Object's bool conversion, which is false for null or destroyed
		// objects.
		if((bool) sharedAssetBundle) {
			sharedAssetBundle.Unload(removeUsingAssets);
		}
	}


	/// <summary>
	/// Opens partsName.assetbundle, loads every asset, and passes the bundle's main asset cast to T
	/// to the callback. The callback gets null for a missing file, a bundle that failed to open, or
	/// a main asset that is not a T.
	/// </summary>
	public IEnumerator LoadMainAsset<T>(string partsName, Action<T> callback) where T : UnityEngine.Object
	{
		// キャッシュにいないので
		//１パーツのファイルのロード
		//２パーツのロード
		stepProgress = new StepProgress(3);
		
		DebugTimeCounter dt = new DebugTimeCounter();
		dt.Prefix = ">";
		
		dt.Add();

		string car = SceneStatus.Instance.CarStatus.Car;
		string generation = SceneStatus.Instance.CarStatus.Generation;
		
		string path = ResourceUtil.URLConcat(new string[]{
				ResourceUtil.GetLocalCarModelPath(car, generation),
				partsName+".assetbundle"
		});
		
		if(!File.Exists(path)) {
			DebugView.Error("ファイルが存在しません : \n" + path);
			callback(null);
			yield break;
		}
		
		dt.Add();
		
		stepProgress.NextStep();
		
		// アセットバンドルのロード
		AssetBundle bundle = null;

		DebugView.Log("アセットのロードを開始");
		
		if(loadType == LoadType.LoadFromAssetBundleCreateRequest){
			byte[] data = File.ReadAllBytes(path);
			AssetBundleCreateRequest req = AssetBundle.CreateFromMemory(data);
			//データの明示的破棄
			data = null;
			while (req.isDone == false){
				stepProgress.CurrentStepProgress = req.progress;
				yield return null;
			}
			bundle = req.assetBundle;
			req = null;
		}else if(loadType == LoadType.LoadFromWWW){
			WWW www = null;

			string url = ResourceUtil.GetFileURLFromLocalPath(path);
			if (enableWWWLoadFromCacheOrDownload) {
				www = WWW.LoadFromCacheOrDownload(url, 1);
			} else {
				www = new WWW(url);
			}
			while(!www.isDone){
				yield return null;
			}
			if (www.error != null) {
				DebugView.Error(string.Format("Download Fail - \n URL:\n[{0}]\nReason:\n[{1}]", www.url, www.error));
			} else {
				bundle = www.assetBundle;
			}
			www.Dispose();
		}else{
			bundle = AssetBundle.CreateFromFile(path);
			stepProgress.CurrentStepProgress = 1f;
		}
		// A bundle that could not be opened calls back with null, as a missing file does.
		if(bundle == null) {
			callback(null);
			yield break;
		}


		
		dt.Add();

		stepProgress.NextStep();
		
		// Loads every asset in the bundle before the main asset is read.
		UnityEngine.Object[] objects = bundle.LoadAll();
		dt.Add();
		
		DebugView.Log("go[0] = " + objects[0].ToString());

		// The cast with as yields null when the main asset is not a T.
		T assetObj = bundle.mainAsset as T;
		callback(assetObj);
		dt.Add();
		
		//リソースを解放
		bundle.Unload(false);
		dt.Add();
		
		stepProgress.NextStep();

		DebugView.Log(dt.ToString());
	}
	
	/// <summary>
	/// Like LoadMainAsset but hands back every asset of type T in the bundle; the array may be
	/// empty.
	/// </summary>
	public IEnumerator LoadAllAsset<T>(string partsName, Action<T[]> callback) where T : UnityEngine.Object
	{
		// キャッシュにいないので
		//１パーツのファイルのロード
		//２パーツのロード
		stepProgress = new StepProgress(3);
		
		DebugTimeCounter dt = new DebugTimeCounter();
		dt.Prefix = ">";
		
		dt.Add();

		string car = SceneStatus.Instance.CarStatus.Car;
		string generation = SceneStatus.Instance.CarStatus.Generation;
		
		string path = ResourceUtil.URLConcat(new string[]{
				ResourceUtil.GetLocalCarModelPath(car, generation),
				partsName+".assetbundle"
		});
		
		if(!File.Exists(path)) {
			DebugView.Error("ファイルが存在しません : \n" + path);
			callback(null);
			yield break;
		}
		
		dt.Add();
		
		stepProgress.NextStep();
		
		// アセットバンドルのロード
		AssetBundle bundle = null;

		DebugView.Log("アセットのロードを開始");
		
		if(loadType == LoadType.LoadFromAssetBundleCreateRequest){
			byte[] data = File.ReadAllBytes(path);
			AssetBundleCreateRequest req = AssetBundle.CreateFromMemory(data);
			//データの明示的破棄
			data = null;
			while (req.isDone == false){
				stepProgress.CurrentStepProgress = req.progress;
				yield return null;
			}
			bundle = req.assetBundle;
			req = null;
		}else if(loadType == LoadType.LoadFromWWW){
			WWW www = null;

			string url = ResourceUtil.GetFileURLFromLocalPath(path);
			if (enableWWWLoadFromCacheOrDownload) {
				www = WWW.LoadFromCacheOrDownload(url, 1);
			} else {
				www = new WWW(url);
			}
			while(!www.isDone){
				yield return null;
			}
			if (www.error != null) {
				DebugView.Error(string.Format("Download Fail - \n URL:\n[{0}]\nReason:\n[{1}]", www.url, www.error));
			} else {
				bundle = www.assetBundle;
			}
			www.Dispose();
		}else{
			bundle = AssetBundle.CreateFromFile(path);
			stepProgress.CurrentStepProgress = 1f;
		}
		// A bundle that could not be opened calls back with null, as a missing file does.
		if(bundle == null) {
			callback(null);
			yield break;
		}
		//この処理が長い（最大2秒）
		
		dt.Add();

		stepProgress.NextStep();

		// LoadAll with a type returns only assets of that type, and ConvertAll then casts each one
		// to T.
		UnityEngine.Object[] loadedObjects = bundle.LoadAll(typeof(T));
		T[] results = Array.ConvertAll(loadedObjects, obj => obj as T);
		dt.Add();
		// The callback runs before Unload(false), which keeps these objects loaded after the
		// bundle is released.
		callback(results);
		dt.Add();
		
		//リソースを解放
		bundle.Unload(false);
		
		dt.Add();
		
		stepProgress.NextStep();

		DebugView.Log(dt.ToString());
	}
	
	/// <summary>
	/// Loads the single asset named partsName from partsName.assetbundle; for example, partsName
	/// Kit01a reads Kit01a.assetbundle and the asset Kit01a inside it.
	/// </summary>
	public IEnumerator LoadAsset<T>(string partsName, Action<T> callback) where T : UnityEngine.Object
	{
		// キャッシュにいないので
		//１パーツのファイルのロード
		//２パーツのロード
		stepProgress = new StepProgress(3);
		
		DebugTimeCounter dt = new DebugTimeCounter();
		dt.Prefix = ">";
		
		dt.Add();

		string car = SceneStatus.Instance.CarStatus.Car;
		string generation = SceneStatus.Instance.CarStatus.Generation;
		
		string path = ResourceUtil.URLConcat(new string[]{
				ResourceUtil.GetLocalCarModelPath(car, generation),
				partsName+".assetbundle"
		});
		
		if(!File.Exists(path)) {
			DebugView.Error("ファイルが存在しません : \n" + path);
			callback(null);
			yield break;
		}
		
		dt.Add();
		
		stepProgress.NextStep();
		
		// アセットバンドルのロード
		AssetBundle bundle = null;

		if(loadType == LoadType.LoadFromAssetBundleCreateRequest){
			byte[] data = File.ReadAllBytes(path);
			AssetBundleCreateRequest req = AssetBundle.CreateFromMemory(data);
			//データの明示的破棄
			data = null;
			while (req.isDone == false){
				stepProgress.CurrentStepProgress = req.progress;
				yield return null;
			}
			bundle = req.assetBundle;
			req = null;
		}else if(loadType == LoadType.LoadFromWWW){
			WWW www = null;

			string url = ResourceUtil.GetFileURLFromLocalPath(path);
			if (enableWWWLoadFromCacheOrDownload) {
				www = WWW.LoadFromCacheOrDownload(url, 1);
			} else {
				www = new WWW(url);
			}
			while(!www.isDone){
				yield return null;
			}
			if (www.error != null) {
				DebugView.Error(string.Format("Download Fail - \n URL:\n[{0}]\nReason:\n[{1}]", www.url, www.error));
			} else {
				bundle = www.assetBundle;
			}
			www.Dispose();
		}else{
			bundle = AssetBundle.CreateFromFile(path);
			stepProgress.CurrentStepProgress = 1f;
		}
		// A bundle that could not be opened calls back with null, as a missing file does.
		if(bundle == null) {
			callback(null);
			yield break;
		}
		//この処理が長い（最大2秒）
		
		dt.Add();

		stepProgress.NextStep();


		// If the name is absent the callback gets null, but the bundle is still unloaded below.
		if(bundle.Contains(partsName)) {
			T bundleObject = null;
			if(IsAsyncLoad) {
				// The asynchronous load reports its progress during the third step.
				AssetBundleRequest assetLoadReq = bundle.LoadAsync(partsName, typeof(T));
				while (assetLoadReq.isDone == false){
					stepProgress.CurrentStepProgress = assetLoadReq.progress;
					yield return null;
				}
				bundleObject = assetLoadReq.asset as T;
			} else {
				// Loads without a type filter, then casts; a name match of another type gives
				// null.
				bundleObject = bundle.Load(partsName) as T;
			}

			dt.Add();
			callback(bundleObject);
		} else {
			callback(null);
		}

		dt.Add();
		
		//リソースを解放
		bundle.Unload(false);
		
		dt.Add();
		
		stepProgress.NextStep();

		DebugView.Log(dt.ToString());
	}

	/// <summary>
	/// Yields once and does no loading.
	/// </summary>
	IEnumerator LoadAssetWithAssetBundleRequest()
	{
		yield return null;
	}


	// IProgressable
	public float Progress
	{
		// Delegates to the current tracker, which belongs to the most recently started load.
		get {
			if(stepProgress == null) {
				return 0;
			} else {
				return stepProgress.Progress;
			}
		}
	}
	
	public bool IsFinish
	{
		get {
			if(stepProgress == null) {
				return false;
			} else {
				return stepProgress.IsFinish;
			}
		}
	}
	
	public string Message
	{
		get {
			// Always empty.
			return string.Empty;
		}
	}
}

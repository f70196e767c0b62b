/*
 * Swaps the parts of a car model in and out of the scene and recolours them. ChangeParts is the
 * coroutine entry point: it compares the part names now in the scene with the exterior or interior
 * list of a CarSetting, destroys parts that dropped out, loads new ones through AssetBundleManager
 * in AddSelectModel, then recolours through ChangeColor. Placed instances live in _selectedModel
 * under their part name, and coloured objects get per-object material copies from GetCopyMaterial,
 * so colour changes land on the copies. InitCar must run first, since it creates the dictionary
 * and the bundle manager. Overlapping ChangeParts calls are serialised through request numbers,
 * and the newest waiting request wins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;


public class CarManager {

    /// <summary>
    /// When true, every ChangeParts that adds parts reloads the common asset bundle first and
    /// unloads it afterwards; when false it stays loaded between calls and is reloaded only if
    /// missing or if the scene switches between exterior and interior.
    /// </summary>
    public bool isUnloadCommonAssetOnLoadFinish = true;
    private DefaultProgress _progress = null;
    private Transform parent;
    /// <summary>
    /// Part name to the instance placed for it, either an instantiated prefab or an empty
    /// placeholder; a name in here is not loaded again until DeselectModel or UnloadAll removes it.
    /// </summary>
    private Dictionary<string, GameObject> _selectedModel;
    public Dictionary<string, GameObject> SelectedModel { get { return _selectedModel; } }
    private AssetBundleManager assetBundleManager;
    /// <summary>
    /// Setting of the last ChangeParts that ran to its end without being interrupted; only assigned
    /// there.
    /// </summary>
    private CarSetting carSetting = null;
    /// <summary>
    /// Number of the request allowed to work, or -1 when none runs. A later request stores its
    /// number in waitingRequestSeq, which also makes the running request skip its remaining steps.
    /// Only one waiter is kept: a newer request overwrites it and the older waiter gives up.
    /// </summary>
    private long currentWorkingRequestSeq = -1;
    private long waitingRequestSeq = -1;
    /// <summary>
    /// Colour materials from the colour bundle, keyed by material name; null until
    /// InitColorMaterial runs and again after UnloadAll.
    /// </summary>
    private Dictionary<string, Material> materialDict;

    /// <summary>
    /// Maps each per-object copy to the material it was copied from. Only the keys are looked up,
    /// so a renderer that already holds a copy is recognised and not copied again.
    /// </summary>
    private Dictionary<Material, Material> copyMaterialDict = new Dictionary<Material, Material>();

    private bool isMaterialLoaded = false;
    /// <summary>
    /// Scene kind of the last completed change; a different kind in the next request forces the
    /// common bundle to be reloaded.
    /// </summary>
    private bool isExterior = false;

    public bool isAddMeshCollider = false;

    /// <summary>
    /// Cubemap written into the "_Cube" slot of coloured and reflective materials; null clears the
    /// slot.
    /// </summary>
    private Texture currentCubemap;

    /// <summary>
    /// Last colour material applied by ChangeColor, which Redraw applies again to every CarBody
    /// object.
    /// </summary>
    private Material currentMaterial;

    //処理の排他制御用
    private long requestSeq = 0;

    //------------------------------------------------------------------------------

    public void InitCar(Transform parent) {
        // Replaces the dictionary and bundle manager, so anything registered before is no longer
        // tracked here.
        _selectedModel = new Dictionary<string, GameObject>();
        assetBundleManager = new AssetBundleManager();
        this.parent = parent;
    }
    /** モデルの可視属性指定 */
    public void SetCarVisibility(bool visibility) {
        if (parent != null) {
            // Toggles the parent, so every part placed under it is shown or hidden together.
            parent.gameObject.SetActive(visibility);
        } else {
            DebugView.Log("親コンポーネントが設定されていません");
        }
    }

    //--------------------------------
    //処理の排他制御
    //--------------------------------
    private long GetRequestSeq() { return requestSeq++; }

    /// <summary>
    /// Compares the part names present in the scene with the list the setting wants for the chosen
    /// scene and returns true when ArrayUtil.GetDifferentArray reports any difference. A null
    /// setting gives false.
    /// </summary>
    public bool isShowProgress(CarSetting newCarSetting, bool isExterior)
    {
        if (newCarSetting == null)
        {
            return false;
        }
        string[] current = GetCurrentParts();
        string[] targetSetting = isExterior ? newCarSetting.eParts : newCarSetting.iParts;

        string[] differentParts = ArrayUtil.GetDifferentArray(current, targetSetting);
        var builder = new StringBuilder();
        foreach (var p in differentParts)
        {
            builder.Append(p).Append(" / ");
        }
        DebugView.Log("isShowProgress:[" + builder.ToString() + "]");

        return differentParts.Length > 0;
    }

    public string[] GetCurrentParts()
    {
        // FindGameObjectsWithTag returns only active objects, so parts under a hidden parent are
        // not reported.
        var go = GameObject.FindGameObjectsWithTag("Option");
        var list = new List<string>(go.Length);
        foreach (var x in go)
        {
            // The object name is what gets compared with the setting's part names, so an instance
            // has to carry its part's name to count as present.
            list.Add(x.name);
        }
        return list.ToArray();
    }

    //-------------------------------------
    //メインのパーツ切り替え
    //-------------------------------------
    public IEnumerator ChangeParts(CarSetting newCarSetting, bool isExteriaScene, DefaultProgress progress)
    {
        // Kept in a field so AddSelectModel progress can be reported; a newer call replaces it.
        _progress = progress;

        // A null setting finishes at once without taking a request number, so it neither
        // interrupts nor waits.
        if (newCarSetting == null)
        {
            if (_progress != null) { _progress.IsFinish = true; }
            yield break;
        }

        var oldSelected = SelectedModel;
        var currentSetting = carSetting;
        string[] currentParts = null;
        string[] newParts = null;
        // Example: request 0 arrives while idle and becomes the worker. Request 1 arrives during
        // its load, becomes the waiter and loops below; request 0 now fails IsCanWork, skips its
        // remaining steps and at its end hands its slot to 1. If request 2 arrives before that
        // handover, it overwrites the waiter and request 1 gives up.
        var requestSeq = GetRequestSeq();

        if (currentWorkingRequestSeq == -1)
        {
            currentWorkingRequestSeq = requestSeq;
        }
        else
        {
            waitingRequestSeq = requestSeq;
        }
        var waitingFlg = false;
        // Only the current waiter loops here, one frame per pass; once its number is no longer the
        // waiting one, by handover or by a newer request, it leaves the loop and the check below
        // decides.
        while (IsWaiting(requestSeq))
        {
            if (waitingRequestSeq != requestSeq)
            {
                //別のリクエストが来たのでキャンセル
                if (_progress != null) { _progress.IsFinish = true; }
                yield break;
            }
            waitingFlg = true;
            DebugView.Log("割り込みできるのを待っています…");
            yield return null;
        }
        if (waitingFlg)
        {
            DebugView.Log("割り込み実行を開始します");
        }
        // This is reached when the worker finished and handed over its number. A request that was
        // neither handed over nor still waiting gives up here; one that was handed over while a
        // newer request waits passes its number on to that request and gives up.
        if (!IsCanWork(requestSeq))
        {
            if (currentWorkingRequestSeq == requestSeq)
            {
                currentWorkingRequestSeq = waitingRequestSeq;
                waitingRequestSeq = -1;
            }
            if (_progress != null) { _progress.IsFinish = true; }
            yield break;
        }

        //ここまで来たら処理を実行

        //選択中の部材を取得
        currentParts = GetCurrentParts();

        //差分を抽出
        if (newCarSetting == null)
        {
            //必要情報がないならキャンセル
            DebugView.Error("車種設定がありません");
            if (_progress != null) { _progress.IsFinish = true; }
            yield break;
        }
        // newParts is eParts in the exterior scene and iParts otherwise; going by their use,
        // delParts lists parts to remove and addParts parts to load.
        newParts = isExteriaScene ? newCarSetting.eParts : newCarSetting.iParts;
        string[] delParts = ArrayUtil.GetDifferentArray(newParts, currentParts);
        string[] addParts = ArrayUtil.GetDifferentArray(currentParts, newParts);

        // Builds a log such as "DELParts:", "[a,b]", "ADDParts:", "[c]" on separate lines for
        // DebugView.Info.
        var sb = new StringBuilder();
        sb.AppendLine("DELParts:");
        sb.Append("[");
        bool isFirst = true;
        if (delParts != null)
        {
            foreach (var p in delParts)
            {
                if (!isFirst)
                {
                    sb.Append(",");
                }
                sb.Append(p);
                isFirst = false;
            }
        }
        sb.Append("]");
        sb.AppendLine();
        sb.AppendLine("ADDParts:").Append("[");
        isFirst = true;
        if (addParts != null)
        {
            foreach (var p in addParts)
            {
                if (!isFirst)
                {
                    sb.Append(",");
                }
                sb.Append(p);
                isFirst = false;
            }
        }
        sb.AppendLine("]");
        DebugView.Info(sb.ToString());


        //削除モデルの選択解除
        if (IsCanWork(requestSeq))
        {
            if (delParts != null && delParts.Length > 0)
            {
                DeselectModel(delParts);
                // Yielding the UnloadUnusedAssets operation waits until assets no longer
                // referenced by the destroyed parts are freed.
                yield return Resources.UnloadUnusedAssets();
            }
        }

        //追加部材を配置
        if (IsCanWork(requestSeq))
        {

            if (addParts != null && addParts.Length > 0)
            {
                //共通アセットのロード
                var isLoadCommonAsset = false;
                // isLoadCommonAsset records whether this call loaded the bundle, so that only the
                // loading call unloads it afterwards.
                if (isUnloadCommonAssetOnLoadFinish
                    || !assetBundleManager.IsCommonAssetLoaded()
                    || this.isExterior != isExteriaScene)
                {

                    DebugView.Info("共通アセットバンドルのロードを開始します");
                    var commonAssetLoadEnumerator = assetBundleManager.LoadCommonAsset(isExteriaScene);
                    DebugView.Info("共通アセットバンドルのロード中...");
                    // Driving the enumerator by hand advances it one step per frame; whatever it
                    // yields is dropped rather than handed to Unity.
                    while (commonAssetLoadEnumerator.MoveNext())
                    {
                        yield return null;
                    }
                    DebugView.Info("共通アセットバンドルのロードが完了しました");
                    isLoadCommonAsset = true;
                }

                //モデル追加

                
                yield return new WaitForSeconds(1);
                // The request number is passed along so AddSelectModel can stop between parts when
                // a newer request arrives.
                var addPartsEnumerator = AddSelectModel(requestSeq, isExteriaScene, newCarSetting, addParts);
                while (addPartsEnumerator.MoveNext())
                {
                    // AddSelectModel yields boxed floats; the cast turns any other value into
                    // null, which is not reported. Example: 0.456 sets Progress to 0.456 and
                    // Message to "46%".
                    var addmodelProgress = addPartsEnumerator.Current as float?;
                    if (addmodelProgress != null && _progress != null)
                    {
                        _progress.Progress = addmodelProgress.Value;
                        _progress.Message = string.Format("{0:0}%", addmodelProgress.Value * 100);
                    }
                    yield return Resources.UnloadUnusedAssets(); //1パーツ追加するごとにロードキャッシュをクリア
                }

                //共通アセットの解放
                if (isLoadCommonAsset && isUnloadCommonAssetOnLoadFinish)
                {
                    DebugView.Log("共通アセットをアンロードします");
                    assetBundleManager.UnloadCommonAsset(false);
                }
            }
        }

        //カラー指定部材を色変更
        if (IsCanWork(requestSeq))
        {
            // Colours every part of the new list, not only the added ones, by finding each object
            // by name in the scene; this also runs in the interior scene with the exterior colour
            // code.
            var changeColorEnumerator = ChangeColor(newCarSetting.eColorCd, newParts);
            while (changeColorEnumerator.MoveNext())
            {
                yield return null;
            }
        }

        //処理の最後に、設定情報を記録する
        if (IsCanWork(requestSeq))
        {
            // Recorded only when no newer request interrupted, so carSetting and isExterior
            // describe the last completed change.
            carSetting = newCarSetting;
            this.isExterior = isExteriaScene;
        }

        //ここまで来たらロード完了
        if (_progress != null)
        {
            _progress.IsFinish = true;
        }

        //待ち状態が存在したらその要求も消しておく
        //待っていた人が勝ち
        currentWorkingRequestSeq = waitingRequestSeq;
        waitingRequestSeq = -1;
        yield return null;
    }

    /// <summary>
    /// True only for the worker while nobody waits, so a waiting request makes all of the worker's
    /// later checks fail.
    /// </summary>
    public bool IsCanWork(long reqSeq)
    {
        return ((currentWorkingRequestSeq == reqSeq) && (waitingRequestSeq == -1));
    }

    public bool IsWaiting(long reqSeq)
    {
        // A waiter whose number already became the worker's would otherwise keep looping; clearing
        // it lets that request through to IsCanWork.
        if (waitingRequestSeq == currentWorkingRequestSeq)
        {
            //ロード終了しているのにリセットされずに残っているのはおかしい
            waitingRequestSeq = -1;
        }
        return waitingRequestSeq == reqSeq;
    }

    //-------------------------------
    //色替え
    //-------------------------------

    public void Redraw()
    {
        //カラー
        var carbodies = GameObject.FindGameObjectsWithTag("CarBody");
        // Uses currentMaterial, the last colour chosen by ChangeColor; reflection objects then
        // receive the current cubemap.
        foreach (var c in carbodies)
        {
            ApplyColor(currentMaterial, c);
        }
        //反射
        var reflections = GameObject.FindGameObjectsWithTag("Reflection");
        foreach (var r in reflections)
        {
            ApplyReflection(r);
        }
    }

    /// <summary>
    /// Loads the colour bundle on first use, then looks the colour up as "bc_" plus the code, e.g.
    /// code "X" gives key "bc_X". Each active object under go, go included, tagged CarBody gets
    /// that material's properties and the cubemap; ones tagged Reflection get only the cubemap. A
    /// missing key is logged and leaves colours and currentMaterial as they were.
    /// </summary>
    public IEnumerator ChangeColor(string ecolor, GameObject go)
    {
        if (go == null) { yield break; }

        if (!isMaterialLoaded)
        {
            //まだロードしていないなら色マテリアルをロード
            var ie = InitColorMaterial();
            while (ie.MoveNext())
            {
                yield return null;
            }
            // A load that found no material leaves the flag false, so the next call tries the
            // bundle again.
            isMaterialLoaded = materialDict.Count > 0;
        }
        //マテリアルの変更
        var colorKey = ("bc_" + ecolor);
        if (materialDict.ContainsKey(colorKey))
        {
            var mat = materialDict[colorKey];
            var childComponenets = go.GetComponentsInChildren<Transform>();
            foreach (var tr in childComponenets)
            {
                if (tr.CompareTag("CarBody"))
                {
                    ApplyColor(mat, tr.gameObject);
                }
                if (tr.CompareTag("Reflection"))
                {
                    ApplyReflection(tr.gameObject);
                }
            }
            currentMaterial = mat;
        }
        else
        {
            DebugView.Error("Color not found:[" + colorKey + "]");
        }
    }

    /// <summary>
    /// Each entry is looked up with GameObject.Find; names not found in the scene are skipped and
    /// found objects are coloured one after another.
    /// </summary>
    public IEnumerator ChangeColor(string ecolor, params string[] parts)
    {
        foreach (var partsPath in parts)
        {
            var go = GameObject.Find(partsPath);
            if (go != null)
            {
                var ie = ChangeColor(ecolor, go);
                while (ie.MoveNext())
                {
                    yield return null;
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Gives target its own copy of its renderer's material on first use and returns it; later
    /// calls find the copy as a key of copyMaterialDict and return it unchanged. Two objects
    /// sharing one material each get a separate copy. Returns null when target or its renderer is
    /// missing.
    /// </summary>
    private Material GetCopyMaterial(GameObject target)
    {
        if (target == null || target.renderer == null) { DebugView.Info("targetがありません"); return null; }
        var targetMat = target.renderer.sharedMaterial;
        if (!copyMaterialDict.ContainsKey(targetMat))
        {
            var newMat = new Material(targetMat);
            newMat.name = ("copy_" + targetMat.name);
            copyMaterialDict[newMat] = targetMat;
            target.renderer.sharedMaterial = newMat;
            targetMat = newMat;
        }
        return targetMat;
    }

    public void ApplyColor(Material changeMat, GameObject target)
    {
        var targetMat = GetCopyMaterial(target);

        if (targetMat == null)
        {
            return;
        }
        //シェーダを変更して色を変える
        var tex = targetMat.GetTexture("_SecondTex");
        if (targetMat.shader != changeMat.shader) { targetMat.shader = changeMat.shader; }
        targetMat.CopyPropertiesFromMaterial(changeMat);
        if (tex != null) { targetMat.SetTexture("_SecondTex", tex); }

        //反射マテリアルも再度変更
        ApplyReflection(target);
    }

    /// <summary>
    /// Writes the texture only when it differs; with currentCubemap null the slot is cleared.
    /// Objects without a renderer are skipped.
    /// </summary>
    public void ApplyReflection(GameObject target) {
        var targetMat = GetCopyMaterial(target);

        if (targetMat == null)
        {
            DebugView.Info("マテリアルがありません。スキップします");
            return;
        }
        var currentTex = targetMat.GetTexture("_Cube");
        if (currentTex != currentCubemap)
        {
            targetMat.SetTexture("_Cube", currentCubemap);
        }
    }


    private IEnumerator InitColorMaterial()
    {
        // The colour material bundle is loaded once per car, guarded by isMaterialLoaded, which
        // UnloadAll clears and a load that gave no material leaves false. The materials stay
        // usable after Unload(false) because loaded objects are kept.
        materialDict = new Dictionary<string, Material>();
        var car = SceneStatus.Instance.CarStatus.Car;
        var generation = SceneStatus.Instance.CarStatus.Generation;

        // The bundle file sits in the local model folder of the car and generation held by
        // SceneStatus; the whole file is read into memory and the bundle is created from those
        // bytes asynchronously.
        var colorMaterialUrl = ResourceUtil.GetLocalCarModelPath(car, generation);
        var path = ResourceUtil.URLConcat(colorMaterialUrl, "colormaterial.assetbundle");

        if (System.IO.File.Exists(path) == false)
        {
            DebugView.Error("No such material.[" + path + "]");
            yield break;
        }
        AssetBundleCreateRequest bundleRequest = AssetBundle.CreateFromMemory(System.IO.File.ReadAllBytes(path));
        while (!bundleRequest.isDone)
        {
            yield return null;
        }
        var bundle = bundleRequest.assetBundle;
        if (bundle == null)
        {
            DebugView.Error("Color load error:" + path);
            yield break;
        }
        // Only Material objects are kept, keyed by name; when two share a name, the later one
        // replaces the earlier.
        var objects = bundle.LoadAll();
        foreach (var obj in objects)
        {
            Material mat;
            if ((mat = (obj as Material)) != null)
            {
                materialDict[mat.name] = mat;
            }
        }
        bundle.Unload(false);
        yield return null;
    }

    //----------------------------------
    // モデル追加・削除
    //----------------------------------

    //新しいパーツを追加する
    //引数のpartsに指定した部材を追加する。
    //1.車種設定からプレハブのパスを取得
    //2.アセットバンドルをロード
    //3.プレハブを取得
    //4.プレハブに色変更のマテリアルを設定する。ベース部分はcarSetting.eColorCdで変更する
    //5.登録
    public IEnumerator AddSelectModel(long reqSeq, bool isExteriaScene, CarSetting carSetting, params string[] parts)
    {
        // Yields the overall fraction from StepProgress while loading; a null parts array yields
        // nothing. Parts already in _selectedModel count as finished steps.
        if (parts != null)
        {
            var total = parts.Length;
            var current = 0;

            StepProgress progress = new StepProgress(total);
            foreach (var itemKeyName in parts)
            {
                

                // Checked only before each part, so an interrupting request stops the loop between
                // parts while a part already loading completes first.
                if (IsCanWork(reqSeq) == false) { DebugView.Log("割り込みのため処理をキャンセルします"); yield break; }
                if (_selectedModel.ContainsKey(itemKeyName))
                {
                    current++;
                    progress.NextStep();
                    continue;//ロード済みならロードしない
                }

                //ロード実行
                GameObject loadItem = null;
                // When the loader passes null, an empty object tagged "Option" and named after the
                // part is registered instead, so the part counts as present and is not requested
                // again.
                var loadEnumerator = assetBundleManager.LoadAsset<GameObject>(itemKeyName, (GameObject go) =>
                {
                    //ロードした部材を取得
                    if (go == null)
                    {
                        var cgo = new GameObject(itemKeyName);
                        cgo.tag = "Option";
                        if (parent != null)
                        {
                            cgo.transform.parent = parent;
                        }
                        _selectedModel[itemKeyName] = cgo;
                    } else
                    {
                        var t1 = Time.realtimeSinceStartup;
                        // Instantiate appends "(Clone)" to the name; setting it back to the
                        // prefab's name keeps scene lookups by name working.
                        loadItem = GameObject.Instantiate(go) as GameObject;
                        var t2 = Time.realtimeSinceStartup;
                        loadItem.name = go.name;
                        if (parent != null)
                        {
                            loadItem.transform.parent = parent;
                        }

                        var t3 = Time.realtimeSinceStartup;

                        //衝突判定を追加
                        if (isAddMeshCollider)
                        {
                            // Only MeshRenderer objects without any collider get a MeshCollider,
                            // so existing colliders stay as they are.
                            var components = loadItem.GetComponentsInChildren<MeshRenderer>();
                            for (var cindex = 0; cindex < components.Length; cindex++)
                            {
                                var child = components[cindex];
                                if (child.gameObject.collider != null)
                                {
                                    continue;
                                }
                                child.gameObject.AddComponent<MeshCollider>();
                            }
                        }

                        var t4 = Time.realtimeSinceStartup;


                        //記録する
                        _selectedModel[itemKeyName] = loadItem;

                        // The instance already exists, so the loaded prefab is destroyed; true
                        // permits destroying an asset.
                        GameObject.DestroyImmediate(go, true);

                        var t5 = Time.realtimeSinceStartup;

                        // Logs seconds spent instantiating, naming and parenting, adding
                        // colliders, and registering plus destroying the prefab, then the total.
                        var sb = new StringBuilder();
                        sb.AppendFormat("# time1-2: {0:0.000}",t2-t1).AppendLine();
                        sb.AppendFormat("# time2-3: {0:0.000}",t3 - t2).AppendLine();
                        sb.AppendFormat("# time3-4: {0:0.000}",t4 - t3).AppendLine();
                        sb.AppendFormat("# time4-5: {0:0.000}",t5 - t4).AppendLine();
                        sb.AppendFormat("# time(total): {0:0.000}",t5 - t1).AppendLine();

                        DebugView.Log(sb.ToString());
                    }


                });
                while (loadEnumerator.MoveNext())
                {
                    // Within one part the fraction follows the bundle manager's own Progress
                    // value.
                    progress.CurrentStepProgress = assetBundleManager.Progress;
                    yield return progress.Progress;
                }
                // loadItem stays null when the loader gave no prefab, and ChangeColor then returns
                // at once; interior parts are not coloured here.
                if (isExteriaScene)
                {
                    var changeColorEnumerator = ChangeColor(carSetting.eColorCd, loadItem);
                    while (changeColorEnumerator.MoveNext())
                    {
                        yield return progress.Progress;
                    }
                }

                current++;
                progress.NextStep();
            }
        }
    }

    /// <summary>
    /// Also drops the colour materials, copies and current colour, so the next ChangeColor loads
    /// the colour bundle again.
    /// </summary>
    public void UnloadAll()
    {
        foreach (var model in _selectedModel.Values)
        {
            GameObject.DestroyImmediate(model);
        }
        currentMaterial = null;
        currentCubemap = null;
        materialDict = null;
        isMaterialLoaded = false;
        copyMaterialDict.Clear();
        _selectedModel.Clear();
        assetBundleManager.UnloadAllAsset();
    }

    /// <summary>
    /// Names that are not registered are ignored.
    /// </summary>
    public void DeselectModel(string[] parts)
    {
        foreach (var p in parts)
        {
            if (_selectedModel.ContainsKey(p))
            {
                //ロード済み
                var go = _selectedModel[p];
                GameObject.DestroyImmediate(go);//破棄
                _selectedModel.Remove(p);//登録削除
            }
        }
    }

    /// <summary>
    /// キューブマップ登録
    /// 新規ロード時用のマップ
    /// </summary>
    /// <param name="cubemap"></param>
    public void SetCubemap(Texture cubemap)
    {
        // Only stored; it reaches materials on later ApplyReflection calls, whereas ChangeCubemap
        // redraws at once.
        currentCubemap = cubemap;
        DebugView.Log("SetCubemap");
    }

    /// <summary>
    /// キューブマップ変更
    /// </summary>
    /// <param name="cubemap"></param>
    public void ChangeCubemap(Texture cubemap)
    {
        currentCubemap = cubemap;
        Redraw();
        DebugView.Log("ChangeCubemap");
    }

    /// <summary>
    /// 追加されているすべてのモデルを選択解除する
    /// </summary>
    public void DeselectModelAll()
    {
        // Keys are copied first because DeselectModel removes entries, and removing from a
        // dictionary while enumerating its Keys throws.
        DeselectModel(new List<string>(_selectedModel.Keys).ToArray());
    }

    public static string[] SampleDataMin
    {
        get
        {
            // Each get builds a new array, so callers may change it without affecting later reads.
            return new string[]
		    {
                "wheel-disk-_-2",
            };
        }
    }

    public static string[] SampleDataInteriaMin
    {
        get
        {
            return new string[]
		    {
                "I_Dashboard_1",
                "INT_Shared",
            };
        }
    }
    /// <summary>
    /// ロード試験用
    /// </summary>
    public static string[] SampleData
    {
        get
        {
            return new string[]
		    {
                "wheel-disk-_-2",
                "xx_cover-intake-f",
                "base_bc",
                "lamp-assy-comb-r",
                "lamp-assy-backup-_-2",
                "lamp-assy-turn-sd",
                "lamp-assy-head-_-1",
                "lamp-instl-lic",
                "cover-bmpr-lwr-f",
                "lamp-assy-f-turn",
                "bumper-face-f-_-2",
                "cover-bumper-f-_-2",
                "fog-lamp-assy-fr",
                "cover-sd-lwr-_-1_base",
                "cover-sd-lwr-_-1_bc",
                "muffler-assy-_-2",
                "garnish-ay-trunk-_-1",
                "base-licence-plate",
                "ornament-f",
                "ornament-r",
                "spoiler-assy-r",
                "molding-garnish-_-2",
                "number-plate-f",
                "number-plate-r",
                "cover-hdl-out-dr-_-1",
                "handle-out-dr-smt-_-3",
                "r-view-mir-assy-_-1",
                "window_frame-_-1",
                "xx_frame",
                "window_f_omote-_-2",
                "window_r_omote-_-1",
                "xx_anntena",
            };
        }
    }
}

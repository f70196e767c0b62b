/*
 * Downloads, unpacks and records versions of app content for a Unity scene, and reports results
 * back to a native host UI through viewController. The public entry points start coroutines that
 * follow one pattern. Each reloads the web version config when needed, checks free space and asks
 * the user to confirm. It then loops download, extraction and retry-or-abort dialogs while
 * ShowProgress shows a StepProgress. On success, zips are removed, web versions are copied into
 * the local version config and CarStatus, and a virtual completion hook runs. Other routines fetch
 * shared app contents and per-car native data, check the selected car against the server list and
 * delete folders of unlisted cars.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Readers;
using SharpCompress.Readers.Zip;
using SharpCompress.Writers;

/// <summary>
/// 共通用初期化クラス
/// </summary>
public class BaseSceneMain : MonoBehaviour
{
    /// <summary>
    /// Scene names passed to Application.LoadLevel; within this class only SCENE_TOP is loaded,
    /// after a car goes from not installed to fully installed.
    /// </summary>
    public const string SCENE_SPLASH = "splash";
    public const string SCENE_INITIAL_TOP = "initialtop";
    public const string SCENE_TOP = "top";

	/// <summary>
	/// Prefix placed directly in front of relative thumbnail paths in LoadCatalogImage; no
	/// separator is inserted, so the URL is this text immediately followed by the path from the
	/// catalog list.
	/// </summary>
	public const string THUMBNAIL_HOST = "http://catalog.example";

    // 入力受付フラグ
    public ViewController viewController = null;
    /// <summary>
    /// Raised by UIInit just before viewController.Init and cleared by initComplete, which the
    /// native side calls; UIInit yields one frame at a time while it stays true.
    /// </summary>
    private bool waitingInitComplete = false;
    /// <summary>
    /// The 2D counterpart of the flag above: raised by UIInit2D before viewController.Init2D and
    /// cleared by init2DComplete.
    /// </summary>
    private bool waitingInit2DComplete = false;
    protected bool isLoad = false;

    protected GameObject debugTarget = null;
    protected UnityEngine.Object mainAsset = null;
    protected ContentsManager.ConfigLoader configLoader = null;
    /// <summary>
    /// Holds one progress dialog at a time. ShowProgress closes whatever is stored here before
    /// creating a new one. CloseProgress closes it, so the running ShowProgress loop sees
    /// IsShowWindow turn false and destroys the dialog.
    /// </summary>
    protected UIAlertView progressView = null;
    /// <summary>
    /// ExtractZip yields a frame when the post-incremented entry counter is a multiple of this
    /// value before it rises, i.e. after the 1st, 6th, 11th… written file, so large archives don't
    /// freeze the UI for the whole extraction.
    /// </summary>
    private const int EXTRACT_PROGRESS_PAR_FILE = 5;

    //カタログルートフォルダ内で更新対象から除外するフォルダリスト
    private string[] CARNAMEROOT_IGNORE = new string[]{
        "appcontents",
        "temp",
    };
    /**
     * コンテンツマネージャ
     */
    public ContentsManager ContentsManager
    {
        get;
        protected set;
    }

    /// <summary>
    /// ダウンロードサイズ算出
    /// </summary>
    /// <returns>The download size.</returns>
    /// <param name="itemList">Item list.</param>
    private long CalculateDownloadSize(List<VersionItem> itemList)
    {
        // Sums contentLength over the items; an empty list gives 0, and items of 300 and 700 bytes
        // give 1000.
        long totalSize = 0;
        foreach (VersionItem item in itemList)
        {
            DebugView.Debug(item.ToString());
            totalSize += item.contentLength;
        }

        return totalSize;
    }

    /// <summary>
    /// size文字列化
    /// </summary>
    /// <returns>The size string.</returns>
    /// <param name="size">Size.</param>
    private string GetSizeString(long size)
    {
        // Divides by 1024 until the value falls below 1024 and uses the unit of the step where it
        // stopped. For example, 1536 is not below 1024 at i=0, becomes 1.5, and stops at i=1 as
        // KB.
        string[] sizeString = { "byte", "KB", "MB", "GB" };
        int index = 0;
        float fSize = size;
        for (int i = 0; i < sizeString.Length; i++)
        {
            if (fSize < 1024.0)
            {
                index = i;
                break;
            }

            fSize = fSize / 1024;
        }

        // One decimal is always printed, so 1536 becomes 1.5KB, 500 becomes 500.0byte and 1048576
        // becomes 1.0MB.
        return string.Format("{0:0.0}{1}", fSize, sizeString[index]);
    }

    /// <summary>
    /// 車種コンテンツをダウンロード（初期値現在車種）
    /// </summary>
    /// <returns>The car contents routine.</returns>
    public IEnumerator DownloadCarContentsRoutine(bool callbackToNative = false, bool onCompleteSceneJump = false)
    {
		// Fills in the car and generation stored in CarStatus and returns the other overload's
		// enumerator unchanged, so the caller still has to start it with StartCoroutine.
		CarStatus status = SceneStatus.Instance.CarStatus;
		return DownloadCarContentsRoutine(
			status.Car, status.Generation, 
			callbackToNative, onCompleteSceneJump);
	}


    /// <summary>
    /// 車種コンテンツをダウンロード
    /// </summary>
    /// <returns>The car contents routine.</returns>
	public IEnumerator DownloadCarContentsRoutine(string car, string generation, bool callbackToNative = false, bool onCompleteSceneJump = false)
    {
        // This car-and-generation tag identifies the job in every DownloadCompleteCallback of this
        // routine except the early network-error exit, which reports under the plain tag
        // CarContents.
        string callbackTypeName = string.Format("CarContents:{0}:{1}", car, generation);
        DebugView.Log(string.Format("Doanload:[{0}][callback:{1}][sceneJump:{2}]", callbackTypeName, callbackToNative, onCompleteSceneJump));

		// Contents and the 3D model are tracked as two separate download packages for the same car
		// and generation; throughout the routine the car counts as installed only when both
		// IsInstalled.
		CarContentsDownloadContents carDC = new CarContentsDownloadContents(car, generation);
        ModelDownloadContents modelDC =  new ModelDownloadContents(car, generation);

        // Taken before any work so that the end of the routine can tell a first install from an
        // update and jump scenes only in the first case.
        bool beforeHasContents = (carDC.IsInstalled() && modelDC.IsInstalled());

        // The download lists below come from the web version config, so it is fetched first when
        // not loaded. LoadVersionRoutine(false) also loads the local config if that is missing. It
        // ends with VerifyCarStatus, which may switch CarStatus to another car.
        if (!SceneStatus.Instance.webVersionConfig.IsLoad)
        {
            DebugView.Info("DownloadCarContentsRoutine - Webバージョンファイル再取得");
            yield return StartCoroutine(LoadVersionRoutine(false));
        }

        // GetDownloadVersion feeds extraction and zip removal, and GetYetDownloadList feeds the
        // size estimate and the download loop. Both are read only after VerifyDownloadVersion has
        // run on each package.
        carDC.VerifyDownloadVersion();
        modelDC.VerifyDownloadVersion();
        List<VersionItem> modelVersion = modelDC.GetDownloadVersion();
        List<VersionItem> contentsVersion = carDC.GetDownloadVersion();
        List<VersionItem> yetDownloadModelVersion = modelDC.GetYetDownloadList();
        List<VersionItem> yetDownloadContentsVersion = carDC.GetYetDownloadList();

        // 接続エラー
        if ((modelVersion.Count == 0 && !modelDC.IsInstalled()) ||
            (contentsVersion.Count == 0 && !carDC.IsInstalled()))
        {
            // Reached when either package has no server versions and is not installed locally, for
            // example a failed version fetch on a fresh device. An OK dialog is shown, native
            // callers get fail with the combined installed state, and the completion hook is not
            // called.
            yield return StartCoroutine(ShowNetworkErrorDialogRoutine());
            if (callbackToNative)
            {
                viewController.DownloadCompleteCallback("CarContents", "fail", (modelDC.IsInstalled() && carDC.IsInstalled()));
            }

            yield break;
        }

		// When neither package lists versions, everything is treated as current and the else
		// branch near the end reports success without any dialog.
		if (modelVersion.Count > 0 || contentsVersion.Count > 0)
		{
            // Only zips still to be fetched count toward the shown size; 3 MB of model plus 2 MB
            // of contents gives 5242880 bytes, shown as 5.0MB.
            long dlSize = CalculateDownloadSize(yetDownloadModelVersion) + CalculateDownloadSize(yetDownloadContentsVersion);
            string sizeString = GetSizeString(dlSize);
            int downloadCount = yetDownloadModelVersion.Count + yetDownloadContentsVersion.Count;
            int extractCount = modelVersion.Count + contentsVersion.Count;

            // ダイアログ結果
            bool abortDownload = false;
			bool dialogResult = false;
            // Written by the retry dialogs through this closure; true means the user chose to
            // retry, false that they gave up.
            Action<bool> dialogResultAction = delegate(bool res)
            {
                dialogResult = res;
            };

            // Free space must be at least three times the download size. A 100 MB download needs
            // 300 MB free; with less, the storage dialog is shown and the storage-error branch
            // reports fail to native callers.
            ulong diskFree = DeviceStatus.getDiskFree();
            DebugView.Info(string.Format("diskFree:{0} \ndlSize:{1}", diskFree, dlSize));

            // 容量不足
            if (!abortDownload && diskFree < (ulong)(dlSize*3))
            {
                yield return StartCoroutine(ShowStorageErrorDialogRoutine());
                abortDownload = true;
            }

            // ダウンロードを行うかどうか
            if (!abortDownload)
            {
                string message = string.Empty;
                // The wording depends only on whether contents still need fetching; when only the
                // model is pending, the 3D-model message is used.
                if (yetDownloadContentsVersion.Count == 0)
                {
                    message = "3Dモデルをダウンロードします。({0})よろしいですか?";
                }
                else
                {
                    message = "コンテンツをダウンロードします。({0})よろしいですか?";
                }

                UIAlertView alertView = UIAlertView.CreateAlert(string.Empty, string.Format(message, sizeString), UIAlertView.AlertType.YesNo);
                yield return StartCoroutine(alertView.ShowModal());
                // Any response other than ok is handled as a cancel: nothing is downloaded and
                // abortDownload is set.
                if (alertView.Response == "ok")
                {
                    bool isDoneDownload = false;
                    bool isSuccessContents = true;
                    bool isSuccessModel = true;
                    // Both callbacks AND each result into their flag, so one failed zip keeps the
                    // flag false for the rest of that pass; nothing but the reset at the top of
                    // the loop sets it back to true.
                    Action<bool> resultContentsCallback = delegate(bool result)
                    {
                        isSuccessContents &= result;
                    };
                    Action<bool> resultModelCallback = delegate( bool result )
                    {
                        isSuccessModel &= result;
                    };

                    // ダウンロードの最終処理が完了するまで、ダウンロードと展開を実施する
                    while (!isDoneDownload)
                    {
                        // 初期化
                        isSuccessContents = true;
                        // A retry reaches this point through continue, so the flags left false by
                        // the failed pass are cleared before starting over.
                        isSuccessModel = true;

                        // A new StepProgress for each attempt, with one step per pending download
                        // plus one per zip to extract; 1 pending and 2 to extract give 3 steps.
                        // The download and extract routines call NextStep once per item.
                        StepProgress sp = new StepProgress(downloadCount + extractCount);

                        // 進捗の表示
                        StartCoroutine(ShowProgress(sp, Messages.DownloadProgressTitle, true, false));

                        // Contentsファイルのダウンロード
                        DebugView.Info("BaseSceneMain - コンテンツのダウンロードを開始");
                        // Contents zips are fetched before model zips. The progress dialog started
                        // just above is not awaited; it runs alongside and polls sp every frame.
                        yield return StartCoroutine(DownloadZipRoutine(yetDownloadContentsVersion, carDC, resultContentsCallback, sp, true));

                        // ダウンロードエラー
                        if (!isSuccessContents)
                        {
                            // The progress window is closed before the retry dialog appears; the
                            // ShowProgress loop then sees the window gone and destroys it.
                            CloseProgress();
							yield return StartCoroutine(ShowDownloadErrorDialogRoutine(dialogResultAction));

                            // ダウンロードのリトライ
                            if (dialogResult)
                            {
                                // Retrying restarts the whole pass with a fresh StepProgress.
                                // DownloadZipRoutine skips any item that isDownloadedVersion
                                // reports as already present, so zips that arrived on the failed
                                // pass may not be fetched again.
                                continue;
                            }
                            else
                            {
                                if (sp != null)
                                {
                                    sp.IsFinish = true;
                                }

                                // Giving up also marks the model as failed, so no local version is
                                // recorded for either package and native callers receive cansel.
                                isDoneDownload = true;
                                isSuccessModel = false;
                                abortDownload = true;
                                break;
                            }
                        }

                        // Modelファイルのダウンロード
                        yield return StartCoroutine(DownloadZipRoutine(yetDownloadModelVersion, modelDC, resultModelCallback, sp, true));

                        // ダウンロードエラー
                        if (!isSuccessModel)
                        {
                            // Same retry-or-abort handling as for contents. On abort,
                            // isSuccessContents is forced false, so even fully downloaded contents
                            // get no version update.
                            CloseProgress();
							yield return StartCoroutine(ShowDownloadErrorDialogRoutine(dialogResultAction));

                            // ダウンロードのリトライ
                            if (dialogResult)
                            {
                                // Retrying here also repeats the contents download step, which may
                                // skip zips already on disk.
                                continue;
                            }
                            else
                            {
                                if (sp != null)
                                {
                                    sp.IsFinish = true;
                                }

                                isDoneDownload = true;
                                isSuccessContents = false;
                                abortDownload = true;
                                break;
                            }
                        }

                        // ダウンロード完了
                        DebugView.Info("BaseSceneMain - コンテンツのダウンロードが完了");

                        // コンテンツを展開
                        DebugView.Info("BaseSceneMain - コンテンツの展開を開始");
                        // Extraction begins only after both packages have downloaded.
                        // ExtractZipRoutine first checks that every zip exists at its expected
                        // length and fails the whole package on any mismatch. The zips are then
                        // unpacked into the car's root path.
                        yield return StartCoroutine(ExtractZipRoutine(contentsVersion, DownloadContentsType.Contents, car, generation, resultContentsCallback, sp));

                        // 展開エラー
                        if (!isSuccessContents)
                        {
                            // A failed extraction offers a retry of the whole pass, downloads
                            // included, because the loop restarts from the top.
                            CloseProgress();
                            yield return StartCoroutine(ShowExtractErrorDialogRoutine(dialogResultAction));
                            // 再ダウンロード
                            if (dialogResult)
                            {
                                // ダウンロードのリトライ
                                continue;
                            }
                            else
                            {
                                if (sp != null)
                                {
                                    sp.IsFinish = true;
                                }

                                isDoneDownload = true;
                                isSuccessModel = false;
                                abortDownload = true;
                                break;
                            }
                        }
                        // テクスチャを展開
                        yield return StartCoroutine(ExtractZipRoutine(modelVersion, DownloadContentsType.Model, car, generation, resultModelCallback, sp));
                        // 展開エラー
                        if (!isSuccessModel)
                        {
                            // On abort here, isSuccessContents is left as it is. Contents already
                            // extracted in this pass still have their zips removed and their local
                            // version updated below; only the model is left unrecorded.
                            CloseProgress();
                            yield return StartCoroutine(ShowExtractErrorDialogRoutine(dialogResultAction));
                            // 再ダウンロード
                            if (dialogResult)
                            {
                                // ダウンロードのリトライ
                                continue;
                            }
                            else
                            {
                                if (sp != null)
                                {
                                    sp.IsFinish = true;
                                }

                                isDoneDownload = true;
                                abortDownload = true;
                                break;
                            }
                        }

                        // 展開完了
                        DebugView.Info("BaseSceneMain - コンテンツの展開が完了");

                        // Marks the bar complete, so ShowProgress leaves its loop and closes and
                        // destroys the dialog on its next frame.
                        sp.IsFinish = true;

                        isDoneDownload = true;
                    }

                    // ローカルバージョンを更新
                    // ただしダウンロードのキャンセルが行われた場合は除く
                    if (isSuccessContents)
                    {
                        // ダウンロードが成功するとZipを削除
                        carDC.RemoveLocalZipAll(contentsVersion);

                        // Zips are removed only after a successful extraction; after a failure
                        // they remain on disk, where a later run may skip downloading them again.
                        DebugView.Info("BaseSceneMain - 車種コンテンツがダウンロード&展開に成功。ローカルバージョン更新");
                        // Copies the web config's version list for this car, generation and
                        // package into the local version config and writes it to file.
                        UpdateLocalVersionConfig(car, generation, DownloadContentsType.Contents);
                    }

                    if (isSuccessModel)
                    {
                        // ダウンロードが成功するとZipを削除
                        modelDC.RemoveLocalZipAll(modelVersion);

                        DebugView.Info("BaseSceneMain - 3Dモデルがダウンロード&展開に成功。ローカルバージョン更新");
                        UpdateLocalVersionConfig(car, generation, DownloadContentsType.Model);
                    }

                    if (isSuccessContents || isSuccessModel)
                    {
                        // CarStatus.ContentsVersion follows the web config once at least one
                        // package succeeded in this run.
                        UpdateContentsVersion();
                    }
                }
                else
                {
                    abortDownload = true;
                }

                // 終了コールバック
                // 呼び出し元がiosだった場合の処理
                if (callbackToNative)
                {
                    // abortDownload is true after a declined confirmation or a given-up retry;
                    // otherwise success is reported, retries or not.
                    string returnString = abortDownload ? "cansel" : "success";
                    viewController.DownloadCompleteCallback(callbackTypeName, returnString, (modelDC.IsInstalled() && carDC.IsInstalled()));
                }
            }
            // ストレージエラーで中止
            else
            {
                // 終了コールバック
                // 呼び出し元がiosだった場合の処理
                if (callbackToNative)
                {
                    // Only the storage check leads here, so this path reports fail rather than
                    // cansel.
                    viewController.DownloadCompleteCallback(callbackTypeName, "fail", (modelDC.IsInstalled() && carDC.IsInstalled()));
                }
            }
		}
        else
        {
            // 終了コールバック
            // 呼び出し元がiosだった場合の処理
            if (callbackToNative)
            {
                // Both packages were already current, so success is reported with no download.
                viewController.DownloadCompleteCallback(callbackTypeName, "success", (modelDC.IsInstalled() && carDC.IsInstalled()));
            }
        }

        // The virtual hook runs on every path except the early network-error exit, including
        // cancel and storage failure.
        OnCarContentsDownloadComplete ();

        bool afterHasContents = (modelDC.IsInstalled() && carDC.IsInstalled());
        // Jumps to the top scene only when requested and the car went from not installed to fully
        // installed in this call; updating an already installed car stays in the current scene.
        if (onCompleteSceneJump && !beforeHasContents && afterHasContents)
        {
            // 畳んでトップへ
            Application.LoadLevel(BaseSceneMain.SCENE_TOP);
        }

        yield return null;
    }

    /// <summary>
    /// 電子取扱説明書をダウンロード
    /// </summary>
    /// <returns>The e-manual routine.</returns>
    public IEnumerator DownloadEmanualRoutine(bool callbackToNative = false)
    {
		// Follows the car-contents flow for a single package: reload the web config if needed,
		// check the lists and the network, check storage, confirm, then download and extract in a
		// retry loop.
		EmanualDownloadContents emanualDC = new EmanualDownloadContents();
        emanualDC.VerifyDownloadVersion();

        if (!SceneStatus.Instance.webVersionConfig.IsLoad)
        {
            DebugView.Info("DownloadCarContentsRoutine - Webバージョンファイル再取得");
            yield return StartCoroutine(LoadVersionRoutine(false));
        }

        // As with car contents, the first list is used for extraction and zip removal, and the
        // second for the size shown and the download pass.
        List<VersionItem> emanualVersion = emanualDC.GetDownloadVersion();
        List<VersionItem> yetDownloadEmanualVersion = emanualDC.GetYetDownloadList();

        bool abortDownload = false;

        // エラー発生
        if (emanualVersion.Count == 0 && !emanualDC.IsInstalled())
        {
            // Fails only if the server lists nothing and no e-manual is installed. With a copy
            // installed and nothing listed, the routine skips the download block and reports
            // success.
            yield return StartCoroutine(ShowNetworkErrorDialogRoutine());

            // 終了コールバック
            // 呼び出し元がiosだった場合の処理
            if (callbackToNative)
            {
                viewController.DownloadCompleteCallback("Emanual", "fail", emanualDC.IsInstalled());
            }

            yield break;
        }

        if (emanualVersion.Count > 0)
        {
            long dlSize = CalculateDownloadSize(yetDownloadEmanualVersion);
            string sizeString = GetSizeString(dlSize);
            int downloadCount = yetDownloadEmanualVersion.Count;
            int extractCount = emanualVersion.Count;

            // ダイアログ結果
            bool dialogResult = false;
            Action<bool> dialogResultAction = delegate(bool res)
            {
                dialogResult = res;
            };

            // Same rule as for car contents: free space must be at least three times the pending
            // download size.
            ulong diskFree = DeviceStatus.getDiskFree();

            // 容量不足
            if (!abortDownload && diskFree < (ulong)(dlSize*3))
            {
                yield return StartCoroutine(ShowStorageErrorDialogRoutine());
                abortDownload = true;
            }

            // ダウンロードを行うかどうか
            if (!abortDownload)
            {
                UIAlertView alertView = UIAlertView.CreateAlert(string.Empty, string.Format("e-manualをダウンロードします。({0})よろしいですか?", sizeString), UIAlertView.AlertType.YesNo);
                yield return StartCoroutine(alertView.ShowModal());
                if (alertView.Response == "ok")
                {
                    // ダウンロードの最終処理が完了するまで、ダウンロードと展開を実施する
                    bool isDoneDownload = false;
                    bool isSuccessEmanual = true;
                    // ANDs every per-item result into isSuccessEmanual, so one failure keeps it
                    // false until the reset at the top of the next attempt.
                    Action<bool> resultCallback = delegate(bool isSuccess)
                    {
                        isSuccessEmanual &= isSuccess;
                    };

                    while (!isDoneDownload)
                    {
                        // 初期化
                        isSuccessEmanual = true;

                        StepProgress sp = new StepProgress(downloadCount + extractCount);

                        // 進捗の表示
                        StartCoroutine(ShowProgress(sp, Messages.DownloadProgressTitle, true, false));

                        // ダウンロード
                        DebugView.Info("BaseSceneMain - コンテンツの取得を開始");
                        // Only zips not yet downloaded are fetched; isDownloadedVersion may skip
                        // some of them on a retry.
                        yield return StartCoroutine(DownloadZipRoutine(yetDownloadEmanualVersion, emanualDC, resultCallback, sp, true));

                        // ダウンロードエラー
                        if (!isSuccessEmanual)
                        {
                            CloseProgress();

							yield return StartCoroutine(ShowDownloadErrorDialogRoutine(dialogResultAction));
                            // ダウンロードのリトライ
                            if (dialogResult)
                            {
                                continue;
                            }
                            else
                            {
                                if (sp != null)
                                {
                                    sp.IsFinish = true;
                                }

                                isDoneDownload = true;
                                abortDownload = true;
                                break;
                            }
                        }

                        DebugView.Info("BaseSceneMain - コンテンツの取得が完了");

                        // 展開
                        DebugView.Info("BaseSceneMain - コンテンツの展開を開始");
                        // The e-manual is unpacked under the download contents object's
                        // targetCarName and targetGenerationName, not under the CarStatus car.
                        yield return StartCoroutine(ExtractZipRoutine(emanualVersion, DownloadContentsType.Emanual, emanualDC.targetCarName, emanualDC.targetGenerationName, resultCallback, sp));

                        if (!isSuccessEmanual)
                        {
                            CloseProgress();

                            yield return StartCoroutine(ShowExtractErrorDialogRoutine(dialogResultAction));
                            // 再ダウンロード
                            if (dialogResult)
                            {
                                // ダウンロードのリトライ
                                continue;
                            }
                            else
                            {
                                if (sp != null)
                                {
                                    sp.IsFinish = true;
                                }

                                isDoneDownload = true;
                                abortDownload = true;
                                break;
                            }
                        }

                        // 展開完了
                        DebugView.Info("BaseSceneMain - コンテンツの展開が完了");

                        isDoneDownload = true;

                        sp.IsFinish = true;
                    }

                    // Zip removal, CarStatus.ContentsVersion and the local version config are
                    // updated only after a fully successful pass; any abort leaves
                    // isSuccessEmanual false.
                    if (isSuccessEmanual)
                    {
                        emanualDC.RemoveLocalZipAll(emanualVersion);

                        UpdateContentsVersion();
                        UpdateLocalVersionConfig(emanualDC.targetCarName, emanualDC.targetGenerationName, DownloadContentsType.Emanual);
                    }
                }
                else
                {
                    abortDownload = true;
                }
            }
        }

        // Sends cansel for a declined or abandoned download and success otherwise, including when
        // nothing was listed; a storage shortage also ends up as cansel here.
        if (callbackToNative)
        {
            string returnString = abortDownload ? "cansel" : "success";
            viewController.DownloadCompleteCallback("Emanual", returnString, emanualDC.IsInstalled());
        }

        // Runs on every path except the early network-error exit.
        OnEmanualDownloadComplete ();

		yield return null;
	}

	/// <summary>
	/// お知らせをダウンロード
	/// </summary>
	/// <returns>The news list routine.</returns>
	public IEnumerator DownloadNewsListRoutine(bool callbackToNative = false)
	{
		// Fetches the news list for the current car directly to its local path, with no version
		// check, confirmation, storage check or progress dialog.
		ContentsManager.ByteArrayLoader contentsLoader = new ContentsManager.ByteArrayLoader();
		string car = SceneStatus.Instance.CarStatus.Car;
		string generation = SceneStatus.Instance.CarStatus.Generation;
		string downloadURL = ResourceUtil.GetServerNewsListURL(car, generation);

		string localPath = ResourceUtil.GetLocalNewsListPath(car, generation);

		bool isSuccessContentsLoad = false;
		// An empty or missing body leaves the flag false and any existing file untouched;
		// otherwise the directory is created as needed and the file is overwritten.
		contentsLoader.Load(downloadURL, delegate(byte[] bytes) {
			if (bytes == null || bytes.Length == 0)
			{
				isSuccessContentsLoad = false;
				return;
			}

			Directory.CreateDirectory(Path.GetDirectoryName(localPath));
			File.WriteAllBytes(localPath, bytes);
			isSuccessContentsLoad = true;
		}, null);

		yield return StartCoroutine(contentsLoader);

		if (callbackToNative)
		{
			// The installed flag is File.Exists, so a failed fetch still reports true when an
			// earlier copy remains on disk.
			viewController.DownloadCompleteCallback("NewsList", isSuccessContentsLoad ? "success" : "fail", File.Exists(localPath));
		}
	}

    /// <summary>
    /// FAQをダウンロード
    /// </summary>
    /// <returns>The faq routine.</returns>
    public IEnumerator DownloadFaqRoutine(bool callbackToNative = false)
    {
		// Same flow as the e-manual routine for FAQ content, again extracted under the download
		// contents object's own car and generation.
		FaqDownloadContents faqDC = new FaqDownloadContents();
        faqDC.VerifyDownloadVersion();

        if (!SceneStatus.Instance.webVersionConfig.IsLoad)
        {
            DebugView.Info("DownloadFaqRoutine - Webバージョンファイル再取得");
            yield return StartCoroutine(LoadVersionRoutine(false));
        }

        List<VersionItem> faqVersion = faqDC.GetDownloadVersion();
        List<VersionItem> yetDownloadFaqVersion = faqDC.GetYetDownloadList();

        bool abortDownload = false;

        // エラー発生
        if (faqVersion.Count == 0 && !faqDC.IsInstalled())
        {
            // Fails only when the server lists no FAQ and none is installed; otherwise the routine
            // continues.
            yield return StartCoroutine(ShowNetworkErrorDialogRoutine());

            // 終了コールバック
            // 呼び出し元がiosだった場合の処理
            if (callbackToNative)
            {
                viewController.DownloadCompleteCallback("Faq", "fail", faqDC.IsInstalled());
            }

            yield break;
        }

        if (faqVersion.Count > 0)
        {
            DebugView.Debug(string.Format("count:{0}", faqVersion.Count));
            long dlSize = CalculateDownloadSize(yetDownloadFaqVersion);
            string sizeString = GetSizeString(dlSize);
            int downloadCount = yetDownloadFaqVersion.Count;
            int extractCount = faqVersion.Count;

            // ダイアログ結果
            bool dialogResult = false;
            Action<bool> dialogResultAction = delegate(bool res)
            {
                dialogResult = res;
            };

            ulong diskFree = DeviceStatus.getDiskFree();

            // 容量不足
            if (!abortDownload && diskFree < (ulong)(dlSize*3))
            {
                yield return StartCoroutine(ShowStorageErrorDialogRoutine());
                abortDownload = true;
            }

            // ダウンロードを行うかどうか
            if (!abortDownload)
            {
                UIAlertView alertView = UIAlertView.CreateAlert(string.Empty, string.Format("FAQをダウンロードします。({0})よろしいですか?", sizeString), UIAlertView.AlertType.YesNo);
                yield return StartCoroutine(alertView.ShowModal());
                // The response is copied out before Destroy, and only the copy is compared
                // afterwards.
                string alertResult = alertView.Response;
                alertView.Destroy();
                if (alertResult == "ok")
                {
                    // ダウンロードの最終処理が完了するまで、ダウンロードと展開を実施する
                    bool isDoneDownload = false;
                    bool isSuccessFaq = true;
                    // ANDs every per-item result into isSuccessFaq; the flag is reset at the top
                    // of each attempt.
                    Action<bool> resultCallback = delegate(bool isSuccess)
                    {
                        isSuccessFaq &= isSuccess;
                    };

                    while (!isDoneDownload)
                    {
                        // 初期化
                        isSuccessFaq = true;

                        StepProgress sp = new StepProgress(downloadCount + extractCount);

                        // 進捗の表示
                        StartCoroutine(ShowProgress(sp, Messages.DownloadProgressTitle, true, false));

                        // ダウンロード
                        DebugView.Info("BaseSceneMain - コンテンツの取得を開始");
                        yield return StartCoroutine(DownloadZipRoutine(yetDownloadFaqVersion, faqDC, resultCallback, sp, true));

                        // ダウンロードエラー
                        if (!isSuccessFaq)
                        {
                            CloseProgress();

							yield return StartCoroutine(ShowDownloadErrorDialogRoutine(dialogResultAction));
                            // ダウンロードのリトライ
                            if (dialogResult)
                            {
                                continue;
                            }
                            else
                            {
                                if (sp != null)
                                {
                                    sp.IsFinish = true;
                                }

                                isDoneDownload = true;
                                abortDownload = true;
                                break;
                            }
                        }

                        DebugView.Info("BaseSceneMain - コンテンツの取得が完了");

                        // 展開
                        DebugView.Info("BaseSceneMain - コンテンツの展開を開始");
                        // Extracted under faqDC's target car and generation; ExtractZipRoutine
                        // first checks all zips and fails the package if any is missing or the
                        // wrong length.
                        yield return StartCoroutine(ExtractZipRoutine(faqVersion, DownloadContentsType.Faq, faqDC.targetCarName, faqDC.targetGenerationName, resultCallback, sp));

                        if (!isSuccessFaq)
                        {
                            CloseProgress();
                            yield return StartCoroutine(ShowExtractErrorDialogRoutine(dialogResultAction));

                            // 再ダウンロード
                            if (dialogResult)
                            {
                                // ダウンロードのリトライ
                                continue;
                            }
                            else
                            {
                                if (sp != null)
                                {
                                    sp.IsFinish = true;
                                }

                                isDoneDownload = true;
                                abortDownload = true;
                                break;
                            }
                        }

                        // 展開完了
                        DebugView.Info("BaseSceneMain - コンテンツの展開が完了");

                        isDoneDownload = true;

                        sp.IsFinish = true;
                    }

                    // Versions and zip removal happen only after a fully successful pass.
                    if (isSuccessFaq)
                    {
                        faqDC.RemoveLocalZipAll(faqVersion);

                        UpdateContentsVersion();
                        UpdateLocalVersionConfig(faqDC.targetCarName, faqDC.targetGenerationName, DownloadContentsType.Faq);
                    }
                }
                else
                {
                    abortDownload = true;
                }
            }
        }

        // cansel for a declined, abandoned or storage-blocked download, success otherwise.
        if (callbackToNative)
        {
            string returnString = abortDownload ? "cansel" : "success";
            viewController.DownloadCompleteCallback("Faq", returnString, faqDC.IsInstalled());
        }

        OnFaqDownloadComplete ();

        yield return null;
    }

    /// <summary>
    /// カタログをダウンロード
    /// </summary>
    /// <returns>The download routine.</returns>
    public IEnumerator DownloadCatalogRoutine(CatalogInfo info, bool callbackToNative = false)
    {
        // 通信エラーで中止
        if (!DeviceStatus.isNetworkReachable())
        {
            // Catalogs skip the version config entirely: reachability is checked directly, and the
            // download later comes from info.url. Offline, native callers get fail with the
            // current HasCatalogContents result.
            yield return StartCoroutine(ShowNetworkErrorDialogRoutine());

            // 終了コールバック
            // 呼び出し元がiosだった場合の処理
            if (callbackToNative)
            {
                viewController.DownloadCompleteCallback(string.Format("Catalog:{0}", info.catalogId), "fail", HasCatalogContents(info.catalogId));
            }

            yield break;
        }

        bool abortDownload = false;
        ulong diskFree = DeviceStatus.getDiskFree();
        // sizeMB is converted to bytes; 2 MB gives 2097152 bytes, and the storage check then needs
        // 6291456 bytes free.
        ulong dlSize = (ulong)(info.sizeMB*1024*1024);
        string sizeString = GetSizeString((long)dlSize);
        // One download step and one extraction step, so the StepProgress has 2 steps, or 1 on
        // Android where extraction is skipped.
        int downloadCount = 1;
        int extractCount = 1;
        if (Application.platform == RuntimePlatform.Android)
        {
            // Androidはダウンロード時にデータを分割しているので解凍は必要ない
            extractCount = 0;
        }

        // ダイアログ結果
        bool dialogResult = false;
        Action<bool> dialogResultAction = delegate(bool res)
        {
            dialogResult = res;
        };

        // 容量不足
        if (!abortDownload && diskFree < dlSize*3)
        {
            yield return StartCoroutine(ShowStorageErrorDialogRoutine());
            abortDownload = true;
        }

        // Starts as success and becomes cansel if any path set abortDownload, so a storage
        // shortage is reported the same way as a user cancel.
        string returnString = "success";

        // ダウンロードを行うかどうか
        if (!abortDownload)
        {
            UIAlertView alertView = UIAlertView.CreateAlert(string.Empty, string.Format("データをダウンロードします。({0})よろしいですか?", sizeString), UIAlertView.AlertType.YesNo);
            yield return StartCoroutine(alertView.ShowModal());
            string alertResult = alertView.Response;
            alertView.Destroy();
            if (alertResult == "ok")
            {
                // ダウンロードの最終処理が完了するまで、ダウンロードと展開を実施する
                bool isDoneDownload = false;
                bool isSuccessCatalog = true;
                Action<bool> resultCallback = delegate(bool isSuccess)
                {
                    isSuccessCatalog &= isSuccess;
                };

                while (!isDoneDownload)
                {
                    // 初期化
                    isSuccessCatalog = true;

                    // A new StepProgress for every attempt, as in the other routines.
                    StepProgress sp = new StepProgress(downloadCount + extractCount);

                    // 進捗の表示
                    StartCoroutine(ShowProgress(sp, Messages.DownloadProgressTitle, true, false));

                    // ダウンロード
                    DebugView.Info("BaseSceneMain - コンテンツの取得を開始");
                    // Downloads info.url to a temporary zip named after the CarStatus car,
                    // generation and catalog id, or on Android directly to the catalog path. There
                    // is no skip check, so every retry downloads again.
                    yield return StartCoroutine(DownloadCatalogZipRoutine(info, resultCallback, sp, true));

                    // ダウンロードエラー
                    if (!isSuccessCatalog)
                    {
                        CloseProgress();

						yield return StartCoroutine(ShowDownloadErrorDialogRoutine(dialogResultAction));
                        // ダウンロードのリトライ
                        if (dialogResult)
                        {
                            continue;
                        }
                        else
                        {
                            if (sp != null)
                            {
                                sp.IsFinish = true;
                            }

                            isDoneDownload = true;
                            abortDownload = true;
                            break;
                        }
                    }

                    DebugView.Info("BaseSceneMain - コンテンツの取得が完了");

                    // 展開
                    if (Application.platform != RuntimePlatform.Android)
                    {
                        DebugView.Info("BaseSceneMain - コンテンツの展開を開始");
                        // Extracts with a password into the catalog directory. The temporary zip
                        // is then deleted after the extraction loop, whatever its result.
                        yield return StartCoroutine(ExtractCatalogZipRoutine(info, resultCallback, sp, true));

                        if (!isSuccessCatalog)
                        {
                            CloseProgress();
                            yield return StartCoroutine(ShowExtractErrorDialogRoutine(dialogResultAction));

                            // 再ダウンロード
                            if (dialogResult)
                            {
                                // ダウンロードのリトライ
                                continue;
                            }
                            else
                            {
                                if (sp != null)
                                {
                                    sp.IsFinish = true;
                                }

                                isDoneDownload = true;
                                abortDownload = true;
                                break;
                            }
                        }

                        // 展開完了
                        DebugView.Info("BaseSceneMain - コンテンツの展開が完了");
                    }

                    isDoneDownload = true;

                    sp.IsFinish = true;
                }
            }
            else
            {
                abortDownload = true;
            }
        }

        if (abortDownload)
        {
            returnString = "cansel";
        }

        // 終了コールバック
        if (callbackToNative)
        {
            viewController.DownloadCompleteCallback(string.Format("Catalog:{0}", info.catalogId), returnString, HasCatalogContents(info.catalogId));
        }

        // Runs on every path except the offline exit at the top.
        OnCatalogDownloadComplete();

        yield return null;
    }

    /// <summary>
    /// バージョンファイルを読み込み直す
    /// </summary>
    protected IEnumerator LoadVersionRoutine(bool forceReload = false)
    {
        // Loads the local version file for the current car and app version if needed, yields a
        // frame, then fetches the web version file. forceReload refreshes both even when already
        // loaded.
        AppConfig config = SceneStatus.Instance.AppConfig;
        CarStatus carStatus = SceneStatus.Instance.CarStatus;

        if (forceReload || !SceneStatus.Instance.localVersionConfig.IsLoad)
        {
            // A missing file is only logged; the local config stays unloaded.
            if (!SceneStatus.Instance.localVersionConfig.loadVersionFromFile(carStatus.Car, carStatus.Generation, config.AppVersion))
            {
                DebugView.Log("Local version file is not exist");
            }
        }

        yield return null;

        if (forceReload || !SceneStatus.Instance.webVersionConfig.IsLoad)
        {
            // まずServerのURLを取得
            string url = ResourceUtil.GetServerVersionFileURL();
            DebugView.Log("VersionFile: " + url);
            // An empty URL logs an error and skips the fetch, leaving the web config as it was;
            // VerifyCarStatus still runs afterwards.
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("url is nothing");
            }
            else
            {
                // ローダを作成
                ContentsManager.TextLoader loader = new ContentsManager.TextLoader();
                // サーバからファイルリストを取得するのはキャッシュを行わない
                loader.disableCache = true;
                // Both outcomes go through LoadVersionFromString: on success the text is parsed
                // and saved as the backup, and on error null is passed so the backup file is
                // parsed instead.
                loader.Load(url,
                    /* onLoaded */
                    delegate(string versionStr)
                    {
                        // JSONから読み込み
                        LoadVersionFromString(SceneStatus.Instance.webVersionConfig, versionStr);
                    },
                    /* onError */
                    delegate()
                    {
                        // ファイルがないかチェック
                        LoadVersionFromString(SceneStatus.Instance.webVersionConfig, null);
                    }
                );

                DebugView.Log("バージョン情報取得処理を開始します");
                // The loader is an IEnumerator and is run as a coroutine, so this routine resumes
                // once the request has finished or failed.
                yield return StartCoroutine(loader);
                DebugView.Log("バージョン情報取得処理が完了しました");
            }
        }

        // May replace the CarStatus car and generation with the first listed one and delete data
        // of cars no longer listed.
        VerifyCarStatus();
    }

	/// <summary>
	/// アプリ共通ファイルをダウンロード
	/// </summary>
	protected IEnumerator DownloadNativeData()
	{
		// Treated as offline only when both the native reachability check and Unity's
		// internetReachability report no connection.
		if (!DeviceStatus.isNetworkReachable() &&
		    Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.LogError("ネイティブ用データのロードに失敗しました - オフライン");
			yield break;
		}

		// Shared app contents are finished first. Per-car downloads are then started for every
		// available car without waiting, so this routine can end while they are still running.
		yield return StartCoroutine(LoadNativeCommon());

        List<object> carGenerationList = SceneStatus.Instance.webVersionConfig.GetAvailableCarList();
        if (carGenerationList != null)
        {
            foreach (object row in carGenerationList)
            {
                Dictionary<string, object> rowDict = row as Dictionary<string, object>;
                // Each row is expected to be a dictionary with Car and Generation string entries,
                // the same shape VerifyCarStatus reads.
                string car = rowDict["Car"] as string;
                string generation = rowDict["Generation"] as string;

                StartCoroutine(LoadNativeData(car, generation));
            }
        }

        yield return null;
	}

    /// <summary>
    /// 共通データの取得
    /// </summary>
    private IEnumerator LoadNativeCommon()
    {
        // Brings the CarStatus term and howtouse versions up to date from the local app contents
        // and the bundled AppConfig before comparing them with the server.
        VerifyLocalTermVersion(true);

        DebugView.Log("ネイティブ用データ(アプリ共通)をダウンロード");

        if (!DeviceStatus.isNetworkReachable() &&
            Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogError("ネイティブ用データのロードに失敗しました - オフライン");
            yield break;
        }

        // ダウンロード処理
        List<ContentsManager.FileDownloader> list = new List<ContentsManager.FileDownloader>();
        ContentsManager.FileDownloader downloader = null;

        // AppContents.json
        downloader = ContentsManager.downloadFile(
            ResourceUtil.GetServerAppContentsJSONURL(),
            ResourceUtil.GetLocalServerAppContentsJSONPath(),
            null);
        list.Add(downloader);

        // ダウンロードが完了するまで待つ
        while (downloader.MoveNext())
        {
            // Each MoveNext advances the download. The loop ends when the enumerator is exhausted,
            // successful or not, since no result callback is passed and nothing here checks the
            // outcome.
            yield return null;
        }

        // 確認が必要なリストを作成して取得
        AppContentsManager manager = SceneStatus.Instance.AppContentsManager;
        // CheckUpdate supplies the items the manager considers outdated; term and howtouse are
        // filtered again below against the versions held in CarStatus.
        List<AppContents.AppContentsItem> contentsList = manager.CheckUpdate();

        // 動的に切り替えているコンテンツを保持する
        string statusTermVersion = SceneStatus.Instance.CarStatus.TermVersion;
        string statusHowtouseVersion = SceneStatus.Instance.CarStatus.HowToVersion;
        if (contentsList != null && contentsList.Count > 0)
        {
            List<AppContents.AppContentsItem> cList = new List<AppContents.AppContentsItem>();
            // 利用規約
            int statusTermVersionInt;
            // Text that doesn't parse becomes 0 through TryParse.
            int.TryParse(statusTermVersion, out statusTermVersionInt);
            // このアプリの使い方
            int statusHowtouseVersionInt;
            int.TryParse(statusHowtouseVersion, out statusHowtouseVersionInt);
            foreach (var item in contentsList)
            {
                int itemVerInt;

                if (item.name == "term")
                {
                    string itemVer = item.version;
                    int.TryParse(itemVer, out itemVerInt);

                    // A term item is skipped when CarStatus already holds the same or a higher
                    // number. CarStatus 5 against server 5 is skipped, while server 6 is kept.
                    // Items with other names are kept without a check.
                    if (statusTermVersionInt >= itemVerInt)
                    {
                        DebugView.Log(string.Format("Skip term.[current:{0}({1})][appconfig:{2}({3})]",
                            statusTermVersion, statusTermVersionInt, itemVer, itemVerInt));
                        continue;
                    }
                }
                else if (item.name == "howtouse")
                {
                    string itemVer = item.version;
                    int.TryParse(itemVer, out itemVerInt);

                    if (statusHowtouseVersionInt >= itemVerInt)
                    {
                        DebugView.Log(string.Format("Skip howtouse.[current:{0}({1})][appconfig:{2}({3})]",
                            statusHowtouseVersion, statusHowtouseVersionInt, itemVer, itemVerInt));
                        continue;
                    }
                }

                cList.Add(item);
            }
            // contentsList now holds only the items to fetch; it is reused unchanged on every
            // retry below.
            contentsList = cList;
        }


        // 更新が必要なコンテンツがない
        if (contentsList == null || contentsList.Count == 0)
        {
            DebugView.Log("AppContents - 更新はありません");
            yield break;
        }

        // The user is told once before downloading. The loop that follows has no cancel and
        // repeats until every item succeeds.
        yield return StartCoroutine(UIAlertView.ShowAlert(string.Empty, Messages.TermUpdateMessage, UIAlertView.AlertType.OK));

        bool isSuccess = false;
        while (!isSuccess)
        {
            DefaultProgress progress = null;
            progress = new DefaultProgress();
            // The message starts at 0% and is replaced by the percent read from UpdateAppContents
            // below.
            progress.Message = "0%";
            StartCoroutine(ShowProgress(progress, Messages.DownloadProgressTitle, false, false));

            // ダウンロードする
            Action<bool> downloadCallback = delegate(bool result) 
            {
                isSuccess = result;
            };
            // UpdateAppContents is stepped by hand rather than started as a coroutine, so its
            // yielded floats can be read. A yield of 75 sets Progress to 0.75 and the message to
            // 75%; null yields only pass a frame.
            IEnumerator ie = UpdateAppContents(contentsList, downloadCallback);
            while (ie.MoveNext())
            {
                object o = ie.Current;
                if (o != null)
                {
                    float? prog = o as float?;
                    if (prog != null)
                    {
                        progress.Progress = prog.Value / 100;
                        progress.Message = string.Format("{0:0}%", prog.Value);
                    }
                }
                yield return null;
            }
            
            // Ends the ShowProgress loop so the dialog is closed and destroyed on its next frame.
            progress.IsFinish = true;

            yield return null;
            // サーバとの通信に失敗したのでエラー表示
            if (!isSuccess)
            {
                // After the alert, the while loop fetches every item in contentsList again,
                // including any that succeeded on the failed attempt.
                yield return StartCoroutine(UIAlertView.ShowAlert(Messages.NetworkErrorMustRetryTitle, Messages.NetworkErrorMustRetryMessage, UIAlertView.AlertType.OK));
            }
        }

        DebugView.Info("NativeCommon - ダウンロード完了");

        yield return null;
    }

    /// <summary>
    /// Works out the effective term and howtouse versions from the downloaded app contents and the
    /// bundled AppConfig via VerifyAppVersion, stores them in CarStatus and saves. reloadFile
    /// re-reads the local app contents first.
    /// </summary>
    private void VerifyLocalTermVersion(bool reloadFile)
    {
        AppContentsManager manager = SceneStatus.Instance.AppContentsManager;

        if (reloadFile)
        {
            manager.LoadLocalAppContents();
        }

        string dlVersion = string.Empty;
        if (manager.localAppContents != null)
        {
            AppContents.AppContentsItem term = manager.localAppContents.GetContentsItem(AppContents.ContentsType.TERM);
            if (term != null)
            {
                dlVersion = term.version;
            }
        }
        string bundleVersion = SceneStatus.Instance.AppConfig.TermVersion;

        string result = string.Empty;
        // VerifyAppVersion may delete the downloaded term folder when the bundled version is
        // newer.
        result = VerifyAppVersion(bundleVersion, dlVersion, ResourceUtil.GetLocalAppContentsTermPath());

        SceneStatus.Instance.CarStatus.TermVersion = result;

        // This App Function of use
        dlVersion = string.Empty;
        if (manager.localAppContents != null)
        {
            AppContents.AppContentsItem term = manager.localAppContents.GetContentsItem(AppContents.ContentsType.HOWTOUSE);
            if (term != null)
            {
                dlVersion = term.version;
            }
        }
        bundleVersion = SceneStatus.Instance.AppConfig.HowtouseVersion;

        result = string.Empty;
        result = VerifyAppVersion(bundleVersion, dlVersion, ResourceUtil.GetLocalAppContentsHowtousePath());

        SceneStatus.Instance.CarStatus.HowToVersion = result;



        // One save covers both the term and howtouse updates.
        SceneStatus.Instance.CarStatus.Save();
    }

    /// <summary>
    /// With both versions present, the download wins unless the bundle is strictly newer. Bundle 3
    /// with download 2 deletes contentsRoot and returns 3, and bundle 3 with download 3 or 4
    /// returns the download. With one present it is returned, and with neither the result is empty;
    /// unparsable text counts as 0.
    /// </summary>
    private string VerifyAppVersion(string bundleVersion, string dlVersion, string contentsRoot)
    {
        string result = string.Empty;

        // バンドルファイルとダウンロードファイルのバージョンがそろっている場合
        if (!string.IsNullOrEmpty(dlVersion) &&
            !string.IsNullOrEmpty(bundleVersion))
        {
            int dl;
            int.TryParse(dlVersion, out dl);
            int bundle;
            int.TryParse(bundleVersion, out bundle);

            // バンドル-ダウンロード
            if (dl < bundle)
            {
                if (Directory.Exists(contentsRoot))
                {
                    DebugView.Log("バンドルバージョンの方が新しいためローカル規約を削除");
                    // Recursive delete of the downloaded folder.
                    Directory.Delete(contentsRoot, true);
                }

                result = bundleVersion;
            }
            else
            {
                result = dlVersion;
            }
        }
        // ダウンロードファイルのバージョンがある場合
        else if (!string.IsNullOrEmpty(dlVersion))
        {
            result = dlVersion;
        }
        // バンドルファイルのバージョンがある場合
        // 初回起動時。通常はこっちに来ないはず
        else if (!string.IsNullOrEmpty(bundleVersion))
        {
            result = bundleVersion;
        }
        return result;
    }

    /// <summary>
    /// AppContentsを更新する
    /// </summary>
    /// <returns>The app contents.</returns>
    /// <param name="contentsList">Contents list.</param>
    private IEnumerator UpdateAppContents(List<AppContents.AppContentsItem> contentsList, Action<bool> callback)
    {
        // ファイルがないので終了
        if (contentsList == null || contentsList.Count == 0)
        {
            // An empty list counts as success so the caller's retry loop ends.
            callback(true);
            yield break;
        }

        AppContentsManager manager = SceneStatus.Instance.AppContentsManager;
        // ダウンロード処理
        List<ContentsManager.FileDownloader> downloaderList = new List<ContentsManager.FileDownloader>();
        // resultList holds one flag per downloader at the same index; each starts true and is
        // overwritten by its download callback, then again after extraction.
        List<bool> resultList = new List<bool>();

        ContentsManager.FileDownloader contentsDownloader = null;
        foreach (AppContents.AppContentsItem ac in contentsList)
        {
            DebugView.Log(string.Format("AppContents - コンテンツ更新[{0}]", ac.name));

            // 保存パス
            // versionがあるものは一時ディレクトリに落とす
            string contentsURL = null;
            // Zipped items are saved in the temporary directory and later extracted into the app
            // contents path; others are saved directly in the app contents path.
            if (ac.extractZip)
            {
                contentsURL = ResourceUtil.URLConcat(new string[] { 
                    ResourceUtil.GetLocalTemporaryDirPath(),
                    ac.fileName
                });
            }
            else
            {
                contentsURL = ResourceUtil.URLConcat(new string[] { 
                    ResourceUtil.GetLocalAppContentsPath(),
                    ac.fileName
                });
            }

            // The server URL is the app contents URL followed by the item name and file name.
            string contentsServerURL = ResourceUtil.URLConcat(new string[] { 
                ResourceUtil.GetServerAppContentsURL(),
                ac.name,
                ac.fileName
            });

            bool isSuccess = true;
            // Captured per iteration so each callback writes its own slot; it equals the position
            // the Add below fills.
            int resultIndex = resultList.Count;
            // ダウンロードファイルの設定
            contentsDownloader = ContentsManager.downloadFile(contentsServerURL, contentsURL, 
                delegate(bool b) 
                {
                    resultList[resultIndex] = b;
                }
            );
            // リストに追加
            downloaderList.Add(contentsDownloader);
            resultList.Add(isSuccess);
        }

        // 全部のダウンロードが終わるまで
        while (!isDownloadAll(downloaderList))
        {
            // 進捗の計算
            float progress = 0.0f;
            // A finished downloader counts as 1 and a running one by its Progress. With two
            // downloaders, one done and one at 0.5, the result is 1.5*100/2 = 75, yielded as a
            // float.
            foreach (ContentsManager.FileDownloader dl in downloaderList)
            {
                if (dl.IsFinish)
                {
                    progress += 1.0f;
                }
                else
                {
                    progress += dl.Progress;
                }
            }

            yield return progress*100/downloaderList.Count;
        }

        yield return null;

        // ダウンロードが成功していたら、解凍
        for (int i = 0; i < downloaderList.Count; ++i)
        {
            ContentsManager.FileDownloader downloader = downloaderList[i];
            AppContents.AppContentsItem ac = contentsList[i];
            bool isSuccess = resultList[i];

            // ダウンロードに失敗した
            if (!isSuccess)
            {
                DebugView.Log(string.Format("ダウンロードに失敗しました:{0}", ac.name));
            }
            else
            {
                DebugView.Log(string.Format("ダウンロードに成功しました:{0}", ac.name));

                // BOXにあがっているファイルを気合で解凍する必要がある
                if (ac.extractZip)
                {

                    // 解凍
                    string localPath = downloader.LocalFilePath;
                    // Unpacked into the app contents path and stepped inline. The callback clears
                    // isSuccess on failure, then deletes the temporary zip in every case and only
                    // logs if that delete fails.
                    IEnumerator ie = ExtractZip(localPath,
                        ResourceUtil.GetLocalAppContentsPath(), 
                        delegate(bool extractResult)
                        {
                            if (!extractResult)
                            {
                                DebugView.Log(string.Format("展開に失敗しました:{0}", ac.name));
                                isSuccess = false;
                            }
                            DebugView.Log(string.Format("展開に成功しました:{0}", ac.name));

                            //解凍終わったら一時フォルダのファイルは削除する
                            try
                            {
                                //ファイルがない時はDeleteExceptionが発生するのでチェック
                                if(!File.Exists(localPath))
                                {
                                    DebugView.Log(string.Format("appcontentsファイル削除に失敗。既にファイルがありません:{0}", localPath));
                                }
                                else
                                {
                                    DebugView.Log(string.Format("appcontentsダウンロードファイルを削除します:{0}", localPath));
                                    File.Delete(localPath);
                                }
                            }
                            catch (Exception e)
                            {
                                DebugView.Log(string.Format("appcontentsファイル削除に失敗:{0}(error:{1})", localPath, e.Message));
                            }
                        }, 
                        null 
                    );

                    while (ie.MoveNext())
                    {
                        yield return null;
                    }

                }

                // ダウンロードが成功したのでローカルの情報を更新します
                if (isSuccess)
                {
                    DebugView.Log("コンテンツの更新しました。ローカル情報を更新します");
                    // Local app contents are updated and saved item by item, so successful items
                    // stay recorded even when another item fails and the caller retries.
                    manager.UpdateLocalContents(ac);
                    manager.SaveLocalAppContents();

                    // termとhowtouseだったら即座に更新する
                    if (ac.name == "term")
                    {
                        // term and howtouse versions also go to CarStatus at once, so the filter
                        // in LoadNativeCommon skips them on later runs.
                        SceneStatus.Instance.CarStatus.TermVersion = ac.version;
                        SceneStatus.Instance.CarStatus.Save();
                    }
                    else if (ac.name == "howtouse")
                    {
                        SceneStatus.Instance.CarStatus.HowToVersion = ac.version;
                        SceneStatus.Instance.CarStatus.Save();
                    }
                }
                else
                {
                    DebugView.Log("コンテンツの更新に失敗しました");
                }

                // ダウンロードの成否を更新しておく
                resultList[i] = isSuccess;
            }
        }

        // 全部ダウンロード出来たかどうか
        bool finalResult = true;
        // finalResult is false if any slot is false; an item failing either download or extraction
        // makes the caller retry all items.
        foreach (bool b in resultList)
        {
            if (!b)
            {
                finalResult = false;
                break;
            }
        }

        DebugView.Log(string.Format("appconfig download[{0}]", finalResult));

        // The callback runs exactly once, after all downloads and extractions have been attempted.
        callback(finalResult);

        yield return null;
    }

	/// <summary>
	/// 必要なファイルをダウンロード
	/// </summary>
	/// <param name="car">Car.</param>
	/// <param name="generation">Generation.</param>
	private IEnumerator LoadNativeData(string car, string generation)
	{
		// Fetches two placeholder images, the news list and the catalog list for one car and
		// generation. The four downloads advance together because isDownloadAll steps each of them
		// once per frame.
		DebugView.Log(string.Format("ネイティブ用データ(世代ごと)をダウンロード[{0}][{1}]", car, generation));

		if (!DeviceStatus.isNetworkReachable() &&
			Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.LogError("ネイティブ用データのロードに失敗しました - オフライン");
			yield break;
		}

		// ダウンロード処理
		List<ContentsManager.FileDownloader> list = new List<ContentsManager.FileDownloader>();
		ContentsManager.FileDownloader downloader = null;

		downloader = ContentsManager.downloadFile(
			ResourceUtil.URLConcat(new string[] { 
				ResourceUtil.GetServerCarContentsURL(car, generation),
				"no_3dmodel/no_3dmodel.jpg" 
			}),
			ResourceUtil.URLConcat(new string[] { 
				ResourceUtil.GetLocalCarContentsPath(car, generation),
				"root/img/no_3dmodel.jpg"
			}),
			null
		);
		list.Add(downloader);

		downloader = ContentsManager.downloadFile(
			ResourceUtil.URLConcat(new string[] { 
				ResourceUtil.GetServerCarContentsURL(car, generation),
				"no_3dmodel/no_3dmodel_phone.jpg" 
			}),
			ResourceUtil.URLConcat(new string[] { 
				ResourceUtil.GetLocalCarContentsPath(car, generation),
				"root/img/no_3dmodel_phone.jpg"
			}),
			null
		);
		list.Add(downloader);

		downloader = ContentsManager.downloadFile(
			ResourceUtil.GetServerNewsListURL(car, generation),
			ResourceUtil.GetLocalNewsListPath(car, generation),
			null
		);
		list.Add(downloader);

        string currentCar = car;
        string currentGeneration = generation;
        // The car and generation are copied into locals used by the callback, which loads catalog
        // thumbnails only when the catalog list download succeeded.
        downloader = ContentsManager.downloadFile(
            ResourceUtil.GetServerCatalogListURL(car, generation),
            ResourceUtil.GetLocalCatalogListPath(),
            delegate(bool result)
            {
                // 必要な画像ダウンロード
                if (result)
                {
                    LoadCatalogImage(currentCar, currentGeneration);
                }
            }
        );
        list.Add(downloader);

		// ダウンロードが完了するまで待つ
		while (!isDownloadAll(list))
		{
			// Each isDownloadAll call advances every downloader by one step, so this
			// frame-by-frame poll is what drives them.
			yield return null;
		}
		DebugView.Info("ダウンロード完了");

		yield return null;
	}


    /// <summary>
    /// ローカルにあるカタログリストから画像をダウンロード(ネイティブ用データ)
    /// </summary>
    /// <returns></returns>
    private void LoadCatalogImage(string car, string generation)
    {
        // カタログのJSONを作成
        string catalogPath = ResourceUtil.GetLocalCatalogListPath();
        // Reads the saved catalog list synchronously from the fixed path that LoadNativeData
        // writes for every car.
        string catalogJson = System.IO.File.ReadAllText(catalogPath);
        DebugView.Log("json : " + catalogJson);
        Dictionary<string, object> dict = MiniJSON.Json.Deserialize(catalogJson) as Dictionary<string, object>;
        // Expects responseData.catalog to be a list of car entries, each with seriesCode,
        // generationCode and catalogList.
        List<object> catalogCarList = MiniJsonHelper.GetAsList(dict, new string[] { "responseData", "catalog" });

        // 車の世代カタログを取得
        List<object> catalogGenerationList = null;
        if (catalogCarList == null)
        {
            DebugView.Error("LoadCatalogImage - catalogjsonのパースに失敗しました");
            return;
        }
        foreach (object carItem in catalogCarList)
        {
            Dictionary<string, object> carCatalog = carItem as Dictionary<string, object>;
            if (carCatalog != null)
            {
                string seriesCode = carCatalog["seriesCode"].ToString();
                string generationCode = carCatalog["generationCode"].ToString();
                // The first entry whose seriesCode and generationCode match the requested car and
                // generation supplies catalogList; the loop stops there.
                if (seriesCode == car && generationCode == generation)
                {
                    DebugView.Log(string.Format("[Add]{0}/{1}", seriesCode, generationCode));
                    catalogGenerationList = MiniJsonHelper.GetAsList(carCatalog, new string[] { "catalogList" });
                    break;
                }
                else
                {
                    DebugView.Log(string.Format("[Skip]{0}/{1}(current:{2}/{3})", seriesCode, generationCode, car, generation));
                }
            }
        }

        if (catalogGenerationList == null)
        {
            DebugView.Error("LoadCatalogImage - car_library.jsonからカタログデータ取得に失敗しました。データがありません");
            return;
        }

        // サムネの出力先フォルダを作成
        string tempDir = ResourceUtil.GetLocalTemporaryDirPath();
        // Both the temporary and thumbnail directories get a .nomedia file through CreateNoMedia,
        // which does nothing outside Android.
        Directory.CreateDirectory(tempDir);
        CreateNoMedia(tempDir);
        string thumbDir = ResourceUtil.GetLocalCatalogThumbnailRoot(car, generation);
        Directory.CreateDirectory(thumbDir);
        CreateNoMedia(thumbDir);

        // ロードの作成
        foreach (object catalogItem in catalogGenerationList)
        {
            Dictionary<string, object> catalog = catalogItem as Dictionary<string, object>;
            if (catalog != null)
            {
                string thumbPath = catalog["thumbnailPath"].ToString();
                string thumbUrl = string.Empty;
                // Paths starting with http are used as full URLs; anything else is appended to
                // THUMBNAIL_HOST exactly as written.
                if (thumbPath.StartsWith("http"))
                {
                    thumbUrl = thumbPath;
                }
                else
                {
                    thumbUrl = string.Format("{0}{1}", THUMBNAIL_HOST, thumbPath);
                }

                // One thumbnail file per catalogId. Each download runs as its own coroutine and
                // isn't awaited, so LoadCatalogImage returns before any image arrives.
                string path = ResourceUtil.GetLocalCatalogThumbnailPath(car, generation, catalog["catalogId"].ToString());
                StartCoroutine(ContentsManager.downloadFile(
                    thumbUrl,
                    path,
                    null
                ));
            } // end if
        } // end foreach
    }

    /// <summary>
    /// UIの初期化
    /// </summary>
    public IEnumerator UIInit(int viewpointCount, int backgroundCount)
    {
        // ビューコントローラーを作る
        if (viewController == null)
        {
            // Created once and shared with UIInit2D; later calls reuse the existing controller.
            viewController = GameObjectUtil.CreateObjectAddNumber<ViewController>("ViewController", this.transform);
        }
        
        // 待機開始
        waitingInitComplete = true;

        // The wait flag was raised before Init is called, so an initComplete that arrives during
        // Init isn't overwritten afterwards.
        DebugView.Log("call native init");

        // 初期化する
        viewController.Init(viewpointCount, backgroundCount);

        // 外部からの入力が来るまで待つ
        while (waitingInitComplete)
        {
            // There is no timeout: the routine waits until initComplete is received.
            yield return null;
        }

        DebugView.Log("call native init end");

        yield return null;
    }

    /// <summary>
    /// UIの初期化
    /// </summary>
    /// <returns></returns>
    public IEnumerator UIInit2D()
    {
        // ビューコントローラーを作る
        if (viewController == null)
        {
            // Same controller and pattern as UIInit; completion comes through init2DComplete.
            viewController = GameObjectUtil.CreateObjectAddNumber<ViewController>("ViewController", this.transform);
        }

        // 待機開始
        waitingInit2DComplete = true;

        // 初期化する
        viewController.Init2D();

        // 外部からの入力が来るまで待つ
        while (waitingInit2DComplete)
        {
            // Waits with no timeout until init2DComplete clears the flag.
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// zipファイルをダウンロードする
    /// </summary>
    /// <returns>ダウンロードの完了したファイルパス一覧</returns>
    private IEnumerator DownloadZipRoutine(List<VersionItem> itemList, BaseDownloadContents downloadContents, Action<bool> resultCallback, StepProgress sp = null, bool abortOnError = true)
    {
        // Downloads each item's zip from the server URL for the target car and generation to
        // GetLocalContentsZipPath. Each result goes to resultCallback and sp advances once per
        // item. With abortOnError the loop stops at the first failure without advancing sp.
        string zipTempDir = ResourceUtil.GetLocalTemporaryDirPath();

        // ファイルのダウンロード
        foreach (VersionItem item in itemList)
        {
            bool isSuccessContentsLoad = false;
			string downloadURL = downloadContents.GetServerContentsZipURL(
                item,
                downloadContents.targetCarName,
                downloadContents.targetGenerationName);
            string savePath = downloadContents.GetLocalContentsZipPath(item);

			// ダウンロード済みの場合はスキップ
			if (downloadContents.isDownloadedVersion(item))
			{
				// A skipped item counts as a success and still advances sp.
				DebugView.Info("既にダウンロード済みのためスキップ[" + item.versionName + "]");
                isSuccessContentsLoad = true;
			}
			else
			{
				ContentsManager.ByteArrayLoader contentsLoader = new ContentsManager.ByteArrayLoader();

				// An empty body means failure. Otherwise the temporary directory is created if
				// needed and the zip is written to savePath.
				contentsLoader.Load(downloadURL, delegate(byte[] bytes) {

					if (bytes == null || bytes.Length == 0)
					{
						// 失敗コールバック
						isSuccessContentsLoad = false;
						return;
					}

					// データがある場合は保存
					if (!Directory.Exists(zipTempDir)){
						Directory.CreateDirectory(zipTempDir);
					}
					DebugView.Info("コンテンツデータを保存\n" + zipTempDir);
					File.WriteAllBytes(savePath, bytes);

					isSuccessContentsLoad = true;

				}, null );

				// ダウンロード開始
				DebugView.Info(string.Format("ZIPダウンロードを開始します。\nURL:\n{0}", downloadURL));

				// Stepping the loader by hand lets its Progress feed the current step of sp every
				// frame.
				while(contentsLoader.MoveNext())
				{
					if (sp != null)
					{
						sp.CurrentStepProgress = contentsLoader.Progress;
					}

					yield return null;
				}
			}

			if (resultCallback != null)
			{
				resultCallback(isSuccessContentsLoad);
			}

			if (isSuccessContentsLoad)
			{
				DebugView.Info("DownloadZipRoutine - ZIPダウンロードに成功しました。");
			}
			else
			{
				DebugView.Error("DownloadZipRoutine - ZIPダウンロードに失敗しました。");

				if (abortOnError)
				{
					// Stops at the first failure; the caller sees the false result and shows the
					// retry dialog.
					yield break;
				}
			}

			if (sp != null)
			{
				// NextStep only after a successful item or when errors are tolerated.
				sp.NextStep();
			}
			yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// zipファイルをダウンロードする（カタログ用）
    /// </summary>
    private IEnumerator DownloadCatalogZipRoutine(CatalogInfo info, Action<bool> resultCallback, StepProgress sp = null, bool abortOnError = true)
    {
        // The temporary zip name must match the one ExtractCatalogZipRoutine builds from the same
        // CarStatus values: car A, generation G and catalog 12 give catalog_A_G_12.zip.
        string zipSaveDir = ResourceUtil.GetLocalTemporaryDirPath();
        bool isSuccessContentsLoad = false;
        string car = SceneStatus.Instance.CarStatus.Car;
        string generation = SceneStatus.Instance.CarStatus.Generation;
        // カタログのファイル名はプレフィックスを車/世代にしていしているため、ここで指定する
        string zipFileName = string.Format("catalog_{0}_{1}_{2}.zip", car, generation, info.catalogId);
        string savePath = ResourceUtil.URLConcat(new string[] { zipSaveDir, zipFileName });

        // Android用の例外処理
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the file goes directly to the catalog path and is never extracted;
            // HasCatalogContents then looks for a file rather than a directory.
            zipFileName = info.catalogId;
            savePath = ResourceUtil.GetLocalCatalogPath(info.catalogId, car, generation);
            zipSaveDir = ResourceUtil.GetLocalCatalogRootPath(car, generation);
        }

        ContentsManager.ByteArrayLoader contentsLoader = new ContentsManager.ByteArrayLoader();

        contentsLoader.Load(info.url, delegate(byte[] bytes) {

            if (bytes == null || bytes.Length == 0)
            {
                    // 失敗コールバック
                    isSuccessContentsLoad = false;
                    return;
                }

                // データがある場合は保存
                if (!Directory.Exists(savePath)){
                    Directory.CreateDirectory(zipSaveDir);
                }
                DebugView.Info("コンテンツデータを保存\n" + zipSaveDir);
                // Overwrites any earlier file at savePath; an empty body leaves it untouched.
                File.WriteAllBytes(savePath, bytes);

                isSuccessContentsLoad = true;

            }, null );

            // ダウンロード開始
            DebugView.Info(string.Format("ZIPダウンロードを開始します。\nURL:\n{0}", info.url));

            // Progress from the loader feeds sp's current step until the request finishes.
            while(contentsLoader.MoveNext())
            {
                if (sp != null)
                {
                    sp.CurrentStepProgress = contentsLoader.Progress;
                }

                yield return null;
            }

        if (resultCallback != null)
        {
            resultCallback(isSuccessContentsLoad);
        }

        if (isSuccessContentsLoad)
        {
            DebugView.Info("DownloadZipRoutine - ZIPダウンロードに成功しました。");
        }
        else
        {
            DebugView.Error("DownloadZipRoutine - ZIPダウンロードに失敗しました。");

            if (abortOnError)
            {
                yield break;
            }
        }

        if (sp != null)
        {
            sp.NextStep();
        }
        yield return null;
    }

    /// <summary>
    /// Zipを展開する
    /// </summary>
    /// <returns>The zip routine.</returns>
    /// <param name="versionList">Version list.</param>
    /// <param name="contentsType">Contents type.</param>
    private IEnumerator ExtractZipRoutine(List<VersionItem> versionList, DownloadContentsType contentsType, string car, string generation, Action<bool> resultCallback, StepProgress sp = null)
    {
        DebugView.Info("ExtractZipRoutine - start");
		// Every zip of the list is unpacked into the car's root path, so the folders inside each
		// zip decide where its files end up.
		string zipExtractDir = ResourceUtil.GetLocalCarRootPath(car, generation);

        // zipがあるか？
        bool hasAllFile = true;
        // First pass checks every zip before extracting anything. A length of 0 or less, or one
        // differing from contentLength, marks the set incomplete; for example, 1000 expected
        // against 999 on disk fails.
        foreach (VersionItem item in versionList)
        {
			string zipSavePath = ResourceUtil.GetLocalContentsZipPath(contentsType, item.versionName);
			long contentSize = ResourceUtil.LocalContentsZipLength(contentsType, item.versionName);

            if (contentSize <= 0)
            {
                DebugView.Error(string.Format("ファイルがありません。\nPath:\n[{0}]", zipSavePath));
                hasAllFile = false;
            }

            if (contentSize != item.contentLength)
            {
                DebugView.Error(string.Format("ファイルサイズが一致しません。\nPath:\n[{0}]\nversion:[{1}]\nserver[{2}]", zipSavePath, item.contentLength, contentSize));
                hasAllFile = false;
            }

            // Called for each item with the running flag, which stays false once set; because the
            // caller ANDs results, one false is enough.
            resultCallback( hasAllFile );
        }

        // Nothing is extracted when any zip is missing or the wrong length.
        if (!hasAllFile)
        {
            // ファイルがないため終了
            yield break;
        }

        bool isSuccessContentsLoad = false;

        // ファイルの展開
        foreach (VersionItem item in versionList)
        {
            // Reset for each zip; the ExtractZip callback ANDs its result in.
            isSuccessContentsLoad = true;
            Action<bool> resultCallbackAction = delegate(bool result)
            {
                isSuccessContentsLoad &= result;
            };

			string zipSavePath = ResourceUtil.GetLocalContentsZipPath(contentsType, item.versionName);
            DebugView.Info("ZIP展開を開始します\nzip:\n" + zipSavePath + "\nextract:\n" + zipExtractDir);
            // Stepped inline with MoveNext, so this routine yields once for every yield inside
            // ExtractZip.
            IEnumerator ie = ExtractZip(zipSavePath, zipExtractDir, resultCallbackAction, sp);

            while (ie.MoveNext())
            {
                yield return null;
            }

            if (resultCallback != null)
            {
                // The caller's callback ANDs this into its own flag, so one failed zip fails the
                // package.
                resultCallback( isSuccessContentsLoad );
            }

            if (sp != null)
            {
                sp.NextStep();
            }
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Zipを展開する（カタログ用）
    /// </summary>
    private IEnumerator ExtractCatalogZipRoutine(CatalogInfo info, Action<bool> resultCallback, StepProgress sp = null, bool abortOnError = true)
    {
        DebugView.Info("ExtractZipRoutine - start");
        CarStatus carStatus = SceneStatus.Instance.CarStatus;
        // Catalog extraction uses the CarStatus car and generation, matching the name
        // DownloadCatalogZipRoutine used when saving.
        string zipTempDir = ResourceUtil.GetLocalTemporaryDirPath();
        // カタログのファイル名はプレフィックスを車/世代にしていしているため、ここで指定する
        string zipFileName = string.Format("catalog_{0}_{1}_{2}.zip", carStatus.Car, carStatus.Generation, info.catalogId);
        string zipSavePath = ResourceUtil.URLConcat(new string[] { zipTempDir, zipFileName });
		string zipExtractDir = ResourceUtil.GetLocalCatalogPath(info.catalogId, carStatus.Car, carStatus.Generation);
        string pass = "password";

        // zipがあるか？
        bool hasAllFile = true;

        // Only existence is checked here; no expected length is known for catalog zips.
        long contentSize = ResourceUtil.GetContentLength(zipSavePath);

        if (contentSize <= 0)
        {
            DebugView.Error(string.Format("ファイルがありません。\nPath:\n[{0}]", zipSavePath));
            hasAllFile = false;
        }

        // 問題があるので終了
        if (!hasAllFile)
        {
            // The callback receives false before the early exit, so the caller shows the
            // extraction retry dialog.
            resultCallback(hasAllFile);
            yield break;
        }

        bool isSuccessContentsLoad = true;
        Action<bool> resultCallbackAction = delegate(bool result)
        {
            isSuccessContentsLoad &= result;
        };
        
        DebugView.Info("ZIP展開を開始します\nzip:\n" + zipSavePath + "\nextract:\n" + zipExtractDir);
        // Uses the password overload, which also adds a .nomedia file to the target directory on
        // Android.
        IEnumerator ie = ExtractZip(zipSavePath, zipExtractDir, pass, resultCallbackAction, sp);

        while (ie.MoveNext())
        {
            yield return null;
        }

        DebugView.Info("カタログZipを削除");
        // ダウンロード完了後ではなく、展開後に消す
        if (System.IO.File.Exists(zipSavePath))
        {
            // The zip is removed after extraction, not after download.
            System.IO.File.Delete(zipSavePath);
        }

        if (resultCallback != null)
        {
            resultCallback(isSuccessContentsLoad);
        }

        if (sp != null)
        {
            sp.NextStep();
        }
        yield return null;
    }

    /// <summary>
    /// コンテンツのバージョン情報を更新
    /// </summary>
    protected void UpdateContentsVersion()
    {
        // Skipped when the web config isn't loaded, leaving CarStatus unchanged.
        if (SceneStatus.Instance.webVersionConfig.IsLoad)
        {
            string contentsVersion = SceneStatus.Instance.webVersionConfig.ContentsVersion;
            SceneStatus.Instance.CarStatus.ContentsVersion = contentsVersion;
            SceneStatus.Instance.CarStatus.Save();
        }
    }
    
    /// <summary>
    /// 文字列からバージョン情報を読み込む（失敗時はバックアップから）
    /// </summary>
    /// <param name="config">Config.</param>
    /// <param name="json">Json.</param>
    private void LoadVersionFromString(VersionConfig config, string json)
    {
        // バックアップ用のファイル名
        string backupWebVersionFilepath = ResourceUtil.GetLocalBackupWebVersionFilePath();

        // 読み込みに失敗したらバックアップから
        if (string.IsNullOrEmpty(json))
        {
            // On a missing or empty server response the last saved copy is read; if no backup
            // exists, json stays null and LoadVersion receives null.
            DebugView.Log("webVersionをバックアップから取得します");
            if (File.Exists(backupWebVersionFilepath))
            {
                json = File.ReadAllText(backupWebVersionFilepath);
            }
        }
        // 取得できたらバックアップに保存
        else
        {
            DebugView.Log("webVersionバックアップを保存します");
            // Each non-empty response overwrites the backup, so it holds the latest non-empty text
            // received.
            File.WriteAllText(backupWebVersionFilepath, json);
        }

        // Parsing uses the app version from AppConfig; failure is only logged.
        if (!config.LoadVersion(json, SceneStatus.Instance.AppConfig.AppVersion, false))
        {
            DebugView.Error("バージョン情報の取得に失敗しました。");
        }
        else
        {
            DebugView.Info("バージョン情報の読み込に成功しました。");
        }
    }

    /// <summary>
    /// ローカルバージョンコンフィグ更新
    /// </summary>
    /// <param name="contentsType">Contents type.</param>
    private void UpdateLocalVersionConfig(string car, string generation, DownloadContentsType contentsType)
    {
        // Types that have no string form are logged and ignored.
        string downloadTypeString = VersionConfig.DownloadTypeToString(contentsType);
        if (downloadTypeString == null)
        {
            DebugView.Error("対応するコンテンツタイプがありません:[" + contentsType.ToString() + "]");
            return;
        }

        // The local entry is set to the web config's list for this type, car and generation, then
        // the whole local config is written to file.
        List<VersionItem> contentsVersion = SceneStatus.Instance.webVersionConfig.GetVersion(downloadTypeString, car, generation);

        // 更新
        SceneStatus.Instance.localVersionConfig.SetVersion(downloadTypeString, contentsVersion, car, generation);

        // バージョンファイルを更新
        SceneStatus.Instance.localVersionConfig.SaveToLocalFile(true);
    }

    /// <summary>
    /// プログレスバーを表示
    /// </summary>
    /// <returns>The progress.</returns>
    protected IEnumerator ShowProgress(IProgressable progress, string title, bool isBarStyle = true, bool showCanselButton = false)
    {
        DebugView.Info("ShowProgress - start");
        // Only one progress dialog is kept; an earlier one is closed before the new one replaces
        // the reference.
        if( this.progressView != null ) {
			DebugView.Info("ShowProgress - close1");
            this.progressView.Close();
        }

        UIAlertView.ProgressType progressType = UIAlertView.ProgressType.Bar;
        if (!isBarStyle)
        {
            progressType = UIAlertView.ProgressType.Activity;
        }

        // The range is 0–100 to match the integer percent sent to UpdateAlertProgresView below.
        this.progressView = UIAlertView.CreateProgress( title, progress.Message, 0, 100, progressType, showCanselButton);

		DebugView.Info("ShowProgress - ShowModal");
        this.progressView.Show();

        yield return null;

        // -1 forces the first update; after that the view changes only when the whole percent
        // changes, so 0.413 and 0.418 both map to 41 and update once.
        int beforeLoadProgress = -1;

        // 現状ロード状況を読んでいるが、AndroidばAssetBundle非同期ロードを使うと楽
        while( this.progressView.IsShowWindow && !progress.IsFinish)
        {
            int currentLoadProgress = (int) (progress.Progress*100);
            if (currentLoadProgress != beforeLoadProgress)
            {
                beforeLoadProgress = currentLoadProgress;
                this.progressView.UpdateAlertProgresView(progress.Message, currentLoadProgress);
            }
            yield return null;
        }

		DebugView.Info("ShowProgress - close");

		// Reached when IsFinish is set or the window was closed, for example by CloseProgress; the
		// dialog is then closed and destroyed.
		this.progressView.Close();
		this.progressView.Destroy();
    }

    /// <summary>
    /// ロード画面を閉じる
    /// </summary>
    protected void CloseProgress()
    {
        DebugView.Info("CloseProgress");

        // Closing is enough: the running ShowProgress notices on its next frame and destroys the
        // dialog.
        if (this.progressView != null) 
        {
            this.progressView.Close();
        }
    }

    /// <summary>
    /// Hooks for subclasses; each download routine calls its hook near the end, and the
    /// car-contents routine calls it before any scene jump.
    /// </summary>
    protected virtual void OnCarContentsDownloadComplete()
    {
    }

    protected virtual void OnEmanualDownloadComplete()
    {
    }

    protected virtual void OnFaqDownloadComplete()
    {
    }

    protected virtual void OnCatalogDownloadComplete()
    {
    }

    /// <summary>
    /// 通信エラー表示
    /// </summary>
    /// <returns>The network error dialog routine.</returns>
    private IEnumerator ShowNetworkErrorDialogRoutine()
    {
        // Returns ShowAlert's enumerator directly, so callers have to start it with
        // StartCoroutine.
        return UIAlertView.ShowAlert(Messages.NetworkErrorTitle, 
            Messages.NetworkErrorMessage, 
            UIAlertView.AlertType.OK);
    }

    /// <summary>
    /// ストレージエラーダイアログ表示
    /// </summary>
    /// <returns>The storage error dialog routine.</returns>
    private IEnumerator ShowStorageErrorDialogRoutine()
    {
        return UIAlertView.ShowAlert(Messages.ZipDownloadEnoughStorageTitle, 
            Messages.ZipDownloadEnoughStorageMessage,
            UIAlertView.AlertType.OK);
    }

    /// <summary>
    /// ダウンロードエラー表示
    /// </summary>
    /// <returns>The download error dialog routine.</returns>
    private IEnumerator ShowDownloadErrorDialogRoutine(Action<bool> resultCallback)
    {
        // Yes passes true to the callback. No first shows a notice about abandoning the download
        // and passes false only after it is dismissed, so the caller aborts afterwards.
        UIAlertView contentsDlErrorConfirm = UIAlertView.CreateAlert(Messages.ZipDownloadConfirmRetryTitle,
            Messages.ZipDownloadConfirmRetryMessage,
            UIAlertView.AlertType.YesNo);
        yield return StartCoroutine(contentsDlErrorConfirm.ShowModal());

        if (contentsDlErrorConfirm.Response == "ok")
        {
            resultCallback( true );
        }
        else
        {
            yield return StartCoroutine(UIAlertView.ShowAlert(Messages.ZipDownloadRetryAbortTitle,
                Messages.ZipDownloadRetryAbortMessage,
                UIAlertView.AlertType.OK));

            resultCallback( false );
        }
    }

    /// <summary>
    /// 展開エラー表示
    /// </summary>
    /// <returns>The extract error dialog routine.</returns>
    private IEnumerator ShowExtractErrorDialogRoutine(Action<bool> resultCallback)
    {
        // Same pattern for extraction failures: yes gives true, no shows an abandon notice and
        // then gives false.
        UIAlertView contentsDlErrorConfirm = UIAlertView.CreateAlert(Messages.ZipExtractConfirmRetryTitle,
            Messages.ZipExtractConfirmRetryMessage,
            UIAlertView.AlertType.YesNo);
        yield return StartCoroutine(contentsDlErrorConfirm.ShowModal());

        if (contentsDlErrorConfirm.Response == "ok")
        {
            resultCallback(true);
        }
        else
        {
            yield return StartCoroutine(UIAlertView.ShowAlert(Messages.ZipExtractRetryAbortTitle,
                Messages.ZipExtractRetryAbortMessage,
                UIAlertView.AlertType.OK));
            resultCallback(false);
        }
    }

    /// <summary>
    /// すべてのダウンロードが完了しているかどうか
    /// </summary>
    /// <returns><c>true</c>, if download all was ised, <c>false</c> otherwise.</returns>
    /// <param name="loaders">Loaders.</param>
    private bool isDownloadAll(List<ContentsManager.FileDownloader> loaders)
    {
        // Calls MoveNext on every downloader each time it is checked, so polling this once per
        // frame is what advances the downloads; an empty list counts as done.
        bool result = true;
        foreach (ContentsManager.FileDownloader downloader in loaders)
        {
            downloader.MoveNext();
            result &= downloader.IsFinish;
        }
        return result;
    }

    // 初期化後、車種の確認
    protected void VerifyCarStatus()
    {
        // WebVersionファイルが取れていないので比較できない
        if (SceneStatus.Instance.webVersionConfig == null)
        {
            // Without a web config nothing is compared and CarStatus is left as it is.
            return;
        }

        // Rows are dictionaries with Car and Generation string entries.
        List<object> list = SceneStatus.Instance.webVersionConfig.GetAvailableCarList();

        // 取得できなかった場合はエラー
        if (list == null || list.Count == 0)
        {
            // An empty or missing list is logged and leaves CarStatus unchanged.
            DebugView.Error("有効な車種の取得に失敗しました");
            return;
        }
        
        // 一番最初
        string firstCar = null;
        string firstGeneration = null;
        
        // 現状の車種世代
        string statusCar = SceneStatus.Instance.CarStatus.Car;
        string statusGeneration = SceneStatus.Instance.CarStatus.Generation;
        
        bool hasCurrentStatus = false;
        
        foreach (object e in list)
        {
            // Records the first listed car and generation and stops at an exact match with
            // CarStatus.
            Dictionary<string, object> dict = e as Dictionary<string, object>;
            string car = dict["Car"] as string;
            string generation = dict["Generation"] as string;
            
            // 最初だけここで記録
            if (firstCar == null)
            {
                firstCar = car;
                firstGeneration = generation;
            }
            
            if (statusCar == car && statusGeneration == generation)
            {
                hasCurrentStatus = true;
                break;
            }
        }
        
        if (hasCurrentStatus)
        {
            DebugView.Log(string.Format("選択中の車種世代:[{0}/{1}]", statusCar, statusGeneration));
        }
        else
        {
            DebugView.Log(string.Format("有効な車種がないため最初の車種世代を適用[from:{0}/{1}][to:{2}/{3}]", statusCar, statusGeneration, firstCar, firstGeneration));
            // For example, CarStatus X/1 missing from a list that starts with Y/2 switches to Y/2,
            // saves, and then deletes data of unlisted cars.
            SceneStatus.Instance.CarStatus.Car = firstCar;
            SceneStatus.Instance.CarStatus.Generation = firstGeneration;
            SceneStatus.Instance.CarStatus.Save();
            
            // Runs only when the selected car had to be replaced.
            CleanUnuseCarGenerationData();
        }
    }
    
    /// <summary>
    /// 不要な車種世代のデータを消すためのメソッド
    /// </summary>
    protected void CleanUnuseCarGenerationData()
    {
        // Walks the root from GetParsistentDataPath two levels deep: each top folder is a car,
        // with its name passed through GetCarPathName, and each subfolder is a generation. Folder
        // names in CARNAMEROOT_IGNORE are left alone. A generation folder with no matching Car and
        // Generation row is deleted recursively.
        List<object> list = SceneStatus.Instance.webVersionConfig.GetAvailableCarList();
        
        string root = ResourceUtil.GetParsistentDataPath();
        // Only directories are visited; files directly under the root are never touched.
        string[] carPath = Directory.GetDirectories(root);
        foreach (string car in carPath)
        {
            DirectoryInfo carInfo = new DirectoryInfo(car);
            string carName = carInfo.Name;
            carName = ResourceUtil.GetCarPathName(carName);
            
            bool removable = true;
            
            //無視リスト内のフォルダであれば何もしない
            foreach (string ignoreFolder in CARNAMEROOT_IGNORE)
            {
                if (carName == ignoreFolder)
                {
                    removable = false;
                    break;
                }
            }
            
            if (!removable)
            {
                continue;
            }
            
            string[] genePath = Directory.GetDirectories(car);
            foreach (string gene in genePath)
            {
                DirectoryInfo geneInfo = new DirectoryInfo(gene);
                string geneName = geneInfo.Name;
                removable = true;
                
                //WebVersionFileのデータに含まれていない場合は削除
                foreach (object e in list)
                {
                    Dictionary<string, object> dict = e as Dictionary<string, object>;
                    string listedCar = dict["Car"] as string;
                    string generation = dict["Generation"] as string;
                    
                    // A match needs both names equal. The loop keeps running after a match, but
                    // removable stays false.
                    if (carName == listedCar && geneName == generation)
                    {
                        removable = false;
                    }
                }
                
                DebugView.Log(string.Format("[delete:{0}][{1}/{2}]", removable, carName, geneName));
                
                if (removable)
                {
                    // Recursive delete of the whole generation folder, downloaded zips and
                    // extracted files alike.
                    Directory.Delete(gene, true);
                }
            }
        }
    }

    
    /// <summary>
    /// カタログが存在するかどうか
    /// </summary>
    /// <param name="catalogId"></param>
    /// <returns></returns>
    private bool HasCatalogContents(string catalogId)
    {
        // Checks the catalog for the car currently in CarStatus, which is the same car
        // DownloadCatalogZipRoutine saved under.
        string car = SceneStatus.Instance.CarStatus.Car;
        string generation = SceneStatus.Instance.CarStatus.Generation;
        // Android用の例外処理
        string path = ResourceUtil.GetLocalCatalogPath(catalogId, car, generation);

        if (Application.platform == RuntimePlatform.Android)
        {
            return File.Exists(path);
        }

        return Directory.Exists(path);
    }
    
    //#####################################################################
    // 画面遷移系
    //#####################################################################
    
    /// <summary>
    /// 指定シーンに遷移する
    /// </summary>
    public void SwitchScene(string sceneName)
    {
        // Loads the scene by name through Application.LoadLevel.
        Application.LoadLevel(sceneName);
    }

    /// <summary>
    /// 解凍を行うルーチン
    /// </summary>
    /// <param name="filePath">File path.</param>
    /// <param name="extractPath">Extract path.</param>
    /// <param name="isSuccessCallback">Callback.</param>
    protected IEnumerator ExtractZip(string filePath, 
                                     string extractPath, 
                                     Action< bool > isSuccessCallback, 
                                     StepProgress sp = null)
    {
        // A missing zip reports false and yields nothing. Otherwise the target directory is
        // created if needed and every non-directory entry is written with its archive path. The
        // callback then gets true.
        if (!File.Exists( filePath ))
        {
            DebugView.Error(string.Format("展開先ファイルがありません\nPath:\n[{0}]", filePath));
            isSuccessCallback( false );
            yield break;
        }

        if (!Directory.Exists(extractPath))
        {
            DebugView.Info(string.Format("ディレクトリを作成\nPath:\n[{0}]", extractPath));
            Directory.CreateDirectory(extractPath);
        }
        
        // ファイルを展開している
        long zipSize = ResourceUtil.GetContentLength(filePath);
        DebugView.Info ("Zipファイルの展開を行います");
        using (Stream stream = File.OpenRead (filePath)) {
            long totalSize = 0;
            int count = 0;
            // ReaderFactory detects the archive format from the stream; the using block disposes
            // the file stream once every entry has been read.
            IReader reader = ReaderFactory.Open (stream, new ReaderOptions { LeaveStreamOpen = true });
            while (reader.MoveToNextEntry())
            {
                // ディレクトリはコピーしない
                if(reader.Entry.IsDirectory)
                {
                    continue;
                }
                
                long size = reader.Entry.CompressedSize;
                // ExtractFullPath keeps the archive's folder layout under extractPath, and
                // Overwrite replaces existing files. Files missing from the new zip stay on disk.
                reader.WriteEntryToDirectory (extractPath, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
                
                totalSize += size;
                if (sp != null)
                {
                    sp.CurrentStepProgress = (1.0f * totalSize)/zipSize; 
                }
                // The yield keeps the frame loop running during long extractions; after the 1st,
                // 6th, 11th… written file with the current constant of 5.
                if ( ( count ++ ) % EXTRACT_PROGRESS_PAR_FILE == 0)
                {
                    yield return null;
                }
            }
        }
        DebugView.Info ("Zipファイルの展開が完了しました");
        
        // Only reached after every entry has been written; true is the sole result this path
        // reports.
        if (isSuccessCallback != null)
        {
            isSuccessCallback( true );
        }
        yield return null;
    }

    /// <summary>
    /// 解凍を行うルーチン
    /// </summary>
    /// <param name="filePath">File path.</param>
    /// <param name="extractPath">Extract path.</param>
    /// <param name="password">Password.</param>
    /// <param name="isSuccessCallback">Callback.</param>
    protected IEnumerator ExtractZip(string filePath, 
                                     string extractPath,
                                     string password,
                                     Action< bool > isSuccessCallback, 
                                     StepProgress sp = null)
    {
        // Same as the other overload, but the archive is opened as a password-protected ZIP and a
        // .nomedia file is placed in the target directory first.
        if (!File.Exists( filePath ))
        {
            DebugView.Error(string.Format("展開先ファイルがありません\nPath:\n[{0}]", filePath));
            isSuccessCallback( false );
            yield break;
        }

        if (!Directory.Exists(extractPath))
        {
            DebugView.Info(string.Format("ディレクトリを作成\nPath:\n[{0}]", extractPath));
            Directory.CreateDirectory(extractPath);
        }
        
        // Adds the .nomedia file on Android before any entry is written.
        CreateNoMedia(extractPath);

        // ファイルを展開している
        long zipSize = ResourceUtil.GetContentLength(filePath);
        DebugView.Info ("Zipファイルの展開を行います");
        using (Stream stream = File.OpenRead (filePath)) {
            long totalSize = 0;
            int count = 0;
            // ZipReader is opened directly with the password; entries are then handled as in the
            // other overload.
            var reader = ZipReader.Open(stream, new ReaderOptions { LeaveStreamOpen = true, Password = password });
            while (reader.MoveToNextEntry()) {
                // ディレクトリはコピーしない
                if (reader.Entry.IsDirectory)
                {
                    continue;
                }
                long size = reader.Entry.CompressedSize;
                reader.WriteEntryToDirectory (extractPath, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
                
                totalSize += size;
                sp.CurrentStepProgress = (1.0f * totalSize)/zipSize; 

                if ( ( count ++ ) % EXTRACT_PROGRESS_PAR_FILE == 0)
                {
                    yield return null;
                }
            }
        }
        DebugView.Info ("Zipファイルの展開が完了しました");
        
        if (isSuccessCallback != null)
        {
            isSuccessCallback( true );
        }
        yield return null;
    }

    //#####################################################################
    // Unity -> Native
    //#####################################################################

    /// <summary>
    /// IOSの初期化完了
    /// </summary>
    public void initComplete()
    {
        // Called from the native side once its initialization is done; it releases the wait loop
        // in UIInit.
        DebugView.Log("BaseSceneMain - initComplete");
        waitingInitComplete = false;
    }

    /// <summary>
    /// IOSの２Dレイヤー初期化完了
    /// </summary>
    public void init2DComplete()
    {
        // Called from the native side once its 2D layer is ready; it releases the wait loop in
        // UIInit2D.
        DebugView.Log("BaseSceneMain - init2DComplete");
        waitingInit2DComplete = false;
    }

    /// <summary>
    /// コンテンツのダウンロード
    /// 動作はC#の方も共通
    /// </summary>
	public void DownloadCarContents(Dictionary<string, object> arg)
	{
		// No argument, or neither Car nor Generation present, downloads the current car and
		// reports to native, with a scene jump on first install.
		if (arg == null)
		{
			StartCoroutine(DownloadCarContentsRoutine(true, true));
		}
		else if (!arg.ContainsKey("Car") && !arg.ContainsKey("Generation"))
		{
			StartCoroutine(DownloadCarContentsRoutine(true, true));
		}
		else
		{
			string car = arg["Car"].ToString();
			string generation = arg["Generation"].ToString();

			if (string.IsNullOrEmpty(car) && string.IsNullOrEmpty(generation))
			{
				StartCoroutine(DownloadCarContentsRoutine(true, true));
			}
			else if (string.IsNullOrEmpty(car) || string.IsNullOrEmpty(generation))
			{
				// Exactly one value empty is rejected at once with a fail result and no download.
				viewController.DownloadCompleteCallback("CarContents::", "fail", false);
			}
			else
			{
                // A scene jump is allowed only when the requested car and generation are the ones
                // selected in CarStatus.
                bool sceneJump = (car == SceneStatus.Instance.CarStatus.Car && generation == SceneStatus.Instance.CarStatus.Generation);
				StartCoroutine(DownloadCarContentsRoutine(car, generation, true, sceneJump));
			}
		}
	}

    /// <summary>
    /// e-manualコンテンツのダウンロード
    /// 動作はC#の方も共通
    /// </summary>
    public void DownloadEmanual()
    {
        // Starts the e-manual routine with native callbacks enabled; results come back through
        // viewController.DownloadCompleteCallback.
        StartCoroutine(DownloadEmanualRoutine(true));
    }

    /// <summary>
    /// お知らせ一覧コンテンツのダウンロード
    /// 動作はC#の方も共通
    /// </summary>
    public void DownloadNewsList()
    {
        StartCoroutine(DownloadNewsListRoutine(true));
    }

    /// <summary>
    /// １度だけFAQのリストを更新
    /// 現状Android専用だが、Unity内から見れば共通
    /// </summary>
    public void DownloadFaq()
    {
        StartCoroutine(DownloadFaqRoutine(true));
    }

    /// <summary>
    /// カタログ（ZIP）をダウンロード
    /// 現状Android専用だが、Unity内から見れば共通
    /// </summary>
    /// <param name="info"></param>
    public void DownloadCatalog(CatalogInfo info)
    {
        StartCoroutine(DownloadCatalogRoutine(info, true));
    }
    

    /// <summary>
    /// UnityC#でタッチイベントを受け取る場合に指定する
    /// </summary>
    /// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
    public void SetEnableUnityTouchEvent(bool isEnabled)
    {
        // Stores the flag in SceneStatus and passes it on to CameraChanger, which enables or
        // disables its interaction handling.
        SceneStatus.Instance.IsEnableUnityEnteraction = isEnabled;

        CameraChanger.Instance.SetInteraction(isEnabled);
    }

    public void CreateNoMedia(string dirPath)
    {
        // Only on Android: writes an empty .nomedia file, the marker that keeps the system media
        // scanner from indexing the folder; an existing file is left as is.
        if (Application.platform == RuntimePlatform.Android)
        {
            string path = Path.Combine(dirPath, ".nomedia");
            
            DebugView.Info(".nomedia - " + path);
            
            if (!File.Exists(path))
            {
                File.WriteAllText(path, string.Empty);
            }
        }
    }
}

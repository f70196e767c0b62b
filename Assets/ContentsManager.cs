/*
 * Fetches text, bytes, files, a JSON settings object and asset bundles through one generic loader
 * base. Each Load call creates a new loader object of type L, lets a subclass configure it in
 * OnLoaderInit, may pass the URL through AddDisableCacheURL, and starts it with LoadConfigFinished
 * as the completion step. That step turns the finished loader into a result through the subclass's
 * OnWWWLoaded and passes it to the caller's callback, or runs the error callback instead. Every
 * loader is also an IEnumerator, so a coroutine can yield it to wait for the whole sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using System;

public class ContentsManager {
    private GameObject parentObject;

    public ContentsManager(GameObject parentObject) {
        this.parentObject = parentObject;
    }

    public static FileDownloader downloadFile(string url, string localPath, Action<bool> resultCallback = null) {
        DebugView.Log("Start downlaod \nfile url:" + url + "\nlocal path:" + localPath);
        // A null callback is replaced by a no-op so Load can always invoke it; a failed download
        // invokes it with false.
        var callback = resultCallback ?? ((bool result) => { });
        var ret = new FileDownloader(localPath);
        ret.Load(url, callback, delegate { callback(false); });
        // The returned downloader can be yielded in a coroutine, which resumes only after the file
        // has been written and the callback has run.
        return ret;
    }

    /// <summary>
    /// T is the value handed to the callback and L is the loader type created for each load.
    /// </summary>
    public abstract class BaseLoader<T, L> : IEnumerator, IProgressable where L : WWWLoader {
        public bool disableCache = false;
        public bool disableCacheLocalAccess = false;
        protected bool loadFinished = false;
        protected Action<T> callback;
        protected Action errorCallback;
        /// <summary>
        /// Null before the first Load, so URL reads null and Progress reads 0 until then; each Load
        /// call replaces it with a new loader.
        /// </summary>
        public L loader { get; protected set; }

        public string URL {
            get {
                if (loader == null) {
                    return null;
                }
                return loader.URL;
            }
        }

        public float Progress {
            get {
                if (loader == null) {
                    return 0;
                }
                return loader.Progress;
            }
        }

        /// <summary>
        /// Before Load creates a loader, the finished state comes from the local flag.
        /// </summary>
        public bool IsFinish {
            get {
                if (loader == null) {
                    return loadFinished;
                }
                return loader.IsFinish;
            }
        }

        public string Message {
            get {
                return string.Empty;
            }
        }

        //ロード
        public void Load(string url, Action<T> callback, Action errorCallback = null) {
            //ロード情報の初期化処理
            loadFinished = false;
            this.callback = callback;
            this.errorCallback = errorCallback;

            //ローダークラス作成
            loader = GameObjectUtil.CreateObjectAddNumber<L>(typeof(L).Name, null);
            loader.DisposeOnFinish = true;
            OnLoaderInit(loader);
            //キャッシュの無効化
            if (url.StartsWith("file:")) {
                if (disableCacheLocalAccess) {
                    url = ResourceUtil.AddDisableCacheURL(url);
                }
            } else if (url.StartsWith("http")) {
                if (disableCache) {
                    url = ResourceUtil.AddDisableCacheURL(url);
                }
            }
            DebugView.Log(string.Format("Download start : [url={0}]", url));
            //ローダーのロードを開始する
            loader.Load(url, LoadConfigFinished);
        }

        //初期化フック（子クラスで継承して使用する用）
        protected virtual void OnLoaderInit(L loader) { }
        //ロード完了時処理
        private void LoadConfigFinished() {
            DebugView.Log("loadFinished:" + URL);
            // The finally block always marks the load finished, even on error or an exception in
            // the callback. Without it, a coroutine iterating this loader would never end.
            try {
                // On error, the result callback is never called, so a caller that passed no
                // errorCallback gets no notice except loadFinished turning true.
                if (loader.IsError) {
                    DebugView.Error("データのロードに失敗しました\n" + loader.URL);
                    if (errorCallback != null) {
                        errorCallback();
                    }
                    return;
                }
                T returnVal = OnWWWLoaded(loader);
                if (callback != null) {
                    callback(returnVal);
                }
            } catch (Exception e) {
                Debug.LogException(e);
            } finally {
                loadFinished = true;
            }
        }
        //ロード完了時処理実行(Loaderで必ず1回実行される)
        protected abstract T OnWWWLoaded(L loader);

        //コルーチン用
        public object Current {
            get {
                return null;
            }
        }
        /// <summary>
        /// Used as a coroutine, this yields null every frame until the load finishes.
        /// </summary>
        public bool MoveNext() {
            // This reads loadFinished rather than IsFinish, so a waiting coroutine continues only
            // after the callback has run, not as soon as the loader itself is done.
            return !loadFinished;
        }
        public void Reset() {
        }
    }

    public class TextLoader : BaseLoader<string, WWWLoader> {
        /// <summary>
        /// Caching is turned off only for "http" URLs; a "file:" URL still needs
        /// disableCacheLocalAccess set.
        /// </summary>
        public TextLoader() {
            disableCache = true;
        }
        protected override string OnWWWLoaded(WWWLoader loader) {
            return loader.WWW.text;
        }
    }

    public class ByteArrayLoader : BaseLoader<byte[], WWWLoader> {
        public ByteArrayLoader() {
            disableCache = true;
        }

        protected override byte[] OnWWWLoaded(WWWLoader loader) {
            return loader.WWW.bytes;
        }
    }

    public class FileDownloader : BaseLoader<bool, WWWLoader> {
        private string saveFilePath;
        public FileDownloader(string localpath) {
            disableCache = true;
            saveFilePath = localpath;
        }

        public string LocalFilePath {
            get { return saveFilePath; }
        }

        /// <summary>
        /// Returning true or false becomes the callback's argument; through downloadFile a loader
        /// error also reaches the callback as false.
        /// </summary>
        protected override bool OnWWWLoaded(WWWLoader loader) {
            if (loader.WWW.error != null) {
                DebugView.Error("DownloadError:" + loader.WWW.error);
                return false;
            } else {
                DebugView.Log("DownloadSuccess:" + URL + "\nLocal:" + LocalFilePath);
                // Missing parent folders are created first, so WriteAllBytes can write to a new
                // path; an existing file is overwritten.
                var path = System.IO.Path.GetDirectoryName(saveFilePath);
                if (!System.IO.Directory.Exists(path)) {
                    System.IO.Directory.CreateDirectory(path);
                }
                DebugView.Info("コンテンツデータを保存\n" + saveFilePath);
                System.IO.File.WriteAllBytes(saveFilePath, loader.WWW.bytes);
                return true;
            }
        }
    }

    public class ConfigLoader : BaseLoader<Dictionary<string, object>, WWWLoader> {
        public void LoadConfig(Action<Dictionary<string, object>> callback) {
            var url = ResourceUtil.URLConcat(ResourceUtil.GetStremingAssetsURL(), "config/appconfig.json");
            DebugView.Info("設定ファイルのロードを開始します。\n" + url);
            Debug.Log("設定ファイルのロードを開始します。\n" + url);
            // No error callback is passed, so if the fetch fails, LoadConfigFinished returns
            // before OnWWWLoaded runs and the settings callback is never called.
            base.Load(url, callback);
        }

        protected override Dictionary<string, object> OnWWWLoaded(WWWLoader loader) {
            Debug.Log("ロード完了");
            if (loader.IsError) {
                DebugView.Error("設定ファイルのロードに失敗しました。[" + loader.WWW.url + "]");
                loadFinished = true;
                return null;
            }
            var json = loader.WWW.text;
            DebugView.Info("JSONのロードに成功しました。\n" + json);
            //パースします

            var dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (dict == null) {
                DebugView.Error("JSONのパースに失敗しました。");
                return null;
            }
            // The settings must sit under a top-level "root" object; without one the base class
            // calls the callback with the null return.
            dict = MiniJsonHelper.GetAsDictionary(dict, "root");

            if (dict == null) {
                DebugView.Error("JSONのパースに失敗しました。root要素がありません");
                return null;

            }
            DebugView.Info("JSONのパースに成功しました。");
            return dict;
        }
    }

    public class AssetsBundleLoader : BaseLoader<AssetBundle, WWWAssetBundleLoader> {
        public AssetsBundleLoader() {
        }

        /// <summary>
        /// Read in OnLoaderInit when Load starts; the value stays on the instance, so a later
        /// two-argument Load reuses whatever the last call set.
        /// </summary>
        public bool encrypted {
            get;
            set;
        }

        /// <summary>
        /// Always loads with encryption turned on; a bool-taking Load call with false is needed to
        /// turn it off again.
        /// </summary>
        public void LoadEncrypedAsset(string url, Action<AssetBundle> callback) {
            Load(url, callback, true);
        }

        public void Load(string url, Action<AssetBundle> callback, bool encrypted) {
            this.encrypted = encrypted;
            base.Load(url, callback);
        }

        /// <summary>
        /// Encryption must be set on the loader before it starts, so it is applied in the init hook
        /// rather than after Load.
        /// </summary>
        protected override void OnLoaderInit(WWWAssetBundleLoader loader) {
            base.OnLoaderInit(loader);
            loader.Encrypted = encrypted;
        }


        protected override AssetBundle OnWWWLoaded(WWWAssetBundleLoader loader) {
            return loader.assetBundle;
        }
    }
}

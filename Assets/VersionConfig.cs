/*
 * Keeps, per car and generation, lists of downloadable content versions read from a version JSON
 * shaped as version → car → generation → appVer → app-version key → fields. LoadVersion runs
 * Parse, which keeps one app-version block per car and generation, builds each entry with
 * ParseCarGeneration, and replaces CarGenerationVersionList only on success. Most getters and
 * setters act on the car and generation currently held in SceneStatus. SaveToLocalFile writes the
 * list back in the same shape, and loadVersionFromFile reads that file with the latest-key
 * fallback enabled. GetDifferentVersion compares two lists by version name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// バージョン情報管理
/// </summary>
public class VersionConfig
{
    /// <summary>
    /// バージョンJSONマッピングキー: contents
    /// </summary>
    public const string VERSIONJSON_KEY_CONTENTS = "contents";

    /// <summary>
    /// バージョンJSONマッピングキー: emanual
    /// </summary>
    public const string VERSIONJSON_KEY_EMANUAL = "emanual";

    /// <summary>
    /// バージョンJSONマッピングキー: news
    /// </summary>
    public const string VERSIONJSON_KEY_NEWS = "news";

    /// <summary>
    /// バージョンJSONマッピングキー: model
    /// </summary>
    public const string VERSIONJSON_KEY_MODEL = "model";

    /// <summary>
    /// バージョンJSONマッピングキー: faq
    /// </summary>
    public const string VERSIONJSON_KEY_FAQ = "faq";

	/// <summary>
	/// ローカルバージョン定義:全アプリで共通のバージョンの場合はこの値を使用する
	/// </summary>
	public const string LOCAL_COMMON_APPVERSION = "x.x.x";

    /// <summary>
    /// 対応車種リスト
    /// </summary>
    public List<CarGenerationVersion> CarGenerationVersionList;

    /// <summary>
    /// アプリバージョン
    /// </summary>
    public string AppVersion;

    /// <summary>
    /// JSONキャッシュ（暫定）
    /// </summary>
    private string json;

    /// <summary>
    /// バージョン情報クラス
    /// </summary>
    public class CarGenerationVersion
    {
        /// <summary>
        /// Car and Generation together identify an entry; every lookup in VersionConfig compares
        /// both with ==, so matching is exact and case-sensitive.
        /// </summary>
        public string Car;
        public string Generation;

        /// <summary>
        /// 車名の表示名（指定がない場合はnull)
        /// </summary>
        public string DisplayModelYear;

        /// <summary>
        /// 車名表示名に付与する追加アイコン(指定がない場合はnull)
        /// </summary>
        public string DefaultEngineType;

        /// <summary>
        /// バージョンの共通バージョン番号
        /// </summary>
        public string ContentsVersion;

        /// <summary>
        /// バージョン情報生データ辞書
        /// </summary>
        public Dictionary<string, object> RawVersionDict;

        /// <summary>
        /// Maps a content key such as contents, emanual, news, model or faq to its versions;
        /// ParseCarGeneration adds a key only when its JSON array is non-empty.
        /// </summary>
        public Dictionary<string, List<VersionItem>> VersionItemList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CarGenerationVersion()
        {
        }

        /// <summary>
        /// 自身のデータを辞書オブジェクトとして取得(ローカルバージョンファイル書込み用)
        /// </summary>
        /// <returns>動的辞書オブジェクト</returns>
        public Dictionary<string, object> Serialize()
        {
            // Builds the per-app-version block that SaveToLocalFile writes: null text fields are
            // left out and each VersionItemList key becomes an array of version/size objects, e.g.
            // model with one item 1.0 of size 2048 gives "model": [{"version":"1.0","size":2048}].
            // RawVersionDict and unrecognised raw keys are not written back, and VersionItemList
            // must be non-null here.
            Dictionary<string, object> serializeDic = new Dictionary<string, object>();

            //バージョンの書込み
            if (ContentsVersion != null)
            {
                serializeDic["contentsVersion"] = ContentsVersion;
            }

            // 表示名
            if (DisplayModelYear != null)
            {
                serializeDic["displayModelYear"] = DisplayModelYear;
            }

            // 表示名の追加アイコン
            if (DefaultEngineType != null)
            {
                serializeDic["defaultEngineType"] = DefaultEngineType;
            }

            //3Dモデル・コンテンツ・emanualのバージョンを書込み(appVer配下)            
            foreach (KeyValuePair<string, List<VersionItem>> dicItem in VersionItemList)
            {
                string versionKey = dicItem.Key;
                List<object> itemArray = new List<object>();
                // The array is stored before it is filled; it is a reference, so the items added
                // below still end up in serializeDic.
                serializeDic[versionKey] = itemArray;

                foreach (VersionItem dlItem in dicItem.Value)
                {
                    Dictionary<string, object> itemDic = new Dictionary<string, object>();
                    itemDic["version"] = dlItem.versionName;
                    itemDic["size"] = dlItem.contentLength;

                    itemArray.Add(itemDic);
                }
            }

            return serializeDic;
        }
    }

    /// <summary>
    /// コンテンツバージョンリスト
    /// </summary>
    public List<VersionItem> ContentsVersionList
    {
        // These four list properties read and write through the current car and generation from
        // SceneStatus; the getters give null, not an empty list, when nothing is stored.
        get
        {
            return GetVersion(VERSIONJSON_KEY_CONTENTS);
        }
        set
        {
            SetVersion(VERSIONJSON_KEY_CONTENTS, value);
        }
    }

    /// <summary>
    /// eMANUALバージョンリスト
    /// </summary>
    public List<VersionItem> EmanualVersionList
    {
        get
        {
            return GetVersion(VERSIONJSON_KEY_EMANUAL);
        }
        set
        {
            SetVersion(VERSIONJSON_KEY_EMANUAL, value);
        }
    }

    /// <summary>
    /// FAQバージョンリスト
    /// </summary>
    public List<VersionItem> FaqVersionList
    {
        get
        {
            return GetVersion(VERSIONJSON_KEY_FAQ);
        }
        set
        {
            SetVersion(VERSIONJSON_KEY_FAQ, value);
        }
    }

    /// <summary>
    /// モデルバージョンリスト
    /// </summary>
    public List<VersionItem> ModelVersionList
    {
        get
        {
            return GetVersion(VERSIONJSON_KEY_MODEL);
        }
        set
        {
            SetVersion(VERSIONJSON_KEY_MODEL, value);
        }
    }

    /// <summary>
    /// Returns the first entry whose Car and Generation equal the values in SceneStatus at call
    /// time, or null when nothing is loaded or nothing matches.
    /// </summary>
    public CarGenerationVersion GetCurrentCarGenerationVersion()
    {
        string carName = SceneStatus.Instance.CarStatus.Car;
        string generationName = SceneStatus.Instance.CarStatus.Generation;

        if (CarGenerationVersionList == null)
        {
            return null;
        }

        foreach (CarGenerationVersion carGeneVersion in this.CarGenerationVersionList)
        {
            if (carGeneVersion.Car == carName && carGeneVersion.Generation == generationName)
            {
                return carGeneVersion;
            }
        }

        return null;
    }

    /// <summary>
    /// 現在の型式の共通バージョンを取得/設定
    /// </summary>
    public string ContentsVersion
    {
        get
        {
            // With no matching entry the getter returns null instead of failing.
            CarGenerationVersion targetCarGenerationVersion = GetCurrentCarGenerationVersion();
            if (targetCarGenerationVersion == null)
            {
                return null;
            }

            return targetCarGenerationVersion.ContentsVersion;
        }
        set
        {
            CarGenerationVersion targetCarGenerationVersion = GetCurrentCarGenerationVersion();
            if (targetCarGenerationVersion == null)
            {
                // The setter never creates an entry, so setting ContentsVersion before the current
                // car is loaded is silently ignored.
                return;
            }

            targetCarGenerationVersion.ContentsVersion = value;
        }
    }

    /// <summary>
    /// 読込み済みプロパティ
    /// </summary>
    public bool IsLoad
    {
        get
        {
            // True as soon as the list exists, even when empty, so a parse that matched no car, or
            // any SetVersion call, already counts as loaded.
            return !(CarGenerationVersionList == null);
        }
    }

    //----------------------------------
    //  public method                                                  
    //----------------------------------
    /// <summary>
    /// リスト情報を取得 [version].json ファイル取得用
    /// </summary>
    /// <returns></returns>
    public List<object> GetAvailableCarList()
    {
        List<object> returnVersionDataList = new List<object>();

        // When nothing is loaded the result is null, not the empty list created above.
        if (CarGenerationVersionList == null)
        {
            return null;
        }

        foreach (CarGenerationVersion carGeneVersion in this.CarGenerationVersionList)
        {
            // Installation state is checked afresh for every entry on each call through
            // ModelDownloadContents.IsInstalled.
            bool isInstalled = new ModelDownloadContents()
            {
                targetCarName = carGeneVersion.Car,
                targetGenerationName = carGeneVersion.Generation
            }.IsInstalled();

            Dictionary<string, object> versionData = new Dictionary<string, object>();
            versionData["Car"] = carGeneVersion.Car;
            versionData["Generation"] = carGeneVersion.Generation;
            versionData["Installed"] = isInstalled;
            // displayModelYear　が指定されていない場合は[car]([generation])という表示名に。
            versionData["DisplayModelYear"] = string.IsNullOrEmpty(carGeneVersion.DisplayModelYear) ? (carGeneVersion.Car+"("+carGeneVersion.Generation+")") : carGeneVersion.DisplayModelYear;
            // defaultEngineType　が指定されていない場合は空文字。
            versionData["DefaultEngineType"] = string.IsNullOrEmpty(carGeneVersion.DefaultEngineType) ? "" : carGeneVersion.DefaultEngineType;
            // Each map holds Car, Generation, Installed, DisplayModelYear and DefaultEngineType,
            // and the list keeps the order of CarGenerationVersionList; e.g. Car A and Generation
            // B with no display name show as A(B).
            returnVersionDataList.Add(versionData);
        }

        return returnVersionDataList;
    }

    /// <summary>
    /// リスト情報JSONを取得　[version].json ファイル用
    /// </summary>
    /// <returns>JSON</returns>
    public string GetAvailableCarListJson()
    {
        Dictionary<string, object> versionDic = new Dictionary<string, object>();
        List<object> versionDataList =  GetAvailableCarList();
        // When no version data is loaded, versionList is stored as null rather than as an empty
        // array.
        versionDic["versionList"] = versionDataList;

        return MiniJSON.Json.Serialize(versionDic);
    }

    /// <summary>
    /// 現在の型式のバージョンデータを設定
    /// </summary>
    /// <param name="downloadType">設定対象キー</param>
    /// <param name="list">バージョンリスト</param>
    public void SetVersion(DownloadContentsType downloadType, List<VersionItem> list)
    {
        SetVersion(DownloadTypeToString(downloadType), list);
    }

    /// <summary>
    /// 現在の型式のバージョンデータを設定
    /// </summary>
    /// <param name="versionKey">設定対象キー</param>
    /// <param name="list">バージョンリスト</param>
    public void SetVersion(string versionKey, List<VersionItem> list)
    {
        // Takes the car and generation from SceneStatus at call time, so SetVersion and GetVersion
        // under the same SceneStatus address the same entry.
        SetVersion(versionKey, list, SceneStatus.Instance.CarStatus.Car, SceneStatus.Instance.CarStatus.Generation);
    }


    /// <summary>
    /// バージョンデータ設定
    /// </summary>
    /// <param name="versionKey">設定対象キー</param>
    /// <param name="list">バージョンリスト</param>
    /// <param name="carName">型式</param>
    /// <param name="generationName">型式年式</param>
    public void SetVersion(string versionKey, List<VersionItem> list, string carName, string generationName)
    {
        // The list is created on demand, so after this call IsLoad is true even if no JSON was
        // ever loaded.
        if (CarGenerationVersionList == null)
        {
            CarGenerationVersionList = new List<CarGenerationVersion>();
        }
        else
        {
            //設定対象の型式&型式年式を検索して置き換える
            foreach (CarGenerationVersion versionItem in this.CarGenerationVersionList)
            {
                if (versionItem.Car == carName && versionItem.Generation == generationName)
                {
                    // Replaces only the list for this key and keeps the entry's other keys and
                    // fields; entries built by ParseCarGeneration or below always have a
                    // VersionItemList.
                    versionItem.VersionItemList[versionKey] = list;
                    return;
                }
            }
        }

        //見つからない場合は追加
        CarGenerationVersion NewDataItem = new CarGenerationVersion();
        // A new entry carries only this one key; its ContentsVersion, display fields and
        // RawVersionDict stay null.
        NewDataItem.Car = carName;
        NewDataItem.Generation = generationName;
        NewDataItem.VersionItemList = new Dictionary<string, List<VersionItem>>();
        NewDataItem.VersionItemList[versionKey] = list;
        CarGenerationVersionList.Add(NewDataItem);
        return;
    }

    /// <summary>
	/// 現在の型式のバージョンデータを取得
	/// </summary>
    /// <param name="downloadType">設定対象キー</param>
	/// <returns>バージョンリスト</returns>
    public List<VersionItem> GetVersion(DownloadContentsType downloadType)
    {
        string downloadTypeStr = DownloadTypeToString(downloadType);
        // DownloadTypeToString yields null for types outside its switch; this overload then
        // returns null instead of looking up a null key.
        if (downloadTypeStr == null)
            return null;

        return GetVersion(downloadTypeStr);
    }

    /// <summary>
    /// 指定した型式のバージョンデータを取得
    /// </summary>
    /// <param name="downloadType">設定対象キー</param>
    /// <param name="carName">型式</param>
    /// <param name="generationName">型式年式</param>
    /// <returns>バージョンリスト</returns>
    public List<VersionItem> GetVersion(DownloadContentsType downloadType, string carName, string generationName)
    {
        string downloadTypeStr = DownloadTypeToString(downloadType);
        if (downloadTypeStr == null)
            return null;

        return GetVersion(downloadTypeStr, carName, generationName);
    }

    /// <summary>
    /// 現在の型式のバージョンデータを取得
    /// </summary>
    /// <param name="versionKey">取得対象バージョン</param>
    /// <returns>バージョンリスト</returns>
    public List<VersionItem> GetVersion(string versionKey)
    {
        return GetVersion(versionKey, SceneStatus.Instance.CarStatus.Car, SceneStatus.Instance.CarStatus.Generation);
    }

    /// <summary>
    /// 指定した型式のバージョンデータを取得
    /// </summary>
    /// <param name="versionKey">設定対象キー</param>
    /// <param name="carName">型式</param>
    /// <param name="generationName">型式年式</param>
    /// <returns>バージョンリスト</returns>
    public List<VersionItem> GetVersion(string versionKey, string carName, string generationName)
    {
        // Returns the stored list object itself, not a copy, so callers that change it change this
        // config. Null means not loaded, no matching entry, or the key is absent, and
        // ParseCarGeneration leaves empty JSON arrays absent.
        if (CarGenerationVersionList != null)
        {
            // 対象の型式&型式年式を検索する
            foreach (CarGenerationVersion carVersion in this.CarGenerationVersionList)
            {
                if (carVersion.Car == carName && carVersion.Generation == generationName)
                {
                    if (carVersion.VersionItemList.ContainsKey(versionKey))
                    {
                        return carVersion.VersionItemList[versionKey];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        return null;
    }

    public void ResetVersion(DownloadContentsType dlType)
    {
        // Stores an empty list rather than removing the key, so GetVersion then returns an empty
        // list, not null, for the current car.
        SetVersion(dlType, new List<VersionItem>());
    }

    /// <summary>
    /// 文字列からバージョン情報を解析
    /// </summary>
    /// <param name="jsonStr">バージョンjsonファイルの中身</param>
    /// <param name="appVersion">アプリバージョン</param>
    /// <param name="isLoacalVersion">ローカルバージョンの場合はtrue</param>
    /// <returns>バージョン情報をセットしたかどうか</returns>
    public bool LoadVersion(string jsonStr, string appVersion, bool isLoacalVersion)
    {
        DebugView.Log(string.Format("バージョンのロードを開始[version:{0}][JSON:{1}]", appVersion, jsonStr));

        if(jsonStr == null)
        {
            DebugView.Log("versionロード: JSONが指定されていません");
            return false;
        }

        //ローカルバージョンファイルの場合はアプリバージョンが共通
        string appVersionKey = isLoacalVersion ? LOCAL_COMMON_APPVERSION : appVersion;

        // Local files are parsed under the shared key with fallback to the greatest key; server
        // data must match appVersion exactly, and cars without that key are dropped.
        List<CarGenerationVersion> carGenVersionList = Parse(jsonStr, appVersionKey, isLoacalVersion);

        // On failure the previously loaded list stays in place; a parse that matches no car still
        // succeeds and installs an empty list.
        if (carGenVersionList == null)
        {
            DebugView.Log("versionロード: パースに失敗しました");
            return false;
        }
        
        CarGenerationVersionList= carGenVersionList;
        return true;
    }

    /// <summary>
    /// JSONテキストの解析
    /// </summary>
    /// <param name="jsonStr">解析対象JSON</param>
    /// <param name="appVersion">解析時のアプリバージョン</param>
    /// <param name="latestVersionIfNotFound">指定アプリバージョン定義が見つからなかった時に最新として扱うか</param>
    /// <returns>型式・型式年式毎のバージョン管理情報</returns>
    public List<CarGenerationVersion> Parse(string jsonStr, string appVersion, bool latestVersionIfNotFound)
    {
        DebugView.Debug(string.Format("LoadJSON:[{0}][{1}]", appVersion, jsonStr));

        // A null or empty string is only logged here; processing still goes on to Deserialize.
        if (string.IsNullOrEmpty(jsonStr))
        {
            DebugView.Error("指定のJSONがnull又は空です");
        }

        object versionDic = MiniJSON.Json.Deserialize(jsonStr);

        if (versionDic == null)
        {
            DebugView.Error("バージョンJSONのパースに失敗しました");
            return null;
        }

        // A top-level JSON array or scalar does not deserialize to a dictionary and is rejected
        // here like a parse failure.
        Dictionary<string, object> dictData = versionDic as Dictionary<string, object>;
        
        if(dictData == null)
        {
            DebugView.Error("バージョンJSONのパースに失敗しました");
            return null;
        }

        // Entries are appended in the dictionaries' enumeration order, with at most one entry per
        // car and generation.
        List<CarGenerationVersion> returnList = new List<CarGenerationVersion>();

        //JSONに記載のある全てのアイテムについて探索
        Dictionary<string, object> carVersionDic = dictData["version"] as Dictionary<string,object>;
        // The document needs a top-level "version" object of car → generation → object with an
        // "appVer" object; a missing key makes the dictionary indexer throw, and a value that is
        // not an object arrives as null.
        foreach (KeyValuePair<string, object> carVersionItem in carVersionDic)
        {
            string carName = carVersionItem.Key;
            Dictionary<string, object> carItem = carVersionItem.Value as Dictionary<string,object>;
            foreach (KeyValuePair<string, object> carGenerationItem in carItem)
            {
                string generationName = carGenerationItem.Key;
                Dictionary<string, object> carGenerationDic = carGenerationItem.Value as Dictionary<string,object>;

                Dictionary<string, object> appVerList = carGenerationDic["appVer"] as Dictionary<string, object>;
                bool isMatchAppVer = false;
                // latestVersion tracks the greatest non-matching key by string comparison, not
                // numeric order: between 1.9.0 and 1.10.0 it picks 1.9.0, because '9' sorts after
                // '1'.
                string latestVersion = null;
                foreach (KeyValuePair<string, object> appVerItem in appVerList)
                {
                    string appVer = appVerItem.Key;
                    // Keys are unique, so at most one block matches; the loop still runs to the
                    // end, though the fallback below is only used when nothing matched.
                    if(appVer == appVersion)
                    {
                        //アプリバージョンが一致するの時に追加
                        Dictionary<string, object> appVerDic = appVerItem.Value as Dictionary<string, object >;
                        CarGenerationVersion carGenerationVersionItem = ParseCarGeneration(carName, generationName, appVerDic);

                        DebugView.Log(string.Format("- addVersion:[{0}][{1}]", carName, generationName));

                        // 追加リストに登録し一致終了。
                        returnList.Add(carGenerationVersionItem);
                        isMatchAppVer = true;
                    }
                    else if((latestVersion == null) || (latestVersion.CompareTo(appVer) < 0))
                    {
                        //最新バージョンを保持
                        latestVersion = appVer;
                    }
                }

                //指定したバージョンが見つからなかった場合は最新として登録する
                if (latestVersionIfNotFound && isMatchAppVer == false && latestVersion != null)
                {
                    // Example: keys 1.0.0 and 1.2.0 with appVersion 1.1.0 and fallback on use the
                    // 1.2.0 block; with fallback off, or with an empty appVer object, that car and
                    // generation are left out.
                    Dictionary<string, object> appVerDic = appVerList[latestVersion] as Dictionary<string, object>;
                    CarGenerationVersion carGenerationVersionItem = ParseCarGeneration(carName, generationName, appVerDic);

                    DebugView.Log(string.Format("- addVersion:[{0}][{1}]", carName, generationName));

                    returnList.Add(carGenerationVersionItem);
                }
            }
        }

        return returnList;
    }

    /// <summary>
    /// バージョンファイル解析(型式・型式年式単位)
    /// </summary>
    /// <param name="carName">型式名</param>
    /// <param name="generationName">型式年式</param>
    /// <param name="versionDic">バージョン辞書</param>
    /// <returns>型式・型式年式毎のバージョン管理情報</returns>
    public CarGenerationVersion ParseCarGeneration(string carName, string generationName, Dictionary<string,object> versionDic)
    {
        // RawVersionDict keeps the whole block as parsed; typed fields are filled only from the
        // keys recognised below, and any other key is ignored.
        CarGenerationVersion carGenerationVersionItem = new CarGenerationVersion();

        carGenerationVersionItem.Car = carName;
        carGenerationVersionItem.Generation = generationName;
        carGenerationVersionItem.RawVersionDict = versionDic;

        Dictionary<string, List<VersionItem>> tempVersionItemList = new Dictionary<string,List<VersionItem>>();
        // The dictionary is attached before it is filled, so the entry always has a non-null
        // VersionItemList, even when no content key is present.
        carGenerationVersionItem.VersionItemList = tempVersionItemList;

        //バージョン情報を取得
        foreach (string verkey in versionDic.Keys)
        {
            if (verkey == "contentsVersion")
            {
                //共通バージョン取得
                carGenerationVersionItem.ContentsVersion = versionDic[verkey].ToString();
                DebugView.Log("ContentsVersion:" + carGenerationVersionItem.ContentsVersion);
            }
            else if (verkey == "displayModelYear")
            {
                //型式、型式年式の表示名
                carGenerationVersionItem.DisplayModelYear = versionDic[verkey].ToString();
                DebugView.Log("DisplayModelYear:" + carGenerationVersionItem.DisplayModelYear);
            }
            else if (verkey == "defaultEngineType")
            {
                //型式のエンジン名
                carGenerationVersionItem.DefaultEngineType = versionDic[verkey].ToString();
                DebugView.Log("DefaultEngineType:" + carGenerationVersionItem.DefaultEngineType);
            }
            else if (verkey == VERSIONJSON_KEY_CONTENTS ||
                     verkey == VERSIONJSON_KEY_EMANUAL  ||
                     verkey == VERSIONJSON_KEY_NEWS     ||
                     verkey == VERSIONJSON_KEY_MODEL    ||
                     verkey == VERSIONJSON_KEY_FAQ)
            {
                // news is parsed into VersionItemList too, although no property and no
                // DownloadTypeToString case reads it; GetVersion with the string key "news" still
                // reaches it.
                List<object> versionList = MiniJsonHelper.GetAsList(versionDic, new string[] { verkey });

                // Non-array values and empty arrays leave the key absent, so GetVersion returns
                // null for it rather than an empty list.
                if (versionList == null)
                {
                    UnityEngine.Debug.LogWarning("key[" + verkey + "] is not array. skip.[" + versionDic[verkey].ToString() + "]");
                    continue;
                }

                if (versionList.Count == 0)
                {
                    UnityEngine.Debug.LogWarning("key[" + verkey + "] is empty array. skip.");
                    continue;
                }

                List<VersionItem> tmpItemList = new List<VersionItem>();
                //2016/11/02 修正パーサーエラー
                //stringからintへの形変換はでキャストを避ける
                foreach (object listItem in versionList)
                {
                    // Each array item is expected to be an object holding version and size keys.
                    Dictionary<string, object> item = listItem as Dictionary<string, object>;
                    VersionItem versionItem = new VersionItem();
                    versionItem.versionName = item["version"].ToString();
                    versionItem.contentLength = 0;

                    // serverからの返却値をlongにcastできない
                    // 戻り値の確認をする
                    long? serverSize = item["size"] as long?;
                    // MiniJSON returns JSON integers boxed as long, which are taken directly; a
                    // size sent as a string such as "2048" goes through TryParse, and a value that
                    // will not parse, e.g. 12.5, leaves 0.
                    if (serverSize.HasValue)
                    {
                        versionItem.contentLength = serverSize.Value;
                    }
                    else
                    {
                        long tempLong = 0;
                        if (long.TryParse(item["size"].ToString(), out tempLong))
                        {
                            versionItem.contentLength = tempLong;
                        }
                    }

                    // A zero size is only logged as an error; the item is still kept.
                    if (versionItem.contentLength == 0)
                    {
                        // Size=0
                        DebugView.Error(string.Format("parseError - Size = [{0}] is 0", item["size"]));
                    }
                    DebugView.Log(string.Format("Version - parse:[name:{0}][size:{1}]", versionItem.versionName, versionItem.contentLength));

                    tmpItemList.Add(versionItem);
                }

                // Each recognised key fills its own slot, so the order of keys in the block does
                // not matter.
                tempVersionItemList[verkey] = tmpItemList;
            }
        }

        return carGenerationVersionItem;
    }

    //--saveVersionFile
    /// <summary>
    /// バージョンファイルからの読込
    /// </summary>
    /// <param name="appVersion">バージョン</param>
    /// <returns>読み込み結果</returns>
    public bool loadVersionFromFile(string car, string generation, string appVersion)
    {
        DebugView.Log("ローカルバージョンのロードを開始します");

        // AppVersion is set before the file check, so it changes even when loading fails;
        // SaveToLocalFile uses it as the key when not saving under the common key.
        AppVersion = appVersion;

        string localJsonPath = ResourceUtil.GetLocalVersionFilePath();

        if (!File.Exists(localJsonPath))
        {
            DebugView.Error("ローカルバージョンファイルが存在しません。file:[" + localJsonPath + "]");
            return false;
        }

        // The text is cached in json and parsed as a local file: the shared key if present,
        // otherwise the greatest app-version key.
        json = System.IO.File.ReadAllText(localJsonPath);

        return LoadVersion(json, appVersion, true);
    }

    //--saveVersionFile
    /// <summary>
    /// ローカルファイル書き出し
    /// </summary>
    /// <param name="saveToCommonVersion">共通バージョンで保存するか</param>
    /// <returns>保存に成功したか</returns>
    public bool SaveToLocalFile(bool saveToCommonVersion)
    {
        DebugView.Log("バージョンデータの保存を開始します");

        //バージョン情報JSONデータ作成
        Dictionary<string, object> versionDic = new Dictionary<string, object>();
        //型式・型式年式項目
        if (versionDic.ContainsKey("version") == false)
        {
            versionDic["version"] = new Dictionary<string, object>();
        }
        Dictionary<string, object> versionDicItem = versionDic["version"] as Dictionary<string, object>;
        // CarGenerationVersionList must be loaded or set before saving, because it is enumerated
        // directly.
        foreach (CarGenerationVersion generationVersion in this.CarGenerationVersionList)
        {
            //型式の行を作成
            Dictionary<string, object> carItem;
            if (versionDicItem.ContainsKey(generationVersion.Car))
            {
                carItem = versionDicItem[generationVersion.Car] as Dictionary<string, object>;
            }
            else
            {
                carItem = new Dictionary<string, object>();
                versionDicItem[generationVersion.Car] = carItem;
            }

            //型式年式の行を作成
            Dictionary<string, object> carGenerationItem;
            if (carItem.ContainsKey(generationVersion.Generation))
            {
                carGenerationItem = carItem[generationVersion.Generation] as Dictionary<string, object>;
            }
            else
            {
                carGenerationItem = new Dictionary<string, object>();
                carItem[generationVersion.Generation] = carGenerationItem;
            }

            //データ保存
            Dictionary<string, object> appVerDic = new Dictionary<string, object>();
            // appVer is replaced by a new dictionary for every entry, so when two entries share
            // car and generation only the last one is written.
            carGenerationItem["appVer"]= appVerDic;

			//共通ローカルバージョンかどうか
			string appVersionKey = saveToCommonVersion ? LOCAL_COMMON_APPVERSION : AppVersion;
			// With the common key, loadVersionFromFile finds an exact match; with AppVersion the
			// file still loads, because local parsing falls back to the greatest key.
			appVerDic[appVersionKey] = generationVersion.Serialize();
        }

        //Jsonの作成
        string versionJson = MiniJSON.Json.Serialize(versionDic);

        //ファイルパスの作成
        string path = ResourceUtil.GetLocalVersionFilePath();
        // The folder of the version file is created first when missing, so the write does not fail
        // for a missing directory.
        string dirPath = Path.GetDirectoryName(path);

        //ファイルの書き込み
        try
        {
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            // WriteAllText replaces any existing file; only exceptions inside this try, from the
            // directory or the write, turn into a false return.
            File.WriteAllText(path, versionJson);
            DebugView.Info("VersionConfig write success.");
            DebugView.Log("バージョンデータの保存に成功しました :" + versionJson);
            return true;
        }
        catch (System.Exception)
        {
            DebugView.Error("write error");
        }

        DebugView.Log("バージョンデータの保存に失敗しました");

        return false;

    }//end func SaveToLocalFile


    /// <summary>
    /// 差分バージョン情報を取得
    /// </summary>
    /// <param name="srcVerList">差分比較元バージョン</param>
    /// <param name="dstVerList">差分比較先バージョン</param>
    /// <returns>バージョン情報</returns>
    public static List<VersionItem> GetDifferentVersion(List<VersionItem> srcVerList, List<VersionItem> dstVerList)
    {
        // Returns the items of dstVerList whose versionName appears nowhere in srcVerList,
        // comparing names only, not sizes. Example: src [1.0, 1.1] and dst [1.1, 1.2] give [1.2].
        if (dstVerList == null || dstVerList.Count == 0)
        {
            return new List<VersionItem>();
        }

        if (srcVerList == null || srcVerList.Count == 0)
        {
            // With nothing to compare against, the same dstVerList instance is returned, not a
            // copy.
            return dstVerList;
        }

        List<VersionItem> differentVersionList = new List<VersionItem>();

        foreach (VersionItem dstVerItem in dstVerList)
        {
            // Each destination item scans the whole source list, so the cost grows as the product
            // of both lengths.
            bool isFind = false;

            foreach (VersionItem srcVerItem in srcVerList)
            {
                if (srcVerItem.versionName == dstVerItem.versionName)
                {
                    isFind = true;
                    break;
                }
            }

            if (isFind == false)
            {
                differentVersionList.Add(dstVerItem);
            }
        }

        return differentVersionList;
    }

    /// <summary>
    /// コンテンツ管理種類名の変換
    /// </summary>
    /// <param name="downloadType"></param>
    /// <returns></returns>
    public static string DownloadTypeToString(DownloadContentsType downloadType)
    {
        // Only these four types map to a key; any other enum value yields null, and the news key
        // has no case here.
        string addPath = null;
        switch (downloadType)
        {
            case DownloadContentsType.Model: addPath = VERSIONJSON_KEY_MODEL; break;
            case DownloadContentsType.Contents: addPath = VERSIONJSON_KEY_CONTENTS; break;
            case DownloadContentsType.Emanual: addPath = VERSIONJSON_KEY_EMANUAL; break;
            case DownloadContentsType.Faq: addPath = VERSIONJSON_KEY_FAQ; break;
            default: break;
        }

        return addPath;
    }
}

/*
 * Stores the selected car's state in one dictionary behind typed properties, and saves that
 * dictionary as JSON to the car status file. Each property getter and setter reads or writes its
 * own key in the dictionary, so every value set is written out by the next Save. Save adds a
 * derived "carRootPath" entry before writing. Load replaces the whole dictionary with the file
 * contents. Init sets the car and generation, resets the contents version and saves at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MiniJSON;

/// <summary>
/// 車種の状態
/// </summary>
public class CarStatus
{
    #region 定数
    const string STATUS_KEY_CAR = "car";
    const string STATUS_KEY_GENERATION = "generation";
    const string STATUS_KEY_CONTENTS_VERSION = "contentsVersion";
    const string STATUS_KEY_APPROVED = "approved";
    const string DISPLAY_CAR_NAME = "displayCarName";
    const string DISPLAY_CAR_NAME_FULL = "displayCarNameFull";
    const string CAR_ROOT_PATH = "carRootPath";
    const string TERM_VERSION = "termVersion";
    const string HOWTO_VERSION = "howtouseVersion";

    // コンテンツが適用されていない状態のバージョン。
    const string DEFAULT_CONTENTS_VERSION = "";
    #endregion 定数

    /// <summary>
    /// Kept outside the dictionary, so it is neither saved nor restored by Save and Load.
    /// </summary>
    private CarSetting _carSetting;
    public CarSetting CurrentCarSetting
    {
        get { return _carSetting; }
        set { _carSetting = value; }
    }

    /// <summary>
    /// データ保持用Dictionary
    /// </summary>
    Dictionary<string, object> dict = new Dictionary<string, object>();

#region プロパティ属性
    /// <summary>
    /// 車種
    /// </summary>
    public string Car
    {
        get
        {
            return MiniJsonHelper.GetAsString(dict,STATUS_KEY_CAR);
        }
        set
        {
            dict[STATUS_KEY_CAR] = value;
        }
    }

    /// <summary>
    /// 世代
    /// </summary>
    public string Generation
    {
        get
        {
            return MiniJsonHelper.GetAsString(dict, STATUS_KEY_GENERATION);
        }
        set
        {
            dict[STATUS_KEY_GENERATION] = value;
        }
    }

    /// <summary>
    /// 適用したコンテンツのバージョン
    /// </summary>
    public string ContentsVersion
    {
        get
        {
            return MiniJsonHelper.GetAsString(dict, STATUS_KEY_CONTENTS_VERSION);
        }
        set
        {
            dict[STATUS_KEY_CONTENTS_VERSION] = value;
        }
    }

    /// <summary>
    /// 利用規約と取り扱い説明書を認証済みかどうかの判定フラグ
    /// </summary>
    public bool Approved
    {
        get
        {
            return MiniJsonHelper.GetAsBool(dict, STATUS_KEY_APPROVED);
        }
        set
        {
            dict[STATUS_KEY_APPROVED] = value;
        }
    }

    /// <summary>
    /// 車種の表示名
    /// </summary>
    public string DisplayCarName
    {
        get
        {
            return MiniJsonHelper.GetAsString(dict,DISPLAY_CAR_NAME);
        }
        set
        {
            dict[DISPLAY_CAR_NAME] = value;
        }
    }

    /// <summary>
    /// 車種名称(抽選用)
    /// </summary>
    public string DisplayCarNameFull
    {
        get
        {
            return MiniJsonHelper.GetAsString(dict,DISPLAY_CAR_NAME_FULL);
        }
        set
        {
            dict[DISPLAY_CAR_NAME_FULL] = value;
        }
    }

    /// <summary>
    /// 利用規約のバージョン
    /// </summary>
    public string TermVersion
    {
        get
        {
            return MiniJsonHelper.GetAsString(dict, TERM_VERSION);
        }
        set
        {
            dict[TERM_VERSION] = value;
        }
    }

    /// <summary>
    /// 取り扱い説明書のバージョン
    /// </summary>
    public string HowToVersion
    {
        get
        {
            return MiniJsonHelper.GetAsString(dict, HOWTO_VERSION);
        }
        set
        {
            dict[HOWTO_VERSION] = value;
        }
    }
#endregion プロパティ属性

    /// <summary>
    /// 初期化メソッド
    /// </summary>
    /// <param name="car">車種</param>
    /// <param name="generation">世代</param>
    public void Init(string car, string generation)
    {
        Car = car;
        Generation = generation;
        ContentsVersion = DEFAULT_CONTENTS_VERSION;
        Save();
    }

    /// <summary>
    /// ステータスファイルの保存
    /// </summary>
    public void Save()
    {
        // Json化
        string path = ResourceUtil.GetCarStatusPath();

        // Recomputed on every save from Car and Generation, so it always matches the current
        // values. For generation "2" it has the form "/<car path name>/2".
        dict[CAR_ROOT_PATH] = string.Format("/{0}/{1}", ResourceUtil.GetCarPathName(Car), Generation);
        // The whole dictionary is written, including keys read from the file that have no property
        // here.
        string json =  Json.Serialize(dict);

        DebugView.Log(json);
        // ステータスファイルへ書き込み

        try
        {
            // A write failure is only logged, so callers cannot tell from Save whether the file
            // was written.
            File.WriteAllText(path, json);
            DebugView.Log("CarStatus - write finish");
        }
        catch (Exception)
        {
            DebugView.Error("CarStatus - write error");
        }
    }

    /// <summary>
    /// 状態ファイルからのロード
    /// </summary>
    /// <returns></returns>
    public bool Load()
    {
        // ファイルが存在するかチェックする
        string path = ResourceUtil.GetCarStatusPath();
        if (!File.Exists(path))
        {
            return false;
        }

        // ファイルからステータスを取得する
        string json = File.ReadAllText(path);
        if (string.IsNullOrEmpty(json))
        {
            return false;
        }
        Dictionary<string, object> js = Json.Deserialize(json) as Dictionary<string, object>;

        // The dictionary is replaced only when the JSON parses to an object; otherwise the current
        // values are kept.
        bool isRead = js != null;

        if (isRead)
        {
            dict = js;
        }

        // A status file without a contents version gets the default value, and that value is
        // written back to the file right away.
        if ( ContentsVersion == null )
        {
            ContentsVersion = DEFAULT_CONTENTS_VERSION;
            Save();
        }

        return isRead;
    }
}

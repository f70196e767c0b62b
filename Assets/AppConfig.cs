/*
 * Loads the app-wide settings from a JSON file in streaming assets and copies them into typed
 * properties. Init reads the file, parses it, takes the object under "root" and hands it to
 * LoadConfig. LoadConfig keeps that dictionary, so GetConfig can look up keys that have no
 * property of their own. Init returns false and leaves the properties unchanged if reading,
 * parsing or the "root" lookup fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MiniJSON;

/**
 * アプリ固有の情報
 */
public class AppConfig
{
	// Configファイルよりロード

	public string AppVersion{ get; set; }
	public string Car { get; set;}
	public string Generation { get; set;}
	public string ServerRootURL { get; set;}
	public string TermVersion{ get; set;}
	public string HowtouseVersion{ get; set;}
	public bool DevelopmentMode { get; set; }

	/// <summary>
	/// ロードしたJSONを保持
	/// </summary>
	Dictionary<string,object> config;

	/// <summary>
	/// Any key that is missing from the dictionary leaves its string property null and
	/// DevelopmentMode false, because of how the helper getters below handle missing keys.
	/// </summary>
	public void LoadConfig(Dictionary<string,object> dict)
	{
		// Stored before the getters run, since each of them reads through GetConfig and this
		// field.
		config = dict;
		
		AppVersion = GetConfigAsString("appVersion");
		Car = GetConfigAsString("car");
		Generation = GetConfigAsString("generation");
		ServerRootURL = GetConfigAsString("serverRootURL");
		DevelopmentMode = GetConfigAsBool("developmentMode");
		TermVersion = GetConfigAsString("termVersion");
		HowtouseVersion = GetConfigAsString("howtouseVersion");

        if (DevelopmentMode)
        {
            DebugView.Log("DevelopmentModeが有効です");
        }
	}

	/// <summary>
	/// 配信設定ファイルをロードして、設定情報をロード、
	/// どの状態でクラスの状態を更新
	/// </summary>   
	public bool Init()
	{
		string path =Path.Combine(ResourceUtil.GetStremingAssetsPath(),"config/appconfig.json");		
		DebugView.Info("AppConfig - 設定ファイルのロードを開始します。\n" +  path );

		string json = null;

		// On Android the streaming assets path points inside the compressed package, where File
		// cannot read, so the file is fetched through WWW instead.
		if ( Application.platform == RuntimePlatform.Android ) {
			// for Android
			var data = new WWW( path );
			// Spins until the request completes, so Init returns synchronously with the text
			// already read.
			while(!data.isDone){ /* wait */}
			json = data.text;
			data.Dispose();
		}        
        else 
        {
            json = File.ReadAllText(path);        
		}
		
        // A missing, empty or unreadable file on Android all end up here as null or empty text.
        if ( string.IsNullOrEmpty(json) )
        {
			DebugView.Error("AppConfig - ファイルのロードに失敗しました。\n" + path);
	        return false;
    	}

		Dictionary<string,object> result  = Json.Deserialize(json) as Dictionary<string,object>;
		if ( result == null )
		{
			DebugView.Error("AppConfig - JSONのパースに失敗しました。\n" + json );
			return false;
		}
		// The settings sit under a "root" object, not at the top level of the JSON.
		Dictionary<string,object> configJson = MiniJsonHelper.GetAsDictionary(result,"root");
		if ( configJson == null )
		{
			DebugView.Error("AppConfig - JSONのパースに失敗しました。ルート要素がありません\n" + json );
			return false;
		}

		LoadConfig(configJson);

		return true;
	}

    /**
   * 互換性のための取得メソッド
   */
    public object GetConfig(String key)
    {
        // Returns null both before LoadConfig has run and for an absent key, so callers cannot
        // tell these two cases apart.
        if (config == null)
        {
            return null;
        }
        if (!config.ContainsKey(key))
        {
            return null;
        }
        return config[key];
    }

   /**
   * 互換性のためのstring取得メソッド
   */
    private string GetConfigAsString(String key)
    {
        object obj = GetConfig(key);
        if (obj == null)
        {
            return null;
        }
        // Non-string values are turned into text, so a JSON number 2 becomes "2".
        return obj.ToString();
    } 

      /**
     * 互換ように 
     * Boolとして取得する
     */
    private bool GetConfigAsBool(String key)
    {
        object obj = GetConfig(key);
        if (obj == null)
        {
            return false;
        }
        // Only a real JSON boolean counts; a string such as "true" fails this cast and gives
        // false.
        var ret = obj as System.Boolean?;
        if (!ret.HasValue) return false;
		return ret.Value;
    }

}

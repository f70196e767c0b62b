/*
 * Keeps the local and server content version lists, loads and saves each one as a JSON file, and
 * works out which content items need updating. CheckUpdate loads the server file, then the local
 * file, and returns either the whole server list or the diff between the two lists. Both files are
 * written with the list stored under an "appcontents" key, which is the key that ParseJSONString
 * reads back. UpdateLocalContents followed by SaveLocalAppContents records an item as applied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using MiniJSON;


/*
 * コンテンツのバージョンを管理するクラス
 */
public class AppContentsManager{

	/** ローカルのコンテンツバージョン */
	public AppContents localAppContents;

	/** サーバのコンテンツバージョン*/
	public AppContents serverAppContents;
	
	// ローカル版のファイルパスを取得する
	public string GetLocalPath()
	{
		return ResourceUtil.GetLocalAppContentsJSONPath();
	}

	/*ローカルバージョン設定を更新する*/
	public bool LoadLocalAppContents()
	{
		string path = GetLocalPath();
		AppContents saveApp = LoadFromFile(path);
		// Overwrites localAppContents even on failure, setting it to null.
		localAppContents = saveApp;
		return saveApp != null;
	}

	/**
	 * ローカルのコンテンツの持っている情報を更新する
	 */
	public void UpdateLocalContents(AppContents.AppContentsItem contentsItem)
	{
		if ( localAppContents == null )
		{
			// The new instance starts with a null itemList, which UpdateAppContentsItem creates
			// when it adds the first item.
			localAppContents = new AppContents();
		}
		localAppContents.UpdateAppContentsItem ( contentsItem );
	}

	/*ローカルバージョン設定を保存する*/
	public bool SaveLocalAppContents()
	{
		DebugView.Log("ローカルコンテンツの更新を開始します");
		return Save(localAppContents,ResourceUtil.GetLocalAppContentsJSONPath());
	}
	
	// サーバからダウンロードしたバージョン情報のパスを取得する。
	public string GetServerPath()
	{
		return ResourceUtil.GetLocalServerAppContentsJSONPath();
	}
	
	public bool LoadServerAppContents()
	{
		string path = GetServerPath();
		AppContents saveApp = LoadFromFile(path);
		serverAppContents = saveApp;
		return saveApp != null;
	}

	public bool SaveServerAppContents()
	{
		return Save(serverAppContents,ResourceUtil.GetLocalServerAppContentsJSONPath());
	}

	/*ファイルからりロードする*/
	public AppContents LoadFromFile(string path)
	{
		if (!File.Exists(path)) 
		{
			DebugView.Error( "ローカルバージョンファイルが存在しません。file:[" + path + "]");
			return null ;
		}
		return ParseJSONString(File.ReadAllText (path));
	}

	/*ファイルに保存する。*/
	public bool Save( AppContents appContents, string path)
	{
		DebugView.Log("save path:" + path);
		// A null list returns false and writes nothing, which leaves any existing file on disk as
		// it was.
		if ( appContents == null )
		{
			DebugView.Log("appContents is null");
			return false;
		}

		string outtext ;
        var dict = new Dictionary<string, object>();
        dict["appcontents"] = appContents.ToList();

        outtext = Json.Serialize(dict);
		DebugView.Log ("json: " + outtext);
		if ( ! String.IsNullOrEmpty(outtext) )
		{
			File.WriteAllText(path,outtext);
		}
		return true;
	}
	
	/*サーバにローカルのコンテンツと更新できるコンテンツをチェックする*/
	public List<AppContents.AppContentsItem> CheckUpdate()
	{
		if ( !LoadServerAppContents() )
		{
			DebugView.Log("サーバ設定のロードに失敗しました");
			return null;
		}
		DebugView.Log("サーバ設定のロードに成功しました");
		// load and チェック アップデート対象のもの。
		if ( !LoadLocalAppContents() )
		{
			DebugView.Log("ローカル設定のロードに失敗しました");
			// When there is no local record, every server item counts as needing an update.
			return serverAppContents.itemList;
		}	
		DebugView.Log("ローカル設定のロードに成功しました");

		// Only items whose name and version pair differs from the local record are returned.
		return localAppContents.GetDiffVersion(serverAppContents);
	}

	/*JSONの文字列からパースする*/
	public AppContents ParseJSONString(string jsonstr)
	{
        if (string.IsNullOrEmpty(jsonstr))
        {
            return null;
        }
        Dictionary<string,object> dict = Json.Deserialize(jsonstr) as Dictionary<string,object>;

        // Reads the list under the same "appcontents" key that Save writes.
        List<object> list = dict["appcontents"] as List<object>;

        var localData = AppContents.ParseFromJSONList(list);
        return localData;
	}
}

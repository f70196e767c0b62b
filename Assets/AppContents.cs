/*
 * Holds a list of named content items, each with a version, a file name and an unzip flag, and
 * converts that list to and from MiniJSON lists of dictionaries. The output of ToList has the same
 * shape that ParseFromJSONList reads back. UpdateAppContentsItem merges one item into the list by
 * name. GetDiffVersion compares this list with another one and returns the items whose name and
 * version pair is not present here.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
public class AppContents{

	public enum ContentsType
	{
		TERM,
		HOWTOUSE
	}

	/**  コンテンツのバージョン*/
	public List<AppContentsItem> itemList;

	/*リストからコンテンツを作成する*/
	public static AppContents ParseFromJSONList(List<object> list)
	{
		// A null list gives null, while an empty list gives contents with an empty itemList.
		if (list == null)
		{
			return null;
		}
		
		AppContents appcontents = new AppContents();
		appcontents.itemList = new List<AppContentsItem>();

		foreach(object item in list)
		{
			Dictionary<string,object> itemDict = item as Dictionary<string, object>;
			// Entries that are not JSON objects are skipped without a log message.
			if ( itemDict != null )
			{
				AppContentsItem content = AppContentsItem.ParseFromJSONDict(itemDict);
				if ( content != null  )
				{
					DebugView.Log(string.Format("add contents:{0} version:{1}",content.name,content.version));
					appcontents.itemList.Add(content);
				}
			}
		}

		return appcontents;
	}

	/*コンテンツをリストに変換*/
	public List<object> ToList()
	{
		List<object> retlist = new List<object>();

		foreach(AppContentsItem item in itemList)
		{
			Dictionary<string,object> appcontentsJsons = new Dictionary<string, object>();
			appcontentsJsons["name"] = item.name;
			appcontentsJsons["version"] = item.version;
			appcontentsJsons["fileName"] = item.fileName;
			appcontentsJsons["extractZip"] = item.extractZip;
			retlist.Add(appcontentsJsons);
		}

		return retlist;
	}

	/*種類からコンテンツを取得する*/
	public AppContentsItem GetContentsItem(AppContents.ContentsType contentsType)
	{
		string contentsKey = null;
		// Maps each enum value to the name stored in the JSON, then searches by that name.
		switch(contentsType)
		{
		case AppContents.ContentsType.TERM:
			contentsKey="term";
			break;
		case AppContents.ContentsType.HOWTOUSE:
			contentsKey="howtouse";
			break;
		}
		return GetContentsItem(contentsKey);
	}
	
	public AppContentsItem GetContentsItem(string contentsKey){
		if ( itemList == null ) return null;

		// Returns the first item with a matching name, so when names repeat, the later items are
		// never found.
		foreach(AppContentsItem item in itemList)
		{
			if ( item.name == contentsKey )
			{
				return item;
			}
		}
		return null;
	}

	/**
	 * アイテムを更新する。
	 */
	public void UpdateAppContentsItem(AppContentsItem contentsItem)
	{
		if ( contentsItem == null )
			return ;

		if ( itemList == null )
		{
			itemList = new List<AppContentsItem>();
		}
		bool find= false;
		// An existing item is updated in place, so any reference a caller already holds to it sees
		// the new values. The passed-in object is added to the list only when no item has that
		// name.
		foreach(AppContentsItem cItem in itemList)
		{
			if ( cItem.name == contentsItem.name )
			{
				cItem.version = contentsItem.version;
				cItem.fileName=contentsItem.fileName;
				cItem.extractZip = contentsItem.extractZip;
				find = true;
				break;
			}
		}

		// 見つからないかった場合は、リストに追加。
		if ( !find )
		{
			itemList.Add(contentsItem);
		}
	}

	/**
	 * バージョン情報をパースして、更新チェックを行う
	 */
	public List<AppContentsItem > GetDiffVersion(AppContents otherContents)
	{
		List<AppContentsItem> retitemlist = new List<AppContentsItem>();
		if ( otherContents == null || otherContents.itemList == null || otherContents.itemList.Count == 0)
		{
			return retitemlist;
		}
		bool find;
		foreach(AppContentsItem item in otherContents.itemList)
		{
			find= false;
			// Returns items of otherContents that have no exact name and version match here. For
			// example, if this list holds term 1 and howtouse 1, and the other list holds term 2
			// and howtouse 1, the result is [term 2]. Returned items are the other list's own
			// instances.
			foreach(AppContentsItem ownItem in itemList)
			{	
				// contentsKey,versionが一致する場合には、
				if ( item.name == ownItem.name && item.version == ownItem.version )
				{
					find = true;
					break;
				}
			}
			if ( !find )
			{
				retitemlist.Add(item);
			}
		}
		return retitemlist;
	}

	/*アイテム内容*/
	public class AppContentsItem{
		public string name; // コンテンツ名
		public string version;// バージョン 
		public string fileName;// ファイル名
		public bool extractZip;// ファイルの解凍を通常行っているか

		/*Dictからアイテム内容を作る*/
		public static AppContentsItem ParseFromJSONDict(Dictionary<string,object> dict)
		{
			if (dict == null)
			{
				return null;
			}

			return new AppContentsItem{
				name = dict["name"].ToString(),
				version = dict["version"].ToString(),
				fileName = dict["fileName"].ToString(),
				extractZip = MiniJsonHelper.GetAsBool(dict,"extractZip")
			};
		}
	}
}

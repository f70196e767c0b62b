using System.Collections.Generic;


/// <summary>
/// data.jsonのtouchpointオブジェクト1件
/// </summary>
public class TouchPointDetail
{
	/// <summary>id</summary>
	public string id;
	/// <summary>表示テキスト</summary>
	public string displayName;
	/// <summary>リンク</summary>
	public string link;

	/// <summary>
	/// 適合グレードリスト
	/// 古いdata.jsonにはこのデータがないので、
	/// 読み込み時のデフォルト値はnull
	/// 読み込み失敗した場合もnull
	/// </summary>
	public List<bool> gradeFitFlag;
}

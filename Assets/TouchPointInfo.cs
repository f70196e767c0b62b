/*
 * Reads touch-point JSON into two kinds of data: positions (coordinates plus the ids shown there),
 * split into exterior and interior lists, and details (id, display name, link, per-grade flags),
 * split into a regular list and an emanual list. Parse fills the four lists in a fixed order and
 * stops at the first section it cannot read. FindVisiblePoint filters the ids by grade and the
 * emanual switch and returns trimmed copies of one side's positions. GetTouchPointDetail resolves
 * a position's ids back to details from both detail lists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// タッチポイントJSONをパースしたクラス
/// </summary>
public class TouchPointInfo{

	//外装と内装非表示専用タッチポイント配置
	private List<TouchPointPosition> exteriorTouchPointPositionList = new List<TouchPointPosition>();
	/// <summary>
	/// Each list starts empty, so filtering before a successful Parse yields an empty result.
	/// </summary>
	private List<TouchPointPosition> interiorTouchPointPositionList = new List<TouchPointPosition>();
	//タッチポイント詳細情報リスト（非表示専用以外）
	private List<TouchPointDetail> touchPointDetailList = new List<TouchPointDetail>();
	//タッチポイント詳細情報リスト（外装と内装非表示専用）
	private List<TouchPointDetail> emanualTouchPointList = new List<TouchPointDetail>();


	//コンストラクタ
	public TouchPointInfo()
	{
	}
	/// <summary>
	/// JSON文字列のパース用メソッド。
	/// </summary>
	/// <param name="json">JSON文字列</param>
	/// <returns>true:パース成功 false:パース失敗</returns>
	public bool Parse(string json)
	{
		//タッチポイントルートのパース
		var root = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
		// A root that is not a JSON object comes back null here, which ends parsing before any
		// list is replaced.
		if (root == null)
		{
			DebugView.Error ("タッチポイントJSONのパースに失敗しました。 - ルート要素がありません");
			return false;
		}
		//外装非表示専用タッチポイント配置情報のパース
		List<object> pointInfoJsonList = MiniJsonHelper.GetAsList (root, "touchpoint", "exteriorPointInfo");
		// Sections are read in a fixed order and the first failure returns false; lists set by
		// earlier steps keep their new contents.
		if( !this.ParseExteriorTouchPointPosition (pointInfoJsonList) )
		{
			DebugView.Error ("タッチポイントJSONのパースに失敗しました。 - タッチポイント座標要素がパースできませんでした");
			return false;
		}

		//内装非表示専用タッチポイント配置情報のパース
		pointInfoJsonList = MiniJsonHelper.GetAsList (root, "touchpoint", "interiorPointInfo");
		if( !this.ParseInteriorTouchPointPosition (pointInfoJsonList) )
		{
			DebugView.Error ("タッチポイントJSONのパースに失敗しました。 - タッチポイント座標要素がパースできませんでした");
			return false;
		}

		//タッチポイント詳細情報のパース
		List<object> pointDetailJsonList = MiniJsonHelper.GetAsList (root, "touchpoint", "pointDetail");
		if ( !this.ParseTouchPointDetail (pointDetailJsonList) )
		{
			DebugView.Error ("タッチポイントJSONのパースに失敗しました。 - タッチポイン詳細要素がパースできませんでした");
			return false;
		}

		//eManual外装内装非表示用タッチポイント詳細情報リストのパース
		pointDetailJsonList = MiniJsonHelper.GetAsList (root, "touchpoint", "emanualPointDetail");
		if ( !this.ParseEmanualTouchPointDetail (pointDetailJsonList) )
		{
			DebugView.Error ("タッチポイントJSONのパースに失敗しました。 - ルート要素がパースできませんでした");
			return false;
		}

		DebugView.Info("タッチポイントJSONのロードに成功しました");
		return true;
	}

	/// <summary>
	/// 内装タッチポイント配置情報のパースを行います
	/// </summary>
	/// <returns>成功時true</returns>
	/// <param name="pointInfoJsonList">Point info json list.</param>
	bool ParseInteriorTouchPointPosition( List<object> pointInfoJsonList )
	{
		// A null result means the section was absent, and the previous interior list is kept.
		List<TouchPointPosition> parsedPositionList = this.ParseTouchPointPositionInner (pointInfoJsonList);
		if (parsedPositionList != null) {
			this.interiorTouchPointPositionList = parsedPositionList;
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// 外装タッチポイント配置情報のパースを行います
	/// </summary>
	/// <returns>成功時true</returns>
	/// <param name="pointInfoJsonList">Point info json list.</param>
	bool ParseExteriorTouchPointPosition( List<object> pointInfoJsonList )
	{
		List<TouchPointPosition> parsedPositionList = this.ParseTouchPointPositionInner (pointInfoJsonList);
		if (parsedPositionList != null) {
			this.exteriorTouchPointPositionList = parsedPositionList;
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// 汎用タッチポイント配置情報のパースを行います
	/// </summary>
	/// <returns>The touch point position inner.</returns>
	/// <param name="pointInfoJsonList">Point info json list.</param>
	List<TouchPointPosition> ParseTouchPointPositionInner ( List<object> pointInfoJsonList )
	{
		// A missing section is reported as null, which the callers turn into a parse failure; an
		// empty array still succeeds with an empty list.
		if (pointInfoJsonList == null) {
			return null;
		}

		List<TouchPointPosition> parsedPositionList = new List<TouchPointPosition> ();
		foreach( var pointInfoJson in pointInfoJsonList )
		{
			var pointInfoDictionary = pointInfoJson as Dictionary<string, object>;

			//タッチポイント座標
			float x = 0f,y = 0f,z = 0f;
			// A value that does not parse leaves its coordinate at 0 instead of failing the parse.
			float.TryParse (pointInfoDictionary ["x"].ToString (), out x);
			float.TryParse (pointInfoDictionary ["y"].ToString (), out y);
			float.TryParse (pointInfoDictionary ["z"].ToString (), out z);

			//ポイントID一覧
			List<object> pointIdObjList = MiniJsonHelper.GetAsList (pointInfoDictionary, "pointIds");
			// A position without a pointIds array is dropped entirely, while non-string ids inside
			// it are logged and skipped one by one.
			if (pointIdObjList == null)
				continue;

			List<string> pointIdList = new List<string> ();
			foreach (var id in pointIdObjList) {
				var pointId = id as string;
				if (pointId != null) {
					pointIdList.Add (pointId);
				} else {
					DebugView.Error (string.Format ("タッチポイント位置情報のパースに失敗しました:{0}", id));
				}
			}

			TouchPointPosition position = new TouchPointPosition ();
			position.x = x;
			position.y = y;
			position.z = z;
			position.pointIdList = pointIdList;

			parsedPositionList.Add (position);
		}
		return parsedPositionList;
	}

	public bool ParseTouchPointDetail(List<object> pointDetailJsonList)
	{
		if (pointDetailJsonList == null)
		{
			return false;
		}
		
		// The detail list is replaced wholesale; entries that are not objects are skipped by the
		// inner parser.
		touchPointDetailList = InnerParseTouchPointDetail (pointDetailJsonList);
		return true;
	}

	public bool ParseEmanualTouchPointDetail(List<object> pointEmanualDetailJsonList)
	{
		if (pointEmanualDetailJsonList == null)
		{
			return false;
		}
		
		emanualTouchPointList = InnerParseTouchPointDetail (pointEmanualDetailJsonList);
		return true;
	}

	List<TouchPointDetail> InnerParseTouchPointDetail(List<object> pointDetailJsonList)
	{
		if (pointDetailJsonList == null)
		{
			return null;
		}

		List<TouchPointDetail> touchPointDetailList = new List<TouchPointDetail> ();
		foreach (var pointDetailJson in pointDetailJsonList) {
			var pointDetailDictionary = pointDetailJson as Dictionary<string, object>;

			if (pointDetailDictionary == null)
				continue;
			
			TouchPointDetail touchPointDetail = new TouchPointDetail ();
			touchPointDetail.id = pointDetailDictionary["id"].ToString();
			touchPointDetail.displayName = pointDetailDictionary["displayName"].ToString();
			touchPointDetail.link = pointDetailDictionary["link"].ToString();
			// Without grd the flags are not assigned here, and FindVisiblePoint treats a null flag
			// list as visible for every grade.
			if (pointDetailDictionary.ContainsKey ("grd")) {
				List<object> gradeFitFlagObjList = MiniJsonHelper.GetAsList (pointDetailDictionary, "grd");
				if(gradeFitFlagObjList != null)
				{
					List<bool> gradeFitFlag = new List<bool>();
					foreach( var gradeFitFlagObj in gradeFitFlagObjList ){
						// Only a value printing as "1" counts as fitting: grd [1,0,1] gives
						// true,false,true, so the id shows for grades 0 and 2.
						gradeFitFlag.Add(gradeFitFlagObj.ToString() == "1");
					}
					touchPointDetail.gradeFitFlag = gradeFitFlag;
				}
			}

			touchPointDetailList.Add (touchPointDetail);
		}
		return touchPointDetailList;
	}

	/// <summary>
	/// タッチポイント配置情報にひもづくタッチポイント詳細情報を取得します
	/// </summary>
	public List<TouchPointDetail> GetTouchPointDetail( TouchPointPosition position )
	{
		List<TouchPointDetail> returnTouchPointList = new List<TouchPointDetail> ();
		// Ids are resolved in the position's order and both detail lists are searched, so an id
		// present in both lists, or twice in one, yields one entry per match.
		foreach (var pointId in position.pointIdList) {
			if (touchPointDetailList != null) {
				foreach (var pointDetail in touchPointDetailList) {
					if(pointId == pointDetail.id){
						returnTouchPointList.Add(pointDetail);
					}
				}
			}
			if (emanualTouchPointList != null) {
				foreach (var pointDetail in emanualTouchPointList) {
					if(pointId == pointDetail.id){
						returnTouchPointList.Add(pointDetail);
					}
				}
			}
		}
		return returnTouchPointList;
	}

	/// <summary>
	/// パース済みのタッチポイント情報から与えられた条件にあったタッチポイント情報リストを返却します
	/// </summary>
	public List<TouchPointPosition> FindVisiblePoint(int grade,bool hasEmanual,bool isExterior)
	{
		HashSet<string> pointIdList = new HashSet<string> ();
		bool visibleId = true;
		foreach (var pointDetail in touchPointDetailList) {
			visibleId = true;
			// A flag hides an id only when one exists for that grade: with flags
			// [true,true,false], grade 2 hides it, while grade 5 or a negative grade falls outside
			// the list and leaves it visible.
			if (pointDetail.gradeFitFlag != null && grade >= 0 && pointDetail.gradeFitFlag.Count > grade) {
				visibleId = pointDetail.gradeFitFlag[grade];
			}
			if(visibleId) {
				pointIdList.Add (pointDetail.id);
			}
		}
		// Emanual ids join the visible set only when hasEmanual is true; otherwise positions
		// pointing solely to them disappear.
		if (hasEmanual) {
			foreach (var pointDetail in emanualTouchPointList) {
				visibleId = true;
				if (pointDetail.gradeFitFlag != null && grade >= 0 && pointDetail.gradeFitFlag.Count > grade) {
					visibleId = pointDetail.gradeFitFlag[grade];
				}
				if(visibleId) {
					pointIdList.Add (pointDetail.id);
				}
			}
		}

		//処理経過で追加するタッチポイント
		List<TouchPointPosition> returnTouchPointlList = new List<TouchPointPosition> ();

		//条件分岐で対象とするタッチポイントリストを切り替える
		List<TouchPointPosition> targetTouchPointPositionlList = isExterior ? exteriorTouchPointPositionList : interiorTouchPointPositionList;

		//指定された条件にあったタッチポイントのみをgame表示用リストに突っ込む
		foreach (var pointInfo in targetTouchPointPositionlList) {

			// A new position object is built so filtering never trims the parsed lists; its id
			// list keeps only visible ids in their original order.
			TouchPointPosition visibleInfo = new TouchPointPosition();
			visibleInfo.x = pointInfo.x;
			visibleInfo.y = pointInfo.y;
			visibleInfo.z = pointInfo.z;
			visibleInfo.pointIdList = new List<string> ();

			if(pointInfo.pointIdList != null)
			{
				foreach( var pointId in pointInfo.pointIdList )
				{
					if( pointIdList.Contains( pointId ) )
					{
						visibleInfo.pointIdList.Add( pointId );
					}
				}
			}

			// A position with ids {A,B} where only B is visible comes back with {B}; with neither
			// visible it is left out.
			if (visibleInfo.pointIdList.Count > 0) {
				returnTouchPointlList.Add (visibleInfo);
			}
		}

		return returnTouchPointlList;
	}
}



/// <summary>
/// タッチポイント配置情報
/// </summary>
public class TouchPointPosition{
	/// 座標
	public float x;
	public float y;
	public float z;

	//タッチポイントとして表示する詳細ポインタに紐付いたID一覧
	public List<string> pointIdList = new List<string>();

}

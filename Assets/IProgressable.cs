using UnityEngine;

public interface IProgressable{

	/// <summary>
	/// 更新に終了したかどうかを返却します。
	/// </summary>
	bool IsFinish{
		get;
	}
	
	/// <summary>
	/// ロードの進捗を返します（ 0 <= Progress <= 1）
	/// </summary>
	float Progress{
		get;
	}
	
	/// <summary>
	/// プログレスに配置するメッセージを返します。
	/// </summary>
	string Message{
		get;
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///  WWW通信をラップする
/// </summary>
public class WWWLoader : MonoBehaviour, IEnumerator {


	/// <summary>
	/// 通信に失敗したかどうか
	/// true: 失敗 / false 成功
	/// </summary>
	public bool IsError{
		get;
		private set;
	}
	
	/// <summary>
	/// 通信完了したかどうか
	/// </summary>
	/// <value><c>true</c> if this instance is finish; otherwise, <c>false</c>.</value>
	public bool IsFinish{
		get;
		private set;
	}

	/// <summary>
	/// ダウンロード完了時に破棄するかどうか
	/// </summary>
	public bool DisposeOnFinish {
		get;
		set;
	}

	/// <summary>
	/// URLを返します。
	/// </summary>
	public string URL{
		get{
			if (this.www == null) {
				return null;
			}
			return this.www.url;
		}
	}

	/// <summary>
	/// WWWを取得します
	/// </summary>
	public WWW WWW {
		get {
			return this.www;
		}
	}

	/// <summary>
	/// 0 - 1の間で通信進捗を返します
	/// </summary>
	public float Progress{
		get{
			if(www == null){
				return 0f;
			}
			return this.www.progress;
		}
	}

	protected WWW www;
	protected System.Action callback;


	/// <summary>
	/// 指定URLから通信を行います
	/// </summary>
	public void Load( string url , System.Action callback )
	{
		this.callback = callback;
		StartCoroutine (LoadCoroutine (url));
	}

	#region private

	IEnumerator LoadCoroutine( string url ){

		www = new WWW (url);
		// The error is checked only after the request completes, including network failures.
		yield return www;

		//エラー解析
		IsError = (www.error != null );
		if( IsError )
		{
			DebugView.Error (string.Format ("Download Fail - \n URL:\n[{0}]\nReason:\n[{1}]", url, www.error));
			yield return StartCoroutine(OnError());
		}else{
			DebugView.Log (string.Format ("Download Success - \n URL:\n[{0}]\nReason:\n[{1}]", url, www.error));
			yield return StartCoroutine(OnSuccess());
		}

		//コールバック処理を行う
		DoCallback ();
	

		//完了フラグを設定
		this.IsFinish = true;

		//破棄フラグが有効であれば破棄する
		if (this.DisposeOnFinish) {
			// Disposing destroys the GameObject and nulls www, so URL and Progress then return
			// null and 0.
			this.Dispose ();
		}
	}

	/// <summary>
	/// 読み込み成功時の後処理（同期的な処理を含めたい場合にオーバーライドで使用してください）
	/// </summary>
	protected virtual IEnumerator OnSuccess(){
		// An empty enumerator finishes at once, so the base class adds no extra frame.
		return new ArrayList().GetEnumerator();
	}

	/// <summary>
	/// 読み込み失敗時の後処理（同期的な処理を含めたい場合にオーバーライドで使用してください）
	/// </summary>
	protected virtual IEnumerator OnError(){
		return new ArrayList().GetEnumerator();
	}

	/// <summary>
	/// Dos the callback.
	/// </summary>
	public virtual void DoCallback(){
		if (this.callback != null) {
			this.callback ();
		}
	}


	#endregion

	/// <summary>
	/// 状態を解放させます
	/// </summary>
	public virtual void Dispose(){
		DebugView.Debug ("dispose [" + this.www.url + "]");
		this.www.Dispose ();
		this.www = null;
		this.callback = null;
		Destroy (this.gameObject);
	}


	#region IEnumerator implementation

	public object Current {
		get {
			return null;
		}
	}

	/// <summary>
	/// Never yields a value; waiting ends only through IsFinish.
	/// </summary>
	public bool MoveNext() {
		return !IsFinish;
	}

	public void Reset()
	{
	}

	#endregion
}

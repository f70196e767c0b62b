using UnityEngine;

/// <summary>
/// プラグインテスト
/// </summary>
public class PluginSample : MonoBehaviour
{
	/// <summary>
	/// 初期化メソッド
	/// </summary>
	void Start ()
	{
	}
	
	/// <summary>
	/// Both Start and Update are empty, so this component has no runtime effect.
	/// </summary>
	void Update ()
	{
	}
}

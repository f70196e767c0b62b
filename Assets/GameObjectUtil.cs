/*
 * Makes numbered GameObjects. One static counter serves every name, so successive calls give, for
 * example, UIAlertView0 and then Label1.
 */
using UnityEngine;

public class GameObjectUtil {

	private static int objectNumber = 0;

	/// <summary>
	/// 名前に連番を付けたオブジェクトを作り、コンポーネントを追加する
	/// </summary>
	public static T CreateObjectAddNumber<T>(string name, Transform parentTransform) where T : Component
	{
		GameObject go = new GameObject(name + objectNumber++);
		go.transform.parent = parentTransform;
		return go.AddComponent<T>();
	}
}

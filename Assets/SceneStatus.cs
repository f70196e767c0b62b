/*
 * Holds the single SceneStatus component that other code reaches through Instance. Init adds it
 * once; later calls return at once unless that component has been destroyed, because Unity's == on
 * a destroyed object counts it as null.
 */
using UnityEngine;

/// <summary>
/// シーン共通の状態（設定・車種状態・バージョン情報）
/// </summary>
public class SceneStatus : MonoBehaviour
{
	public static SceneStatus Instance { get; private set; }

	public AppConfig AppConfig { get; set; }
	public CarStatus CarStatus { get; set; }
	public CarSetting CarSetting { get; set; }
	public bool IsEnableUnityEnteraction { get; set; }
	public VersionConfig webVersionConfig = new VersionConfig();
	public VersionConfig localVersionConfig = new VersionConfig();
	public AppContentsManager AppContentsManager = new AppContentsManager();

	/// <summary>
	/// 生きているインスタンスがなければ追加して、設定と車種状態をロードする
	/// </summary>
	public static void Init(GameObject gameObject)
	{
		if (Instance != null)
		{
			return;
		}

		// The logger reads Instance.AppConfig.DevelopmentMode, so both are set before AppConfig.Init.
		Instance = gameObject.AddComponent<SceneStatus>();
		Instance.IsEnableUnityEnteraction = true;
		Instance.AppConfig = new AppConfig();
		Instance.AppConfig.Init();

		Instance.CarStatus = new CarStatus();
		// When Load fails, the car and generation fall back to those in AppConfig, so
		// AppConfig.Init has to run first.
		if (!Instance.CarStatus.Load())
		{
			Instance.CarStatus.Init(Instance.AppConfig.Car, Instance.AppConfig.Generation);
		}
	}
}

/*
 * Logs the persistent data, streaming assets and application data paths to the Unity console once
 * at Start. It also sends the first two paths and a build marker line to WebviewDebugWindow, and
 * prints that marker.
 */
using UnityEngine;

public class EnviromentSamole : MonoBehaviour {

	void Start () {
		Debug.Log(
			"parsistent path:" 
			+ ResourceUtil.GetParsistentDataPath()
			);
		Debug.Log(
			"streamingassets path:" 
			+ ResourceUtil.GetStremingAssetsPath()
			);
		
		Debug.Log(
			"application data path:" 
			+ Application.dataPath
			);

		WebviewDebugWindow.AddLog(
			"parsistent path:" 
			+ ResourceUtil.GetParsistentDataPath()
			);
		
		WebviewDebugWindow.AddLog(
			"streamingassets path:" 
			+ ResourceUtil.GetStremingAssetsPath()
			);
		

		print("++++++ NORMAL BUILD +++++");
		WebviewDebugWindow.AddLog(
			"++++++ NORMAL BUILD +++++"
			);

	}
}

/*
 * Draws a 100 by 100 GUI area at the inspector-set x and y, holding one stretched Profile button;
 * pressing it calls CheckMemory, which only logs an error line.
 */
using UnityEngine;

public class MemoryChecker : MonoBehaviour
{
	public GameObject[] target;
	public float x;
	public float y;
	public int depth;

	void Start ()
	{
	}
	
	void Update ()
	{
	}
	
	void OnGUI()
	{
		GUILayout.BeginArea(new Rect(x, y, 100, 100));
		if(GUILayout.Button("Profile",GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
		{
			CheckMemory();
		}
		GUILayout.EndArea();
	}


	private void CheckMemory()
	{
		Debug.LogError("*** Disable profiler ***");
	}

	private string CalculateMemory(GameObject targetRootGameObject)
	{
		return null;
	}
}

using UnityEngine;

/// <summary>
/// Attaching this component adds no behaviour, since both callbacks are empty.
/// </summary>
public class DebugViewSample : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

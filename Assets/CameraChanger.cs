/*
 * Switches the scene between an outside view and an in-car view through one shared CameraChanger,
 * which is found or created on demand. Each switch toggles the two camera objects, swaps the
 * matching lights, turns the car collider on only for the outside view, and records which Camera
 * is current. CurrentCamera falls back to the outside view when no camera has been recorded yet.
 */
using UnityEngine;

public class CameraChanger : MonoBehaviour {
	public OutsideCamera outerCamera;
	public InnerCamera innerCamera;
	
	public GameObject outerLight, innerLight;
	public GameObject carCollider;
	
	// Camera type
	public enum CameraType
	{
		OUTER,
		INNER,
	};
	
	private bool initialized = false;

	void Awake() {
		Init();
	}
	
	// Singleton initialization
	void Init() {

		if (instance == this) {
			return;
		}
		else if (instance != null) {
			DestroyImmediate(this);
			return;
		}
		
		if (!initialized) {
			instance = this;
			initialized = true;
		}
	}

	public static CameraChanger Instance {
		get {
			if (instance != null) return instance;
			
			CameraChanger changer = FindObjectOfType(typeof(CameraChanger)) as CameraChanger;
			if (changer != null)
			{
				instance = changer;
				return changer;
			}
			
			// With no CameraChanger in the scene, one is created on a new object and registered
			// through Init; a repeated Init on it returns early because instance already refers to
			// it.
			GameObject changerGo = new GameObject("_CameraChanger");
			changer = changerGo.AddComponent<CameraChanger>();
			changer.Init();
			return changer;
		}	
	}

	private static CameraChanger instance;
	public static CameraChanger Current
	{
	  get { return instance;}
	}

	// Return current using camera in the scene.
	Camera currentCamera;
	public static Camera CurrentCamera
	{
		get {
			CameraChanger cameraChanger = Instance;
			if (cameraChanger.currentCamera != null) return Instance.currentCamera;
			cameraChanger.ChangeCamera(CameraType.OUTER);
			return cameraChanger.currentCamera;
		}
	}
	
	// Use this for initialization
	void Start () {
		currentCamera = outerCamera.camera;
		ChangeCamera(CameraType.OUTER);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	// Change current using camera
	public void ChangeCamera(CameraType cameraType) {
		// find the collider if none is set
		if(carCollider == null) carCollider = GameObject.Find("Collider");
		
		switch(cameraType) {

		// outer camera
		case CameraType.OUTER:
			ChangeEnable(outerCamera.gameObject, true);
			ChangeEnable(innerCamera.gameObject, false);
			currentCamera = outerCamera.camera;
			
			if(innerLight != null) innerLight.SetActive(false);
			if(outerLight != null) outerLight.SetActive(true);
			
			if(carCollider != null) carCollider.SetActive(true);
			break;
			
		// inner camera
		case CameraType.INNER:
			ChangeEnable(outerCamera.gameObject, false);
			ChangeEnable(innerCamera.gameObject, true);
			// The inner view reports the Camera held by InnerCamera.targetCamera, not one on the
			// InnerCamera object itself.
			currentCamera = innerCamera.targetCamera.camera;
			
			if(innerLight != null) innerLight.SetActive(true);
			if(outerLight != null) outerLight.SetActive(false);
			
			if(carCollider != null) carCollider.SetActive(false);
			break;
		
		// Any other value leaves cameras, lights, collider and currentCamera unchanged.
		default:
			break;
		}
	}
	
	// Enable or Disable the game object.
	public void ChangeEnable(GameObject go, bool isEnable) {
		go.SetActive(isEnable);
	}
	
	public void SetInteraction(bool isEnabled)
	{
	    DebugView.Log(string.Format("CameraChanger SetInteraction - {0} interaction.", isEnabled ? "Enable" : "Disable"));
	    // Only the camera scripts' enabled flags change, so their per-frame input handling stops
	    // while the active objects and current camera stay as they are.
	    outerCamera.enabled = isEnabled;
	    innerCamera.enabled = isEnabled;
	}
}

/*
 * Keeps one shared instance that maps names to debug window components and records which one is
 * current, so that each window can check in OnGUI whether it should draw. Instance returns the
 * cached object, otherwise finds one in the scene, otherwise creates a new GameObject that carries
 * the component. Windows register under a name, then Activate or ChangeCurrent selects one. The
 * public visibility flag is read by the windows themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugWindowChanger : MonoBehaviour
{
	public bool visibility;

	private static DebugWindowChanger instance;

	private Dictionary<string, Component> debugWindowList;

	private string currentWindowName;

	private Component currentWindowComponent;

	private bool initialized;

	public static DebugWindowChanger Instance
	{
		get
		{
			if (DebugWindowChanger.instance != null)
			{
				return DebugWindowChanger.instance;
			}
			DebugWindowChanger debugWindowChanger = UnityEngine.Object.FindObjectOfType(typeof(DebugWindowChanger)) as DebugWindowChanger;
			if (debugWindowChanger != null)
			{
				DebugWindowChanger.instance = debugWindowChanger;
				return debugWindowChanger;
			}
			// AddComponent on a new, active GameObject runs Awake, and so Init, at once. The
			// initialized flag then makes the explicit Init call do nothing.
			GameObject gameObject = new GameObject("_DebugWindowChanger");
			debugWindowChanger = gameObject.AddComponent<DebugWindowChanger>();
			debugWindowChanger.Init();
			return debugWindowChanger;
		}
	}

	private void Awake()
	{
		this.Init();
	}

	private void Init()
	{
		if (this.initialized)
		{
			return;
		}
		DebugWindowChanger.instance = this;
		this.debugWindowList = new Dictionary<string, Component>();
		this.initialized = true;
	}

	public static void Activate(Component component)
	{
		DebugWindowChanger instance = DebugWindowChanger.instance;
		// Components are compared by reference, and the first matching name is used. If nothing
		// matches, the current window stays as it was.
		foreach (string toActivate in instance.debugWindowList.Keys)
		{
			if (component == instance.debugWindowList[toActivate])
			{
				instance.ChangeCurrent(toActivate);
				break;
			}
		}
	}

	public void ChangeCurrent(string name)
	{
		DebugWindowChanger instance = DebugWindowChanger.Instance;
		// A null or empty name clears the selection, so afterwards IsCurrent is true only for
		// null.
		if (string.IsNullOrEmpty(name))
		{
			instance.currentWindowName = null;
			instance.currentWindowComponent = null;
			return;
		}
		// An unregistered name throws KeyNotFoundException before any state changes.
		Component currentWindowComponent = this.debugWindowList[name];
		instance.currentWindowName = name;
		instance.currentWindowComponent = currentWindowComponent;
	}

	public static bool IsCurrent(Component obj)
	{
		return DebugWindowChanger.Instance.currentWindowComponent == obj;
	}

	public static void RegisterWindow(string name, Component obj)
	{
		DebugWindowChanger instance = DebugWindowChanger.Instance;
		// Dictionary.Add throws ArgumentException when the name is already registered.
		instance.debugWindowList.Add(name, obj);
	}
}

/*
 * Forwards network reachability and free storage queries to static methods of an Android Java
 * class. The static constructor creates the single instance and binds that class before any static
 * method here can run.
 */
using UnityEngine;

public class DeviceStatus
{
	private const string className = "jp.selrozo.carapp.unityinterface.util.DeviceStatus";

	private static AndroidJavaClass targetClass;

	private static DeviceStatus instance;

	static DeviceStatus()
	{
		if (DeviceStatus.instance != null)
		{
			return;
		}
		DeviceStatus.instance = new DeviceStatus();
		DeviceStatus.instance.Init();
	}

	public void Init()
	{
		DeviceStatus.targetClass = new AndroidJavaClass(DeviceStatus.className);
	}

	public static bool isNetworkReachable()
	{
		return DeviceStatus.targetClass.CallStatic<bool>("isNetWork");
	}

	public static ulong getDiskFree()
	{
		// The Java method returns a long, which is cast to the unsigned return type.
		return (ulong)DeviceStatus.targetClass.CallStatic<long>("getStorageFree");
	}
}

/*
 * Fetches the application root path from a Java-side singleton through Unity's Android bridge and
 * caches it. The static constructor builds the single instance and gets the Java object before any
 * static member is used. GetPersistentApplicationRoot asks Java once and then reuses the answer.
 */
using UnityEngine;




public class ContentsPathDirectory 
{

    private const string className = "jp.selrozo.carapp.unityinterface.util.ContentsPathDirectory";
    private string persistentApplicationRoot;

    private static AndroidJavaObject nativeInstance;

    private static ContentsPathDirectory instance;
        
	static ContentsPathDirectory()
	{
        if (instance != null)
            return;

        instance = new ContentsPathDirectory();
        instance.Init();
	}

    public void Init()
    {
        var cls = new AndroidJavaClass(className);
        nativeInstance = cls.CallStatic<AndroidJavaObject>("getInstance");
    }


    public static string GetPersistentApplicationRoot()
    {
        // A null answer from Java is not cached, so Java is asked again on the next call.
        if (instance.persistentApplicationRoot != null)
            return instance.persistentApplicationRoot;

        instance.persistentApplicationRoot = nativeInstance.Call<string>("GetApplicationRoot");

        DebugView.Debug("PersistentDirectory:[" + instance.persistentApplicationRoot + "]");

        return instance.persistentApplicationRoot;
    }
}

/*
 * Loads a surround object and a reflection texture by index from Resources paths set in the Unity
 * inspector and swaps them into the scene. ChangeEnv instantiates the surround prefab, destroys
 * the previous one and places the new one at the origin of surroundContainer; the reflection
 * texture is only stored and read back through GetCurrentReflection.
 */
using UnityEngine;


public class EnvManager : MonoBehaviour {
    private Texture currentReflection;
    private GameObject currentSurround;
    /// <summary>
    /// Index of the environment shown, -1 before the first successful change.
    /// </summary>
    private int currentIndex = -1;
    private int CurrentIndex = -1;
    //Unity側で使う
    public GameObject surroundContainer;
    private GameObject surroundObject;

    public int EnvCount{
        get{
            if (surroundPaths == null) { return 0; }
            return surroundPaths.Length;
        }
    }

    public string[] surroundPaths; //周辺環境オブジェのファイルパス一覧
    public string[] reflectionPaths; //反射マップのファイルパス一覧

    public Texture GetCurrentReflection() {
        return currentReflection;
    }

    public GameObject GetCurrentSurround() {
        return currentSurround;
    }

    /// <summary>
    /// Returns true only when a new surround was loaded; on failure the placed object and
    /// currentIndex stay as they were, and a repeated index is ignored.
    /// </summary>
    public bool ChangeEnv(int index) {
        if (currentIndex == index) {
            return false;
        }
        if (LoadEnv(index)) {
            currentIndex = index;

            var newSurroundObject = GetCurrentSurround();
            if (surroundObject != null && surroundObject != newSurroundObject) {
                GameObject.DestroyImmediate(surroundObject);
            }
            if (surroundContainer != null) {
                newSurroundObject.transform.parent = surroundContainer.transform;
            }
            newSurroundObject.transform.localPosition = Vector3.zero;
            surroundObject = newSurroundObject;
            return true;
        }
        return false;
    }

    private bool LoadEnv(int index) {
        if (surroundPaths == null || index >= surroundPaths.Length) {
            return false;
        }
        currentSurround = LoadSurround(index);
        currentReflection = LoadReflection(index);
        // Success depends only on the surround; a missing reflection just leaves the texture null.
        return currentSurround != null;
    }

    private GameObject LoadSurround(int index) {
        var prefab = Resources.Load(surroundPaths[index]) as GameObject;
        if (prefab == null) {
            return null;
        }
        var loaded = GameObject.Instantiate(prefab) as GameObject;
        return loaded;
    }

    /// <summary>
    /// Returns null when the list is missing, shorter than index, or the path holds no Texture.
    /// </summary>
    private Texture LoadReflection(int index) {
        if (reflectionPaths == null) {
            return null;
        }
        if (reflectionPaths.Length <= index) {
            return null;
        }
        var tex = Resources.Load(reflectionPaths[index]) as Texture;
        if (tex == null) {
            return null;
        }
        return tex;
    }
}

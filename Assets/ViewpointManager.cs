/*
 * Keeps an ordered list of viewpoint transforms and remembers which one is selected. LoadViewpoint
 * fills the list with three child objects at fixed local poses. ChangeViewpoint then selects one
 * by index, and CurrentViewpoint reads it back.
 */
using UnityEngine;
using System.Collections.Generic;

public class ViewpointManager : MonoBehaviour {
    public List<Transform> viewpointList;
    /// <summary>
    /// A value of -1 means nothing is selected yet, so CurrentViewpoint returns null.
    /// </summary>
    private int currentIndex=-1;

    public int ViewpointCount {
        get {
            if (viewpointList == null) return 0;
            return viewpointList.Count;
        }
    }
    public Transform CurrentViewpoint {
        get {
            if (currentIndex < 0 || currentIndex >= ViewpointCount)
                return null;
            return viewpointList [currentIndex];
        }
    }
    void Start () {
    }

    public bool ChangeViewpoint(int index){
        // Reselecting the current index, or asking for one past the end, returns false and keeps
        // the selection; with three viewpoints, index 3 is refused.
        if (currentIndex == index || index >= ViewpointCount) {
            return false;
        }
        // A negative index is still stored, and CurrentViewpoint then returns null until a valid
        // index is chosen.
        currentIndex = index;
        return true;
    }

    public void LoadViewpoint(){
        int index = 0;
        // The list is replaced but currentIndex is kept, so an earlier selection points at the
        // same position in the new list.
        viewpointList = new List<Transform>();
        // The post-increment names the objects viewpoint-0, viewpoint-1 and viewpoint-2. The
        // initializer parents each one to this object, so its pose is relative to the manager.
        var viewpointTrans = new GameObject("viewpoint-" + index++){transform = {parent = this.transform}}.transform;
        viewpointTrans.localPosition = new Vector3 (0.009f, 0.734f, 0.6f);
        viewpointTrans.localRotation = Quaternion.Euler (0.0f, 180.0f, 0.0f);
        viewpointList.Add (viewpointTrans);
        viewpointTrans = new GameObject("viewpoint-" + index++){transform = {parent = this.transform}}.transform;
        viewpointTrans.localPosition = new Vector3 (-0.363f, 0.798f, 0.46f);
        viewpointTrans.localRotation = Quaternion.Euler (8.708f, 172.862f, 0.0f);
        viewpointList.Add (viewpointTrans);
        viewpointTrans = new GameObject("viewpoint-" + index++){transform = {parent = this.transform}}.transform;
        viewpointTrans.localPosition = new Vector3 (0.398f, 0.798f, 0.46f);
        viewpointTrans.localRotation = Quaternion.Euler (18.324f, 224.971f, 0.0f);
        viewpointList.Add (viewpointTrans);
    }
}

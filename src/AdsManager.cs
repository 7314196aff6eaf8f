/*
 * Gives lazy single-instance access: the first read of Instance builds a scene-persistent
 * GameObject carrying this component, and later reads reuse it.
 */
using UnityEngine;

internal class AdsManager : ExtMonoBeh {
    private static AdsManager _instance;

    public static AdsManager Instance {
        get {
            if (_instance == null) {
                GameObject go = new GameObject("AdsManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AdsManager>();
            }

            return _instance;
        }
    }
}

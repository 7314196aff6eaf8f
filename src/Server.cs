using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace utils {
    /// <summary>
    /// GET requests run as coroutines of the manager; the answer is handed on as JSON.
    /// </summary>
    public class Server {
        private static MonoBehaviour _manager;

        public void SetManager(MonoBehaviour manager) {
            _manager = manager;
        }

        public static void GetRequest(string url, UnityAction<JSONNode> callback) {
            _manager.StartCoroutine(Request(url, callback));
        }

        private static IEnumerator Request(string url, UnityAction<JSONNode> callback) {
            using (WWW www = new WWW(url)) {
                yield return www;

                if (!string.IsNullOrEmpty(www.error)) {
                    Utils.Log("request failed: " + url + " " + www.error);
                    yield break;
                }
                if (callback != null) {
                    callback(JSON.Parse(www.text));
                }
            }
        }
    }
}

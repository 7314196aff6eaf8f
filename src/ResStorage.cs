using System.Collections.Generic;
using UnityEngine;

namespace utils {
    public static class ResStorage {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static Sprite GetSprite(string path) {
            return Get<Sprite>(path);
        }

        public static AudioClip GetSound(string path) {
            return Get<AudioClip>(path);
        }

        private static T Get<T>(string path) where T : Object {
            Object res;
            if (!_cache.TryGetValue(path, out res)) {
                res = Resources.Load<T>(path);
                _cache[path] = res;
            }
            return (T) res;
        }
    }
}

using Analytics;
using UnityEngine;

namespace Analytics
{
    /// <summary>
    /// Each closed type T has its own static instance and its own destroyed flag.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_Instance;

        // used only to check if it was destroyed, to avoid recreating another GameObject
        private static bool s_IsDestroyed;

        public static T Instance
        {
            get
            {
                if (s_IsDestroyed)
                    return default(T);

                // An object found in the scene is used as is and not made persistent. Only an
                // object created here gets DontDestroyOnLoad.
                if (s_Instance == null)
                {
                    // search for existing object of this type
                    s_Instance = FindObjectOfType(typeof(T)) as T;

                    // if none exists, create a new one
                    if (s_Instance == null)
                    {
                        var go = new GameObject(typeof (T).Name);
                        DontDestroyOnLoad(go);
                        s_Instance = go.AddComponent(typeof (T)) as T;
                    }
                }

                // return it
                return s_Instance;
            }
        }

        protected virtual void OnDestroy()
        {
            if (s_Instance)
                Destroy(s_Instance);
            s_Instance = null;
            // This flag is never reset, so after the first OnDestroy Instance returns null for T
            // for the rest of the session.
            s_IsDestroyed = true;
        }
    }
}

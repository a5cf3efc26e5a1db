// The makers' singleton base: the one live T, found in the scene or made on first use.
using UnityEngine;

namespace AG.Lib.Runtime
{
    public class AGSingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T myInstance;

        public static T Instance
        {
            get
            {
                if (myInstance == null)
                {
                    myInstance = FindObjectOfType<T>();
                }
                if (myInstance == null)
                {
                    myInstance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return myInstance;
            }
        }
    }
}

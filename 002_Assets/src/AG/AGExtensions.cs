// The makers' scene queries: every object of a type as a built game would find it.
using UnityEngine;

namespace AG.Lib.Runtime
{
    public static class AGExtensions
    {
        public static T[] FindAllObjectsLikeRuntime<T>(this Object _context) where T : Component
        {
            return Object.FindObjectsOfType<T>();
        }

        public static T[] FindAllObjectsLikeRuntimeR<T>() where T : Component
        {
            return Resources.FindObjectsOfTypeAll<T>();
        }
    }
}

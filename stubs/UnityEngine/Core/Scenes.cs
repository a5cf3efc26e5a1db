// Stand-in for UnityEngine.SceneManagement and Addressables / ResourceManagement: scenes are loaded by name from builders the start registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }
    public enum LoadSceneMode { Single, Additive }
    public static class SceneManager { }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T> { }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance { }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator { }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables { }
}

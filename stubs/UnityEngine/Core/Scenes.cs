// Stand-in for UnityEngine.SceneManagement and Addressables / ResourceManagement: scenes are loaded by name from builders the start registers.
using System;
using System.Collections;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() { return new Scene { name = UnityHost.activeScene }; }
        internal static void RaiseLoaded(Scene _scene, LoadSceneMode _mode) { sceneLoaded?.Invoke(_scene, _mode); }
        internal static void Reset() { sceneLoaded = null; }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<T> : IEnumerator
    {
        internal AsyncOperation myOp;
        public bool IsDone { get { return myOp == null || myOp.isDone; } }
        /// <summary>
        /// Jumps from 0 straight to 1 with nothing in between, unlike Addressables, which reports
        /// partial progress while an operation runs.
        /// </summary>
        public float PercentComplete { get { return IsDone ? 1f : 0f; } }
        public T Result { get { return myOp?.myResult is T t ? t : default; } }
        /// <summary>
        /// Never reports Failed; any finished or empty handle counts as Succeeded, whereas in
        /// Addressables a load that fails reports Failed.
        /// </summary>
        public AsyncOperationStatus Status { get { return IsDone ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.None; } }
        public T WaitForCompletion()
        {
            myOp?.Complete();
            if (myOp?.myResult is SceneInstance s) s.myActivation.Complete();
            return Result;
        }
        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !IsDone; }
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        internal AsyncOperation myActivation;
        public Scene Scene { get; internal set; }
        public AsyncOperation ActivateAsync()
        {
            if (!myActivation.isDone && !UnityHost.allPending.Contains(myActivation)) UnityHost.allPending.Add(myActivation);
            return myActivation;
        }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator { }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<ResourceLocators.IResourceLocator> InitializeAsync()
        {
            return new AsyncOperationHandle<ResourceLocators.IResourceLocator> { myOp = new AsyncOperation { isDone = true } };
        }

        // Loading is instant; activation runs the scene's builder at the next frame, or at once through WaitForCompletion.
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object _key, LoadSceneMode _mode = LoadSceneMode.Single, bool _activateOnLoad = true, int _priority = 100)
        {
            string name = _key.ToString();
            AsyncOperation activation = new AsyncOperation { myRun = () => UnityHost.LoadScene(name, _mode) };
            AsyncOperation load = new AsyncOperation { myResult = new SceneInstance { myActivation = activation, Scene = new Scene { name = name } } };
            load.myRun = _activateOnLoad ? activation.Complete : null;
            UnityHost.allPending.Add(load);
            return new AsyncOperationHandle<SceneInstance> { myOp = load };
        }
    }
}

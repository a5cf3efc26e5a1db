using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.ResourceManagement.AsyncOperations;
using Whisper;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.SceneManagement;

#if UNITY_EDITOR
//------------debugging
using UnityEngine.UI;
using UnityEditor;
#endif

using System;
using UnityEngine.ResourceManagement.ResourceProviders;

public class BootStrap : MonoBehaviour
{
    static AGLog<BootStrap> Log = new AGLog<BootStrap>();

    const string sceneName = "Loading";

    private AsyncOperationHandle<IResourceLocator> handle;

    public const int kSaveDataSizeInBytes = 2 * 1024 * 1024;

    IEnumerator Start()
    {
        //destory whispers
        Destroy(FindObjectOfType<WhisperManager>().gameObject);

        yield return null;
    }

    IEnumerator WaitAndLoadAddressableScene()
    {
        var st = new System.Diagnostics.Stopwatch();
        st.Start();
       
     
        st.Restart();
        handle = Addressables.InitializeAsync();
        yield return handle;
        SetPlatformGraphicsTier();
        st.Restart();

        var loadSceneOp = Addressables.LoadSceneAsync(sceneName, LoadSceneMode.Single, false);
        yield return loadSceneOp;

        while (!AGPlatformManager.Instance.IsReady)
        {
            yield return null;
        }

        while (SplashScreen.isFinished == false)
        {
            SplashScreen.Draw();
            yield return null;
        }

        st.Restart();
        yield return loadSceneOp.Result.ActivateAsync();
    }

    void SetPlatformGraphicsTier()
    {
        //Targeting specific platforms
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.LinuxPlayer:
            case RuntimePlatform.GameCoreXboxSeries:
            case RuntimePlatform.PS5:
                Graphics.activeTier = GraphicsTier.Tier3;
                break;

            case RuntimePlatform.PS4:
            case RuntimePlatform.XboxOne:
            case RuntimePlatform.GameCoreXboxOne:
                Graphics.activeTier = GraphicsTier.Tier2;
                break;

            case RuntimePlatform.Switch:
                Graphics.activeTier = GraphicsTier.Tier1;

                break;

            case RuntimePlatform.Android:
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.WebGLPlayer:
                break;
        }
    }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void InitAgCore()
    {
        var handle = Addressables.LoadSceneAsync(sceneName, LoadSceneMode.Single, false);

        handle.WaitForCompletion();
    }

    static int OnControllerDisconnectBeforeApplet()
    {
        int wait_sec = 2;
        Debug.Log($"OnControllerDisconnectBeforeApplet was called and will ask to wait for {wait_sec}secs");
        return wait_sec;
    }
}

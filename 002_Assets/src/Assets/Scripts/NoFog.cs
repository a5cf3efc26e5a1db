/*
 * Switches scene fog off while this camera renders, then restores it from doWeHaveFogInScene,
 * which Start sets true.
 */
using UnityEngine;

public class NoFog : MonoBehaviour
{
    public bool doWeHaveFogInScene;
    
    void Start()
    {
        doWeHaveFogInScene = true;
    }

    private void OnPreRender() 
    {
        RenderSettings.fog = false;
    }

    private void OnPostRender() 
    {
        RenderSettings.fog = doWeHaveFogInScene;    
    }
}

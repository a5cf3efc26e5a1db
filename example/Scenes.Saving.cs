// The main scene's saving parts: the party's save ids, the platform save manager, the storefront managers a BuildSettings.txt may name, and the save notice.
using UnityEngine;

public static partial class Scenes
{
    // SAVING: the ids a gameplay save names the party by, AGSaveLoadManager (saved after the credits), the store prefabs SetupStorefront picks from
    // (steam, gog, egs), one "save point created" text.
    static partial void BuildSaving(GameManager _gm)
    {
        for (int i = 0; i < _gm.allCharacterUI.Count; i++)
        {
            _gm.allCharacterUI[i].myID = i;
        }
        new GameObject("AGSAVELOADMANAGER").AddComponent<AGSaveLoadManager>();
        _gm.allStoreManagerPrefabs.Add(Prefab("STEAMMANAGER", typeof(SteamManager)));
        _gm.allStoreManagerPrefabs.Add(Prefab("GOGMANAGER", typeof(Transform)));
        _gm.allStoreManagerPrefabs.Add(Prefab("EGSMANAGER", typeof(Transform)));
        _gm.saveGameText = _gm.GetComponentInChildren<MenuManager>().saveText = Text("saveText");
    }
}

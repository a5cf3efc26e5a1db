// The main scene's warp parts: two overworld locations (the crypt and a small tomb that blocks warping) with the warp the game spawns
// to them, the macro map that marks the current location, the colour profiles it blends, and the overworld's streamed chunks.
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    // The tomb, drawn as the crypt: 'S' its warp point (facing north), 'W' a tile whose event spawns the warp back to the crypt.
    static readonly string[] TOMB =
    {
        "W",
        "S",
    };

    static partial void BuildWarps(GameManager _gm)
    {
        CryptMaster cm = _gm.myCryptmasterPrefab.GetComponent<CryptMaster>();
        LevelFile crypt = cm.allLoadableLevels.Find(_l => _l.levelName == "crypt");
        crypt.allLevelNodes.Find(_n => _n.xPos == 0 && _n.yPos == 2).eventStrings.Add("reveallocation/tomb");
        LevelFile tomb = (LevelFile)Prefab("tomb", typeof(LevelFile)).GetComponent(typeof(LevelFile));
        tomb.levelName = tomb.displayLevelName = "tomb";
        tomb.startDir = 1;
        tomb.blocksWarping = true;
        for (int y = 0; y < TOMB.Length; y++)
        {
            LevelNode node = Room(tomb, 0, TOMB.Length - 1 - y, y == 0 ? "wall" : null, y == TOMB.Length - 1 ? "wall" : null, "wall", "wall");
            if (TOMB[y][0] == 'S') tomb.startNode = node;
            if (TOMB[y][0] == 'W') node.eventStrings.Add("spawnwarp/crypt");
        }
        cm.allLoadableLevels.Add(tomb);
        BuildTombBoss(_gm, tomb);

        // LOCATIONS: the overworld disc the map shows holds both; the crypt is known from the start. A revealed location is also a warp item
        // in the inventory's warps tab.
        Overworld overworld = _gm.GetComponentInChildren<Overworld>();
        OverworldDisc disc = overworld.allDiscs[1];
        disc.allLocationNodes.Add(Location(disc, "crypt", new Vector3(1f, 0f, 1f), true));
        disc.allLocationNodes.Add(Location(disc, "tomb", new Vector3(0f, 0f, 1f), false));
        WarpObject warp = (WarpObject)Prefab("WARP", typeof(WarpObject)).GetComponent(typeof(WarpObject));
        warp.myRend = (Renderer)Child(warp.gameObject, "warpMesh", typeof(MeshRenderer));
        ((TextMeshPro)Child(warp.myRend.gameObject, "warpText", typeof(TextMeshPro))).text = "WARP";
        overworld.warpPrefab = warp.gameObject;
        Inventory inventory = _gm.GetComponentInChildren<Inventory>();
        MessageCounter counter = (MessageCounter)Child(inventory.gameObject, "MESSAGES_WARPS", typeof(MessageCounter));
        inventory.allInventoryScroll.Add(new Inventory.InventoryScroll { inventoryScrollName = "warps", inventoryDisplayName = "WARPS", myMessageCounter = counter });

        // MACRO MAP: one map with a node per location; the names of revealed locations and the "here" arrow scale with the container.
        // The colour profiles tint the world and the UI: none, warm, cold. Colour option 1 blends a node's own profile into the map's base
        // ("default"): the crypt keeps the base, the tomb is warm.
        foreach ((string profile, Color tint) in new[] { ("default", Color.white), ("warm", new Color(1f, 0.9f, 0.8f)), ("cold", new Color(0.8f, 0.9f, 1f)) })
        {
            _gm.allColorProfiles.Add(new GameManager.ColorProfile { profileName = profile, uiBaseColor = tint, enviroColor = tint, activeObjectColor = tint });
        }
        MenuManager menu = _gm.GetComponentInChildren<MenuManager>();
        menu.macroContainer = new GameObject("MACROCONTAINER");
        menu.macroMapScale = 1f;
        WorldManager world = _gm.GetComponentInChildren<WorldManager>();
        world.macroMapArrow = MapText(menu.macroContainer, "macroMapArrow", "HERE");
        MacroMapContainer macro = (MacroMapContainer)Prefab("MACROMAP", typeof(MacroMapContainer)).GetComponent(typeof(MacroMapContainer));
        foreach (string location in new[] { "crypt", "tomb" })
        {
            GameObject spot = MapText(macro.gameObject, "macro_" + location, location.ToUpper());
            spot.transform.localPosition = new Vector3(macro.allMacroNodes.Count, 0f, 0f);
            macro.allMacroNodes.Add(new MacroMapContainer.MacroNodes { macroNodeObj = spot, allMapNames = { location }, myColorProfile = location == "tomb" ? "warm" : "default", colorProfileBlendAmount = 1f });
            macro.allTextNodes.Add(new MacroMapContainer.TextNodes { myHideObject = spot, myText = spot.GetComponent<TextMeshPro>(), locationName = location, staticName = location.ToUpper() });
        }
        world.allMacroMaps.Add(macro.gameObject);

        // OVERWORLD STREAMING: a 3 x 5 grid of chunks 12 units wide (2 x 2 nodes 6 apart) from the crypt's corner, so no room centre lies on
        // a chunk's edge; the height map's red picks a chunk's LOD (0 near, 255 far), its alpha lifts it. The party's chunk loads its nodes,
        // chunks up to two away show their LOD, farther ones nothing; a chunk left behind unloads its nodes.
        OverworldManager streaming = new GameObject("OVERWORLD_MANAGER").AddComponent<OverworldManager>();
        streaming.xTotal = streaming.yTotal = 2;
        streaming.spacer = 6f;
        streaming.cxTotal = 3;
        streaming.cyTotal = 5;
        streaming.chunkDistanceView = 1;
        streaming.cullDistanceView = 2;
        streaming.chunkUpdateTime = 0.5f;
        streaming.mapHeightMapOffset = 10f;
        streaming.overworldNodeContainer = new GameObject("OVERWORLD_NODES");
        streaming.playerLocation = _gm.PartyControllerObj;
        OverworldMapNode mapNode = (OverworldMapNode)Prefab("OVERWORLDNODE", typeof(OverworldMapNode)).GetComponent(typeof(OverworldMapNode));
        mapNode.myVisualMesh = Child(mapNode.gameObject, "mesh", typeof(MeshRenderer)).gameObject;
        mapNode.myVisualMesh.SetActive(false);
        streaming.overworldNodePrefab = mapNode.gameObject;
        OverworldLodChunk lod = (OverworldLodChunk)Prefab("OVERWORLDLOD", typeof(OverworldLodChunk)).GetComponent(typeof(OverworldLodChunk));
        foreach (string level in new[] { "near", "far" })
        {
            lod.allLodLooksups.Add(new OverworldLodChunk.LodLookup { lodName = level, lodObj = Child(lod.gameObject, level, typeof(MeshRenderer)).gameObject, rVal = level == "near" ? 0f : 255f });
        }
        streaming.overworldLodChunkPrefab = lod.gameObject;
        Texture2D heights = new Texture2D(streaming.cxTotal, streaming.cyTotal, TextureFormat.RGBA32, false);
        for (int x = 0; x < heights.width; x++)
        {
            for (int y = 0; y < heights.height; y++)
            {
                heights.SetPixel(x, y, new Color(y > 2 ? 1f : 0f, 0f, 0f, y / 4f));
            }
        }
        streaming.overworldHeightMapLookup = heights;
    }

    static OverworldNode Location(OverworldDisc _disc, string _name, Vector3 _warpPoint, bool _isRevealed)
    {
        OverworldNode node = (OverworldNode)Child(_disc.gameObject, "LOCATION_" + _name.ToUpper(), typeof(OverworldNode));
        node.myBaseName = node.mapLoadName = _name;
        node.mapWarpLocation = _warpPoint;
        node.isStartNode = node.hasRevealed = _isRevealed;
        return node;
    }

    // A text on the macro map, on the UI layer (not culled as a world text; it shows while the map is scaled up).
    static GameObject MapText(GameObject _parent, string _name, string _text)
    {
        TextMeshPro text = (TextMeshPro)Child(_parent, _name, typeof(TextMeshPro));
        text.text = _text;
        text.gameObject.layer = LayerMask.NameToLayer("UI");
        return text.gameObject;
    }
}

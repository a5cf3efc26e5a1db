// The start level, built the way the game's LevelEditor builds one: a LevelFile holding a grid of LevelNodes with their values,
// on CryptMaster.allLoadableLevels, with the room and wall prefabs the generator instantiates by name.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    // One line a row, north at the top: '.' a room, 'S' the start (facing north), ' ' no room. Walls close every open side.
    static readonly string[] CRYPT =
    {
        " . ",
        " . ",
        ".S.",
    };

    static partial void BuildLevels(GameManager _gm)
    {
        CryptMaster cm = _gm.myCryptmasterPrefab.GetComponent<CryptMaster>();
        MapPiece room = (MapPiece)Prefab("room", typeof(MapPiece)).GetComponent(typeof(MapPiece));
        room.standingNode = Child(room.gameObject, "standingNode", typeof(Transform)).gameObject;
        room.upDoorNode = Node(room, "upDoorNode", 0f, 5f);
        room.downDoorNode = Node(room, "downDoorNode", 0f, -5f);
        room.leftDoorNode = Node(room, "leftDoorNode", -5f, 0f);
        room.rightDoorNode = Node(room, "rightDoorNode", 5f, 0f);
        cm.allMapPiecePrefabs = new[] { room.gameObject };
        MapWall wall = (MapWall)Prefab("wall", typeof(MapWall)).GetComponent(typeof(MapWall));
        wall.allTopTextClones.Add((TextMeshPro)Child(wall.gameObject, "wallText", typeof(TextMeshPro)));
        cm.allWallPrefabs = new[] { wall.gameObject };
        LevelFile level = (LevelFile)Prefab("crypt", typeof(LevelFile)).GetComponent(typeof(LevelFile));
        level.levelName = level.displayLevelName = "crypt";
        level.startDir = 1;
        for (int y = 0; y < CRYPT.Length; y++)
        {
            for (int x = 0; x < CRYPT[y].Length; x++)
            {
                if (CRYPT[y][x] == ' ') continue;
                LevelNode node = (LevelNode)Child(level.gameObject, "node" + x + "-" + (CRYPT.Length - 1 - y), typeof(LevelNode));
                node.xPos = x;
                node.yPos = CRYPT.Length - 1 - y;
                node.overrideMapName = "room";
                node.upWall = Open(x, y - 1) ? null : "wall";
                node.downWall = Open(x, y + 1) ? null : "wall";
                node.leftWall = Open(x - 1, y) ? null : "wall";
                node.rightWall = Open(x + 1, y) ? null : "wall";
                if (CRYPT[y][x] == 'S') level.startNode = node;
                level.allLevelNodes.Add(node);
            }
        }
        cm.allLoadableLevels.Add(level);
        _gm.worldCamera = new GameObject("CAMERA") { tag = "MainCamera" }.AddComponent<Camera>();
        _gm.myCameraObj = _gm.worldCamera.gameObject;
        _gm.GetComponentInChildren<WorldManager>().roomSpacer = 10f;
        _gm.PartyControllerObj = new GameObject("PARTY");
        _gm.partySubController = Child(_gm.PartyControllerObj, "PARTYSUB", typeof(Transform)).gameObject;
        _gm.cameraRotTarget = Child(_gm.PartyControllerObj, "ROTTARGET", typeof(Transform)).gameObject;
        _gm.canTurn = _gm.canKickDoor = _gm.canFlee = true;
        _gm.defaultPartySpeed = 40f;
        _gm.partyMoveSpeedTarg = 1f;
        cm.allBackdropPrefabs = new[] { Prefab("null01", typeof(Backdrop)) };
        _gm.allMoveTypes.Add(new GameManager.moveType { movementName = "walk", movementSpeed = 100f });
        MiniMapTile tile = (MiniMapTile)Prefab("MINIMAPTILE", typeof(MiniMapTile)).GetComponent(typeof(MiniMapTile));
        foreach (string side in new[] { "left", "right", "up", "down", "upleft", "upright", "downleft", "downright" })
        {
            tile.allMiniMapWalls.Add(new MiniMapTile.MiniMapWall { wallDirectionName = side, allWalls = { Child(tile.gameObject, side, typeof(Transform)).gameObject } });
        }
        _gm.GetComponentInChildren<MenuManager>().miniMapTilePrefab = tile.gameObject;
        _gm.GetComponentInChildren<MenuManager>().breadCrumbPrefab = Prefab("BREADCRUMB", typeof(UnityEngine.UI.Image));
        _gm.GetComponentInChildren<MenuManager>().minimapSubRotMatch = new List<string> { "left", "right", "down", "up" };
        _gm.GetComponentInChildren<TestBot>().startLevel = level.levelName;
    }

    static GameObject Node(MapPiece _room, string _name, float _x, float _z)
    {
        GameObject node = Child(_room.gameObject, _name, typeof(Transform)).gameObject;
        node.transform.localPosition = new Vector3(_x, 0f, _z);
        return node;
    }

    static bool Open(int _x, int _y)
    {
        return _y >= 0 && _y < CRYPT.Length && _x >= 0 && _x < CRYPT[_y].Length && CRYPT[_y][_x] != ' ';
    }
}

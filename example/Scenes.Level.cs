// The start level, built the way the game's LevelEditor builds one: a LevelFile holding a grid of LevelNodes with their values,
// on CryptMaster.allLoadableLevels, with the room and wall prefabs the generator instantiates by name.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    // One line a row, north at the top: '.' a room, 'S' the start (facing north), 'E' a tile whose events run on entering (souls),
    // 'D' a closed door on its north side, 'L' a tile whose events open that door and make a save point, 'C' a chest to the west (typing its active word opens it),
    // 'N' a gravekeeper (an NPC), 'M' a skeleton (an enemy), ' ' no room. Walls close every open side; the start's walls bear the
    // level's name; water drips on the event tile.
    // Other builders add events to these tiles, rooms with their own walls, and open sides: only the sides they name open. The whole crypt:
    //   " O    "  (y = 5)   'O' the boulder's closed room (scripts)
    //   " M    "  (y = 4)
    //   "X.NR  "  (y = 3)   'X' the chest monster's room, 'L' opens north to it (combat)
    //   "LD .UV"  (y = 2)
    //   "CE..K "  (y = 1)   'E' opens east to the minigames' rooms (x 2..5, y 0..3)
    //   "BS T  "  (y = 0)   'B' the bug tile, the start opens west to it; south of it (open) the shore 'F' and the pond 'P'
    //   "F     "  (y = -1)
    //   "P     "  (y = -2)
    static readonly string[] CRYPT =
    {
        " M ",
        " .N",
        "LD ",
        "CE ",
        " S ",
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
        room.upItemNode = Node(room, "upItemNode", 0f, 4f);
        room.downItemNode = Node(room, "downItemNode", 0f, -4f);
        room.leftItemNode = Node(room, "leftItemNode", -4f, 0f);
        room.rightItemNode = Node(room, "rightItemNode", 4f, 0f);
        cm.allMapPiecePrefabs = new[] { room.gameObject };
        MapWall wall = (MapWall)Prefab("wall", typeof(MapWall)).GetComponent(typeof(MapWall));
        wall.allTopTextClones.Add((TextMeshPro)Child(wall.gameObject, "wallText", typeof(TextMeshPro)));
        wall.blockDirection = true;
        cm.allWallPrefabs = new[] { wall.gameObject };
        Blockers door = (Blockers)Prefab("door", typeof(Blockers)).GetComponent(typeof(Blockers));
        door.isVisualDoor = true;
        door.doorLerpSpeed = 100f;
        GameObject doorMesh = Child(door.gameObject, "doorMesh", typeof(Transform)).gameObject;
        ((TextMeshPro)Child(doorMesh, "doorText", typeof(TextMeshPro))).text = "DOOR";
        door.allSubDoorObjs.Add(new Blockers.SubText { doorMesh = doorMesh, disabledDoorOffset = new Vector3(0f, -100f, 0f) });
        cm.allBlockers = new[] { door.gameObject };
        CollectionContainer chest = Chest("chest");
        chest.allShowObjs.Add(Child(chest.gameObject, "opened", typeof(TextMeshPro)).gameObject);
        chest.allShowObjs[0].GetComponent<TextMeshPro>().text = "CHEST (OPEN)";
        chest.allShowObjs[0].SetActive(false);
        cm.allContainers = new[] { chest.gameObject };
        NPC keeper = (NPC)Prefab("gravekeeper", typeof(NPC)).GetComponent(typeof(NPC));
        keeper.npcName = "gravekeeper";
        cm.allNPCPrefabs = new[] { keeper.gameObject };
        Enemy skeleton = (Enemy)Prefab("skeleton", typeof(Enemy)).GetComponent(typeof(Enemy));
        skeleton.enemyName = "skeleton";
        cm.allEnemyPrefabs = new[] { skeleton.gameObject };
        WorldAudio drip = (WorldAudio)Prefab("drip", typeof(WorldAudio)).GetComponent(typeof(WorldAudio));
        drip.currentAudio = "drip";
        cm.allWorldAudioPrefabs = new[] { drip.gameObject };
        LevelFile level = (LevelFile)Prefab("crypt", typeof(LevelFile)).GetComponent(typeof(LevelFile));
        level.levelName = level.displayLevelName = "crypt";
        level.startDir = 1;
        for (int y = 0; y < CRYPT.Length; y++)
        {
            for (int x = 0; x < CRYPT[y].Length; x++)
            {
                if (CRYPT[y][x] == ' ') continue;
                LevelNode node = Room(level, x, CRYPT.Length - 1 - y, Open(x, y - 1) ? null : "wall", Open(x, y + 1) ? null : "wall",
                    Open(x - 1, y) ? null : "wall", Open(x + 1, y) ? null : "wall");
                if (CRYPT[y][x] == 'S')
                {
                    level.startNode = node;
                    node.textLine = "THE CRYPT";
                }
                if (CRYPT[y][x] == 'E')
                {
                    node.eventStrings.Add("addsouls/5");
                    node.allAudio.Add("drip");
                }
                if (CRYPT[y][x] == 'N') node.npcName = "gravekeeper";
                if (CRYPT[y][x] == 'M')
                {
                    node.enemyName = "skeleton";
                    node.enemyDisplayName = "bones";
                }
                if (CRYPT[y][x] == 'D')
                {
                    node.blockerPrefabName = "door";
                    node.blockerID = "cryptdoor";
                    node.blockerDirection = 3;
                }
                if (CRYPT[y][x] == 'L')
                {
                    node.eventStrings.Add("deactivateblocker/cryptdoor");
                    node.eventStrings.Add("createsavepoint");
                }
                if (CRYPT[y][x] == 'C')
                {
                    node.containerPrefabName = "chest";
                    node.containerDirection = 2;
                    node.activeWord = "open";
                    node.allActiveWordFlags.Add(new LevelNode.saveFlags { allFlags = { "int-null/0/none", "int-null/0/none" } });
                }
            }
        }
        cm.allLoadableLevels.Add(level);
        Script(cm, "cryptstart", 0f).allEventSteps.Add(Talk("wake", "cmwake01", "", "print/THE CRYPTMASTER STIRS"));
        level.myStartCryptScript = "cryptstart";
        FaceRig face = (FaceRig)Prefab("cryptmaster01", typeof(FaceRig)).GetComponent(typeof(FaceRig));
        face.rigName = "cryptmaster01";
        face.myMusicName = "talking01";
        face.voiceProfile = "cryptmaster";
        VoiceProfile voice = (VoiceProfile)Child(_gm.saveManagerPrefab, "VOICE_CRYPTMASTER", typeof(VoiceProfile));
        voice.profileName = "cryptmaster";
        voice.pitch = 1f;
        _gm.saveManagerPrefab.GetComponent<SaveManager>().allVoiceProfiles.Add(voice);
        _gm.GetComponentInChildren<EditManager>().myClickablePrefab = Prefab("CLICKABLE", typeof(EditorClicakble));
        face.isCharacter = true;
        Bones(face);
        cm.allFaceRigs.Add(face);
        _gm.allEmoteEvents.Add(new GameManager.EmoteEvent { eventName = "shiver", percentChance = 10, allEventSteps = { "print/THE PARTY SHIVERS" } });
        _gm.myCameraObj = new GameObject("CAMERA_RIG");
        _gm.worldCamera = (Camera)Child(_gm.myCameraObj, "CAMERA", typeof(Camera));
        _gm.worldCamera.tag = "MainCamera";
        // The field of view option adds 0 to 24 degrees to the base; the default option (+12) gives the camera's 60.
        _gm.allCameraSetups.Add(new GameManager.CameraSetups { myCamera = _gm.worldCamera, baseFieldOfView = 48f, isMainRend = true });
        _gm.myCameraObj.AddComponent<CameraPanner>().isActive = true;
        _gm.GetComponentInChildren<WorldManager>().roomSpacer = 10f;
        _gm.PartyControllerObj = new GameObject("PARTY");
        _gm.partySubController = Child(_gm.PartyControllerObj, "PARTYSUB", typeof(Transform)).gameObject;
        _gm.cameraRotTarget = Child(_gm.PartyControllerObj, "ROTTARGET", typeof(Transform)).gameObject;
        _gm.canTurn = _gm.canKickDoor = _gm.canFlee = _gm.canReverse = true;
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
        _gm.GetComponentInChildren<MenuManager>().minimapScaler = 1f;
        _gm.GetComponentInChildren<MenuManager>().minimapTileScale = 1f;
        _gm.GetComponentInChildren<MenuManager>().breadCrumbPrefab = Prefab("BREADCRUMB", typeof(UnityEngine.UI.Image));
        _gm.GetComponentInChildren<MenuManager>().minimapSubRotMatch = new List<string> { "left", "right", "down", "up" };
        _gm.GetComponentInChildren<TestBot>().startLevel = level.levelName;
    }

    // A chest: a container whose closed look hides when it opens.
    static CollectionContainer Chest(string _name)
    {
        CollectionContainer chest = (CollectionContainer)Prefab(_name, typeof(CollectionContainer)).GetComponent(typeof(CollectionContainer));
        chest.allHideObjs.Add(Child(chest.gameObject, "closed", typeof(TextMeshPro)).gameObject);
        chest.allHideObjs[0].GetComponent<TextMeshPro>().text = "CHEST (CLOSED)";
        return chest;
    }

    // A face rig's fifteen bones.
    static void Bones(FaceRig _rig)
    {
        for (int i = 0; i < 15; i++)
        {
            _rig.allRigBones.Add(Child(_rig.gameObject, "bone" + i, typeof(Transform)).gameObject);
        }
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

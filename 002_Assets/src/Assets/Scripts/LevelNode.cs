using System.Collections.Generic;
using UnityEngine;

/**
 * Represents a single coordinate within a LevelFile indcluding any Words, Behaviors, or encounters
 * */
public class LevelNode : MonoBehaviour
{
    public MapPiece myMapPiece;
    public GameManager myGameManager;
    public int xPos;
    public int yPos;
    public int zPos;
    public string overrideMapName;
    public float customMapRotation;
    public float NPCNodePosition;
    public float NPCRotation;

    public bool blockEnemyMovement;
    public bool blockPlayerMovement;
    public bool blockVehicleZone;
    public bool enemyCannotMove;
    public bool canNPCMove;

    public bool doesHaveLight;


    /*Wall Strings*/
    public string upWall;
    public string downWall;
    public string leftWall;
    public string rightWall;

    public string endCryptScriptNameEditor; //The name of the Script to be run at the end of the level (Victory)
    public CryptmasterScript endCryptScript;

    public List<string> startCryptScriptsEditorNames = new List<string>(); //List of scripts before anything is loaded (healing among them)
    public List<saveFlags> allCryptScriptFlags = new List<saveFlags>();

    [Header("Persistent")]
    public string textLine;
    public int manaCost;

    public List<saveFlags> allNpcFlags = new List<saveFlags>();
    public List<saveFlags> allEnemyFlags = new List<saveFlags>();

    [Header("Active Word")]
    public string activeWord;
    public List<saveFlags> allActiveWordFlags = new List<saveFlags>();

    [Header("Hidden Word")]
    public string hiddenWord;
    public CryptmasterScript hiddenWordScript;
    public string hiddenWordScriptNameEditor;
    public List<saveFlags> allHiddenWordFlags = new List<saveFlags>();

    [Header("Block bugs")]
    public bool blockBugs;
    public bool blockFishing;

    /*World Words*/
    [Header("World Words")]
    public List<string> worldWords = new List<string>();
    /*Completion*/
    public CryptmasterScript worldWordCompletionScript;
    public string worldWordCompletionScriptNameEditor;

    /*START Directional Block*/
    public int blockDirection; //0 = X in X,Y, 1 = Y in X,Y, 2 = -X in X,Y, 3 = -Y in X,Y
    public int blockedMovementType; //-1 is no block, 1 is up, 2 is down, 3 is left, 4 is right, 5 is up/Down, 6 Left/Right
    public bool autoMoveOnWorldWord;
    /*END Directional Block*/

    [Header("Directional")]
    public int genericMovementTypeOverride;
    public bool autoRotateOnInteraction;
    public int autoRotateDirection;
    public bool onlyShowTextNorth;
    public bool onlyShowTextSouth;
    public bool onlyShowTextEast;
    public bool onlyShowTextWest;

    [Header("ExitPoint")]
    public bool isCompassExit;


    /*Additional Flags*/
    [Header("Group Move")]
    public int groupLower;
    public int groupUpper;


    [Header("NPC Specific Values")]
    public string NPCDisplayName; //What the UI text should say
    public string npcName; //The Reference for NPC in numius.json
    [Header("Enemy Specific Values")]
    public string enemyDisplayName;
    public string enemyName; //The Reference for Enemy in numius.json
    public float enemyDifficulty; //Can exceed 1
    public bool blocksEnemyRespawn; // if enemy is defeated, does this block the enemy from spawning again this playthrough?
    public List<string> enemyRawScript = new List<string>();
    [Header("Containers & Doors")]
    public string containerPrefabName;
    public int containerDirection;

    public string blockerPrefabName;
    public string blockerID; //The idName of a blocker as requested by Dot-Numidium
    public int blockerDirection;
    public bool blocksContainerRespawn;

    [Header("Vehicles")]
    public string vehicleName;
    public int vehicleDirection;

    [Header("World Audio")]
    public List<string> allAudio = new List<string>();

    public List<saveFlags> allRawFlags = new List<saveFlags>();
    public List<saveFlags> allAudioFlags = new List<saveFlags>();

    public List<saveFlags> allContainerFlags = new List<saveFlags>();
    public List<saveFlags> allBlockerFlags = new List<saveFlags>();
    public List<saveFlags> allVehicleFlags = new List<saveFlags>();

    public List<saveFlags> allTopTextFlags = new List<saveFlags>();

    public List<string> eventStrings = new List<string>();

    [System.Serializable]
    public class saveFlags
    {
        public List<string> allFlags = new List<string>();
    }

    public void BuildEditorScripts()
    {
        if (worldWordCompletionScriptNameEditor != "")
        {

            worldWordCompletionScript = myGameManager.myCryptMaster.GetCryptScript(worldWordCompletionScriptNameEditor);
        }
        if (hiddenWordScriptNameEditor != "")
        {
            hiddenWordScript = myGameManager.myCryptMaster.GetCryptScript(hiddenWordScriptNameEditor);
        }

        if (endCryptScriptNameEditor != "")
        {
            endCryptScript = myGameManager.myCryptMaster.GetCryptScript(endCryptScriptNameEditor);
        }
    }
}

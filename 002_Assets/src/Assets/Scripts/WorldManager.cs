/*
 * Builds and tears down the playable level. GenerateMapDelayed walks the current level file's
 * nodes and instantiates a room prefab for each node that has a shape name. It then dresses each
 * room with walls, food, fish, blockers, containers, enemies, NPCs, world words and audio,
 * applying per-position overrides and save flags. Afterwards it picks the start piece, links grid
 * neighbours, works out where each enemy may roam and sets loadedLevelState to 2; ClearMap
 * destroys what generation made and sets it to 1. The backdrop chosen during generation drives
 * fog, camera clipping, shadows, shader tints and material swaps through UpdateBackdrop and
 * ProcessRenderObject, and every method reaches the other managers through the shared
 * myGameManager reference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using TMPro;

/// <summary>
/// Scene component that owns the loaded level's live objects. myGameManager must be assigned before
/// Start runs, because nearly every method dereferences it without a null check.
/// </summary>
public class WorldManager : MonoBehaviour
{
	/// <summary>
	/// Rooms built by GenerateMapDelayed, in level-node order. Distance culling, start-point
	/// search, neighbour linking and enemy roaming all iterate this list, and ClearMap destroys its
	/// pieces and empties it.
	/// </summary>
	public List<MapPiece> allActiveMapPieces = new List<MapPiece>(); 
	public float locationScale;
	public bool hasCheckedDist;
	public GameObject currentBackdrop;
	public Backdrop myCurrentBackdrop;
	public Overworld currentOverworld;
	public bool allowsBugs;
	public bool allowsFishing;
	public GameManager myGameManager;
	public float roomSpacer;
	public int maxXSize;
	public int maxYSize;
	/// <summary>
	/// Every wall spawned for every room, held in one flat list for distance culling. ClearMap only
	/// clears this list; the wall objects themselves are destroyed through each room's allWalls.
	/// </summary>
	public List<MapWall> allActiveWalls = new List<MapWall>();
	/// <summary>
	/// UpdateMapDetails keeps only the camera nearest the view enabled. GenerateMapDelayed empties
	/// the list at the start of each build.
	/// </summary>
	public List<Camera> allMirrorCamList = new List<Camera>();
	public int loadedLevelState; // 0 empty, 1 cleared, 2 built and loaded in
	public bool isCurrentlyGenerating; // loading state
	/// <summary>
	/// Containers in this list are destroyed by ClearMap, and the list is then emptied.
	/// </summary>
	public List<CollectionContainer> allOpenedContainers = new List<CollectionContainer>();
	[Header("Food")]
	public GameObject foodDestroyEffect;
	/// <summary>
	/// Upper limits used when topping up a map's stored food and fish counts during generation. The
	/// current build spends the counts read before the top-up, so these caps only affect later
	/// loads.
	/// </summary>
	public int maxFoodSpawns;
	public int maxFishSpawns;
	/// <summary>
	/// Vehicles added by SpawnVehicle; ClearMap destroys them and empties the list.
	/// </summary>
	[Header("Vehicles")]
	public List<Vehicle> allActiveVehicles = new List<Vehicle>();
	/// <summary>
	/// ClearMap destroys the objects in allActiveGodRays.
	/// </summary>
	[Header("Lighting")]
	public List<GameObject> allGodrays = new List<GameObject>();
	public List<GameObject> allActiveGodRays = new List<GameObject>();
	public Vector3 godrayAngle;
	/// <summary>
	/// SlowLoop re-rolls targOffset once per second for every entry whose isActive flag is set.
	/// </summary>
	[Header("Group Tile Movement")]
	public List<GroupMoveOffsets> allGroupTileOffsets = new List<GroupMoveOffsets>();
	/// <summary>
	/// AddPersistentAudio moves the current world audio here so it keeps playing, fading out,
	/// across a map change until EditorClearWorldAudio unloads it.
	/// </summary>
	[Header("Group Tile Movement")]
	public List<WorldAudio> allPersistAudioList = new List<WorldAudio>();
	public GameObject persistAudioContainer;
	/// <summary>
	/// allGlobalMaterials serves render targets flagged isGlobalMat. allLocalMaterials holds
	/// per-backdrop groups, and the group is chosen by matching the current backdrop's
	/// localMaterialGroup name.
	/// </summary>
	[Header("Global Shared Textures")]
	public List<GlobalMaterials> allGlobalMaterials = new List<GlobalMaterials>();
	public List<LocalMaterials> allLocalMaterials = new List<LocalMaterials>();
	/// <summary>
	/// allMacroMaps are prefabs. allActiveMacroMaps are their live instances under the menu's macro
	/// container, rebuilt by SetupMacroMaps.
	/// </summary>
	[Header("Macro Map Lookup")]
	public List<GameObject> allMacroMaps = new List<GameObject>();
	public List<MacroMapContainer> allActiveMacroMaps = new List<MacroMapContainer>();
	/// <summary>
	/// The targetter and arrow are shown only when SetMacroMap finds a node listing the requested
	/// map.
	/// </summary>
	public GameObject macroMapTargetter;
	public GameObject macroMapArrow;
	/// <summary>
	/// These three values, and currMacroNode, are copied from the node that SetMacroMap matches.
	/// </summary>
	public float macroRotateNodeOffset;
	public Vector3 defaultMacroSpawnPoint;
	public MacroMapContainer.MacroNodes currMacroNode;

	/// <summary>
	/// A named offset that SlowLoop drives. When isActive is set, targOffset is replaced each
	/// second with a random value in the range minus maxOffset to plus maxOffset.
	/// </summary>
	[System.Serializable]
	public class GroupMoveOffsets
	{
		public string offsetName;
		public bool isActive; // if true, targOffset is re-rolled at random within maxOffset
		public float targOffset;
		public float moveSpeed;
		public float maxOffset; // aka range, rand between -max and max
	}

	/// <summary>
	/// A named material pair. SetGlobalMaterial and ProcessRenderObject use mobileSharedMaterial
	/// only when the quality setting is 0 or lower and doesUseMobileMaterial is set; otherwise they
	/// use targetSharedMaterial.
	/// </summary>
	[System.Serializable]
	public class GlobalMaterials{
		public string materialName;
		public Material targetSharedMaterial;
		public bool doesUseMobileMaterial;
		public Material mobileSharedMaterial;
	}
	/// <summary>
	/// A material group selected by localName. ProcessRenderObject uses it for render targets that
	/// are not global.
	/// </summary>
	[System.Serializable]
	public class LocalMaterials
	{
		public string localName;
		public List<GlobalMaterials> allGlobalMaterials = new List<GlobalMaterials>();
	}

	/// <summary>
	/// Map walls and pieces are processed by the edit manager before the macro maps are built.
	/// SlowLoop then starts running.
	/// </summary>
	void Start(){
		myGameManager.myEditManager.ProcessMapWalls();
		myGameManager.myEditManager.ProcessMapPieces();
		myGameManager.myEditManager.UpdateDisplayGroups();
		SetupMacroMaps();
		// First call after one second, then once every second. The method is looked up by its name
		// string, so renaming SlowLoop would stop these calls without any compile error.
		InvokeRepeating("SlowLoop", 1, 1);
	}

	/// <summary>
	/// Random.Range with float arguments includes both ends. With maxOffset 3, targOffset can be
	/// any value from -3 to 3. Inactive entries keep their last target.
	/// </summary>
	void SlowLoop(){
		foreach(GroupMoveOffsets g in allGroupTileOffsets){
			if (g.isActive){
				g.targOffset = UnityEngine.Random.Range(-g.maxOffset, g.maxOffset);
			}
		}
	}

	/// <summary>
	/// Rebuilds every macro map preview from its prefab, so calling it again replaces the old
	/// instances instead of duplicating them.
	/// </summary>
	public void SetupMacroMaps(){
		// The old instances are gathered and destroyed, and then the list is cleared at once.
		// Destroy only takes effect at the end of the frame, so the list must not keep references
		// to them.
		List<GameObject> targDelete = new List<GameObject>();
		foreach (MacroMapContainer m in allActiveMacroMaps){
			targDelete.Add(m.gameObject);
		}
		foreach(GameObject g in targDelete){
			Destroy(g);
		}
		allActiveMacroMaps.Clear();

		foreach (GameObject pre in allMacroMaps){
			GameObject tempObj = Instantiate(pre.gameObject);
			MacroMapContainer mmc = tempObj.GetComponent<MacroMapContainer>();
			mmc.myGameManager = myGameManager;
			tempObj.transform.position = myGameManager.myMenuManager.macroContainer.transform.position;
			tempObj.transform.parent = myGameManager.myMenuManager.macroContainer.transform;
			// Every preview gets the same 25-degree tilt and a 40x scale inside the menu
			// container.
			tempObj.transform.eulerAngles = new Vector3(25,0,0);
			tempObj.transform.localScale = Vector3.one * 40f;
			allActiveMacroMaps.Add(mmc);
			// Each instance starts hidden; SetMacroMap later activates only the one that holds the
			// requested map.
			mmc.gameObject.SetActive(false);
			mmc.ShowMap();
		}
		// Hidden until SetMacroMap picks a node.
		macroMapTargetter.gameObject.SetActive(false);
		macroMapArrow.gameObject.SetActive(false);

	}

	/// <summary>
	/// Makes the first SetMacroMap call rebuild the previews once; later calls reuse the existing
	/// instances.
	/// </summary>
	bool hasSetMacroMaps;
	/// <summary>
	/// Shows the macro map containing _targMap and moves the targetter onto the matching node. It
	/// also sets the spawn point, the rotation offset and the current node, and re-blends the
	/// colour profile for that node.
	/// </summary>
	public void SetMacroMap(string _targMap){
		if (!hasSetMacroMaps){
			myGameManager.myWorldManager.SetupMacroMaps();
			hasSetMacroMaps = true;
		}
		bool hasSet = false;
		// The name is lowercased and then matched with List.Contains, which is an exact match, so
		// allMapNames entries must be stored in lowercase to be found.
		_targMap = _targMap.ToLower();
		foreach (MacroMapContainer m in allActiveMacroMaps){
			m.gameObject.SetActive(false);
		}

		// The break leaves only the node loop, so later containers are still scanned. A later
		// match would override the targetter position and the colour profile.
		foreach (MacroMapContainer mm in allActiveMacroMaps){
			foreach (MacroMapContainer.MacroNodes mn in mm.allMacroNodes){
				if (mn.allMapNames.Contains(_targMap)){
					mm.gameObject.SetActive(true);
					macroMapTargetter.transform.position = mn.macroNodeObj.transform.position;
					defaultMacroSpawnPoint = mn.macroNodeObj.transform.position;
					macroRotateNodeOffset = mn.rotOffset;
					currMacroNode = mn;
					UpdateColorBackdrop(mn,mm);
					hasSet = true;
					mm.ShowMap();
					break;
				}
			}
		}
		// If no node matched, the targetter and arrow are hidden and every preview stays inactive.
		macroMapTargetter.gameObject.SetActive(hasSet);
		macroMapArrow.gameObject.SetActive(hasSet);
	}

	/// <summary>
	/// Culls rooms and walls by straight-line distance from the party. The test is strict, so with
	/// drawDistance 100 a piece exactly 100 units away is deactivated.
	/// </summary>
	public void UnloadDistanceRooms() {

		foreach (MapPiece m in allActiveMapPieces) {
			if (Vector3.Distance(myGameManager.PartyControllerObj.transform.position, m.transform.position) < myGameManager.drawDistance) {
				m.gameObject.SetActive(true);
			} else {
				m.gameObject.SetActive(false);
			}
		}
		foreach (MapWall w in allActiveWalls) {
			if (Vector3.Distance(myGameManager.PartyControllerObj.transform.position, w.transform.position) < myGameManager.drawDistance) {
				w.gameObject.SetActive(true);
			} else {
				w.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Stores the player's grid position and facing, then unloads audio and the map and
	/// regenerates. GetStartPoint reads saveXPos, saveYPos and saveDir when generation runs with
	/// editor repositioning.
	/// </summary>
	public void EditorReload(){
		myGameManager.myEditManager.saveXPos = myGameManager.myCurrentMapPiece.xPos;
		myGameManager.myEditManager.saveYPos = myGameManager.myCurrentMapPiece.yPos;
		myGameManager.myEditManager.saveDir = myGameManager.lookDirection;
		// World audio is unloaded before ClearMap destroys the rooms that some of those sources
		// belong to.
		EditorClearWorldAudio();
		ClearMap();
		myGameManager.StartGeneration(true);
	}

	/// <summary>
	/// Sorts the mirror cameras by distance from a point 2 units in front of the main camera. Only
	/// the first one, the nearest, is enabled and all the others are disabled.
	/// </summary>
	public void UpdateMapDetails() {
		Vector3 basePos = myGameManager.myCameraObj.transform.position + myGameManager.myCameraObj.transform.forward*2;
		if (allMirrorCamList.Count > 0) {
			allMirrorCamList = allMirrorCamList.OrderBy(e => Vector3.Distance(basePos,e.transform.position)).ToList();
			int counter = 0;
			foreach (Camera c in allMirrorCamList) {
				if (counter == 0) {
					c.enabled = true;
				} else {
					c.enabled = false;
				}
				counter++;
			}
		}
	}

	/// <summary>
	/// Replaces a chest with its monster. Only base names chest01, chest02 and chest03 map to a
	/// monster prefab; any other name leaves chestType at 0 and nothing spawns.
	/// </summary>
	public void SpawnChestMonster(CollectionContainer _targ) {
		if (_targ) {
			string chestBaseName = _targ.containerBaseName;
			int chestType = 0;
			string chestSummonName = "";
			string enemyDisplayName = "chest";
			if (chestBaseName == "chest01") {
				chestType = 1;
				chestSummonName = "chestmonster01";
			}
			if (chestBaseName == "chest02") {
				chestType = 2;
				chestSummonName = "chestmonster02";
			}
			if (chestBaseName == "chest03") {
				chestType = 3;
				chestSummonName = "chestmonster03";
			}
			print("attempting to spawn chest monster enemy type: " + chestType + " " + chestBaseName);
			// A chest monster is spawned only while no other enemy is currently loaded.
			if (chestType > 0 && !myGameManager.currentlyLoadedEnemy) {
				myGameManager.myAudioManager.PlayPoolOrGeneric("chestMonsterStartPool");
				print("spawning chest monster enemy type: " + chestType);
				Enemy newEnemy = SpawnEnemy(chestSummonName);
				if (newEnemy != null) {
					foreach (SaveManager.NameList nl in myGameManager.mySaveManager.allNameLists) {
						if (nl.enemyName.ToLower() == "chestmonster") {
							// The displayed name stays "chest" unless a name list called
							// chestmonster exists; if it does, a random entry from that list is
							// used.
							enemyDisplayName = nl.allEnemyNames[UnityEngine.Random.Range(0, nl.allEnemyNames.Count)];
							break;
						}
					}
					
					myGameManager.allEnemies.Add(newEnemy);
					// The monster's start piece is the chest's room and it is registered as that
					// room's enemy. The chest is hidden and the monster is pinned in place at the
					// chest's position.
					newEnemy.myStartMapPiece = _targ.myMapPiece;
					newEnemy.actualName = myGameManager.mySaveManager.ReturnLookup("name", enemyDisplayName);
					newEnemy.myGameManager = myGameManager;
					myGameManager.myCombatManager.GetNewEnemyTarget();
					_targ.myMapPiece.myMapEnemy = newEnemy;
					newEnemy.doesBlockEnemyRespawn = true;
					newEnemy.canMove = false;
					newEnemy.transform.position = _targ.transform.position;
					_targ.gameObject.SetActive(false);
					// myCurrentMapPiece here is the player's current piece, which is also passed
					// to SetEnemy.
					newEnemy.myCurrentMapPiece = myGameManager.myCurrentMapPiece;
					newEnemy.myGameManager = myGameManager;
					newEnemy.Process();
					myGameManager.SetEnemy(myGameManager.myCurrentMapPiece, true, true, newEnemy, true);
				}
			}
		}
	}

	/// <summary>
	/// With colour profile setting 1, lerps the container's base profile toward the node's profile
	/// by the node's blend amount. Any other setting copies the player's chosen profile. The
	/// backdrop is then re-applied so the new colours take effect.
	/// </summary>
	void UpdateColorBackdrop(MacroMapContainer.MacroNodes _mn, MacroMapContainer _mm){
		if (myGameManager.mySaveManager.colorProfile == 1) {
			GameManager.ColorProfile newColorProfile = new GameManager.ColorProfile();
			GameManager.ColorProfile nodeColorProfile = myGameManager.ReturnColorProfile(_mn.myColorProfile);
			GameManager.ColorProfile baseColorProfile = myGameManager.ReturnColorProfile(_mm.myBaseColor);
			// Color.Lerp clamps its factor to the range 0 to 1. With cBlend 0.25, each colour is
			// 75% base profile and 25% node profile.
			float cBlend = _mn.colorProfileBlendAmount;
			// If either profile cannot be resolved, currProfile is left as it was, but the
			// backdrop is still refreshed below.
			if (nodeColorProfile != null && baseColorProfile != null) {
				newColorProfile.uiBaseColor = Color.Lerp(baseColorProfile.uiBaseColor, nodeColorProfile.uiBaseColor, cBlend);
				newColorProfile.shadowColor = Color.Lerp(baseColorProfile.shadowColor, nodeColorProfile.shadowColor, cBlend);
				newColorProfile.floorFogColor = Color.Lerp(baseColorProfile.floorFogColor, nodeColorProfile.floorFogColor, cBlend);
				newColorProfile.enviroColor = Color.Lerp(baseColorProfile.enviroColor, nodeColorProfile.enviroColor, cBlend);
				newColorProfile.distanceFogColor = Color.Lerp(baseColorProfile.distanceFogColor, nodeColorProfile.distanceFogColor, cBlend);
				newColorProfile.activeObjectColor = Color.Lerp(baseColorProfile.activeObjectColor, nodeColorProfile.activeObjectColor, cBlend);
				newColorProfile.profileName = "blended=" + baseColorProfile.profileName + "+" + nodeColorProfile.profileName +"str:" + cBlend.ToString();
				myGameManager.currProfile = newColorProfile;

			}
		}
		else {
			// Copies each colour from the profile indexed by the save's colorProfile setting, so
			// that index must be valid for allColorProfiles.
			GameManager.ColorProfile newColorProfile = new GameManager.ColorProfile();
			newColorProfile.uiBaseColor = myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile].uiBaseColor;
			newColorProfile.shadowColor =  myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile].shadowColor;
			newColorProfile.floorFogColor =  myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile].floorFogColor;
			newColorProfile.enviroColor = myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile].enviroColor;
			newColorProfile.distanceFogColor =  myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile].distanceFogColor;
			newColorProfile.activeObjectColor = myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile].activeObjectColor;
			newColorProfile.profileName = "base_color=" +  myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile]; 
			myGameManager.currProfile = newColorProfile;
		}
		// Skipped when no backdrop is loaded, for example when this runs between ClearMap and the
		// next build.
		if (myCurrentBackdrop){
			UpdateBackdrop(myCurrentBackdrop);
		}
	}

	/// <summary>
	/// Resets currProfile to the save-selected profile without any node blending, then re-applies
	/// the current backdrop.
	/// </summary>
	public void RefreshColorProfileTints() {
		GameManager.ColorProfile newColorProfile = new GameManager.ColorProfile();
		newColorProfile.uiBaseColor = myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile].uiBaseColor;
		newColorProfile.shadowColor = myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile].shadowColor;
		newColorProfile.floorFogColor = myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile].floorFogColor;
		newColorProfile.enviroColor = myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile].enviroColor;
		newColorProfile.distanceFogColor = myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile].distanceFogColor;
		newColorProfile.activeObjectColor = myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile].activeObjectColor;
		newColorProfile.profileName = "base_color=" + myGameManager.allColorProfiles[myGameManager.mySaveManager.colorProfile];
		myGameManager.currProfile = newColorProfile;

		if (myCurrentBackdrop){
			UpdateBackdrop(myCurrentBackdrop);
		}
	}

	/// <summary>
	/// Pushes fog settings into the height-fog controller. Start and end colours are both the
	/// backdrop's fog colour plus the profile's floor fog colour, with the colour channels added
	/// together.
	/// </summary>
	public void UpdateTints(Backdrop _currBackdrop){
		
		myGameManager.heightFogController.fogIntensity = _currBackdrop.fogIntensity;
		myGameManager.heightFogController.fogColorEnd = _currBackdrop.fogColor + myGameManager.currProfile.floorFogColor;
		myGameManager.heightFogController.fogColorStart = _currBackdrop.fogColor + myGameManager.currProfile.floorFogColor;
		myGameManager.heightFogController.fogDistanceStart = _currBackdrop.fogDistStart;
		// The fog end sits 50 units plus fogDistEnd inside the draw distance, but never closer
		// than 5 units past the fog start. With drawDistance 300, fogDistEnd 40 and fogDistStart
		// 20, the end is 210. With drawDistance 60 the raw value is -30, which is clamped up to
		// 25.
		myGameManager.heightFogController.fogDistanceEnd = Mathf.Clamp(myGameManager.drawDistance - 50 - _currBackdrop.fogDistEnd,_currBackdrop.fogDistStart + 5, 99999);
		myGameManager.heightFogController.directionalColor = myGameManager.currProfile.distanceFogColor;

	}

	/// <summary>
	/// Applies a backdrop to the camera, render fog, LOD, water, shadows, outline and global shader
	/// tints. It then calls UpdateTints, which needs currProfile to be set already.
	/// </summary>
	public void UpdateBackdrop(Backdrop _currBackdrop) {
		myGameManager.worldCamera.backgroundColor = _currBackdrop.fogColor;
		RenderSettings.fogColor = _currBackdrop.fogColor;
		RenderSettings.fogStartDistance = _currBackdrop.fogDistStart;
		// Draw-distance setting 2 or above gives 3000 far clip and LOD bias 1. Setting 1 gives
		// 1000 and 0.6, and setting 0 gives 90 and 0.35. A negative setting changes neither value.
		if (myGameManager.mySaveManager.drawDistance >= 2) {
			myGameManager.worldCamera.farClipPlane = 3000;
			QualitySettings.lodBias = 1;

		}
		if (myGameManager.mySaveManager.drawDistance == 1) {
			myGameManager.worldCamera.farClipPlane = 1000;
			QualitySettings.lodBias = 0.6f;
		}
		if (myGameManager.mySaveManager.drawDistance == 0) {
			myGameManager.worldCamera.farClipPlane = 90;
			QualitySettings.lodBias = 0.35f;
		}
		UpdateTints(_currBackdrop);
		// Reads myCurrentBackdrop rather than the parameter, so myCurrentBackdrop must be assigned
		// before this is called. GenerateMapDelayed assigns it just before its call.
		if (myCurrentBackdrop.myWorldWater) {
			if (myGameManager.mySaveManager.quality < 1) {
				myCurrentBackdrop.myWorldWater.lowWaterContainer.SetActive(true);
				myCurrentBackdrop.myWorldWater.HighWaterContainer.SetActive(false);
			} else {
				myCurrentBackdrop.myWorldWater.lowWaterContainer.SetActive(false);
				myCurrentBackdrop.myWorldWater.HighWaterContainer.SetActive(true);
			}
		}
		// Quality 2 or above gives soft shadows, quality 1 gives hard shadows, and quality 0 or
		// below turns shadows off.
		if (myGameManager.mySaveManager.quality >= 2) {
			myGameManager.worldLight.shadows = LightShadows.Soft;
		}
		if (myGameManager.mySaveManager.quality == 1) {
			myGameManager.worldLight.shadows = LightShadows.Hard;
		}
		if (myGameManager.mySaveManager.quality <= 0) {
			myGameManager.worldLight.shadows = LightShadows.None;
		}

		myGameManager.myBeautify.outlineColor = new Color(_currBackdrop.fogColor.r, _currBackdrop.fogColor.g, _currBackdrop.fogColor.b, 0.8f);
		// Darker fog gets a stronger outline. A red channel of 0 gives 3, and a red channel of 1
		// gives 0.9.
		myGameManager.myBeautify.outlineIntensityMultiplier = 3f - _currBackdrop.fogColor.r * 2.1f;

		// These global shader colours are what materials read to pick up the active colour
		// profile.
		Shader.SetGlobalColor("EnviroTint", myGameManager.currProfile.enviroColor);
		Shader.SetGlobalColor("ShadowTint", myGameManager.currProfile.shadowColor);
		Shader.SetGlobalColor("ActiveTint", myGameManager.currProfile.activeObjectColor);
		Shader.SetGlobalColor("UITint", myGameManager.currProfile.uiBaseColor);
	}

	/// <summary>
	/// Instantiates the first wall prefab whose name matches, ignoring case, and parents it to the
	/// world container. It returns null when nothing matches. Prefab text is translated under
	/// "worldtext" and every top-text clone is set to the translated top text under "sentence".
	/// </summary>
	public MapWall SpawnWall(string _name, string _topText) {
		MapWall newWall = null;
		foreach (GameObject pre in myGameManager.myCryptMaster.allWallPrefabs) {
			MapWall p = pre.GetComponent<MapWall>();
			if (p.name.ToLower() == _name.ToLower()) {
				GameObject hold = Instantiate(p.gameObject);
				newWall = hold.GetComponent<MapWall>();
				newWall.myGameManager = myGameManager;

				hold.transform.parent = myGameManager.worldContainer.transform;
				foreach (TextMeshPro t in newWall.allTranslatableText) {
					t.text = myGameManager.mySaveManager.ReturnLookup("worldtext", t.text);
				}
				foreach (TextMeshPro t in newWall.allTopTextClones) {
					t.text = myGameManager.mySaveManager.ReturnLookup("sentence", _topText);
				}
				break;
			}
		}
		return newWall;
	}

	/// <summary>
	/// Unloads every world audio source, both current and persistent. Both lists are copied first
	/// and cleared before any Unload call, so Unload never runs while either original list is being
	/// iterated.
	/// </summary>
	public void EditorClearWorldAudio() {
		List<WorldAudio> hold = new List<WorldAudio>();
		foreach (WorldAudio w in myGameManager.myAudioManager.allWorldAudio) {
			hold.Add(w);
		}
		foreach (WorldAudio w in allPersistAudioList) {
			hold.Add(w);
		}
		allPersistAudioList.Clear();
		myGameManager.myAudioManager.allWorldAudio.Clear();
		foreach (WorldAudio w in hold) {
			w.Unload();
		}
	}

	/// <summary>
	/// Moves the persist container to the party's pose and hands every current world audio source
	/// over to it, marked as fading out. allWorldAudio is emptied, so the next map starts without
	/// those sources.
	/// </summary>
	public void AddPersistentAudio() {
		persistAudioContainer.transform.position = myGameManager.PartyControllerObj.transform.position;
		persistAudioContainer.transform.rotation = myGameManager.PartyControllerObj.transform.rotation;
		foreach (WorldAudio w in myGameManager.myAudioManager.allWorldAudio) {
			allPersistAudioList.Add(w);
			w.gameObject.transform.parent = persistAudioContainer.transform;
			w.isFadingOut = true;
		}
		myGameManager.myAudioManager.allWorldAudio.Clear();
	}

	/// <summary>
	/// Starts generation as a coroutine. The build runs over several frames, and callers must not
	/// assume the map is ready when this returns.
	/// </summary>
	public void GenerateMap(bool _useEditorReposition) {
		StartCoroutine(GenerateMapDelayed(_useEditorReposition));
	}

	/// <summary>
	/// Builds the level described by currentLevelFile. Only one build runs at a time; a second call
	/// waits until the flag clears, then runs its own build.
	/// </summary>
	public IEnumerator GenerateMapDelayed(bool _useEditorReposition) {
		print("STARTING GENERATE MAP DELAYED");
		// Yields one frame at a time until any build already in progress finishes.
		while (isCurrentlyGenerating) {
			yield return null;
		}
		isCurrentlyGenerating = true;
		// Per-level registries on the game manager are emptied before anything new is registered
		// in them.
		myGameManager.myTextManager.ClearLocationTextOverlay();
		allMirrorCamList.Clear();
		myGameManager.ClearEnemies();
		myCurrentBackdrop = null;
		myGameManager.allWorldLetters.Clear();
		myGameManager.allActiveBlockers.Clear();
		myGameManager.allActiveContainers.Clear();


		// The food and fish budgets for this build are taken from the stored counts of the
		// matching map before those counts are topped up. A map with no stored entry gets a budget
		// of 0, so no food or fish spawn.
		int totalFoodPermitted = 0;
		int totalFishPermitted = 0;
		if (myGameManager.mySaveManager) {
			foreach(SaveManager.FoodSupply fs in myGameManager.mySaveManager.allFoodSupply) {
				if (fs != null) {
					if (myGameManager.currentLevelFile && fs.mapName == myGameManager.currentLevelFile.name.ToLower()) {
						totalFoodPermitted = fs.currentFoodCount;
						totalFishPermitted = fs.currentFishCount;
						// The integer Random.Range excludes its upper end, so the fish top-up is 2
						// to 4 and the food top-up is 1 more. With maxFishSpawns 10, a stored
						// count of 5 and a roll of 3, the check is 5 < 7, so the count becomes 8.
						int newFishSpawnSubtract = 2+ UnityEngine.Random.Range(0,3);
						int newSpawnSubtract = newFishSpawnSubtract + 1;
						if (fs.currentFishCount < maxFishSpawns - newFishSpawnSubtract) {
							fs.currentFishCount += newFishSpawnSubtract;
						}
						if (fs.currentFoodCount < maxFoodSpawns - newSpawnSubtract) {
							fs.currentFoodCount += newSpawnSubtract;
						}
						break;
					}
				}
			}
		}

		// Levels with an empty backdrop name use the prefab named null01. If no prefab matches,
		// myCurrentBackdrop stays null and the per-room material step only prints a warning.
		string mBackdropName = "null01";
		if (myGameManager.currentLevelFile.backdrop != "") {
			mBackdropName = myGameManager.currentLevelFile.backdrop;
		}
		// A non-empty danger letter string sets up banned words for this level; otherwise any
		// previous banned letters are unloaded.
		if (myGameManager.currentLevelFile.dangerLetter.Length > 0) {
			myGameManager.myTextManager.SetupVisibleBannedWords(myGameManager.currentLevelFile.dangerLetter);
		} else {
			myGameManager.myTextManager.UnloadBannedLetters();
		}
		allowsBugs = myGameManager.currentLevelFile.allowsBugs;
		allowsFishing = myGameManager.currentLevelFile.allowsFishing;
		// Roof height is kept between 50 and 5000 and floor height between -500 and 500 before
		// they are applied to the backdrop's roof and floor objects.
		float baselevelCodeRoofHeight = Mathf.Clamp(myGameManager.currentLevelFile.roofHeight, 50, 5000);
		float baseLevelCodeFloorHeight = Mathf.Clamp(myGameManager.currentLevelFile.floorHeight, -500, 500);
		foreach (GameObject pre in myGameManager.myCryptMaster.allBackdropPrefabs) {
			if (mBackdropName == pre.name) {
				GameObject newBackdrop = Instantiate(pre).gameObject;
				currentBackdrop = newBackdrop;
				myCurrentBackdrop = currentBackdrop.GetComponent<Backdrop>();
				newBackdrop.transform.parent = myGameManager.worldContainer.transform;
				// Called only after myCurrentBackdrop is assigned, because UpdateBackdrop reads
				// it.
				UpdateBackdrop(myCurrentBackdrop);
				if (myCurrentBackdrop.myRoofObject != null) {
					myCurrentBackdrop.myRoofObject.transform.position = new Vector3(myCurrentBackdrop.myRoofObject.transform.position.x, baselevelCodeRoofHeight,myCurrentBackdrop.myRoofObject.transform.position.z);
				}
				if (myCurrentBackdrop.myFloorObject != null) {
					// The floor object is placed 1 unit below the clamped floor height.
					myCurrentBackdrop.myFloorObject.transform.position = new Vector3(myCurrentBackdrop.myFloorObject.transform.position.x, baseLevelCodeFloorHeight - 1,myCurrentBackdrop.myFloorObject.transform.position.z);
				}
				myGameManager.myAudioManager.SetReverbType(myCurrentBackdrop);
				break;
			}
		}

		bool blockCodeExecution = false;

		// The level's startup script is skipped when the current save point asks for this, or when
		// the test bot forces the editor outside release mode.
		if (myGameManager.mySaveManager != null && myGameManager.mySaveManager.currentSavePoint != null && myGameManager.mySaveManager.hasSavePoint && myGameManager.mySaveManager.currentSavePoint.blockStartupScript) {
			blockCodeExecution = true;
			print("BLOCKING STARTUP SCRIPT");
		}
		if (myGameManager.myTestBot.forceEditorOnLoad){
			if(!myGameManager.myTestBot.releaseMode){
				blockCodeExecution = true;
				print("BLOCKING STARTUP SCRIPT");
			}
		}

		// The script is only stored on the game manager here; nothing in this method runs it.
		if (!blockCodeExecution && myGameManager.currentLevelFile.myStartCryptScript != "") {
			CryptmasterScript singleCS = myGameManager.myCryptMaster.GetCryptScript(myGameManager.currentLevelFile.myStartCryptScript);
			if (singleCS){
				myGameManager.startupCryptScript = singleCS;
				print("loading startup script!");
			}
		}

		// One pass per level node. Each node is first paired with its per-position override
		// record.
		foreach (LevelNode ln in myGameManager.currentLevelFile.allLevelNodes) {
			// Falls back to the save manager's default lookup when no record matches this level
			// name and x, y position.
			SaveManager.ExternalLevelLookup foundLookup = myGameManager.mySaveManager.defaultExternalLookup;
			foreach (SaveManager.ExternalLevelLookup el in myGameManager.mySaveManager.allExternalLevelLookups) {
				if (el.levelName == myGameManager.currentLevelFile.levelName && el.xPos == ln.xPos && el.yPos == ln.yPos) {
					foundLookup = el;
					break;
				}
			}

			// Nodes without a shape name produce no room and are skipped entirely.
			if (ln.overrideMapName != "") {
				bool hasAddedChestTitle = false;
				List<FishController> validFish = new List<FishController>();
				GameObject newRoom = GenerateMapRoom(ln.xPos, ln.yPos, ln.zPos, ln.overrideMapName, ln.customMapRotation);
				MapPiece room = newRoom.GetComponent<MapPiece>();
				room.myNode = ln;
				ln.myMapPiece = room;
				room.myGameManager = myGameManager;
				newRoom.transform.parent = myGameManager.mapContainer.transform;
				room.xPos = ln.xPos;
				room.yPos = ln.yPos;
				room.zPos = ln.zPos;
				room.customMapName = ln.overrideMapName;
				room.customMapRotation = ln.customMapRotation;
				allActiveMapPieces.Add(room);
				room.NPCNodePosition = ln.NPCNodePosition;
				room.blockEnemyMovement = ln.blockEnemyMovement;
				
				// The node's active word can be replaced by a non-empty override, trimmed of
				// whitespace.
				string newActiveWord = ln.activeWord.ToString().Trim();

				if (foundLookup != null && foundLookup.activeOverride != null && foundLookup.activeOverride.Length > 0){
					newActiveWord = foundLookup.activeOverride.ToString().Trim();
				}

				// Fish land on a randomly chosen fish node if the room has any; otherwise they
				// land on the standing node.
				GameObject landingTransform = room.standingNode;
				if (room.allFishNodes.Count > 0){
					landingTransform = room.allFishNodes[UnityEngine.Random.Range(0, room.allFishNodes.Count)];
				}
				
				room.myActiveWord = newActiveWord;
				room.doesBlockContainerRespawn = ln.blocksContainerRespawn;
				room.doesBlockEnemyRespawn = ln.blocksEnemyRespawn;

				// Audio sources placed inside the room prefab are registered as manual sources
				// owned by this room.
				if (room.myManualWorldAudioContainer) {
					foreach (Transform t in room.myManualWorldAudioContainer.transform) {
						WorldAudio w = t.GetComponent<WorldAudio>();
						if (w) {
							w.myMapPiece = room;
							w.isManual = true;
							room.allManualWorldAudio.Add(w);
							myGameManager.myAudioManager.allWorldAudio.Add(w);
						}
					}
				}

				
				string mHiddenWord = ln.hiddenWord.ToString().Trim();
				string mEncodingString = ln.textLine.ToString().Trim();
				
				// Each world-word key expands to every word of the first word pool whose detection
				// string matches it, ignoring case.
				List<string> finalWWList = new List<string>();
				foreach (string cs in ln.worldWords) {
					foreach (SpellManager.WordPool pool in myGameManager.mySpellManager.allWordPools) {
						if (pool.detectionString.ToLower() == cs.ToLower()) {
							foreach (string str in pool.allWords) {
								finalWWList.Add(str);
							}
							break;
						}
					}
				}

				// Editor script names that are empty or a single space are ignored, and names with
				// no matching script are dropped.
				foreach (string s in ln.startCryptScriptsEditorNames) {
					if (s != "" && s != " ") {
						CryptmasterScript newCrypt = myGameManager.myCryptMaster.ReturnCMS(s);
						if (newCrypt) {
							room.allEditorCryptScripts.Add(newCrypt);
						}

					}
				}

				// Non-empty overrides replace the hidden word and the top text. A non-empty
				// world-word override replaces the whole expanded list rather than adding to it.
				if (foundLookup != null) {
					if (foundLookup.hiddenWordOverride != null && foundLookup.hiddenWordOverride != "") {
						mHiddenWord = foundLookup.hiddenWordOverride;
					}
					if (foundLookup.topTextOverride != null && foundLookup.topTextOverride != "") {
						mEncodingString = foundLookup.topTextOverride;
					}
					if (foundLookup.worldWordOverride != null && foundLookup.worldWordOverride.Count > 0) {
						finalWWList.Clear();
						foreach(string w in foundLookup.worldWordOverride) {
							finalWWList.Add(w);
						}
					}
				}
				if (mEncodingString != "" && mEncodingString != null) {
					room.topTextOverride = mEncodingString;
				}
				if (mHiddenWord != "" && mHiddenWord != null) {

					room.hiddenWord = mHiddenWord;
				}
				if (finalWWList.Count > 0) {
					foreach (string f in finalWWList) {
						room.allWorldWords.Add(f);
					}
				}

				

				// A non-zero group range on either bound makes the room move with the group
				// offsets.
				if (ln.groupLower != 0 || ln.groupUpper != 0) {
					room.isGroupMoving = true;
					room.SetupUpdating();
				}

				string mEnemyName = "";
				string mNPCName = "";

				if (room.myNode.enemyName != "") {
					mEnemyName = room.myNode.enemyName;
				}
				if (room.myNode.npcName != "") {
					mNPCName = room.myNode.npcName;
				}
				// Walls get the override top text whenever the override is not an empty string,
				// even if the room itself kept the node's text.
				string topTextString = room.myNode.textLine;
				if (foundLookup != null && foundLookup.topTextOverride != "") {
					topTextString = foundLookup.topTextOverride;
				}

				// Each side's wall is placed at that side's door node, turned 180 degrees from the
				// node's rotation.
				if (room.myNode.upWall != null) {
					MapWall newWall = SpawnWall(room.myNode.upWall, topTextString);
					if (newWall != null && room != null) {
						Vector3 mDoorPost = Vector3.zero;
						// Close walls are pushed back along the negative of the door node's right
						// axis. With closeDistance 2, the wall sits 2 units along that axis from
						// the node.
						if (newWall.isClose) {
							mDoorPost = room.upDoorNode.transform.right * -newWall.closeDistance;
						}
						allActiveWalls.Add(newWall);
						newWall.transform.position = room.upDoorNode.transform.position + mDoorPost;
						newWall.transform.rotation = Quaternion.Euler(room.upDoorNode.transform.eulerAngles + new Vector3(0, 180, 0));
						room.allWalls.Add(newWall);
						// Side codes used by placeDirection: left 0, up 1, right 2, down 3. Food
						// spawned on a wall copies this code.
						newWall.placeDirection = 1;
					}
				}

				if (room.myNode.downWall != null) {
					MapWall newWall = SpawnWall(room.myNode.downWall, topTextString);
					if (newWall != null && room != null) {
						Vector3 mDoorPost = Vector3.zero;
						if (newWall.isClose) {
							mDoorPost = room.downDoorNode.transform.right * -newWall.closeDistance;
						}
						allActiveWalls.Add(newWall);
						newWall.transform.position = room.downDoorNode.transform.position + mDoorPost;
						newWall.transform.rotation = Quaternion.Euler(room.downDoorNode.transform.eulerAngles + new Vector3(0, 180, 0));
						room.allWalls.Add(newWall);
						newWall.placeDirection = 3;
					}
				}
				if (room.myNode.leftWall != null) {
					MapWall newWall = SpawnWall(room.myNode.leftWall, topTextString);
					if (newWall != null && room != null) {
						Vector3 mDoorPost = Vector3.zero;
						if (newWall.isClose) {
							mDoorPost = room.leftDoorNode.transform.right * -newWall.closeDistance;
						}
						allActiveWalls.Add(newWall);
						newWall.transform.position = room.leftDoorNode.transform.position + mDoorPost;
						newWall.transform.rotation = Quaternion.Euler(room.leftDoorNode.transform.eulerAngles + new Vector3(0, 180, 0));
						room.allWalls.Add(newWall);
						newWall.placeDirection = 0;
					}
				}
				if (room.myNode.rightWall != null) {
					MapWall newWall = SpawnWall(room.myNode.rightWall, topTextString);
					if (newWall != null && room != null) {
						Vector3 mDoorPost = Vector3.zero;
						if (newWall.isClose) {
							mDoorPost = room.rightDoorNode.transform.right * -newWall.closeDistance;
						}
						allActiveWalls.Add(newWall);
						newWall.transform.position = room.rightDoorNode.transform.position + mDoorPost;
						newWall.transform.rotation = Quaternion.Euler(room.rightDoorNode.transform.eulerAngles + new Vector3(0, 180, 0));
						room.allWalls.Add(newWall);
						newWall.placeDirection = 2;

					}
				}

				if (room != null) {
					// Walls are reparented under their room, and any audio placed inside a wall
					// prefab becomes a manual source of the room.
					foreach (MapWall my in room.allWalls) {
						my.myMapPiece = room;
						my.transform.parent = room.transform;
						if (my.myManualWorldAudioContainer) {
							foreach (Transform t in my.myManualWorldAudioContainer.transform) {
								WorldAudio w = t.GetComponent<WorldAudio>();
								if (w) {
									w.myMapPiece = room;
									w.isManual = true;
									room.allManualWorldAudio.Add(w);
									myGameManager.myAudioManager.allWorldAudio.Add(w);

								}
							}
						}

					}

					// Food is only tried in rooms the player can stand in, that is, not blocked
					// and not a compass exit.
					if (myGameManager.currentLevelFile.allowsBugs) {
						if (!ln.blockPlayerMovement && !ln.isCompassExit) {
							foreach (MapWall w in room.allWalls) {
								if (w.myBugContainer) {
									// Each wall with a bug container has a 20% chance per build to
									// try its nodes.
									if (UnityEngine.Random.Range(0, 100) < 20) {
										bool hasOneFood = false;
										foreach (BugCollectionContainer.WallTextNodes bn in w.myBugContainer.allWallNodes) {
											// A node gets food only if the room has no container,
											// NPC, active word or top text override, and the node
											// has no processed text. The wall must not have placed
											// food yet, the global food block must be off, the
											// wall's chance roll must pass, and some budget must
											// remain. So there is at most one food per wall.
											if (ln.containerPrefabName == "" &&
												ln.npcName == "" &&
												room.myActiveWord == "" &&
												!hasOneFood &&
												!myGameManager.blockFoodSpawn &&
												room.topTextOverride == "" &&
												!bn.hasProcessedText &&
												UnityEngine.Random.Range(0, 100) < w.foodSpawnChance &&
												totalFoodPermitted > 0) {

												// One unit of budget is spent as soon as a food
												// object is instantiated, even if it is hidden below
												// for having no name.
												GameObject hold = myGameManager.myCryptMaster.allFoodObjects[UnityEngine.Random.Range(0, myGameManager.myCryptMaster.allFoodObjects.Length)].gameObject;
												if (hold) {
													totalFoodPermitted -= 1;
													GameObject fo = Instantiate(hold);
													FoodObject foodCrypt = fo.GetComponent<FoodObject>();
													foodCrypt.myGameManager = myGameManager;
													foodCrypt.myBugContainer = w.myBugContainer;
													fo.transform.position = bn.nodePosition.transform.position;
													foodCrypt.startPos = bn.nodePosition.transform.position;
													fo.transform.parent = room.transform;
													foodCrypt.placeDirection = w.placeDirection;

													// Dynamic food takes the display name of the
													// matching ingredient; otherwise a random name is
													// drawn from the name list matching the food's name.
													if (foodCrypt.isDynamic) {
														foreach(Inventory.CollectableItem ci in myGameManager.myInventory.ReturnInventoryScroll("ingredients").allCollectableItems) {
															if (foodCrypt.foodName.ToLower() == ci.collectableDetectionName.ToLower()) {
																foodCrypt.foodName = ci.collectableDisplayName;
															}
														}
													} else {
														foreach (SaveManager.NameList n in myGameManager.mySaveManager.allNameLists) {
															if (n.enemyName.ToLower() == foodCrypt.foodName.ToLower() && n.allEnemyNames.Count > 0) {
																foodCrypt.foodName = n.allEnemyNames[UnityEngine.Random.Range(0, n.allEnemyNames.Count)];
																break;
															}
														}
													}
													// Food that ends up with an empty name is
													// deactivated instead of getting world text and a
													// death effect.
													if (foodCrypt.foodName != "") {
														bn.myFoodObject = foodCrypt;
														myGameManager.myTextManager.AddWorldText(foodCrypt.foodName, foodCrypt.textMount, "food", w, bn, room, null, Vector3.zero, null, foodCrypt);
														foodCrypt.Process(fo.transform.position, w.myBugContainer);

														GameObject hitEffect = Instantiate(foodDestroyEffect.gameObject);
														hitEffect.transform.parent = fo.transform;
														hitEffect.transform.position = fo.transform.position;
														foodCrypt.myDeathEffect = hitEffect.GetComponent<ParticleSystem>();
														hasOneFood = true;
													} else {
														fo.gameObject.SetActive(false);
													}

												}
											}
										}
									}
								}
							}
						}
					}
					// Fishing needs a walkable room with fish nodes, no walls and budget left; one
					// unit of budget is spent for each such room.
					if (myGameManager.currentLevelFile.allowsFishing) {
						if (!ln.blockPlayerMovement && !ln.isCompassExit) {
							if (room.allFishNodes.Count > 0 && room.allWalls.Count <= 0 && totalFishPermitted > 0) {
								totalFishPermitted -=1;
								//spawning fish
								if (room.doesSnapFishnodesToWater) {
									landingTransform.transform.localPosition = new Vector3(landingTransform.transform.localPosition.x, myGameManager.currentLevelFile.floorHeight + -1, landingTransform.transform.localPosition.z);
									if (room.myWater) {
										room.myWater.transform.localPosition = new Vector3(room.myWater.transform.localPosition.x, myGameManager.currentLevelFile.floorHeight + -1, room.myWater.transform.localPosition.z);
									}
									if (room.myGroundWater) {
										room.myGroundWater.transform.localPosition = new Vector3(room.myGroundWater.transform.localPosition.x, myGameManager.currentLevelFile.floorHeight + -1.5f, room.myGroundWater.transform.localPosition.z);
									}
									if (room.myWater) {
										landingTransform.transform.position = new Vector3(landingTransform.transform.position.x, landingTransform.transform.position.y, room.myWater.transform.position.z);
									}
								}


								// Candidate fish are the controllers whose fishGroup equals the
								// room's. A container later may replace this list.
								foreach (FishController fcCat in myGameManager.myCryptMaster.allFishControllers) {
									if (fcCat.fishGroup == room.fishGroup) {
										validFish.Add(fcCat);
									}
								}
							}
						}
					}

				}
				// Render objects on the room and its walls get materials for the current backdrop;
				// without a backdrop none are swapped.
				if (myCurrentBackdrop) {

					foreach (MapWall m in room.allWalls) {
						foreach (RenderObject r in m.allRenderObjects) {
							ProcessRenderObject(r);
						}
					}
					foreach (RenderObject r in room.allRenderObjects) {
						ProcessRenderObject(r);
					}

				} else {
					print("WARNING: PLEASE ASSIGN BACKDROP FOR THIS LEVEL!");
				}

				// Repeated for every room, but always with the same backdrop's shadow strength and
				// light angle.
				if (myCurrentBackdrop) {
					myGameManager.globalShadow = myCurrentBackdrop.shadowStrength;
					myGameManager.worldLight.transform.rotation = Quaternion.Euler(myCurrentBackdrop.lightAngle);
				}

				// Only the first flag group is read, and both of its first two flags must pass. A
				// node with no flag groups always spawns its blocker.
				if (room.myNode.blockerPrefabName != "") {
					bool blockSpawn = false;
					if (room.myNode.allBlockerFlags.Count > 0) {
						if (myGameManager.mySaveManager.CheckFlag(room.myNode.allBlockerFlags[0].allFlags[0]) &&
							myGameManager.mySaveManager.CheckFlag(room.myNode.allBlockerFlags[0].allFlags[1])) {
							blockSpawn = true;
						}
					} else {
						blockSpawn = true;
					}


					if (blockSpawn) {
						Blockers newBlocker = SpawnBlocker(room.myNode.blockerPrefabName);
						if (newBlocker != null && room != null) {
							myGameManager.allActiveBlockers.Add(newBlocker);
							room.myBlocker = newBlocker;
							newBlocker.myGameManager = myGameManager;
							newBlocker.myMapPiece = room;
							newBlocker.blockerID = room.myNode.blockerID;
							newBlocker.Process(true);
						}
					}
				}
				// Containers use the same flag rule as blockers, and then a per-position save flag
				// decides whether the container is closed, opened or absent.
				if (room.myNode.containerPrefabName != "") {
					bool blockSpawn = false;
					if (room.myNode.allContainerFlags.Count > 0) {
						if (myGameManager.mySaveManager.CheckFlag(room.myNode.allContainerFlags[0].allFlags[0]) &&
							myGameManager.mySaveManager.CheckFlag(room.myNode.allContainerFlags[0].allFlags[1])) {
							blockSpawn = true;
						}
					} else {
						blockSpawn = true;
					}

					if (blockSpawn) {
						bool blockRespawn = false;
						// Save key for this container's state, built from the level name and grid
						// position. A level named a with the room at 3, 4 gives cont-a-3-4.
						string extFlag = "cont-" + myGameManager.currentLevelFile.levelName + "-" + room.xPos.ToString() + "-" + room.yPos.ToString();
						bool hasFlagOpened = false;
						bool canRenderMesh = false;
						// Only rooms that block container respawn consult the save flag. A stored
						// false blocks spawning, and a stored true marks the container as already
						// opened.
						if (room.doesBlockContainerRespawn) {
							foreach (SaveManager.SmplFlag flg in myGameManager.mySaveManager.allExternalFlags) {
								if (flg.storedName != "" && flg.storedName.ToLower() == extFlag) {
									if (!flg.storedBool) {
										blockRespawn = true;
										hasFlagOpened = false;
										break;
									} else {

										hasFlagOpened = true;
										break;
									}
								}
							}
						}

						// An opened container can still show its mesh if its prefab is set to hide
						// only the mesh when blocked.
						if (hasFlagOpened) {
							foreach (GameObject g in myGameManager.myCryptMaster.allContainers) {
								CollectionContainer nc = g.GetComponent<CollectionContainer>();
								if (nc.name.ToLower() == room.myNode.containerPrefabName.ToLower() &&
									nc.flagBlockHidesMeshOnly) {
									canRenderMesh = true;
									break;
								}
							}
						}
						if (!blockRespawn || canRenderMesh) {
							CollectionContainer newContainer = SpawnContainer(room.myNode.containerPrefabName);
							if (newContainer != null && room != null) {
								// Only unopened containers become active, get translated text and
								// register their spirit and audio; opened ones are tracked as
								// deactivated.
								if (!hasFlagOpened) {
									myGameManager.allActiveContainers.Add(newContainer);
									room.myCollectionContainer = newContainer;
									foreach (TextMeshPro t in newContainer.allTranslatableText) {
										t.text = myGameManager.mySaveManager.ReturnLookup("worldtext", t.text);
									}
									if (newContainer.mySpirit) {
										if (newContainer.mySpirit.myWorldAudio){
											newContainer.mySpirit.myWorldAudio.myMapPiece = room;
											newContainer.mySpirit.myWorldAudio.isManual = true;
											myGameManager.myAudioManager.allWorldAudio.Add(newContainer.mySpirit.myWorldAudio);
											newContainer.mySpirit.myWorldAudio.Process(null);
											newContainer.mySpirit.myWorldAudio.transform.position = room.standingNode.transform.position;
										}
										if (newContainer.allWorldAudio.Count > 0) {
											foreach (WorldAudio w in newContainer.allWorldAudio) {
												w.myMapPiece = room;
												w.isManual = true;
												myGameManager.myAudioManager.allWorldAudio.Add(w);
											}
										}
									}
								} else {
									myGameManager.allDeactivatedContainers.Add(newContainer);
								}
								newContainer.myGameManager = myGameManager;
								newContainer.myMapPiece = room;
								// Containers that should remember being opened get the save key so
								// they can record their state.
								if (room.doesBlockContainerRespawn || newContainer.doesRespawnMesh) {
									newContainer.doesBlockContainerRespawn = true;
									newContainer.extBlockFlagName = extFlag;
								}
								// A container's own fish, when its chance roll passes, replaces
								// all of the room's candidate fish.
								if (newContainer.myFishController) {
									if (UnityEngine.Random.Range(0, 100) < newContainer.fishSpawnChance) {
										validFish.Clear();
										validFish.Add(newContainer.myFishController);
									}
								}
								newContainer.Process(false);

								// Opened containers that keep only their mesh hidden have the mesh
								// turned off and their visuals deactivated.
								if (newContainer.flagBlockHidesMeshOnly && hasFlagOpened) {
									if (newContainer.myMesh) {
										newContainer.myMesh.SetActive(false);
										newContainer.DeactivateVisuals();
									}
								}
								// An unopened container shows the room's active word as its title,
								// once per room; an NPC in the same room then gets no title.
								if (!hasFlagOpened) {
									if (!hasAddedChestTitle) {
										myGameManager.myTextManager.AddWorldText(room.myActiveWord, newContainer.textMountObject, "chest", null, null, room, null, Vector3.zero, null, null);
										hasAddedChestTitle = true;
									}
								}else if (newContainer.myAnimator) {
									print("destroying chest");
									newContainer.DeactivateVisuals();
								}

							}
						}
					}
				}

				// One random candidate fish is spawned at the landing point and parented to the
				// room.
				if (validFish.Count > 0) {
					GameObject newFish = Instantiate(validFish[UnityEngine.Random.Range(0, validFish.Count)].gameObject);
					FishController f = newFish.GetComponent<FishController>();
					f.isActive = true;
					newFish.transform.position = landingTransform.transform.position;
					newFish.transform.parent = room.transform;


					// Fish are named like food: dynamic fish use the ingredient display name, and
					// others draw a random name from the matching name list.
					if (f.isDynamic) {
						foreach(Inventory.CollectableItem ci in myGameManager.myInventory.ReturnInventoryScroll("ingredients").allCollectableItems) {
							if (f.myDetectionName.ToLower() == ci.collectableDetectionName.ToLower()) {
								f.myName = ci.collectableDisplayName;
							}
						}
					} else {
						foreach(SaveManager.NameList n in myGameManager.mySaveManager.allNameLists){
							if (n.enemyName.ToLower() == f.myDetectionName.ToLower() && n.allEnemyNames.Count > 0) {
								f.myName = n.allEnemyNames[UnityEngine.Random.Range(0, n.allEnemyNames.Count)];
								break;
							}
						}
					}
					// Unnamed fish are deactivated. Named fish join the room and get a random
					// letter of their name as the collectable letter.
					if (f.myName != "") {
						room.allFish.Add(f);
						if (f.myName.Length > 0) {
							f.collectableLetter = f.myName[UnityEngine.Random.Range(0, f.myName.Length)].ToString();
						}
						myGameManager.myTextManager.AddWorldText(f.myName, f.gameObject, "fish", null, null, room, null, new Vector3(0, 4, 0), f, null);
						if (f.myHighlighter) {
							f.myHighlighter.constant = false;
						}
						GameObject hitEffect = Instantiate(foodDestroyEffect.gameObject);
						hitEffect.transform.parent = newFish.transform;
						hitEffect.transform.position = newFish.transform.position;
						// The fish is scattered up to 4 units in x and z with a random heading.
						// Its first wander target is within 1 unit of its mesh position.
						f.transform.position = f.transform.position + new Vector3(UnityEngine.Random.Range(-4f, 4f), 0, UnityEngine.Random.Range(-4f, 4f));
						f.transform.rotation = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0, 360f), 0));
						f.startPos = f.myMesh.transform.position;
						f.nextPos = f.startPos + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
					} else {
						newFish.gameObject.SetActive(false);
					}
				}

				// Enemies follow the same first-flag-group rule, then a per-position save key
				// decides whether they respawn.
				if (mEnemyName != "" && room != null) {
					bool newAllowance = false;
					if (room.myNode.allEnemyFlags.Count > 0) {
						if (myGameManager.mySaveManager.CheckFlag(room.myNode.allEnemyFlags[0].allFlags[0]) &&
							myGameManager.mySaveManager.CheckFlag(room.myNode.allEnemyFlags[0].allFlags[1])) {
							newAllowance = true;
						}
					} else {
						newAllowance = true;
					}
					
					if (newAllowance) {
						string customDisplayName = room.myNode.enemyDisplayName;
						if (foundLookup != null && foundLookup.enemyNameOverride != "") {
							customDisplayName = foundLookup.enemyNameOverride;
						}
						bool blockRespawn = false;
						bool hasFlagOpened = false;
						bool bypassFlag = true;
						// The enemy save key uses the same level-and-position form as containers,
						// prefixed with enemy-.
						string extFlag = "enemy-" + myGameManager.currentLevelFile.levelName + "-" + room.xPos.ToString() + "-" + room.yPos.ToString();
						foreach (SaveManager.SmplFlag flg in myGameManager.mySaveManager.allExternalFlags) {
							if (flg.storedName != "" && flg.storedName.ToLower() == extFlag) {
								// In rooms that block enemy respawn, an existing save flag stops
								// the enemy from spawning at all.
								if (room.doesBlockEnemyRespawn){
									print("blocking respawn");
									blockRespawn = true;
									break;
								} else if (!blockRespawn){
									foreach (GameObject g in myGameManager.myCryptMaster.allEnemyPrefabs) {
										Enemy testG = g.GetComponent<Enemy>();
										if (testG.enemyName.ToLower() == mEnemyName.ToLower()) {
											bypassFlag = false;
											// Operator precedence makes this true when
											// respawnTimer is 0 or below, or when enough game time
											// has passed. With respawnTimer 100, stored value 50
											// and ingameTime 160, 160 is at least 150, so the
											// enemy respawns, renamed unless neverRename is set.
											// With respawnTimer 0 it passes but hasFlagOpened
											// stays false.
											if (myGameManager.mySaveManager.ingameTime >= testG.respawnTimer + flg.storedVal && testG.respawnTimer > 0 || testG.respawnTimer <= 0) {
												if (testG.respawnTimer > 0) {
													if (testG.neverRename) {
														customDisplayName = room.myNode.enemyDisplayName;

													} else {
														customDisplayName = myGameManager.myTextManager.ReturnRespawnName(testG.respawnGroupName, room.myNode.enemyDisplayName.Length);
													}	
													hasFlagOpened = true;
												}
											}
										}
									}
								}
							}
						}
						// Spawns when respawn is not blocked and either the timer check opened it,
						// or no flag matched the enemy prefab. If the flag exists and no timer
						// opened it, bypassFlag is false and nothing spawns.
						if (!blockRespawn & hasFlagOpened || !blockRespawn & bypassFlag) {
							Enemy foundOne = SpawnEnemy(mEnemyName);
							if (foundOne != null) {
								myGameManager.allEnemies.Add(foundOne);
								foundOne.myStartMapPiece = room;
								foundOne.actualName = myGameManager.mySaveManager.ReturnLookup("name", customDisplayName);
								foundOne.myGameManager = myGameManager;
								myGameManager.myCombatManager.GetNewEnemyTarget();
								room.myMapEnemy = foundOne;
								foundOne.extBlockFlagName = extFlag;
								if (room.doesBlockEnemyRespawn) {
									foundOne.doesBlockEnemyRespawn = true;
								}
								foreach (string s in room.myNode.enemyRawScript) {
									foundOne.allRawScripts.Add(s);
								}

								if (room.myNode.enemyCannotMove) {
									foundOne.canMove = false;
								}
								if (foundOne.doesMountWeapon) {
									// Integer division caps the weapon level by name length. An
									// 8-letter name gives 2.
									int textLevelLimit = foundOne.actualName.Length / 3;
									List<Weapon> allPotentialWeaps = new List<Weapon>();
									if (foundOne.weaponName == "") {
										foreach (GameObject ap in myGameManager.myCryptMaster.allWeaponPrefabs) {
											Weapon getWep = ap.GetComponent<Weapon>();
											// Any non-shield weapon with a level from 0 up to that
											// cap qualifies. A named weapon instead takes only the
											// first prefab whose name matches.
											if (textLevelLimit >= getWep.weaponLevel && !getWep.isShield || getWep.weaponLevel == 0 && !getWep.isShield) {
												allPotentialWeaps.Add(getWep);
											}
										}
									} else {
										foreach (GameObject ap in myGameManager.myCryptMaster.allWeaponPrefabs) {
											Weapon getWep = ap.GetComponent<Weapon>();
											if (getWep.name.ToLower() == foundOne.weaponName.ToLower()) {
												allPotentialWeaps.Add(getWep);
												break;
											}


										}
									}
									// The weapon is placed at the weapon node, scaled by the
									// enemy's multiplier, and excluded from the ragdoll when both
									// parts exist.
									if (allPotentialWeaps.Count > 0 && foundOne.myWeaponNode != null) {
										GameObject newWeapon = Instantiate(allPotentialWeaps[UnityEngine.Random.Range(0, allPotentialWeaps.Count)].gameObject);
										foundOne.myWeapon = newWeapon.GetComponent<Weapon>();
										foundOne.weaponName = foundOne.myWeapon.weaponName;
										foundOne.startHandRotation = foundOne.myWeaponNode.transform.rotation;
										newWeapon.transform.parent = foundOne.transform;
										newWeapon.transform.localScale = Vector3.one * foundOne.weaponScaleMulti;
										newWeapon.transform.parent = foundOne.transform;
										newWeapon.transform.position = foundOne.myWeaponNode.transform.position;
										newWeapon.transform.rotation = foundOne.myWeaponNode.transform.rotation;
										if (foundOne.myRagdollHelper && foundOne.myWeapon.myRigid) {
											foundOne.myRagdollHelper.ignoreBodyParts.Add(foundOne.myWeapon.myRigid);
										}
									}
								}
								foundOne.myGameManager = myGameManager;
								foundOne.Process();
							}
						}
					}
				}

				// A saved world-word flag for this position marks the room's word solved.
				// Otherwise the first world word is shown over the room's container, if the room
				// has one.
				if (room != null) {
					bool hasLookup = false;
					if (room.myNode.worldWords.Count > 0) {
						string extWWFlag = "ww-" + myGameManager.currentLevelFile.levelName + "-" + room.xPos.ToString() + "-" + room.yPos.ToString();
						foreach (SaveManager.SmplFlag flg in myGameManager.mySaveManager.allExternalFlags) {
							if (flg.storedName != "" && flg.storedName.ToLower() == extWWFlag) {
								hasLookup = true;
								break;
							}
						}
						if (hasLookup) {
							room.hasSolvedWorldWord = true;
						}
						if (room.allWorldWords.Count > 0 && room.allWorldWords[0] != "" && !hasLookup && !room.hasSolvedWorldWord && room.myCollectionContainer) {
							string foundWorldWord = room.allWorldWords[0];
							GameObject textMountPoint = room.myCollectionContainer.textMountObject;
							myGameManager.myTextManager.AddWorldText(foundWorldWord, textMountPoint, "worldword", null, null, room, null, Vector3.zero, null, null);
						}
					}
				}

				// NPCs use the first-flag-group rule. A missing prefab only prints a message, and
				// the room keeps no NPC.
				if (mNPCName != "" && room != null) {
					bool newAllowance = false;
					if (room.myNode.allNpcFlags.Count > 0) {
						if (myGameManager.mySaveManager.CheckFlag(room.myNode.allNpcFlags[0].allFlags[0]) &&
							myGameManager.mySaveManager.CheckFlag(room.myNode.allNpcFlags[0].allFlags[1])) {
							newAllowance = true;
						}
					} else {
						newAllowance = true;
					}
					if (newAllowance) {
						NPC npc = SpawnNPC(mNPCName);
						if (npc != null) {
							myGameManager.allNPCs.Add(npc);
							npc.myMapPiece = room;
							npc.transform.parent = room.transform;
							npc.myGameManager = myGameManager;
							room.myMapNPC = npc;
							if (ln.canNPCMove) {
								npc.canMove = true;
							}
							// If no container title was added earlier for this room, the NPC shows
							// the room's active word instead.
							if (!hasAddedChestTitle) {
								myGameManager.myTextManager.AddWorldText(room.myActiveWord, npc.textMount, "npc", null, null, room, null, Vector3.zero, null, null);
								hasAddedChestTitle = true;
							}
						} else {
							print("CANNOT SPAWN, NO SUCH NPC EXISTS: " + mNPCName);
						}

					}
				}
				// Each audio name is checked against the flag group with the same index. When any
				// audio flags exist, allAudioFlags must have at least as many entries as allAudio.
				if (room != null && room.myNode.allAudio.Count > 0) {
					int cnt01 = 0;
					foreach (string s in room.myNode.allAudio) {
						bool newAllowance = false;
						if (room.myNode.allAudioFlags.Count > 0) {
							if (myGameManager.mySaveManager.CheckFlag(room.myNode.allAudioFlags[cnt01].allFlags[0]) &&
								myGameManager.mySaveManager.CheckFlag(room.myNode.allAudioFlags[cnt01].allFlags[1])) {
								newAllowance = true;
							}
						} else {
							newAllowance = true;
						}
						if (s != "" && newAllowance) {
							foreach (GameObject g in myGameManager.myCryptMaster.allWorldAudioPrefabs) {
								if (g.name.ToLower() == s.ToLower()) {
									GameObject gSpawn = Instantiate(g);
									WorldAudio w = gSpawn.GetComponent<WorldAudio>();
									w.myMapPiece = room;
									room.allWorldAudio.Add(w);
									w.transform.position = room.standingNode.transform.position + new Vector3(0,2,0);
									w.transform.parent = myGameManager.myAudioManager.worldAudioContainer.transform;
									w.isManual = false;


									// Node-spawned sources are marked non-manual, tagged with an
									// editor suffix, parented to the audio manager's container 2
									// units above the standing node, and started with their pool
									// clip.
									w.optionalTag = w.optionalTag + "-editor";
									myGameManager.myAudioManager.allWorldAudio.Add(w);
									w.myMapPiece = room;
									w.Process(myGameManager.myAudioManager.ReturnPoolOrGeneric(w.currentAudio));
									break;
								}
							}

						}
						cnt01++;
					}
				}
			}
		}

		// Chooses the minigame's target piece at random among walkable pieces without light,
		// falling back to the first piece.
		if (allActiveMapPieces.Count > 0) {
			List<MapPiece> listToDetermine = new List<MapPiece>();
			foreach(MapPiece m in allActiveMapPieces){
				if (m.myNode){
					if (!m.myNode.blockPlayerMovement && !m.myNode.isCompassExit && !m.myNode.doesHaveLight){
						listToDetermine.Add(m);
					}
				}
			}
			if (listToDetermine.Count > 0){
				myGameManager.myMiniGameManager.targPoloPiece = listToDetermine[UnityEngine.Random.Range(0,listToDetermine.Count)];
			} else {
				myGameManager.myMiniGameManager.targPoloPiece = allActiveMapPieces[0];
			}
			myGameManager.myMiniGameManager.hasFoundPolo = false;
		}
		myGameManager.allExitPoints.Clear();
		// GetStartPoint is retried every frame. After the first failure, editor repositioning and
		// position loading are turned off, so later attempts fall back to the level's start node.
		while (!GetStartPoint(_useEditorReposition)) {
			print("WAITING FOR START POINT!");
			_useEditorReposition = false;
			myGameManager.loadingMapAtPosition = false;
			yield return null;
		}
		print("RETURNED START POINT!");
		// Doors on walls of the start zone are closed with their close sound as the level opens.
		foreach (MapPiece m in allActiveMapPieces) {
			if (m.isStartZone) {
				foreach (MapWall w in m.allWalls) {
					if (w.myCloseDoor != null) {
						myGameManager.myAudioManager.PlayPoolAudio(w.myCloseDoor.closeAudioPool);
						w.myCloseDoor.Close();
					}
				}
			}
		}
		// Each NPC is placed at its room's node position. Exits are gathered without duplicates,
		// and enemies are centred on their room's standing node.
		foreach (MapPiece m in allActiveMapPieces) {
			if (m.myMapNPC != null) {
				foreach (NPC npc in myGameManager.allNPCs) {
					if (npc == m.myMapNPC) {
						npc.SetPosition(m.NPCNodePosition, m);
					}
				}
			}
			if (m.myNode.isCompassExit) {
				if (!myGameManager.allExitPoints.Contains(m.standingNode.transform.position)) {
					myGameManager.allExitPoints.Add(m.standingNode.transform.position);
				}
			}
			if (m.myMapEnemy != null) {
				m.myMapEnemy.centerNode = m.standingNode.transform.position;
				m.myMapEnemy.transform.position = m.standingNode.transform.position;
				m.myMapEnemy.myMoveTarget = m.standingNode.transform.position;
			}
			// The start zone becomes the player's current piece and standing target.
			if (m.isStartZone) {
				myGameManager.myCurrentMapPiece = m;
				myGameManager.hasMapProcessed = true;
				myGameManager.currentStandTarget = myGameManager.myCurrentMapPiece.standingNode;
				myGameManager.SetMapLookTarget(false);
			}
		}
		// Links each room to the rooms beside it on the grid, checking every pair. Up is yPos + 1
		// and right is xPos + 1.
		foreach (MapPiece mp in allActiveMapPieces) {
			foreach (MapPiece bp in allActiveMapPieces) {
				if (bp.xPos == mp.xPos - 1 && bp.yPos == mp.yPos) {
					mp.leftPiece = bp;
				}
				if (bp.xPos == mp.xPos + 1 && bp.yPos == mp.yPos) {
					mp.rightPiece = bp;
				}
				if (bp.yPos == mp.yPos + 1 && bp.xPos == mp.xPos) {
					mp.upPiece = bp;
				}
				if (bp.yPos == mp.yPos - 1 && bp.xPos == mp.xPos) {
					mp.downPiece = bp;
				}
			}
		}

		// Builds each enemy's set of roaming pieces, starting from its start piece.
		foreach (Enemy e in myGameManager.allEnemies) {
			List<MapPiece> initPieces = new List<MapPiece>();
			e.myCurrentMapPiece = e.myStartMapPiece;
			initPieces.Add(e.myStartMapPiece);
			foreach (MapPiece r in allActiveMapPieces) {
				// Seek range is capped at the game manager's maximum. A range of 0 skips the
				// loops, so only the start piece is considered.
				int finalEnemyRange = e.seekRange;
				if (finalEnemyRange > myGameManager.maxSeekRange) {
					finalEnemyRange = myGameManager.maxSeekRange;
				}
				// A piece qualifies if its x lies within range - 1 of the start x, or its y lies
				// within range - 1 of the start y, with each axis tested separately. Start 4, 4
				// with range 3 admits any piece with x from 2 to 6 or y from 2 to 6.
				for (int sRange = 0; sRange < finalEnemyRange; sRange++) {
					for (int j = 0; j < finalEnemyRange; j++) {
						if (r.xPos - j == e.myStartMapPiece.xPos) {
							if (!initPieces.Contains(r)) {
								initPieces.Add(r);
							}
						}
						if (r.xPos + j == e.myStartMapPiece.xPos) {
							if (!initPieces.Contains(r)) {
								initPieces.Add(r);
							}
						}
						if (r.yPos - sRange == e.myStartMapPiece.yPos) {
							if (!initPieces.Contains(r)) {
								initPieces.Add(r);
							}
						}
						if (r.yPos + sRange == e.myStartMapPiece.yPos) {
							if (!initPieces.Contains(r)) {
								initPieces.Add(r);
							}
						}
					}
				}
			}
			foreach (MapPiece mp in initPieces) {
				if (mp != null) {
					// Precedence reads as not blocked and empty, or already holding this enemy, so
					// the enemy's own piece is never rejected here.
					if (!mp.myNode.blockEnemyMovement && mp.myMapEnemy == null || mp.myMapEnemy == e) {
						bool hasOne = false;
						// Pieces with editor scripts, end or completion scripts, a blocker,
						// container, NPC or events are left out of roaming.
						foreach (string s in mp.myNode.startCryptScriptsEditorNames) {
							if (s != "" && s != " ") {
								hasOne = true;
							}
						}
						if (!hasOne) {
							if (mp.myNode.endCryptScript == null && mp.myNode.worldWordCompletionScript == null) {
								if (mp.myNode.blockerPrefabName == "" && mp.myNode.containerPrefabName == "" && mp.myNode.npcName == "" && mp.myNode.eventStrings.Count == 0) {
									e.allMovementMapPieces.Add(mp);
								}
							}
						}
					}
				}
			}
		}

		
		// Final setup runs after every room exists: dynamic flags, the minimap unless canvases are
		// hidden, companions, NPC script moves and level music.
		myGameManager.mySaveManager.CheckDynamicObjectFlags();
		myGameManager.myOverworld.allowForceWarp = false;
		if (!myGameManager.myTestBot.hideCanvases) {
			myGameManager.myMenuManager.BuildMiniMap();
		}
		SetupCompanions();
		CheckNPCScriptMove();
		myGameManager.myAudioManager.SetMapAudio(myGameManager.currentLevelFile.musicName.ToLower());
		// The busy flag clears only here, so a build waiting in the loop at the top starts after
		// this point.
		isCurrentlyGenerating = false;
		loadedLevelState = 2;
		print("STAGE" + loadedLevelState + ": BUILDING MAP COMPLETE");

	}

	/// <summary>
	/// Quality 0 or below uses the mobile material when the pair has one; any other case uses the
	/// normal shared material.
	/// </summary>
	public void SetGlobalMaterial(Renderer _m, GlobalMaterials _g) {
		if (myGameManager.mySaveManager.quality <= 0 && _g.doesUseMobileMaterial) {
			_m.sharedMaterial = _g.mobileSharedMaterial;
		} else {
			_m.sharedMaterial = _g.targetSharedMaterial;
		}
	}

	/// <summary>
	/// Asks every registered NPC to check its scripted movement.
	/// </summary>
	public void CheckNPCScriptMove() {
		foreach (NPC n in myGameManager.allNPCs) {
			n.CheckScriptMove();
		}
	}

	/// <summary>
	/// Marks the first matching piece as the start zone and sets the look direction. It returns
	/// false when no piece matched. Priority is editor position, then a first-load save point on
	/// this level, then the level's start node or a loading position override.
	/// </summary>
	bool GetStartPoint(bool _useEditorReposition) {
		bool hasSetStartNode = false;
		bool isFirstSpawn = false;
		// The first-load flag is consumed on the first call, so a retry after failure falls
		// through to the start-node branch.
		if (myGameManager.mySaveManager.allSavePoints.Count > 0 && myGameManager.mySaveManager.isFirstLoadSavePoint 
			&& myGameManager.mySaveManager.currentSavePoint.levelName.ToLower() == myGameManager.currentLevelFile.levelName.ToLower()) {
			isFirstSpawn = true;
			myGameManager.mySaveManager.isFirstLoadSavePoint = false;
		}
		print("DETECTING LEVEL SPAWN POINT!");
		foreach (MapPiece m in allActiveMapPieces) {
			if (!hasSetStartNode) {
				// The editor branch also stores the piece's position in mapLoadPosition, with zPos
				// as its third value.
				if (_useEditorReposition) {
					if (m.xPos == myGameManager.myEditManager.saveXPos && m.yPos == myGameManager.myEditManager.saveYPos) {
						print("RELOADING WITH EDITOR POINT!");
						m.isStartZone = true;
						hasSetStartNode = true;
						myGameManager.lookDirection = myGameManager.myEditManager.saveDir;
						myGameManager.mapLoadPosition = new Vector3(m.xPos, m.yPos, m.zPos);
					}
				} else if (isFirstSpawn) {
					if (m.xPos == myGameManager.mySaveManager.currentSavePoint.xPos && m.yPos == myGameManager.mySaveManager.currentSavePoint.yPos) {
						m.isStartZone = true;
						hasSetStartNode = true;
						myGameManager.lookDirection = myGameManager.mySaveManager.currentSavePoint.lookDir;
						print("SPAWNING WITH SAVE POINT!");
					}
				} else{
					// Which of these two checks can match depends on loadingMapAtPosition. In the
					// override, the third value of mapLoadPosition is used as the look direction.
					if (m.xPos == myGameManager.currentLevelFile.startNode.xPos && m.yPos == myGameManager.currentLevelFile.startNode.yPos && !myGameManager.loadingMapAtPosition) {
						m.isStartZone = true;
						hasSetStartNode = true;
						myGameManager.lookDirection = myGameManager.currentLevelFile.startDir;
						print("SPAWNING WITH MAP START NODE!");
					}
					if (m.xPos == myGameManager.mapLoadPosition.x && m.yPos == myGameManager.mapLoadPosition.y && myGameManager.loadingMapAtPosition) {
						m.isStartZone = true;
						hasSetStartNode = true;
						myGameManager.lookDirection = (int) myGameManager.mapLoadPosition.z;
						print("SPAWNING WITH POSITION OVERRIDE!");					
					}
				}
			}
		}
		return hasSetStartNode;
	}

	/// <summary>
	/// Hides any existing companion, then lays the save's companion as a trap if a trap object with
	/// that name exists.
	/// </summary>
	public void SetupCompanions() {
		if (myGameManager.myCompanion) {
			myGameManager.myCompanion.gameObject.SetActive(false);
		}
		if (myGameManager.mySaveManager.companionName != "") {
			foreach (GameObject g in myGameManager.myCryptMaster.allTrapObjects) {
				if (g.name.ToLower() == myGameManager.mySaveManager.companionName.ToLower()) {
					myGameManager.mySpellManager.LayTrap(myGameManager.mySaveManager.companionName.ToLower(), 55f, 1, "player", 1, 12, new Vector3(0, 0, 0), new Vector3(1, 0, 1), false,0);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Instantiates one of the map piece prefabs whose name matches the shape, chosen at random
	/// when several share a name. It places it on the grid, rotates its mesh and parents it to the
	/// world container.
	/// </summary>
	public GameObject GenerateMapRoom(int xPos, int yPos, int zPos, string _overrideShapeName, float overrideRotation) {
		float genForcedRot = 0;
		genForcedRot = overrideRotation;
		List<GameObject> foundList = new List<GameObject>();
		foreach (GameObject g in myGameManager.myCryptMaster.allMapPiecePrefabs) {
			if (g.name.ToLower() == _overrideShapeName.ToLower()) {
				foundList.Add(g);
			}
		}
		GameObject newRoom = Instantiate(foundList[UnityEngine.Random.Range(0, foundList.Count)]);
		MapPiece cPiece = newRoom.GetComponent<MapPiece>();
		// Small random jitter, at most 0.015 units horizontally and 0.01 vertically, added to each
		// room's position.
		Vector3 randNoise = new Vector3(UnityEngine.Random.Range(-.015f, .015f), UnityEngine.Random.Range(-.01f, .01f), UnityEngine.Random.Range(-.015f, .015f));
		// Grid y maps to world z and grid z to height. With roomSpacer 10, grid 2, 3, 1 lands at
		// 20, heightSpacer, 30 before jitter.
		newRoom.transform.position = (new Vector3(xPos * roomSpacer, zPos * myGameManager.heightSpacer, yPos * roomSpacer)) + randNoise;
		// The manual audio container moves under the mesh first, so it rotates with the mesh.
		cPiece.myManualWorldAudioContainer.transform.parent = cPiece.myMesh.transform;
		cPiece.myMesh.transform.rotation = Quaternion.Euler(-90, genForcedRot, 0);
		newRoom.transform.localScale = Vector3.one * 1f;
		newRoom.transform.parent = myGameManager.worldContainer.transform;

		if (cPiece.doesLoadUpdatingInit) {
			cPiece.SetupUpdating();
		}
		return newRoom;
	}

	
	/// <summary>
	/// Destroys everything the last build created and empties the registries. loadedLevelState is 0
	/// while clearing and 1 when done.
	/// </summary>
	public void ClearMap() {
		loadedLevelState = 0;
		List<GameObject> deleteOBJs = new List<GameObject>();
		allActiveWalls.Clear();
		
		foreach (Vehicle v in allActiveVehicles) {
			deleteOBJs.Add(v.gameObject);
		}
		foreach (GameObject g in allActiveGodRays) {
			deleteOBJs.Add(g.gameObject);
		}

		// Traps are detached from their parents before being queued for destruction.
		foreach (Trap t in myGameManager.allTraps) {
			if (t) {
				t.transform.parent = null;
				deleteOBJs.Add(t.gameObject);
			}
		}
		foreach (CollectionContainer c in allOpenedContainers) {
			deleteOBJs.Add(c.gameObject);
		}

		foreach (MapPiece m in allActiveMapPieces) {
			deleteOBJs.Add(m.gameObject);
			foreach (AnimatedLetter o in m.allAnimatedActiveWordLetters) {
				deleteOBJs.Add(o.gameObject);
			}
			if (m.myMesh != null) {
				deleteOBJs.Add(m.myMesh);
			}
			if (m.myCollectionContainer != null) {
				deleteOBJs.Add(m.myCollectionContainer.gameObject);
			}
			if (m.myMapNPC && m.myMapNPC.myCardIcon){
				deleteOBJs.Add(m.myMapNPC.myCardIcon.gameObject);
			}
			if (m.myBlocker != null) {
				deleteOBJs.Add(m.myBlocker.gameObject);
			}
			if (m.myMapEnemy != null) {
				deleteOBJs.Add(m.myMapEnemy.gameObject);
			}
			if (m.myMapEnemy != null) {
				deleteOBJs.Add(m.myMapEnemy.gameObject);
			}
			foreach (MapWall w in m.allWalls) {
				deleteOBJs.Add(w.gameObject);
			}
		}

		// Deactivated containers are added only if not already queued, since rooms may have queued
		// them already.
		foreach(CollectionContainer c in myGameManager.allDeactivatedContainers){
			if (c != null){
				if (!deleteOBJs.Contains(c.gameObject)){
					deleteOBJs.Add(c.gameObject);
				}
			}
		}

		myGameManager.allDeactivatedContainers.Clear();
		myGameManager.allTraps.Clear();
		myGameManager.myTextManager.ClearAllWorldText();
		myGameManager.myMenuManager.isMacroMapVisible = false;
		allOpenedContainers.Clear();
		allActiveVehicles.Clear();
		allActiveMapPieces.Clear();
		// The backdrop is destroyed and both references are cleared, so UpdateBackdrop calls from
		// colour refreshes are skipped until the next build.
		Destroy(currentBackdrop);
		currentBackdrop = null;
		myCurrentBackdrop = null;

		// Destruction happens after the lists are cleared, and entries that are already null are
		// skipped.
		foreach (GameObject g in deleteOBJs) {
			if (g != null) {
				Destroy(g);
			}
		}
		myGameManager.myMenuManager.ClearMiniMap();
		loadedLevelState = 1;
		print("STAGE" + loadedLevelState + ": CLEARING MAP COMPLETE");
	}
	
	/// <summary>
	/// Instantiates the first container prefab whose name matches, ignoring case, and records the
	/// requested name as its base name, which SpawnChestMonster reads. When nothing matches it logs
	/// the name, pauses the editor and returns null.
	/// </summary>
	public CollectionContainer SpawnContainer(string _name) {
		CollectionContainer output = null;
		foreach (GameObject g in myGameManager.myCryptMaster.allContainers) {
			CollectionContainer p = g.GetComponent<CollectionContainer>();
			if (p.name.ToLower() == _name.ToLower()) {
				GameObject lastSpawn = Instantiate(p.gameObject);
				output = lastSpawn.GetComponent<CollectionContainer>();
				output.containerBaseName = _name;
				lastSpawn.transform.parent = myGameManager.worldContainer.transform;
				break;
			}
		}
		if (!output) {
			print("CANNOT FIND CONTAINER: " + _name);
			Debug.Break();
		}
		return output;
	}

	/// <summary>
	/// Instantiates the first matching blocker prefab under the world container, or returns null.
	/// </summary>
	public Blockers SpawnBlocker(string _name) {
		Blockers output = null;
		foreach (GameObject g in myGameManager.myCryptMaster.allBlockers) {
			Blockers p = g.GetComponent<Blockers>();
			if (p.name.ToLower() == _name.ToLower()) {
				GameObject lastSpawn = Instantiate(p.gameObject);
				output = lastSpawn.GetComponent<Blockers>();
				output.myGameManager = myGameManager;
				lastSpawn.transform.parent = myGameManager.worldContainer.transform;
				break;
			}
		}
		return output;
	}
	
	/// <summary>
	/// Instantiates the first enemy whose enemyName matches, ignoring case, under the enemy
	/// container. Its animator hierarchy is passed with the tag Ragdoll, or null is returned.
	/// </summary>
	public Enemy SpawnEnemy(string _name) {
		Enemy output = null;
		foreach (GameObject g in myGameManager.myCryptMaster.allEnemyPrefabs) {
			Enemy p = g.GetComponent<Enemy>();
			if (p.enemyName.ToLower() == _name.ToLower()) {
				GameObject sp = Instantiate(p.gameObject);
				output = sp.GetComponent<Enemy>();
				sp.transform.parent = myGameManager.worldEnemyContainer.transform;
				myGameManager.AddTagRecursively(output.myAnimator.transform, "Ragdoll");
				break;
			}
		}
		return output;
	}

	/// <summary>
	/// Instantiates the first NPC whose npcName matches, ignoring case. It is not parented here;
	/// GenerateMapDelayed parents it to its room.
	/// </summary>
	public NPC SpawnNPC(string myNPCname) {
		NPC output = null;
		foreach (GameObject g in myGameManager.myCryptMaster.allNPCPrefabs) {
			NPC testEnemy = g.GetComponent<NPC>();
			if (testEnemy.npcName.ToLower() == myNPCname.ToLower()) {
				output = Instantiate(testEnemy.gameObject).GetComponent<NPC>();
				break;
			}
		}
		return output;
	}

	/// <summary>
	/// Places a vehicle along its own forward axis from the spawn point and sets a target to lerp
	/// toward. With startPosOffset x 5 and y 2, it starts 5 units forward and 2 units up from the
	/// spawn point.
	/// </summary>
	public void SpawnVehicle(GameObject _vehiclePrefab, Vector3 _spawnPoint, Vector3 _spawnRot) {
		GameObject prefab = Instantiate(_vehiclePrefab.gameObject);
		Vehicle v = prefab.GetComponent<Vehicle>();
		allActiveVehicles.Add(v);
		prefab.transform.rotation = Quaternion.Euler(_spawnRot);
		prefab.transform.position = (prefab.transform.forward * v.startPosOffset.x) + _spawnPoint + new Vector3(0, v.startPosOffset.y, 0);
		v.startPos = prefab.transform.position;
		v.targetPos = (prefab.transform.forward * v.targPosOffset.x) + _spawnPoint + new Vector3(0, v.targPosOffset.y, 0);
		v.isLerpingIn = true;
	}
	/// <summary>
	/// Loads each level that has a start node and no startup script, one after another, waiting 3
	/// seconds between loads.
	/// </summary>
	public void DebugMapCheck() {
		StartCoroutine(DelayedDebugMapCheck());
	}
	IEnumerator DelayedDebugMapCheck() {
		foreach(LevelFile l in myGameManager.myCryptMaster.allLoadableLevels) {
			if (l.startNode != null && l.myStartCryptScript == "") {
				myGameManager.LoadSpecificMap(l.name.ToLower(), true, 12, false, false);
				yield return new WaitForSeconds(3);
			}
		}
	}
	/// <summary>
	/// Assigns shared materials to each target of a render object. Non-global targets look in the
	/// local group named by the current backdrop, so myCurrentBackdrop must be set. Global targets
	/// look in allGlobalMaterials.
	/// </summary>
	public void ProcessRenderObject(RenderObject _r) {
		foreach (RenderObject.RenderObjectTargets r in _r.allRenderObjectTargets) {
			if (!r.isGlobalMat) {
				foreach (LocalMaterials lm in allLocalMaterials) {
					if (lm.localName.ToLower() == myCurrentBackdrop.localMaterialGroup.ToLower()) {
						foreach (GlobalMaterials s in lm.allGlobalMaterials) {
							if (r.renderTargetName.ToLower() == s.materialName.ToLower()) {
								foreach (Renderer t in r.allRenderers) {
									SetGlobalMaterial(t, s);
								}
								// Only the first matching material in a group is applied to a
								// target.
								break;
							}
						}
					}
				}
			} else {
				foreach (GlobalMaterials g in allGlobalMaterials) {
					if (g.materialName.ToLower() == r.renderTargetName) {
						if (myGameManager.mySaveManager.quality <= 0 && g.doesUseMobileMaterial) {
							foreach (Renderer t in r.allRenderers) {
								t.sharedMaterial = g.mobileSharedMaterial;
							}
						} else {
							foreach (Renderer t in r.allRenderers) {
								t.sharedMaterial = g.targetSharedMaterial;
							}
						}
					}
				}
			}
		}
	}
}

/*
 * Checks location reveals, warps between the crypt and the tomb, the macro map, the minimap and
 * overworld chunk streaming in a started game. The constructor runs 900 frames, finds the
 * GameManager, starts the game and keeps its Overworld. Place packs the current room's grid
 * position and look direction into one tuple, and Nodes lists the world positions of the loaded
 * overworld map nodes. The tests compare both with fixed values after moving and waiting.
 * WalkToTheReveal brings the party to the point where the tomb becomes revealed, and three tests
 * depend on it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Locations and maps in a started game: warps between the crypt and the tomb, revealing a location, the macro map, the minimap and the
// overworld's streamed chunks.
public class WarpTests : GameTest
{
    readonly GameManager myGame;
    readonly Overworld myOverworld;

    public WarpTests()
    {
        GameStart.Frames(900);
        myGame = Object.FindObjectOfType<GameManager>();
        StartGame();
        myOverworld = myGame.myOverworld;
    }

    (int, int, int) Place()
    {
        // Returns room x, room y and look direction. Entering the tomb gives (0, 0, 1), and
        // warping back to the crypt gives (1, 0, 1).
        return (myGame.myCurrentMapPiece.xPos, myGame.myCurrentMapPiece.yPos, myGame.lookDirection);
    }

    [Fact]
    public void TypingARevealedLocationSpawnsAWarpThatLoadsItsLevelWhichRefusesWarping()
    {
        // Before the reveal, neither the tomb nor an unknown name spawns a warp.
        Type("tomb", "<enter>", "<wait 30>", "nowhere", "<enter>", "<wait 30>");
        Assert.Empty(myOverworld.allWarps);
        WalkToTheReveal();
        Type("tomb", "<enter>", "<wait 60>");
        Assert.Contains("warpText: WARP", GameStart.Screen());
        // The warp is tied to the room the party stands in and faces the party's current look
        // direction.
        Assert.Equal((myGame.myCurrentMapPiece, myGame.lookDirection), (myOverworld.currentWarp.myMapPiece, myOverworld.currentWarp.spawnDir));
        Type("<up>", "<wait 300>");
        Assert.Equal("tomb", myGame.currentLevelFile.levelName);
        Assert.Equal((0, 0, 1), Place());
        // In the tomb, typing crypt spawns no warp at first. One warp exists only after a step up,
        // and a further step up takes the party back to the crypt.
        Type("crypt", "<enter>", "<wait 60>");
        Assert.Empty(myOverworld.allWarps);
        Type("<up>", "<wait 120>");
        Assert.Single(myOverworld.allWarps);
        Type("<up>", "<wait 300>");
        Assert.Equal("crypt", myGame.currentLevelFile.levelName);
        Assert.Equal((1, 0, 1), Place());
    }

    [Fact]
    public void ARevealedLocationIsAWarpItemThatSpawnsItsWarp()
    {
        WalkToTheReveal();
        // Tab opens the item list, and five moves right reach the TOMB item, which enter then uses
        // to spawn the tomb's warp.
        Type("<tab>", "<wait 30>", "<right>", "<wait 30>", "<right>", "<wait 30>", "<right>", "<wait 30>", "<right>", "<wait 30>", "<right>", "<wait 30>");
        Assert.Contains("itemName: TOMB", GameStart.Screen());
        Type("<enter>", "<wait 60>");
        Assert.Equal("tomb", myOverworld.currentWarp.myOverworldNode.myBaseName);
        Assert.Contains("warpText: WARP", GameStart.Screen());
    }

    [Fact]
    public void TheRevealEventAddsTheLocationShowsItsNameAndSaves()
    {
        // The tomb is found among the location nodes of disc 1 and starts unrevealed.
        OverworldNode tomb = myOverworld.allDiscs[1].allLocationNodes.Find(_n => _n.myBaseName == "tomb");
        Assert.False(tomb.hasRevealed);
        WalkToTheReveal();
        Assert.True(tomb.hasRevealed);
        Assert.Contains("ADDING NEW LOCATION TEXT: The Tomb", allLog);
        // The location name is shown as separate text objects, and joining them drops the space,
        // so "The Tomb" reads THETOMB.
        Assert.Equal("THETOMB", string.Concat(myGame.myTextManager.allLocationText.Select(_l => _l.GetComponentInChildren<TMPro.TMP_Text>().text)));
        Assert.Contains("[MAPNODE]/tomb/True/False", File.ReadAllLines(Path.Combine(myData, "Language_Gameplay.txt")));
    }

    [Fact]
    public void TheMacroMapKeyShowsTheWorldMapWithTheCurrentLocationMarked()
    {
        Type("<up>", "<wait 120>");
        Assert.DoesNotContain("macro_crypt: CRYPT", GameStart.Screen());
        // Alpha5 shows the macro map with the current location marked, and a second press hides it
        // again. The unrevealed tomb is not listed.
        Type("<alpha5>", "<wait 60>");
        Assert.Contains("macro_crypt: CRYPT", GameStart.Screen());
        Assert.Contains("macroMapArrow: HERE", GameStart.Screen());
        Assert.DoesNotContain("macro_tomb: TOMB", GameStart.Screen());
        WorldManager world = myGame.myWorldManager;
        // The targeter sits exactly on the first node of the first active macro map.
        Assert.Equal(world.allActiveMacroMaps[0].allMacroNodes[0].macroNodeObj.transform.position, world.macroMapTargetter.transform.position);
        Type("<alpha5>", "<wait 60>");
        Assert.DoesNotContain("macro_crypt: CRYPT", GameStart.Screen());
    }

    [Fact]
    public void TheMinimapHasATilePerRoomAndThePartyIconFollows()
    {
        MenuManager menu = myGame.myMenuManager;
        // There is one minimap tile for each room that does not block movement, and no two tiles
        // share a position.
        Assert.Equal(myGame.myWorldManager.allActiveMapPieces.Count(_p => !_p.myNode.blockPlayerMovement), menu.allMiniMapTiles.Count);
        Assert.Equal(menu.allMiniMapTiles.Count, menu.allMiniMapTiles.Select(_t => _t.transform.position).Distinct().Count());
        MiniMapTile start = menu.allMiniMapTiles.Single(_t => _t.xPos == 1 && _t.yPos == 0);
        // The start room (1, 0) has an active wall on its down side, and the party icon starts on
        // this tile.
        Assert.Contains(start.allMiniMapWalls, _w => _w.isActive && _w.wallDirectionName.StartsWith("down"));
        Assert.Equal(start.transform.position, menu.minimapCharacterIcon.transform.position);
        Type("<up>", "<wait 120>");
        Assert.Equal(menu.allMiniMapTiles.Single(_t => _t.xPos == 1 && _t.yPos == 1).transform.position, menu.minimapCharacterIcon.transform.position);
    }

    [Fact]
    public void OverworldChunksLoadAroundThePartyAndUnloadBehindIt()
    {
        OverworldManager streaming = Object.FindObjectOfType<OverworldManager>();
        Type("<up>", "<wait 120>");
        // After one step up, only chunk0-0 is shown, holding nodes (0,0) to (1,1). A second step
        // replaces it with chunk0-1, which holds rows 2 and 3, and the earlier nodes are no longer
        // under the container.
        Assert.Equal(new[] { "chunk0-0" }, streaming.showingOverworldChunks.Select(_c => _c.chunkName));
        Assert.Equal(new[] { (0, 0), (1, 0), (0, 1), (1, 1) }, Nodes(streaming));
        Type("<up>", "<wait 120>");
        Assert.Equal(new[] { "chunk0-1" }, streaming.showingOverworldChunks.Select(_c => _c.chunkName));
        Assert.Equal(new[] { (0, 2), (1, 2), (0, 3), (1, 3) }, Nodes(streaming));
    }

    static (int, int)[] Nodes(OverworldManager _streaming)
    {
        // GetComponentsInChildren returns the nodes in hierarchy order, so the expected arrays
        // depend on the order in which the nodes sit under the container.
        return _streaming.overworldNodeContainer.GetComponentsInChildren<OverworldMapNode>().Select(_n => (_n.worldXPos, _n.worldYPos)).ToArray();
    }
}

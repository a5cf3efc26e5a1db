/*
 * Holds the links, renderers, text, mining flags and food container for one wall. CheckWalls shows
 * or hides the animated letters on each wall text node of the bug container, depending on the
 * wall's active state and that node's food object.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class MapWall : MonoBehaviour {

    public MapPiece myMapPiece;
    public LevelNode myLevelNode;
    public GameManager myGameManager;

    public GameObject myManualWorldAudioContainer;

    public List<GameObject> allEditorDisabled = new List<GameObject>();
    public List<PhysicsObject> allPhysicsObjects = new List<PhysicsObject>();

    [Header("Renderers")]
    public List<RenderObject> allRenderObjects = new List<RenderObject>();

    public List<TextMeshPro> allTranslatableText = new List<TextMeshPro>();
    public List<TextMeshPro> allTopTextClones = new List<TextMeshPro>();

    public bool isInEditor;
    public bool isClose;
    public float closeDistance;
    public CloseDoor myCloseDoor;

    public bool blockDirection;
    public int placeDirection;

    #region Food

    [Header("Food")]
    public BugCollectionContainer myBugContainer;
    public int foodSpawnChance;

    public bool hasMinedWall;
    public bool hasMinedFood;
    #endregion

    #region Warp Cover Door

    [Header("Warp Cover Door")]
    public CoverDoor warpCoverDoor;
    #endregion

    /// <summary>
    /// Does nothing unless both myMapPiece and myBugContainer are assigned.
    /// </summary>
    public void CheckWalls(bool _isActive) {
        if (myMapPiece && myBugContainer) {
            foreach (BugCollectionContainer.WallTextNodes _wall in myBugContainer.allWallNodes) {

                // A node's letters become visible only when _isActive is true and the node's food
                // object exists and has not escaped. In every other case they are hidden.
                if (_isActive) {

                    // A node with no food object counts as empty, so its letters are hidden even
                    // while the wall is active.
                    if (_wall.myFoodObject != null) {
                        if (_wall.myFoodObject.hasEscaped) {

                            foreach (AnimatedLetter _letter in _wall.allAnimatedLetters) {
                                _letter.isWorldVisible = false;
                            }

                        }
                        else {

                            foreach (AnimatedLetter _letter in _wall.allAnimatedLetters) {
                                _letter.isWorldVisible = true;
                            }
                        }
                    }
                    else {

                        foreach (AnimatedLetter _letter in _wall.allAnimatedLetters) {
                            _letter.isWorldVisible = false;
                        }

                    }

                }
                else {
                    // An inactive wall hides the letters of every node, whatever state its food is
                    // in.
                    foreach (AnimatedLetter _letter in _wall.allAnimatedLetters) {
                        _letter.isWorldVisible = false;
                    }
                }
            }
        }
    }
}

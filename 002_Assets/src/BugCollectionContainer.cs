/*
 * Serializable inspector data only, with no logic: a list of wall text nodes, each holding a
 * position object, three flags, its animated letters and a food object.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Rewired;

public class BugCollectionContainer : MonoBehaviour
{
	public List<WallTextNodes> allWallNodes = new List<WallTextNodes>();
	public GameObject backingObject;
	public float seekRange;
	public Vector3 additionalRot;

	[System.Serializable]
	public class WallTextNodes
	{
		public GameObject nodePosition;
		public bool canSpawnMoving;
		public bool isCornerPosition;
		public bool hasProcessedText;
		public List<AnimatedLetter> allAnimatedLetters = new List<AnimatedLetter>();
		public FoodObject myFoodObject;
	}
}

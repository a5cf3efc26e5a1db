/*
 * Animates one cell of the skill grid. A once-per-second SlowLoop picks a random drift and lock
 * tilt that Update eases toward. Update also scales and tints the node from flags BrainController
 * sets: isActive grows it to startScale, otherwise it sinks and shrinks, and hasRevealed,
 * isSelected and isSkill choose its size and tint.
 */
using UnityEngine;

public class BrainNode : MonoBehaviour
{
	public GameObject baseNode;
	public GameObject pulseBone;
	public bool isActive;
	public Vector3 startPos;
	public Vector3 additionalPos;
	public Vector3 additionalPosLerp;
	public bool isSelected;
	public Vector3 selectedSize;
	public BrainController myBrainController;
	public bool hasRevealed;
	public Renderer myRend;
	public Color selectColor;
	public Color lerpColor;
	public GameObject skillBacking;
	public GameObject memoryBacking;
	public TMPro.TextMeshPro mySkillNameText;
	public TMPro.TextMeshPro myLevelText;
	public GameObject myLevelBacking;
	public float pulseScaleAdder;
	/// <summary>
	/// Set by BrainController.CreateDisplay before the node is zeroed; this is the size an active
	/// node grows back to.
	/// </summary>
	public Vector3 startScale;
	public bool isSkill;
	public GameObject backingObject;
	public Renderer myBackRend;
	private Vector3 backingScale;
	private float backingScaler;
	private float backingScalerLerp;

	public GameObject myLockIcon;
	public bool isLockVisible;
	private Vector3 lockRot;

	private void Start()
	{
		// Recorded on the node's first frame, after CreateDisplay has placed it, so this is its
		// grid cell position.
		startPos = transform.position;
		backingScale = backingObject.transform.localScale;
		InvokeRepeating("SlowLoop", 1f, 1f);
	}

	void SlowLoop()
	{
		float maxVariance = 1.1f;

		additionalPos = new Vector3(Random.Range(0f, maxVariance/2f), Random.Range(0f, maxVariance), Random.Range(0f, maxVariance));
		// After dividing by 5, the drift reaches up to 0.11 on x and 0.22 on y and z.
		additionalPos = additionalPos/5f;

		lockRot = new Vector3(Random.Range(-2f, 2f), 0f, Random.Range(-15f, 15f));
	}

	private void Update()
	{
		additionalPosLerp = Vector3.Lerp(additionalPosLerp, additionalPos, Time.deltaTime * 0.2f);

		float colorMulti = 1f;
		if (hasRevealed == false)
		{
			colorMulti = 0.8f;
		}

		if (isLockVisible)
		{
			myLockIcon.transform.rotation = Quaternion.Lerp(myLockIcon.transform.rotation, Quaternion.Euler(lockRot), Time.deltaTime);
		}

		pulseBone.transform.localScale = Vector3.Lerp(pulseBone.transform.localScale, (Vector3.one + additionalPos)*colorMulti, Time.deltaTime * 1f);
		// z is halved after each lerp, so it settles far below its target; at about 60 fps it ends
		// near 1.6 percent of the target.
		pulseBone.transform.localScale = new Vector3(pulseBone.transform.localScale.x, pulseBone.transform.localScale.y, pulseBone.transform.localScale.z/2f);
		// When isActive is false, a second lerp below pulls the node toward a point 5000 units
		// lower, so both lerps run that frame.
		transform.position = Vector3.Lerp(transform.position, startPos + additionalPosLerp + myBrainController.selectOffset, Time.deltaTime * 5f);
					
		if (isActive)
		{
			transform.localScale = Vector3.Lerp(transform.localScale, startScale, Time.deltaTime * 5f);

			Color useColor = Color.white;

			if (isSkill == false)
			{
				useColor = Color.black;
			}

			// Sizes by state: selected 0.38 with backing 1, revealed 0.27 with 0.82, unrevealed
			// 0.25 with 0.6 and a dark grey tint.
			if (hasRevealed == true)
			{
				if (isSelected)
				{
					baseNode.transform.localScale = Vector3.Lerp(baseNode.transform.localScale, Vector3.one*0.38f, Time.deltaTime * 11f);
					selectColor = new Color(useColor.r, useColor.g, useColor.b, 1f);

					backingScaler = 1f;
				}
				else
				{
					baseNode.transform.localScale = Vector3.Lerp(baseNode.transform.localScale, Vector3.one*0.27f, Time.deltaTime * 11f);
					selectColor = new Color(useColor.r, useColor.g, useColor.b, 1f);

					backingScaler = 0.82f;
				}
			}
			else
			{
				baseNode.transform.localScale = Vector3.Lerp(baseNode.transform.localScale, Vector3.one*0.25f, Time.deltaTime * 11f);
				selectColor = new Color(0.2f, 0.2f, 0.2f, 1f);

				backingScaler = 0.6f;
			}
			backingScalerLerp = Mathf.Lerp(backingScalerLerp, backingScaler, Time.deltaTime * 5f);
			backingObject.transform.localScale = backingScale*backingScalerLerp;
			// Renderer.material gives this renderer its own material instance, so the tint affects
			// only this node.
			myBackRend.material.SetColor("_Tint", selectColor);
		}
		else
		{
			transform.position = Vector3.Lerp(transform.position, startPos + new Vector3(0f, -5000f, 0f) + myBrainController.selectOffset, Time.deltaTime * 5f);
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * 15f);	
		}
	}
}

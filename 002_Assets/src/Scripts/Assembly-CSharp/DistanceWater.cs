/*
 * Makes a piece of water swell and drift. A repeating timer picks new random targets for height,
 * length and sideways offset, and each frame chained lerps ease the scale and x position toward
 * them, around the position captured at start.
 */
using UnityEngine;

public class DistanceWater : MonoBehaviour
{
    public float roughness;
    public float waveHeight = 0;
    public float waveLength = 0;
    public float waveHeightLerp = 0;
    public float waveHeightLerp1 = 0;
    public float waveLengthLerp = 0;
    public float posOffset = 0;
    public float posOffsetLerp = 0;
    public float posOffsetLerp1 = 0;


    public float baseWaveLength = 0;
    public float baseWaveHeight= 0;
    public float basePosOffset = 0;


    public Vector3 startPos = new Vector3(0,0,0);

    private void Start()
    {
        startPos = transform.position;
        // The first pick comes after 0 to 1 s and then repeats at a 0.5 to 2 s interval chosen
        // once, so separate instances fall out of step.
        InvokeRepeating("SlowLoop", Random.Range(0f, 1f), Random.Range(.5f, 2f));
    }

    void SlowLoop()
    {
        waveHeight = Random.Range(0, baseWaveHeight) * roughness;
        // Length targets lie between one and two base lengths, times roughness; for example, base
        // 4 with roughness 0.5 gives 2 to 4.
        waveLength = Random.Range(baseWaveLength, baseWaveLength*2f) * roughness;
        posOffset = Random.Range(-basePosOffset, basePosOffset) * roughness;
    }

    private void Update()
    {
        // Lerping by deltaTime closes about 1.7% of the gap per frame at 60 fps; height and offset
        // pass through a second, slower stage to smooth them further.
        waveHeightLerp = Mathf.Lerp(waveHeightLerp, waveHeight, Time.deltaTime);
        waveHeightLerp1 = Mathf.Lerp(waveHeightLerp1, waveHeightLerp, Time.deltaTime*.3f);
        waveLengthLerp = Mathf.Lerp(waveLengthLerp, waveLength, Time.deltaTime);
        posOffsetLerp = Mathf.Lerp(posOffsetLerp, posOffset, Time.deltaTime * .1f);
        posOffsetLerp1 = Mathf.Lerp(posOffsetLerp1, posOffsetLerp, Time.deltaTime * .3f);


        transform.localScale = new Vector3(waveLengthLerp, waveHeightLerp1, waveLengthLerp);
        // The offset is added to the saved start position so it does not accumulate; y and z stay
        // at their start values.
        transform.position = new Vector3(posOffsetLerp1, 0, 0) + startPos;
    }








}

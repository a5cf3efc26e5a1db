/*
 * Builds a grid of overworld chunks from size settings and a height-map texture, then streams
 * detailed tile nodes in and out around the player. GenerateMap runs once at Start and creates one
 * LOD object per chunk, reading per-chunk height, roughness and view-distance values from the
 * pixel at the chunk's grid coordinates. UpdateMapLimits then runs on a timer, finds the chunk
 * holding the player and lets RefreshMap hide, queue or unload every chunk by its grid distance.
 * Chunks queued for activation wait in parsingOverworldChunks, and LateUpdate takes one per frame,
 * starting a coroutine that spawns nodes gradually. The coroutine stops early if the chunk is
 * deactivated meanwhile, because each path reads and writes the same isActive flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OverworldManager : MonoBehaviour
{
    /// <summary>
    /// Per-chunk state: xPos and yPos are grid indices, startPos and endPos are opposite
    /// world-space corners on the XZ plane, and HeightMapColor's alpha drives both height and extra
    /// view distance while its green channel drives roughness.
    /// </summary>
    [System.Serializable]
    public class OverworldChunk
    {
        public string chunkName;
        public LevelFile myLevelFile;
        public int xPos;
        public int yPos;
        public OverworldLodChunk myLodChunk;
        public Vector3 startPos;
        public Vector3 endPos;
        public bool isActive;
        public bool hasLoaded;
        public int xStartCount;
        public int yStartCount;
        public Color HeightMapColor;
        public float tileRoughness;
        public float distanceViewMulti;
        public float prevDistToPlayer;
        public bool isProcedural;
        public List<OverworldMapNode> allOverworldMapNodes = new List<OverworldMapNode>();
    }
    /// <summary>
    /// Rebuilt on every refresh with the chunks inside chunkDistanceView, then sorted nearest
    /// first.
    /// </summary>
    public List<OverworldChunk> showingOverworldChunks = new List<OverworldChunk>();
    /// <summary>
    /// Chunks whose state just changed, consumed one entry per LateUpdate by SlowLoadShowMapNodes.
    /// </summary>
    public List<OverworldChunk> parsingOverworldChunks = new List<OverworldChunk>();

    [System.Serializable]
    public class HeightMapLookup
    {
        public Color myColor;
        public int xPos;
        public int yPos;
    }

    public GameObject testTree;
    public GameObject overworldNodePrefab;
    public GameObject overworldNodeContainer;
    public GameObject overworldLodChunkPrefab;
    public Texture2D overworldHeightMapLookup;
    /// <summary>
    /// xTotal by yTotal is the number of tiles per chunk, cxTotal by cyTotal the number of chunks,
    /// and spacer the world width of one tile.
    /// </summary>
    public int xTotal;
    public int yTotal;
    public float spacer;
    public int cxTotal;
    public int cyTotal;
    /// <summary>
    /// Both view distances are measured in chunk grid units, not world units.
    /// </summary>
    public int chunkDistanceView;
    public int cullDistanceView;
    public float mapHeightMapOffset;
    public float tileRoughnessMulti;
    public float chunkUpdateTime;
    public float heightDistanceMulti;

    public GameObject playerLocation;


    OverworldChunk[] allOverworldChunks;
    OverworldChunk currentChunk;
    public int percentageFakeTiles;
    HeightMapLookup[] allHeightMapLookup;

    private void Start()
    {
        GenerateMap();
        // The first call comes at once, after the chunks exist, and repeats every chunkUpdateTime
        // seconds.
        InvokeRepeating("UpdateMapLimits", 0, chunkUpdateTime);
    }

    void ExtractHeightMap()
    {
        List<HeightMapLookup> tempLookup = new List<HeightMapLookup>();
        for (int i = 0; i < overworldHeightMapLookup.width; i++)
        {
            for (int j = 0; j < overworldHeightMapLookup.height; j++)
            {
                HeightMapLookup tempheight = new HeightMapLookup();
                tempheight.myColor = overworldHeightMapLookup.GetPixel(i, j);
                tempheight.xPos = i;
                tempheight.yPos = j;

                tempLookup.Add(tempheight);

            }
        }
        allHeightMapLookup = tempLookup.ToArray();
    }

    void GenerateMap()
    {
        List<OverworldChunk> allChunks = new List<OverworldChunk>();

        for (int cx = 0; cx < cxTotal; ++cx)
        {
            for (int cy = 0; cy < cyTotal; ++cy)
            {
                OverworldChunk tempChunk = new OverworldChunk();
                // With spacer 1.5 and xTotal 10, chunk cx = 2 spans x from 30 to 45, and its LOD
                // sits at the midpoint 37.5.
                tempChunk.startPos = new Vector3(cx * spacer * xTotal, 0, cy * spacer * yTotal);
                tempChunk.endPos = new Vector3((cx + 1) * spacer * xTotal, 0, (cy + 1) * spacer * yTotal);
                tempChunk.xPos = cx;
                tempChunk.yPos = cy;
                tempChunk.chunkName = "chunk" + cx + "-" + cy;

                //Spawn a LOD chunk for each one
                GameObject tempLOD = Instantiate(overworldLodChunkPrefab);
                OverworldLodChunk tempLODChunk = tempLOD.GetComponent<OverworldLodChunk>();
                tempLOD.transform.parent = overworldNodeContainer.transform;
                tempLOD.transform.position = (tempChunk.startPos + tempChunk.endPos) / 2;
                tempLOD.transform.localScale = new Vector3(xTotal * spacer, xTotal * spacer, yTotal * spacer);
                tempChunk.myLodChunk = tempLODChunk;
                // The chunk's grid index is used as the pixel coordinate, one pixel per chunk.
                tempChunk.HeightMapColor = overworldHeightMapLookup.GetPixel(cx, cy);


                // The height is alpha times mapHeightMapOffset, the same base height LoadMapNodes
                // gives the nodes.
                tempLOD.transform.position = new Vector3(tempLOD.transform.position.x, tempChunk.HeightMapColor.a * mapHeightMapOffset, tempLOD.transform.position.z);

                tempLODChunk.SetupLOD(tempChunk.HeightMapColor);
                tempChunk.tileRoughness = tempChunk.HeightMapColor.g;
                tempChunk.distanceViewMulti = tempChunk.HeightMapColor.a;

                // Random.Range with ints returns 0 to 99, so percentageFakeTiles 25 marks about a
                // quarter of chunks procedural.
                if (Random.Range(0, 100) < percentageFakeTiles)
                {
                    tempChunk.isProcedural = true;
                }



                // The offset of this chunk's first tile in world tile indices, for example cy = 3
                // with yTotal 10 gives 30.
                tempChunk.xStartCount = cx * xTotal;
                tempChunk.yStartCount = cy * yTotal;
                allChunks.Add(tempChunk);
            }
        }

        allOverworldChunks = allChunks.ToArray();

    }

    void UpdateMapLimits()
    {
        Vector3 tempPos = playerLocation.transform.position;

        foreach (OverworldChunk tempChunk in allOverworldChunks)
        {
            // The comparisons are strict, so a player exactly on a chunk border matches no chunk
            // and no refresh happens that tick.
            if (tempPos.x > tempChunk.startPos.x &&
               tempPos.x < tempChunk.endPos.x &&
               tempPos.z > tempChunk.startPos.z &&
              tempPos.z < tempChunk.endPos.z)
            {
                currentChunk = tempChunk;
                RefreshMap(currentChunk);
                break;
            }
        }
    }

    void RefreshMap(OverworldChunk _targChunk)
    {
        showingOverworldChunks.Clear();

        foreach (OverworldChunk tempChunk in allOverworldChunks)
        {
            // Euclidean distance between grid indices, for example chunk (3,4) against player
            // chunk (0,0) gives 5.
            float tempDist = Vector2.Distance(new Vector2(tempChunk.xPos, tempChunk.yPos), new Vector2(_targChunk.xPos, _targChunk.yPos));
            tempChunk.prevDistToPlayer = tempDist;
            // The cull limit grows with the chunk's alpha: cull 4, alpha 0.5 and
            // heightDistanceMulti 2 give 5, so distance 5 stays visible. Culling only hides the
            // LOD and leaves isActive as it is.
            if (tempDist > cullDistanceView + (tempChunk.distanceViewMulti * heightDistanceMulti))
            {
                tempChunk.myLodChunk.ShowVisuals(false);
            }
            else
            {
                // Chunks between chunkDistanceView and the cull limit are deactivated but keep
                // their LOD visible.
                if (tempDist < chunkDistanceView)
                {
                    if (showingOverworldChunks.Contains(tempChunk) == false)
                    {
                        showingOverworldChunks.Add(tempChunk);
                    }
                }
                else
                {
                    ActivateChunk(tempChunk, false);
                }
            }
        }

        //Sort so the nearest chunks are activated first
        showingOverworldChunks = showingOverworldChunks.OrderBy(h => h.prevDistToPlayer).ToList();
        // Activating in ascending distance puts the nearest chunks first in the parsing queue.
        foreach (OverworldChunk tempChunk in showingOverworldChunks)
        {
                ActivateChunk(tempChunk, true);
        }
    }
    void ActivateChunk(OverworldChunk _targChunk, bool _doesActivate)
    {

        //do a quick check to see if this chunk is already in a specific state
        //if it is, then quit out
        if ((_targChunk.isActive == true && _doesActivate == true) || (_targChunk.isActive == false && _doesActivate == false))
        {
            // When the state is unchanged and the chunk is inactive, its LOD is shown again, so a
            // chunk returning inside the cull limit reappears after being hidden by RefreshMap.
            if (_targChunk.isActive == false)
            {
                _targChunk.myLodChunk.ShowVisuals(true);
            }
            return;
        }
        //Now we know that the chunk is not in that state, so switch it on...

        //restate the chunk
        _targChunk.isActive = _doesActivate;

        // Activation is deferred to the queue, while deactivation unloads the nodes at once.
        if (_doesActivate == true)
        {
            //if this is a new chunk that hasn't been loaded yet
            if (parsingOverworldChunks.Contains(_targChunk) == false)
            {
                // The Contains check keeps a chunk from being queued twice.
                parsingOverworldChunks.Add(_targChunk);
            }
        }
        else
        {
            UnloadMapDetails(_targChunk);
        }
    }

    private void LateUpdate()
    {
        //done late update so that the list of chunks has time to update
        SlowLoadShowMapNodes();
    }

    void SlowLoadShowMapNodes()
    {
        // Only the first entry is handled each frame, and the break after Remove is needed because
        // continuing a foreach over a modified list throws. Entries that are no longer active, or
        // are procedural, are unloaded instead, so they keep only their LOD.
        foreach (OverworldChunk tempChunk in parsingOverworldChunks)
        {
            if (tempChunk.isActive == true && tempChunk.isProcedural == false)
            {
                StartCoroutine(LoadMapNodes(tempChunk));
                parsingOverworldChunks.Remove(tempChunk);
                break;
            }
            else
            {
                UnloadMapDetails(tempChunk);
                parsingOverworldChunks.Remove(tempChunk);
                break;
            }
        }
    }
    /// <summary>
    /// Spawns xTotal by yTotal nodes with a 0.02-second wait after each, so a 10 by 10 chunk takes
    /// at least 2 seconds. After every wait it stops if the chunk was deactivated, and the nodes
    /// created so far stay in the list for UnloadMapDetails.
    /// </summary>
    IEnumerator LoadMapNodes(OverworldChunk _targChunk)
    {
        _targChunk.allOverworldMapNodes.Clear();
        _targChunk.myLodChunk.ShowVisuals(true);
        for (int y = 0; y < yTotal; y++)
        {
            for (int x = 0; x < xTotal; x++)
            {
                GameObject tempObject = Instantiate(overworldNodePrefab.gameObject) as GameObject;
                OverworldMapNode tempNode = tempObject.GetComponent<OverworldMapNode>();
                tempNode.transform.parent = overworldNodeContainer.transform;
                tempNode.worldXPos = _targChunk.xStartCount + x;
                tempNode.worldYPos = _targChunk.yStartCount + y;
                tempNode.xPos = x;
                tempNode.yPos = y;

                _targChunk.allOverworldMapNodes.Add(tempNode);
                yield return new WaitForSeconds(0.02f);
                if (_targChunk.isActive == false) yield break;
            }
            yield return new WaitForEndOfFrame();
            if (_targChunk.isActive == false) yield break;
        }

        // Nodes are positioned and made visible only after all of them exist, and the LOD is
        // hidden only after that.
        foreach (OverworldMapNode tempNode in _targChunk.allOverworldMapNodes)
        {
            // Height is the chunk's base height plus a random float from 0 up to tileRoughness
            // times tileRoughnessMulti.
            tempNode.transform.position = new Vector3(tempNode.xPos * spacer, _targChunk.HeightMapColor.a * mapHeightMapOffset + Random.Range(0, _targChunk.tileRoughness * tileRoughnessMulti), tempNode.yPos * spacer) + _targChunk.startPos;
            tempNode.startPos = tempNode.transform.position;

            tempNode.myVisualMesh.SetActive(true);

        }
        _targChunk.myLodChunk.ShowVisuals(false);
    }
    /// <summary>
    /// Shows the LOD, then destroys every node the chunk holds and empties its list, so a later
    /// LoadMapNodes starts fresh.
    /// </summary>
    void UnloadMapDetails(OverworldChunk _targChunk)
    {
        _targChunk.myLodChunk.ShowVisuals(true);
        List<GameObject> allObjectsToDestroy = new List<GameObject>();

        foreach (OverworldMapNode tempNode in _targChunk.allOverworldMapNodes)
        {
            allObjectsToDestroy.Add(tempNode.gameObject);
        }

        _targChunk.allOverworldMapNodes.Clear();
        foreach (GameObject tempO in allObjectsToDestroy)
        {
            Destroy(tempO);
        }
    }
}

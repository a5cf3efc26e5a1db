using UnityEngine;

public class FireEffect : MonoBehaviour
{

    public Vector3 viewOffset;
    public GameManager myGameManager;
    public float fireAdder;
    public float fireRotAdder;
    // Start is called before the first frame update
    void Start()
    {
        // A missing GAME_MANAGER object makes this line throw.
        myGameManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();
    }

}

using UnityEngine;
using UnityEngine.UI;

public class FaceCamera : MonoBehaviour
{

    public Vector3 viewOffset;
    public GameManager myGameManager;
    // Start is called before the first frame update
    void Start()
    {
        myGameManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {
        if (myGameManager)
        {
            this.transform.LookAt(myGameManager.myCameraObj.transform.position);
            this.transform.rotation = Quaternion.Euler(viewOffset) * this.transform.rotation;
        }
    }
}

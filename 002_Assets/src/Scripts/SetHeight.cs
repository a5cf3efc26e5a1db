using UnityEngine;

public class SetHeight : MonoBehaviour
{
    public GameManager myGameManager;
    // Start is called before the first frame update
    void Start()
    {
        myGameManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();
        transform.position = new Vector3(transform.position.x, myGameManager.setHeightObjectHeight, transform.position.z);
        this.enabled = false;
    }
}

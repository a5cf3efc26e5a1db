using UnityEngine;

public class Door : MonoBehaviour
{
    public GameObject doorMesh;
    // Start is called before the first frame update
    void Start()
    {
        if (Random.Range(0, 10) > 6)
        {
            doorMesh.SetActive(false);
        }
    }
}

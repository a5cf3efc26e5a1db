/*
 * While space is held, logs a message and clears the developer console every frame.
 */
using UnityEngine;

public class ClearLog : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKey("space"))
        {
            print("Clearing Log");
            Debug.ClearDeveloperConsole();
        }
    }
}

/*
 * Turns the world camera and the cm camera from one of three inputs, checked in this order: a
 * Rewired joypad stick, the mouse while the rotate button is held, or the arrow keys while the
 * keyboard rotate button is held. Each input builds a yaw/pitch pair in currentRotation, wraps the
 * yaw into 0–360 and clamps the pitch to ±maxYAngle. Both cameras then ease toward that rotation
 * and the cursor is locked. With no input, both cameras ease back to their zero local rotation and
 * the cursor unlocks. The GameManager's view-arrow flag is raised for a short time after the world
 * camera turns far from the party sub controller.
 */
using UnityEngine;

public class CameraPanner : MonoBehaviour
{

    public float sensitivity = 10f;
    public float maxYAngle = 80f;
    public bool isActive;
    public GameManager myGameManager;

    /// <summary>
    /// Holds the yaw in x and the pitch in y, in degrees, so the Euler angles are built as (y, x,
    /// 0).
    /// </summary>
    Vector2 currentRotation;
    /// <summary>
    /// A countdown that is set to 2 and drained at 2 per second, so the view-arrow flag stays on
    /// for about one second after the last frame that set it.
    /// </summary>
    float viewArrowActivation;

    // Update is called once per frame
    void Update()
    {
        if (isActive && myGameManager)
        {
            Vector3 rot = Vector3.zero;
            // Read before any rotation this frame and used only for the view-arrow angle test at
            // the end.
            Vector3 backRot = myGameManager.partySubController.transform.localEulerAngles;
            if (myGameManager.myTestBot.useJoypad && myGameManager.myTestBot.useRewired)
            {
                Vector2 targetRotate = new Vector2(myGameManager.rewiredControl.GetAxis("joypadviewX"), myGameManager.rewiredControl.GetAxis("joypadviewy"));
                targetRotate = new Vector2(targetRotate.x, -targetRotate.y);
                // Uses a 0.1 dead zone. The stick sets an absolute angle rather than adding to the
                // last one: with x at 0.5 and sensitivity 10, the yaw is 25 degrees, and letting
                // go returns it to 0.
                if (Vector2.Distance(new Vector2(0, 0), targetRotate) > 0.1f)
                {
                    currentRotation.x = targetRotate.x * sensitivity * 5;
                    currentRotation.y = targetRotate.y * sensitivity * 5;
                }
                else
                {
                    currentRotation.x = 0;
                    currentRotation.y = 0;
                }
                // Wraps a negative yaw, so -25 becomes 335, which is the same heading.
                currentRotation.x = Mathf.Repeat(currentRotation.x, 360);
                currentRotation.y = Mathf.Clamp(currentRotation.y, -maxYAngle, maxYAngle);
                // The lerp factor is a fraction of the remaining angle covered each frame, not a
                // fixed duration, so the cameras approach the target without landing on it
                // exactly.
                myGameManager.worldCamera.transform.localRotation = Quaternion.Lerp(myGameManager.worldCamera.transform.localRotation, Quaternion.Euler(currentRotation.y, currentRotation.x, 0), Time.deltaTime * 5f);
                myGameManager.cmCamera.transform.localRotation = Quaternion.Lerp(myGameManager.cmCamera.transform.localRotation, Quaternion.Euler(currentRotation.y, currentRotation.x, 0), Time.deltaTime * 5f);
                Cursor.lockState = CursorLockMode.Locked;
            }
            else if (myGameManager.myControlManager.CameraRotateButton())
            {
                // Mouse movement adds to the stored angles. Y is subtracted, so moving the mouse
                // up lowers the pitch value, which tips the camera up.
                currentRotation.x += Input.GetAxis("Mouse X") * sensitivity;
                currentRotation.y -= Input.GetAxis("Mouse Y") * sensitivity;
                currentRotation.x = Mathf.Repeat(currentRotation.x, 360);
                currentRotation.y = Mathf.Clamp(currentRotation.y, -maxYAngle, maxYAngle);
                myGameManager.worldCamera.transform.localRotation = Quaternion.Lerp(myGameManager.worldCamera.transform.localRotation, Quaternion.Euler(currentRotation.y, currentRotation.x, 0), Time.deltaTime * 5f);
                myGameManager.cmCamera.transform.localRotation = Quaternion.Lerp(myGameManager.cmCamera.transform.localRotation, Quaternion.Euler(currentRotation.y, currentRotation.x, 0), Time.deltaTime * 5f);
                Cursor.lockState = CursorLockMode.Locked;
            }
            else if (myGameManager.myControlManager.CameraRotateKeyboardButton())
            {
                float value = 0;
                float valueV = 0;
                // Later checks overwrite earlier ones, so Down wins over Up and Right wins over
                // Left when both are held.
                if (myGameManager.myControlManager.UpArrow(true, true, "rotate"))
                {
                    valueV = 1;
                }
                if (myGameManager.myControlManager.DownArrow(true, true, "rotate"))
                {
                    valueV = -1;
                }
                if (myGameManager.myControlManager.LeftArrow(true, true, "rotate"))
                {
                    value = -1;
                }
                if (myGameManager.myControlManager.RightArrow(true, true, "rotate"))
                {
                    value = 1;
                }
                // Each frame a key is held adds a fixed step: at sensitivity 10, that is 2.5
                // degrees per frame, regardless of frame time.
                currentRotation.x += value * sensitivity * 0.25f;
                currentRotation.y -= valueV * sensitivity * 0.25f;
                currentRotation.x = Mathf.Repeat(currentRotation.x, 360);
                currentRotation.y = Mathf.Clamp(currentRotation.y, -maxYAngle, maxYAngle);
                myGameManager.worldCamera.transform.localRotation = Quaternion.Lerp(myGameManager.worldCamera.transform.localRotation, Quaternion.Euler(currentRotation.y, currentRotation.x, 0), Time.deltaTime * 5f);
                myGameManager.cmCamera.transform.localRotation = Quaternion.Lerp(myGameManager.cmCamera.transform.localRotation, Quaternion.Euler(currentRotation.y, currentRotation.x, 0), Time.deltaTime * 5f);
                Cursor.lockState = CursorLockMode.Locked;
            }
            else
            {
                // Eases back at the faster factor of 22 rather than 5.
                myGameManager.worldCamera.transform.localRotation = Quaternion.Lerp(myGameManager.worldCamera.transform.localRotation, Quaternion.Euler(0, 0, 0), Time.deltaTime * 22f);
                myGameManager.cmCamera.transform.localRotation = Quaternion.Lerp(myGameManager.cmCamera.transform.localRotation, Quaternion.Euler(0, 0, 0), Time.deltaTime * 22f);
                Cursor.lockState = CursorLockMode.None;
                // Resyncs currentRotation from the camera so the next drag starts from the current
                // view. The pitch from localEulerAngles.x is given as 0–360, so it is shifted: 350
                // becomes -10, which lets the ±maxYAngle clamp work.
                currentRotation = new Vector2(myGameManager.worldCamera.transform.localEulerAngles.y, Mathf.Repeat(myGameManager.worldCamera.transform.localEulerAngles.x + 180, 360) - 180);
            }
            // More than 9 degrees between the world camera's local angles and the sampled angles
            // restarts the view-arrow countdown.
            if (Quaternion.Angle(Quaternion.Euler(myGameManager.worldCamera.transform.localEulerAngles), Quaternion.Euler(backRot)) > 9f)
            {
                viewArrowActivation = 2;
            }
            viewArrowActivation -= Time.deltaTime * 2;
            if (viewArrowActivation > 0)
            {
                myGameManager.isViewArrowActive = true;
            }
            else
            {
                myGameManager.isViewArrowActive = false;
            }
        }
    }
}

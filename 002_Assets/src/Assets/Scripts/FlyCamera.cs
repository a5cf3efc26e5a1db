/*
 * Moves a free-flying camera with joypad axes from the game manager's input controller, and is
 * active only while the test bot's flying-camera flag is on. Start locks the cursor and records
 * the main camera's rotation, which is reapplied under the accumulated yaw and pitch. The track
 * object then eases toward this transform's pose each frame.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

public class FlyCamera : MonoBehaviour
{
    public GameManager myGameManager;
    public float cameraSensitivity = 150f;
    public float climbSpeed = 20f;
    public float normalMoveSpeed = 20f;
    public float additionalMoveSpeed;

    private float rotationX = 0.0f;
    private float rotationY = 0.0f;
    private Quaternion originalRotation;
    public Camera myFlyCamera;
    public GameObject trackObject;
    private Vector2 posOffset;
    private Vector2 offset;

    // Start is called before the first frame update
    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        this.originalRotation = Camera.main.transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
       
        if (myGameManager.myTestBot.useFlyingCamera)
        {
            this.posOffset = new Vector2(this.myGameManager.rewiredControl.GetAxis("joypadFreeX"), this.myGameManager.rewiredControl.GetAxis("joypadFreeY"));
            this.offset = new Vector2(this.myGameManager.rewiredControl.GetAxis("joypadviewX"), this.myGameManager.rewiredControl.GetAxis("joypadviewy"));
            float lift = this.myGameManager.rewiredControl.GetAxis("backspace");
            float rise = this.myGameManager.rewiredControl.GetAxis("enter");
            // Rotation speed scales by the saved rotationalSpeed divided by 20: at 20 the factor
            // is 1, so full stick with a sensitivity of 150 turns 150 degrees per second.
            this.rotationX += offset.x * cameraSensitivity * Time.deltaTime * (myGameManager.mySaveManager.rotationalSpeed / 20f);
            this.rotationY += offset.y * cameraSensitivity * Time.deltaTime * (myGameManager.mySaveManager.rotationalSpeed / 20f);
            // Pitch is clamped to plus or minus 90 degrees, while yaw accumulates without limit.
            this.rotationY = Mathf.Clamp(this.rotationY, -90, 90);

            // Yaw about world up is applied first, then pitch about the left axis, then the stored
            // starting rotation.
            this.transform.localRotation = Quaternion.AngleAxis(this.rotationX, Vector3.up);
            this.transform.localRotation *= Quaternion.AngleAxis(this.rotationY, Vector3.left);
            this.transform.localRotation *= this.originalRotation;

            float xPos = 0f;
            float yPos = 0f;

            // The stick's Y drives forward motion and its X drives strafing.
            xPos = posOffset.y;
            yPos = posOffset.x;
            this.transform.position += this.transform.forward * (this.normalMoveSpeed + this.additionalMoveSpeed) * xPos * Time.deltaTime * (myGameManager.mySaveManager.joypadSensitivity / 30f);
            this.transform.position += this.transform.right * (this.normalMoveSpeed + this.additionalMoveSpeed) * yPos * Time.deltaTime * (myGameManager.mySaveManager.joypadSensitivity / 30f);
            // Vertical motion divides joypadSensitivity by 100 while planar motion divides it by
            // 30, so climbing is slower at the same setting.
            this.transform.position -= this.transform.up * lift * climbSpeed * Time.deltaTime * (myGameManager.mySaveManager.joypadSensitivity / 100f);
            this.transform.position += this.transform.up * rise * climbSpeed * Time.deltaTime * (myGameManager.mySaveManager.joypadSensitivity / 100f);

            // The track object follows at a rate of 5 per second, lagging behind this transform.
            this.trackObject.transform.position = Vector3.Lerp(this.trackObject.transform.position, this.transform.position, Time.deltaTime * 5f);
            this.trackObject.transform.rotation = Quaternion.Lerp(this.trackObject.transform.rotation, this.transform.localRotation, Time.deltaTime * 5f);
        }
        
    }

    

}

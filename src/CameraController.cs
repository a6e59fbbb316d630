using UnityEngine;

/// <summary>
/// Singleton that trails the followed player each LateUpdate, capped at maxDistance from it.
/// </summary>
public class CameraController : MonoBehaviour
{
    #region Static Data
    public static CameraController inst
    {
        get
        {
            // if instance null find a CameraController instance
            if (Instance == null)
            {
                Instance = FindObjectOfType<CameraController>();
                // If still null add a CameraController to the GameManager object
                if (Instance == null)
                {
                    Instance = GameManager.inst.gameObject.AddComponent<CameraController>();
                }
            }
            return Instance;
        }
    }
    private static CameraController Instance = null;
    #endregion

    // ====== Public fields ====== //

    public PlayerController followPlayer;
    public Camera sceneCamera;
    public float maxDistance;

    private void Awake()
    {
        // Check if camera is null
        if (sceneCamera == null)
        {
            // Assign to main camera if null
            sceneCamera = Camera.main;
            // Backup (should not run) look in scene for camera if still null
            if (sceneCamera == null) { sceneCamera = FindObjectOfType<Camera>(); }
        }

        // Check if playerController is null
        if (followPlayer == null)
        {
            // Find in scene
            followPlayer = FindObjectOfType<PlayerController>();
        }
    }

    private void Start()
    {
        var originalZ = sceneCamera.transform.position.z;
        // Snaps the camera onto the player at start, keeping its own z so the orthographic view
        // still sees the sprites.
        var newPos = FindObjectOfType<PlayerController>().transform.position;
        newPos.z = originalZ;
        sceneCamera.transform.position = newPos;
    }

    // LateUpdate always after Update
    // Not using FixedUpdate because the movement code is in Update and Camera code is in LateUpdate
    private void LateUpdate()
    {
        if (followPlayer)
        {
            var pos = sceneCamera.transform.position;
            // Lerping with 3 * deltaTime closes about 3 percent of the gap at 100 fps, which gives
            // a smooth trailing follow.
            pos.x = Mathf.Lerp(pos.x, followPlayer.transform.position.x, 3 * Time.deltaTime);
            pos.y = Mathf.Lerp(pos.y, followPlayer.transform.position.y, 3 * Time.deltaTime);
            var playerDistance = pos - followPlayer.transform.position;
            playerDistance.z = 0;
            // Clamps the lag: with maxDistance 4 and a 5 unit offset, the camera is pulled back to
            // exactly 4 units from the player along the same direction.
            if (playerDistance.magnitude >= maxDistance)
            {
                pos = followPlayer.transform.position + playerDistance.normalized * maxDistance;
            }
            // Restores z, since the clamp above is built from the player's position and would
            // carry its z over.
            pos.z = sceneCamera.transform.position.z;
            sceneCamera.transform.position = pos;
        }
    }
}

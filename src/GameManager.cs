using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;


// This GameManager class is just intended to be a default, with a functioning Singleton instance
// for you to add code to. Games will probably be more structured than this, for example multiple
// controllers for different aspects of the game, or perhaps a game manager with several managers
// linked to it e.g. UIManager, MusicManager,AdsManager.
public class GameManager : MonoBehaviour
{
    // Do not access this value directly - access via the inst property.
    private static GameManager Instance = null;
    [HideInInspector]
    public string nextScene;

    [Header("DEBUG")]
    public int framerate;
    public RenderTexture render;
    public float gravity;

    /// <summary>
    /// Lazy singleton: finds a GameManager in the scene, or creates one on a new object, so it
    /// never returns null.
    /// </summary>
    public static GameManager inst
    {
        get
        {
            // If there's no game manager instance then we'll create one.
            if (Instance == null)
            {
                Instance = FindObjectOfType<GameManager>();
                if (Instance == null)
                {
                    GameObject controllerObj = new GameObject();
                    // Make it the first object
                    controllerObj.transform.SetSiblingIndex(0);
                    Instance = controllerObj.AddComponent<GameManager>();
                }
            }
            return Instance;
        }
    }

    /// <summary>
    /// A second GameManager removes only its component, leaving its GameObject in place.
    /// </summary>
    void Awake()
    {
        // This scheme is compatible with prefabs too.
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(this);
    }

    // Apply the frame rate and quit on Escape
    void Update()
    {
        // Re-applies framerate every frame so changes made in the inspector take effect right
        // away.
        Application.targetFrameRate = framerate;
        if (Input.GetKey(KeyCode.Escape))
        {
            Quit();
        }
    }

    public void LevelComplete()
    {
        SceneManager.LoadScene(nextScene);
    }

    public void LevelFail()
    {
        Restart();
    }

    public void Quit()
    {
        // Unhides and unlocks the cursor before quitting; Application.Quit does nothing inside the
        // editor.
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        Application.Quit();
    }

    public void Restart()
    {
        // Reloads the active scene by name, which resets every object in the level.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}

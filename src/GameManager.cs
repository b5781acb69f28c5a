using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The one GameManager, kept across scenes. It holds the board, the level loader and the store, and
/// sets up each Stage load for the chosen level.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance = null;

    // True while no board takes input: set-up, tips, panels and end of level.
    public bool doingSetup;
    // True when the Stage load follows neither setLevel nor nextLevel.
    public bool fromRestart;

    private BoardManager boardScript;
    private LevelLoader levelLoader;
    private IAPManager iapManager;
    private int level = 1;
    private bool levelChosen;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        boardScript = GetComponent<BoardManager>();
        levelLoader = new LevelLoader();
        iapManager = new IAPManager();
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// No board takes input until a stage's set-up ends; a Stage load sets up the chosen level.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        doingSetup = true;
        if (scene.name == "Stage")
        {
            fromRestart = !levelChosen;
            levelChosen = false;
            boardScript.SetupScene(level);
        }
    }

    public void setLevel(int level)
    {
        this.level = level;
        levelChosen = true;
    }

    /// <summary>
    /// The next level of the abyss; after its last level, the level selection.
    /// </summary>
    public void nextLevel()
    {
        if (level < levelLoader.getLevelCount())
        {
            setLevel(level + 1);
            openScene("Stage");
        }
        else
        {
            openScene("LevelSelection");
        }
    }

    public void openAbyssSelection()
    {
        openScene("AbyssSelection");
    }

    private void openScene(string scene)
    {
        StartCoroutine(GameObject.Find("TransitionRoot").GetComponent<SceneControl>().fadingSceneExchange(scene));
    }

    /// <summary>
    /// Called by the stage intro's end: the player falls in, or after a restart stands ready at once.
    /// </summary>
    public void playPlayerFallAnimation()
    {
        if (fromRestart)
        {
            finishBoardSetUp();
        }
        else
        {
            boardScript.getPlayerInstance().GetComponent<Animator>().Play("fall-start-stage");
            boardScript.playFalling();
        }
    }

    public void finishBoardSetUp()
    {
        doingSetup = false;
    }

    public BoardManager getBoardManager()
    {
        return boardScript;
    }

    public LevelLoader getLevelLoader()
    {
        return levelLoader;
    }

    public IAPManager GetIAPManager()
    {
        return iapManager;
    }
}

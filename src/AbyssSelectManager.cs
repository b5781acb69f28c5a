/*
 * Builds the abyss menu. Awake sets the frame rate and creates a GameManager from its prefab when
 * none exists. Start then adds one named button per abyss from the level loader. A click stores
 * that abyss as the selected context and has SceneControl fade to LevelSelection.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The abyss selection: a button for each abyss, which selects it and opens its level selection.
/// </summary>
public class AbyssSelectManager : MonoBehaviour
{
    public GameObject abyssItem;
    public RectTransform grid;
    public GameObject gameManager;

    private void Awake()
    {
        Application.targetFrameRate = Constants.FPS_ANIMATION;
        // Creating the manager in Awake comes before Start reads GameManager.instance.
        if (GameManager.instance == null)
        {
            Instantiate(gameManager);
        }
    }

    private void Start()
    {
        foreach (string abyss in GameManager.instance.getLevelLoader().getAllAbysses())
        {
            var newItem = Instantiate(abyssItem);
            newItem.name = abyss;
            newItem.GetComponentInChildren<Text>().text = abyss;
            // Passing false to SetParent keeps the item's own layout rather than its world
            // position under the grid.
            newItem.transform.SetParent(grid.transform, false);
            // Each iteration has its own abyss variable, so every listener selects the abyss of
            // its own button.
            newItem.GetComponent<Button>().onClick.AddListener(() =>
            {
                selectAbyss(abyss);
            });
        }
        DragThresholdUtil.fixDragThreshold();
    }

    void selectAbyss(string abyss)
    {
        GameManager.instance.getLevelLoader().setSelectedContext(abyss);
        StartCoroutine(GameObject.Find("TransitionRoot").GetComponent<SceneControl>().fadingSceneExchange("LevelSelection"));
    }
}

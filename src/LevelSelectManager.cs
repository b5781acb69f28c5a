using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Builds the level list for the selected depth, shows the banner ad and routes level taps through
/// the heart check.
/// </summary>
public class LevelSelectManager : MonoBehaviour
{
    public GameObject levelItem;
    public RectTransform grid;
    public GameObject gameManager;
    public ScrollRect scrollRect;
    public GameObject levelExtraItemBottomPrefab;
    /// <summary>
    /// Horizontal offsets indexed by level number modulo 4, so the buttons zigzag: level 1 at -200,
    /// 2 at 0, 3 at 200, 4 at 0.
    /// </summary>
    private int[] levelPositon = {0, -200, 0, 200};
    private int maxLevel;
    private RectTransform currentLevelObj;
    private Sprite[] gameUISprites;
    private NoHeartsDialogScript noHeartsDialog;

    private BannerView bannerView;
    private void Awake() {
        // We force that monobehaviour.Update is called x times per second, whether the screen is refreshed or not.
        Application.targetFrameRate = Constants.FPS_ANIMATION;
        // Only one GameManager may exist; this scene creates one only when opened without it.
        if (GameManager.instance == null){
            Instantiate(gameManager);
        }
    }
    
    private void setLanguage(){
        // Setting UI controlled by script texts on language
        var title = GameObject.Find("Title");
        title.GetComponent<Text>().text = I18n.Fields[Constants.levelselection_choose_depth];
        if (DataPersistence.getLanguage() == Constants.PT_LANGUAGE){
            title.GetComponent<Text>().fontSize = 20;
        }
        
        // Looked up by path because the panel may be inactive, and GameObject.Find skips inactive
        // objects.
        var noHeartsDialog = GameObject.Find("Canvas").transform.Find("NoHeartDialogPanel").Find("Dialog");
        noHeartsDialog.Find("DialogText").GetComponent<Text>().text = I18n.Fields[Constants.no_heart_dialog_text];
        noHeartsDialog.Find("ButtonYes").Find("TextYes").GetComponent<Text>().text = I18n.Fields[Constants.yes];
        noHeartsDialog.Find("ButtonNo").Find("TextNo").GetComponent<Text>().text = I18n.Fields[Constants.no];
        
        GameObject.Find("Canvas").transform.Find("NoConnectionPanel").Find("Text").
            GetComponent<Text>().text = I18n.Fields[Constants.no_connection];
    }
    
    private IEnumerator Start()
    {
        InitScene();
        DragThresholdUtil.fixDragThreshold();
        yield return null;
    }

    
    private void InitScene(){
        setLanguage();
        RequestBanner();
        // Listeners are added here, not in the editor, so they can reach the GameManager created
        // in Awake.
        GameObject.Find("ButtonBack").GetComponent<Button>().onClick.AddListener(()=>
        {
            GameManager.instance.openAbyssSelection();
        });

        // Must be set before loadLevels, since level buttons pass it to the no-hearts dialog.
        loadingObject = GameObject.Find("Canvas").transform.Find("LoadingPanel").gameObject;
        if (DataPersistence.saveToLocal){
            GameObject.Find("LeaderboardButton").SetActive(false);
        }
        else{
            GameObject.Find("LeaderboardButton").GetComponent<Button>().onClick.AddListener(()=>
            {
                GooglePlayServicesManager.showLeaderboard(GameManager.instance.getLevelLoader().getSelectedContext());
            });
        }
        // Must be assigned before any level button can be tapped, or levelSelectListener has no
        // dialog to show.
        noHeartsDialog = GameObject.Find("Canvas").transform.Find("NoHeartDialogPanel").transform.gameObject.GetComponent<NoHeartsDialogScript>();
        if (gameUISprites == null){
            gameUISprites = ResourceLoader.loadStageUISprites();
        }
        loadLevels();
    }

    void Update() {
        if (Input.GetKeyDown("escape")){
            GameManager.instance.openAbyssSelection();
        }
    }

    /// <summary>
    /// Rebuilds every level item from saved data; earlier items are destroyed first so a reload
    /// never duplicates rows.
    /// </summary>
    private void loadLevels(){
        // Wipe out any starting items
        destroyAllItens();

        // Max level unlocked for a certain abyss
        maxLevel = DataPersistence.getMaxLevel(GameManager.instance.getLevelLoader().getSelectedContext());
        // Level count on a certain abyss
        var levelCount = GameManager.instance.getLevelLoader().getLevelCount();
        // Clamps the saved unlock to the levels that exist, so maxLevel never points past the
        // list.
        if (levelCount < maxLevel){
            maxLevel = levelCount;
        }
        var totalStarCount = 0;
        
        // Each abyss begins with two colors.
        // Each color is transformed in a ColorCalc object, which has the steps to go
        // from that color to the second one (in this color step object).
        var beginColor = GameManager.instance.getLevelLoader().getAbyssColor()[0];
        var endColor = GameManager.instance.getLevelLoader().getAbyssColor()[1];
        // Steps the colour from the first abyss colour towards the second over levelCount items.
        var colorCalc = new ColorCalc(beginColor, endColor, levelCount);
        
        // Holds the previous item's colour until the next getColor call, so each upper detail
        // matches the item above it.
        var startColor = new Color();
        var endScreenColor = new Color();

        var currentMaxLevelCompleation = 0;
        // Iterate over all levels of current abyss.
        for (int i = 1; i <= levelCount; i++){
            // Get the level from the LevelLoader object.
            var level = GameManager.instance.getLevelLoader().getLevel(i-1);
            
            // Instantiate a level item from levelItem, a prefab, and get their content objects.
            var newItem = Instantiate(levelItem);
            // Child order of the prefab matters: index 1 is the level button.
            var levelButton = newItem.transform.GetChild(1).gameObject;
            var upperDetailImage = newItem.transform.Find("UpperDetail").GetComponent<Image>();
            
            // First element of the list has no upper detail!
            if (i == 1){
                upperDetailImage.gameObject.SetActive(false);
            }
            else{
                upperDetailImage.color = startColor;
            }

            // When we're in a relevant level to be colored gray when the abyss is completed
            if (i == levelCount - 3){
                endScreenColor = startColor;
            }
            
            startColor = colorCalc.getColor();
            
            newItem.GetComponent<Image>().color = startColor;

            // Shift the level button horizontally following the position pattern
            levelButton.GetComponent<RectTransform>().anchoredPosition =
                new Vector3(levelPositon[(i % levelPositon.Length)],0, 0);
            
            // Picks one of four stone sprites, cycling with the level number (sprites 23 to 26).
            newItem.transform.Find("LevelSelectButton").GetComponent<Image>().sprite = gameUISprites[23 + (i % 4)];

            // Two-digit label, so level 7 shows as "07"; the same string is parsed back into the
            // level number on tap.
            var levelNumber = i.ToString("D2");

            levelButton.GetComponentInChildren<Text>().text = levelNumber;
            
            // Saved score in level
            level.savedScore = DataPersistence.getLevelPoints(GameManager.instance.getLevelLoader().getSelectedContext(), i);

            // A level counts as completed only with a positive saved score; completion is taken
            // from the last such level, not a count.
            if (level.savedScore > 0){
                currentMaxLevelCompleation = i;
                var stars = level.getStars();
                if (stars >= 1){
                    levelButton.transform.Find("star1").GetComponent<Image>().sprite = gameUISprites[13];   
                }
                if (stars >= 2){
                    levelButton.transform.Find("star2").GetComponent<Image>().sprite = gameUISprites[13];   
                }
                if (stars == 3){
                    levelButton.transform.Find("star3").GetComponent<Image>().sprite = gameUISprites[13];   
                }

                totalStarCount += stars;
            }
            
            // worldPositionStays false keeps the prefab's layout values under the grid.
            newItem.transform.SetParent(grid.transform, false);

            if (i == maxLevel){
                currentLevelObj = levelButton.GetComponent<RectTransform>();
            }

            // Add an onclick listener to the level button.
            if (i <= maxLevel){
                // The lambda captures levelNumber, declared inside the loop, so each button keeps
                // its own value.
                levelButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // Pass in the level number to the level select listener.
                    levelSelectListener(levelNumber);   
                });
            }
            else{
                var button = levelButton.GetComponent<Button>();
                button.interactable = false;
                // Gray out the number and hide the stars
                button.transform.GetComponentInChildren<Text>().color = Color.grey;
                // Children 1 to 3 of the button are the stars, hidden on locked levels.
                button.transform.GetChild(1).gameObject.SetActive(false);
                button.transform.GetChild(2).gameObject.SetActive(false);
                button.transform.GetChild(3).gameObject.SetActive(false);
            }
        }

        // Closing item after the last level, tinted with the last level's colour.
        var lastLevelItem = Instantiate(levelExtraItemBottomPrefab);
        lastLevelItem.GetComponent<Image>().color = startColor;
        lastLevelItem.transform.SetParent(grid.transform, false);
        
        // Percentage of the last completed level, truncated: level 7 of 20 gives 35.
        setTopPanelData(endScreenColor, (int) ((currentMaxLevelCompleation / (double) levelCount) * 100));
        GameObject.Find("StarNumber").GetComponent<Text>().text = totalStarCount + "/" + (levelCount * 3);
    }
    
    // Level item's listener: Stone button
    void levelSelectListener(string level)
    {
        // Starting a level needs at least one heart; with none, the rewarded-video dialog opens
        // instead.
        var value = DataPersistence.getHeartNumber();
        
        if (value > 0){
            GameManager.instance.setLevel(Int32.Parse(level));
            StartCoroutine(GameObject.Find("TransitionRoot").GetComponent<SceneControl>().fadingSceneExchange("Stage"));
        }
        else{
            noHeartsDialog.showDialog(loadingObject);
        }
    }

    /// <summary>
    /// Removes every object tagged LevelSelect.
    /// </summary>
    private void destroyAllItens(){
        GameObject[] allObjects = GameObject.FindGameObjectsWithTag("LevelSelect");
        foreach (var root in allObjects){
            GameObject.Destroy(root);
        }
    }

    private void setTopPanelData(Color abyssLineColor, int completion){
        GameObject.Find("AbyssName").GetComponent<Text>().text = string.Format(I18n.Fields[Constants.levelselection_abyss_name], GameManager.instance.getLevelLoader().getSelectedContext());
        GameObject.Find("AbyssCompletion").GetComponent<Text>().text = string.Format(I18n.Fields[Constants.levelselection_abyss_completion], completion);
        GameObject.Find("AbyssLine").GetComponent<Image>().color = abyssLineColor;
    }

    // Loading Prefab
    private GameObject loadingObject;
    private void RequestBanner()
    {
        if (DataPersistence.showAds()){
            bannerView = new BannerView(Constants.LEVEL_SELECTION_ID, AdSize.SmartBanner, AdPosition.Bottom);

            // Create an ad request.
            AdRequest request = AdUtils.buildAdRequest();

            // Load the banner with the request.
            bannerView.LoadAd(request);
            bannerView.Show();
        }
    }
    
    private void OnDestroy()
    {
        // Only a banner created in RequestBanner is destroyed, so the native ad view is released
        // with the scene.
        if (DataPersistence.showAds() && bannerView != null){
            bannerView.Destroy();
        }
    }
}

/*
 * Runs the title screen. The saved language is applied to I18n before Start; setLanguage then
 * fills button and panel texts from I18n and chooses the language button sprites by index. Start
 * wires the buttons: the music credits panel, the two language switches, start game, and
 * achievements after a Google Play Games sign-in. Starting the game picks local or non-local
 * saving depending on whether Google Play Games is installed, and shows an error dialog the first
 * time it is missing. It then loads the AbyssSelection scene in the background behind a loading
 * animation, and the escape key quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

public class StartScreenManager : MonoBehaviour
{


    GameObject loading;

    /// <summary>
    /// Loaded in Start and indexed by fixed positions in setLanguage, so setLanguage must not run
    /// before it is loaded.
    /// </summary>
    Sprite[] stonoPuzzleUISprites;

    void Awake()
    {
        // Awake runs before Start, so I18n already holds the saved language when setLanguage first
        // reads it.
        I18n.SetLanguage(DataPersistence.getLanguage());
    }

    /// <summary>
    /// Every object is looked up by name on each call; GameObject.Find only finds active objects,
    /// so hidden panels are reached through Canvas and transform.Find.
    /// </summary>
    void setLanguage()
    {
        GameObject.Find("StartGameButton").GetComponentInChildren<Text>().text = I18n.Fields[Constants.startscreen_start];
        GameObject.Find("AchievementsButton").GetComponentInChildren<Text>().text = I18n.Fields[Constants.startscreen_achievements];
        GameObject.Find("MusicCreditsButton").GetComponentInChildren<Text>().text = I18n.Fields[Constants.startscreen_music_credits];
        GameObject.Find("LanguageText").GetComponent<Text>().text = I18n.Fields[Constants.startscreen_language];

        GameObject.Find("Canvas").transform.Find("MusicCreditsPanel").transform.Find("Text")
            .GetComponent<Text>().text = I18n.Fields[Constants.startscreen_music_credits_list];

        GameObject.Find("Canvas").transform.Find("ErrorDialogPanel").transform.Find("Dialog").transform.Find("DialogText")
            .GetComponent<Text>().text = I18n.Fields[Constants.startscreen_achievements_error];

        GameObject.Find("Canvas").transform.Find("Loading").transform.Find("LoadingPanel").transform.Find("Text")
            .GetComponent<Text>().text = I18n.Fields[Constants.startscreen_loading];

        // The sprite pair for the two language buttons depends on the saved language.
        if (DataPersistence.getLanguage() == Constants.EN_LANGUAGE)
        {
            GameObject.Find("EnglishButton").GetComponent<Image>().sprite = stonoPuzzleUISprites[41];
            GameObject.Find("PortugueseButton").GetComponent<Image>().sprite = stonoPuzzleUISprites[38];
        }
        else
        {
            GameObject.Find("EnglishButton").GetComponent<Image>().sprite = stonoPuzzleUISprites[39];
            GameObject.Find("PortugueseButton").GetComponent<Image>().sprite = stonoPuzzleUISprites[40];
        }
    }


    void Start()
    {

        DragThresholdUtil.fixDragThreshold();

        // The null check keeps an array that is already loaded.
        if (stonoPuzzleUISprites == null)
        {
            stonoPuzzleUISprites = ResourceLoader.loadStonoPuzzleUISprites();
        }

        setLanguage();

        GameObject.Find("MusicCreditsButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            GameObject.Find("Canvas").transform.Find("MusicCreditsPanel").gameObject.SetActive(true);
        });

        GameObject.Find("EnglishButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            englishAction();
        });

        GameObject.Find("PortugueseButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            portuguesAction();
        });

        GameObject.Find("StartGameButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            checkGooglePlayAndStart();
        });

        GameObject.Find("AchievementsButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The achievements UI opens only after authentication succeeds; a failed sign-in does
            // nothing.
            GPG_CloudSaveSystem.Instance.autheticateUser(() => // action sucess
            {
                showAchievementsUI();
            }, () => // action fail
            {
                nope();
            });
        });




    }

    private void englishAction()
    {
        // Nothing happens if English is already active; otherwise the choice is saved, loaded into
        // I18n and every text is refreshed.
        if (DataPersistence.getLanguage() != Constants.EN_LANGUAGE)
        {
            DataPersistence.setLanguage(Constants.EN_LANGUAGE);
            I18n.SetLanguage(Constants.EN_LANGUAGE);
            setLanguage();
        }
    }

    private void portuguesAction()
    {
        if (DataPersistence.getLanguage() != Constants.PT_LANGUAGE)
        {
            DataPersistence.setLanguage(Constants.PT_LANGUAGE);
            I18n.SetLanguage(Constants.PT_LANGUAGE);
            setLanguage();
        }

    }

    private void nope()
    {
    }

    /// <summary>
    /// With Google Play Games installed, local saving is turned off and the scene opens at once.
    /// Without it, saving goes local. The first time, a dialog is shown whose callback opens the
    /// scene; the shown flag is saved before the dialog appears, so later attempts skip it.
    /// </summary>
    private void checkGooglePlayAndStart()
    {

        if (GooglePlayGamesUtils.isGooglePlayGamesInstalled())
        {
            DataPersistence.saveToLocal = false;
            StartCoroutine(openScene());
        }
        else
        {
            DataPersistence.saveToLocal = true;
            if (DataPersistence.alreadyShowedNoGooglePlay())
            {
                StartCoroutine(openScene());

            }
            else
            {
                DataPersistence.saveAlreadyShowedNoGooglePlay();
                GameObject.Find("Canvas").transform.Find("ErrorDialogPanel").GetComponent<ErrorDialogScript>().setActionCallback(() =>
                {
                    StartCoroutine(openScene());
                });
                GameObject.Find("Canvas").transform.Find("ErrorDialogPanel").gameObject.SetActive(true);
            }
        }

    }

    private void Update()
    {
        // On Android the back button reports as escape.
        if (Input.GetKeyDown("escape"))
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Closes the panel that the credits button listener in Start opens.
    /// </summary>
    public void hideMusicCredits()
    {
        GameObject.Find("Canvas").transform.Find("MusicCreditsPanel").gameObject.SetActive(false);
    }

    /// <summary>
    /// With allowSceneActivation off, Unity holds the load at 0.9 progress; the loop then allows
    /// activation and keeps yielding until isDone, so the loading animation runs while the scene
    /// loads.
    /// </summary>
    private IEnumerator openScene()
    {
        loading = GameObject.Find("Canvas").transform.Find("Loading").gameObject;
        loading.SetActive(true);
        loading.GetComponentInChildren<Animation>().Play();
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("AbyssSelection");
        asyncLoad.allowSceneActivation = false;
        while (!asyncLoad.isDone)
        {
            if (asyncLoad.progress >= 0.9f)
            {
                asyncLoad.allowSceneActivation = true;
            }
            yield return null;
        }

    }

    /// <summary>
    /// The platform achievements screen needs Google Play Games; without it, the same error dialog
    /// used at start is shown.
    /// </summary>
    private void showAchievementsUI()
    {
        if (GooglePlayGamesUtils.isGooglePlayGamesInstalled())
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            GameObject.Find("Canvas").transform.Find("ErrorDialogPanel").gameObject.SetActive(true);
        }


    }



}

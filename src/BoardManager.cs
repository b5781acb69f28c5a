/*
 * Builds and runs one puzzle stage. SetupScene loads the selected level, clones its tile matrix
 * and creates blocks, slots, walls, mud, holes and highlights; most are kept in lists that the
 * collision checks scan later. kickBlock finds the block next to the kick point and slides it one
 * tile at a time with getBlockDestination, then updates the matrix, counters, score and tip state.
 * Pause, tips, the end panel, sounds and ads all share GameManager.instance.doingSetup, which
 * blocks pause and tip input while it is set. SetupScene must run before any kick or end check,
 * because it creates the lists and the matrix.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class BoardManager : MonoBehaviour
{
	public GameObject blockPrefab;
	public GameObject slotPrefab;
	public GameObject wallPrefab;
	public GameObject highlightPrefab;
	public GameObject mudFloorPrefab;
	public GameObject holePrefab;
	public GameObject rgbIndicatorPrefab;
	public GameObject player;

	/// <summary>
	/// The player created by initPlayer. Tip moves, ad failures and the end-of-stage fall animation
	/// all act on it.
	/// </summary>
	GameObject playerInstance;
	/// <summary>
	/// Block scripts for every BLOCK tile. Collision and slot checks compare against their live
	/// transform positions, not the matrix. removeBlock drops entries.
	/// </summary>
	ArrayList blocks;
	ArrayList slots;
	ArrayList walls;
	ArrayList muds;
	ArrayList holes;
	/// <summary>
	/// kicks counts kicks that moved a block. moves is raised by increaseMoves. score resets to
	/// 1000 at each setup and is clamped at zero.
	/// </summary>
	int kicks;
	int moves;
	int score;
	/// <summary>
	/// True while the pause panel is opening or open. It is worked out from the panel's active
	/// state in togglePauseMenu.
	/// </summary>
	bool pauseState;

	public Text depthText;
	public Text kicksText;
	public Text movesText;
	public Text scoreText;
	public Text loadingText;

	Level currentLevel;
	/// <summary>
	/// A clone of the level's matrix, indexed [row, column]. updateBlockPosition keeps its BLOCK
	/// cells in step with kicks.
	/// </summary>
	int[,] tiles;
	Sprite[] sprites;
	Sprite[] gameUISprites;
	Sprite[] stonoPuzzleUISprites;
	AudioSource[] audioSources;
	Animation pauseAnimator;
	/// <summary>
	/// Row index into currentLevel.kickPositions for the next tip. It only grows, through
	/// increaseMoveTip.
	/// </summary>
	int tipMove;
	/// <summary>
	/// True from showLoading until the tip's kick lands or the ad fails. While set, moves and score
	/// use TIP_MOVE_SCORE instead of the normal amounts.
	/// </summary>
	bool isTipMove;
	/// <summary>
	/// Whether the tip button may still be offered in this stage. It is cleared by the player's own
	/// first kick or by running out of tips.
	/// </summary>
	bool showTip;
	GameObject loadingObject;
	NoHeartsDialogScript noHeartsDialog;
	/// <summary>
	/// Set by togglePauseMenu and cleared only by the two animation-end callbacks, so escape is
	/// ignored while a pause animation plays.
	/// </summary>
	bool pauseProcess;
	BannerView bannerView;
	InterstitialAd interstitial;
	/// <summary>
	/// RequestBanner creates a banner only while this is false; otherwise it shows the existing
	/// one.
	/// </summary>
	bool bannerWasCreated;
	bool adWactched;
	InitTileMap tileMapStyle;
	bool isTipReward;
	ToastMessage toastMessage;

	/// <summary>
	/// Ad event handlers are attached only when ads are shown, and OnDestroy detaches them under
	/// the same test. Otherwise interstitial stays null and useTip calls performTipMove directly.
	/// </summary>
	void Start() {
		audioSources = GetComponents<AudioSource>();
		if (DataPersistence.showAds())
		{
			interstitial = new InterstitialAd(Constants.INSTERSTITIAL_ID); 
			interstitial.OnAdClosed += HandleOnAdClosed;
			interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
			interstitial.OnAdLoaded += HandleInterstitialLoaded;
		}
		toastMessage = GetComponent<ToastMessage>();
	}

	/// <summary>
	/// The interstitial is shown as soon as it loads. Closing it then schedules the tip move
	/// through HandleOnAdClosed.
	/// </summary>
	public void HandleInterstitialLoaded(object sender, EventArgs args)
	{ 
		interstitial.Show();
	}

	/// <summary>
	/// Undoes showLoading so the player can act again: it clears doingSetup and the player's moving
	/// flag, hides the loading panel and brings the tip button back. tipMove is unchanged, so the
	/// next press retries the same tip.
	/// </summary>
	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{ 
		GameManager.instance.doingSetup = false;
		playerInstance.GetComponent<Player>().moving = false;
		loadingObject.GetComponent<Animation>().Stop();
		loadingObject.SetActive(false);
		isTipMove = false;
		GameObject.Find("Canvas").transform.Find("TipButton").gameObject.SetActive(true);
		toastMessage.showToastOnUiThread(I18n.Fields[Constants.ad_loading_error]);
	}

	/// <summary>
	/// The first call creates the banner, loads it and hides it. Later calls only show it, so the
	/// banner stays hidden after setup until the pause menu or end panel asks again.
	/// </summary>
	private void RequestBanner()
	{
		if (DataPersistence.showAds())
		{
			if (!bannerWasCreated)
			{
				bannerView = new BannerView(Constants.STAGE_BANNER_ID, AdSize.SmartBanner, AdPosition.Bottom);
				AdRequest request = AdUtils.buildAdRequest();
				bannerView.LoadAd(request);
				bannerView.Hide();
				bannerWasCreated = true;
			}
			else 
			{
				bannerView.Show();
			}
		}
	}

	public void HandleOnAdClosed(object sender, EventArgs args)
	{
        // The tip move starts half a second after the ad closes.
        Invoke("performTipMove", 0.5f);
	}

    private void RequestInterstitial()
    {
		AdRequest request = AdUtils.buildAdRequest();
		interstitial.LoadAd(request);
    }

	/// <summary>
	/// The kickPositions row supplies column 1 as x and column 0 as y. isTipMove stays true, so
	/// kickBlock and the score methods treat the resulting kick as a tip.
	/// </summary>
	private void performTipMove(){
		loadingText.text = I18n.Fields[Constants.using_tip];
        GameManager.instance.doingSetup = false;
		playerInstance.GetComponent<Player>().pointAndClickMove(new Vector2(currentLevel.kickPositions[tipMove, 1] , currentLevel.kickPositions[tipMove, 0]), true);
	}

    void Update(){
        // Escape toggles pause only when no pause animation is running and no setup, dialog, tip
        // or end panel has set doingSetup.
        if (Input.GetKeyDown("escape") && !pauseProcess && !GameManager.instance.doingSetup) {
			togglePauseMenu();
		}
	}

    /// <summary>
    /// Lines three outer edges with indicators: the top row and the left and right columns. Corners
    /// are skipped because both loops run from 1 to length minus 2; with 8 columns, top indicators
    /// sit at columns 1 to 6. These are the same edges checkEndGameRGBGameMode tests.
    /// </summary>
    void initRGBindicators()
    {
		GameObject.Find("Canvas").transform.Find("CycleIndicator").gameObject.SetActive(true);
		GameObject.Find("Canvas").transform.Find("CycleIndicator").GetComponent<Animation>().Play("cycle-indicator-animation");
        

        // The sprite array is loaded once and reused on later setups.
        if (sprites == null)
        {
            sprites = ResourceLoader.loadAbyssSprites();
        }

		for (int i = 1; i < tiles.GetLength(1) - 1; i++)
		{
			// Top-row indicators take sprites[2]. The -0.025 offset matches the one slots use, so
			// they sit on row 0.
			GameObject newIndicator = (GameObject)Instantiate(rgbIndicatorPrefab, new Vector3(Constants.MIN_POS_X+i, Constants.MIN_POS_Y - 0.025f, 0), Quaternion.identity);
            newIndicator.GetComponent<SpriteRenderer>().sprite = sprites[2];
		}
		for (int i = 1; i < tiles.GetLength(0) - 1; i++)
		{
			GameObject newIndicator = (GameObject)Instantiate(rgbIndicatorPrefab, new Vector3(Constants.MIN_POS_X, Constants.MIN_POS_Y - i - 0.025f, 0), Quaternion.identity);
            GameObject newIndicator2 = (GameObject)Instantiate(rgbIndicatorPrefab, new Vector3(Constants.MIN_POS_X + (tiles.GetLength(1) - 1), Constants.MIN_POS_Y - i - 0.025f, 0), Quaternion.identity);

            // Only the right-column indicator gets a sprite set here (sprites[0]); the left one
            // keeps the prefab's sprite.
            newIndicator2.GetComponent<SpriteRenderer>().sprite = sprites[0];
		}
	}

	/// <summary>
	/// The player is parented to the "Character" object with worldPositionStays false, so these
	/// coordinates are local to that parent.
	/// </summary>
	void initPlayer()
    {
		GameObject boardHolder = GameObject.Find("Character");
		float startPosY;
		// A restart starts the player on the top row; any other entry starts it at a fixed height
		// of 7.
		if (GameManager.instance.fromRestart){
			startPosY = Constants.MIN_POS_Y + 0.125f;
		}else{
			startPosY = 7f;
		}
		float startPosX;
		// In RGB mode the start is one column further right, past the left edge column that the
		// RGB end check uses.
		if (currentLevel.gameMode == Constants.GAME_MODE_RGB){
			startPosX = Constants.MIN_POS_X+1.1f;
		}else{
			startPosX = Constants.MIN_POS_X+0.1f;
		}
        playerInstance = (GameObject)Instantiate(player, new Vector3(startPosX, startPosY, 0), Quaternion.identity);
        playerInstance.transform.SetParent(boardHolder.transform, false);
    }

	/// <summary>
	/// Fills the stage texts from I18n.Fields. Each named child must exist, since Transform.Find
	/// returns null for a missing child and the next call would then throw.
	/// </summary>
	private void setLanguage()
	{
		GameObject.Find("Canvas").transform.Find("TipButton").GetComponentInChildren<Text>().text = I18n.Fields[Constants.stage_tip_move];

		Transform pauseMenu = GameObject.Find("Canvas").transform.Find("PauseMenuPanel");
		pauseMenu.Find("PauseMenuTitle").GetComponent<Text>().text = I18n.Fields[Constants.stage_menu_title];
		pauseMenu.Find("ResumeButton").GetComponentInChildren<Text>().text = I18n.Fields[Constants.stage_menu_resume];
		pauseMenu.Find("RestartButton").GetComponentInChildren<Text>().text = I18n.Fields[Constants.stage_menu_restart];
		pauseMenu.Find("QuitButton").GetComponentInChildren<Text>().text = I18n.Fields[Constants.stage_menu_quit];
		pauseMenu.Find("MusicButton").GetComponentInChildren<Text>().text = I18n.Fields[Constants.stage_menu_music];
		pauseMenu.Find("SFXButton").GetComponentInChildren<Text>().text = I18n.Fields[Constants.stage_menu_sfx];

		GameObject.Find("Canvas").transform.Find("ControlsPanel").Find("TouchToCloseText").GetComponent<Text>().text = I18n.Fields[Constants.touch_to_close];

		GameObject endPanel = GameObject.Find("Canvas").transform.Find("CompleteStagePanel").gameObject;
		endPanel.transform.Find("PauseMenuTitle").GetComponent<Text>().text = I18n.Fields[Constants.stage_end_title];
		endPanel.transform.Find("NextButton").GetComponentInChildren<Text>().text = I18n.Fields[Constants.stage_next_depth];
		endPanel.transform.Find("RestartButton").GetComponentInChildren<Text>().text = I18n.Fields[Constants.stage_menu_restart];
		endPanel.transform.Find("QuitButton").GetComponentInChildren<Text>().text = I18n.Fields[Constants.stage_menu_quit];
		endPanel.transform.Find("NoAdsButton").GetComponentInChildren<Text>().text = I18n.Fields[Constants.remove_ads];

		Transform noHeartsDialogPanel = GameObject.Find("Canvas").transform.Find("NoHeartDialogPanel").Find("Dialog");
		noHeartsDialogPanel.Find("DialogText").GetComponent<Text>().text = I18n.Fields[Constants.no_heart_dialog_text];
		noHeartsDialogPanel.Find("ButtonYes").Find("TextYes").GetComponent<Text>().text = I18n.Fields[Constants.yes];
		noHeartsDialogPanel.Find("ButtonNo").Find("TextNo").GetComponent<Text>().text = I18n.Fields[Constants.no];

		GameObject.Find("Canvas").transform.Find("NoConnectionPanel").Find("Text").GetComponent<UnityEngine.UI.Text>().text = I18n.Fields[Constants.no_connection];
	}

	/// <summary>
	/// level is 1-based and the loader is 0-based. The steps run in order: texts, banner reset and
	/// menu listeners come first, the matrix is cloned before indicators and tilemaps read its
	/// size, and counters are reset last.
	/// </summary>
	public void SetupScene(int level)
	{
        Application.targetFrameRate = Constants.FPS_IDLE;
		setLanguage();
		// The previous scene's banner is destroyed and the state reset, so this scene creates its
		// own banner on the first request.
		if (bannerWasCreated)
		{
			bannerView.Destroy();
		}
		bannerWasCreated = false;
		isTipReward = false;
		bannerView = null;
		RequestBanner();
		initPauseMenu();
		initActionMenu();
		loadingObject = GameObject.Find("Canvas").transform.Find("LoadingPanel").gameObject;
		noHeartsDialog = GameObject.Find("Canvas").transform.Find("NoHeartDialogPanel").gameObject.GetComponent<NoHeartsDialogScript>();

		loadingText = loadingObject.transform.Find("LoadingText").GetComponent<Text>();
		// The remove-ads button is hidden when ads are off or saveToLocal is set; otherwise
		// clicking it starts a purchase through the IAP manager.
		if (!DataPersistence.showAds() || DataPersistence.saveToLocal)
		{
			GameObject.Find("Canvas").transform.Find("CompleteStagePanel").Find("NoAdsButton").gameObject.SetActive(false);
		}
		else
		{
			GameObject.Find("Canvas").transform.Find("CompleteStagePanel").Find("NoAdsButton").GetComponent<Button>().onClick.AddListener(() =>{
				GameManager.instance.GetIAPManager().purchase();
			});
		}
		currentLevel = GameManager.instance.getLevelLoader().getLevel(level-1);
		currentLevel.number = level;
		// On a first visit the tip button is hidden and the level is saved as last played. On
		// later visits the tip stays available until the player kicks on their own.
		if (DataPersistence.getAlreadyPlayed(GameManager.instance.getLevelLoader().getSelectedContext(), level)){
			showTip = true;
		}else{
			hideTipButton();
			showTip = false;
			DataPersistence.saveLastPlayed(GameManager.instance.getLevelLoader().getSelectedContext(), level);
		}

		isTipMove = false;
		tipMove = 0;
		blocks = new ArrayList();
		slots = new ArrayList();
		walls = new ArrayList();
		muds = new ArrayList();
		holes = new ArrayList();
		// Kicks write into this clone, so the stored level's matrix stays unchanged for restarts.
		tiles = currentLevel.getCloneTiles();

		if (currentLevel.gameMode == Constants.GAME_MODE_RGB){
			initRGBindicators();
		}

		if (currentLevel.getBackTileColorMask() != null){
			GameObject.Find("back-tile").GetComponent<SpriteRenderer>().color = (Color)currentLevel.getBackTileColorMask();
		}

		createStage ();
        initPlayer();

        // y walks rows and x walks columns. World x is MIN_POS_X + x and world y is MIN_POS_Y - y,
        // so rows run downward; cell [2, 3] lands at (MIN_POS_X + 3, MIN_POS_Y - 2).
        for (int y = 0; y < tiles.GetLength(0); y++){
            for (int x = 0; x < tiles.GetLength(1); x++){

                if (tiles[y, x] == Constants.BLOCK){
					GameObject newBlock = (GameObject)Instantiate(blockPrefab, new Vector3(Constants.MIN_POS_X+x, Constants.MIN_POS_Y - y, 0), Quaternion.identity);
					Block blockScript = newBlock.GetComponent<Block>();
					Color? color = currentLevel.getColorMask();
					if (color != null){
						blockScript.GetComponent<SpriteRenderer>().color = (Color)color;
					}
					// The counter comes from counterBlocks at the same cell. In RGB it picks the
					// colour; in other modes it counts the kicks left.
					blockScript.counter = currentLevel.counterBlocks[y, x];
					if (currentLevel.gameMode == Constants.GAME_MODE_RGB){
						blockScript.setBlockSpriteRGB(Constants.BLOCK_NORMAL_STATE);
					}else{
						// Outside RGB, a block whose counter is Block.NO_COUNTER keeps the
						// prefab's sprite.
						if (blockScript.counter != Block.NO_COUNTER){
							blockScript.setBlockSprite(Constants.BLOCK_NORMAL_STATE);
						}
					}
					blocks.Add(blockScript);
				}

				if (tiles[y, x] == Constants.SLOT){
					// Slots, highlights and mud sit 0.025 lower than blocks. The collision checks
					// allow 0.1 of vertical difference, so they still match a block in the same
					// row.
					GameObject newSlot = (GameObject)Instantiate(slotPrefab, new Vector3(Constants.MIN_POS_X+x, Constants.MIN_POS_Y - 0.025f - y, 0), Quaternion.identity);
					Color? color = currentLevel.getColorMask();
					if (color != null){
						newSlot.GetComponent<SpriteRenderer>().color = (Color)color;
					}
					slots.Add(newSlot);
				}

				if (tiles[y, x] == Constants.WALL){
					GameObject newWall = (GameObject)Instantiate(wallPrefab, new Vector3(Constants.MIN_POS_X+x, Constants.MIN_POS_Y - y, 0), Quaternion.identity);
					walls.Add(newWall);
					Color? color = currentLevel.getColorMask();
					if (color != null){
						newWall.GetComponent<SpriteRenderer>().color = (Color)color;
					}
				}

				if (tiles[y, x] == Constants.HIGHLIGHT){
					// Highlights are not stored; checkEndGameHighlightGameMode finds them by tag.
					GameObject newHighlight = (GameObject)Instantiate(highlightPrefab, new Vector3(Constants.MIN_POS_X+x, Constants.MIN_POS_Y-0.025f - y, 0), Quaternion.identity);
				}

				if (tiles[y, x] == Constants.MUD){
					GameObject newMud = (GameObject)Instantiate(mudFloorPrefab, new Vector3(Constants.MIN_POS_X+x, Constants.MIN_POS_Y-0.025f - y, 0), Quaternion.identity);
					muds.Add(newMud);
					Color? color = currentLevel.getColorMask();
					if (color != null){
						newMud.GetComponent<SpriteRenderer>().color = (Color)color;
					}
				}
				
				if (tiles[y, x] == Constants.HOLE){
					GameObject newHole = (GameObject)Instantiate(holePrefab, new Vector3(Constants.MIN_POS_X+x, Constants.MIN_POS_Y - y, 0), Quaternion.identity);
					holes.Add(newHole);
				}
            }
        }

		depthText = GameObject.Find("TextDepth").GetComponent<Text>();
		depthText.text = String.Format(I18n.Fields[Constants.stage_depth], GameManager.instance.getLevelLoader().getSelectedContext(), level);
		kicksText = GameObject.Find("TextKick").GetComponent<Text>();
		kicks = 0;
		kicksText.text = I18n.Fields[Constants.stage_kicks] + kicks;
		movesText = GameObject.Find("TextMove").GetComponent<Text>();
		moves = 0;
		movesText.text = I18n.Fields[Constants.stage_moves] + moves;
		scoreText = GameObject.Find("TextScore").GetComponent<Text>();
		// Every stage starts from 1000 points, and kicks then subtract from it.
		score = 1000;
		scoreText.text = I18n.Fields[Constants.stage_score] + score;
		playStopBackgroundMusic();
        GameObject.Find("background-outer").GetComponent<SpriteRenderer>().color = ColorCalc.GetColor(GameManager.instance.getLevelLoader().getAbyssColor()[1]);
		// Starting 0.1 s from now, the current time is saved every 5 s. endStage, proceedRestart
		// and proceedReturnToMenu cancel this and delete the saved time.
		InvokeRepeating("quitStageDateControl", 0.1f, 5f);
		DragThresholdUtil.fixDragThreshold();
		setTutorial();
		// The controls panel opens by itself only on level 1 of the three listed contexts.
		// showControls also sets doingSetup.
		if (level == 1 && GameManager.instance.getLevelLoader().getSelectedContext() == "TRUDY"
				|| (level == 1 && GameManager.instance.getLevelLoader().getSelectedContext() == "MIEP")
				|| (level == 1 && GameManager.instance.getLevelLoader().getSelectedContext() == "ADROS"))
		{
			showControls();
		}
	}

	/// <summary>
	/// If the game mode matches none of the three branches, the help text keeps its previous value.
	/// </summary>
	private void setTutorial()
	{
		Text instruction = GameObject.Find("Canvas").transform.Find("ControlsPanel").transform.Find("Text").GetComponent<Text>();
		if (currentLevel.gameMode == Constants.GAME_MODE_SLOT){
			instruction.text = I18n.Fields[Constants.stage_help_slot];
		}else if (currentLevel.gameMode == Constants.GAME_MODE_TAG){
			instruction.text = I18n.Fields[Constants.stage_help_tag];
		}else if (currentLevel.gameMode == Constants.GAME_MODE_RGB){
			instruction.text = I18n.Fields[Constants.stage_help_rgb];
		}
	}

	/// <summary>
	/// Hands the matrix size, the four tilemaps, the level and the wall objects (found by name) to
	/// InitTileMap, which draws the stage.
	/// </summary>
	private void createStage(){
		tileMapStyle = new InitTileMap();
		tileMapStyle.initStageTiles(tiles.GetLength(0), tiles.GetLength(1),
			GameObject.Find("Tilemap1").GetComponent<UnityEngine.Tilemaps.Tilemap>(), GameObject.Find("Tilemap2").GetComponent<UnityEngine.Tilemaps.Tilemap>(),
			GameObject.Find("Tilemap3").GetComponent<UnityEngine.Tilemaps.Tilemap>(), GameObject.Find("Tilemap4").GetComponent<UnityEngine.Tilemaps.Tilemap>(),
			currentLevel, GameObject.Find("back-walls"), GameObject.Find("back-walls 2"), GameObject.Find("bottom-wall"));
	} 

	/// <summary>
	/// x must match exactly, while y may differ by up to 0.1. This works because pieces are placed
	/// at MIN_POS_X plus whole numbers and blocks move by whole tiles. A slot 0.025 below a block's
	/// row still gives a hit.
	/// </summary>
	private bool checkBlockCollision(float x, float y){
		foreach(Block blockScript in blocks){
			if(blockScript.transform.position.x == x){
				if(y - blockScript.transform.position.y >= -0.1f){
					if(y - blockScript.transform.position.y <= 0.1f){
						return true;
					}
				}
			}
		}
		return false;
	}

	private bool checkMudCollision(float x, float y){
		foreach(GameObject mud in muds){
			if(mud.transform.position.x == x){
				if(y - mud.transform.position.y >= -0.1f){
					if(y - mud.transform.position.y <= 0.1f){
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// On the first matching hole this also disables the hole's BoxCollider2D and stores the hole
	/// on the block. It runs during the destination search, so the block is tagged before it moves.
	/// </summary>
	private bool checkHoleCollision(Block b, float x, float y){
		foreach(GameObject hole in holes){
			if(hole.transform.position.x == x){
				if(y - hole.transform.position.y >= -0.1f){
					if(y - hole.transform.position.y <= 0.1f){
						hole.GetComponent<BoxCollider2D>().enabled = false;
						b.hole = hole;
						return true;
					}
				}
			}
		}
		return false;
	}

	private bool checkWallCollision(float x, float y){
		foreach(GameObject wall in walls){
			if(wall.transform.position.x == x){
				if(y - wall.transform.position.y >= -0.1f){
					if(y - wall.transform.position.y <= 0.1f){
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True when every slot has a block on it; with no slots it returns true.
	/// </summary>
	public bool checkAllSlotsAreFilled(){
		foreach(GameObject slot in slots){
			if(!checkBlockCollision(slot.transform.position.x, slot.transform.position.y)){
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Starts on the tile next to the block, so the block never collides with itself. It stops
	/// before a block or wall, and steps onto a mud or hole tile and then stops. Example kicking
	/// up: block at (2, -3), wall at (2, 0); y = -2 is free, y = -1 is free, y = 0 is the wall, so
	/// the result is (2, -1). If the first tile is blocked the position comes back unchanged.
	/// </summary>
	private Vector2 getBlockDestination(Block block, int direction){
		Vector2 currentPosition = new Vector2(block.transform.position.x, block.transform.position.y);

		//Up
		if(direction == Constants.DIRECTION_UP){
			for(float y = currentPosition.y + 1.0f; y <= Constants.MIN_POS_Y; y++){
				if(checkBlockCollision(currentPosition.x, y) || checkWallCollision(currentPosition.x, y)){
					break;
				}else{
					currentPosition.y = currentPosition.y + 1;
				}
				// The mud and hole test runs after the step, so the block ends on that tile rather
				// than before it.
				if(checkMudCollision(currentPosition.x, y) || checkHoleCollision(block, currentPosition.x, y)){
					break;
				}
			}
		}

		//Down
		if(direction == Constants.DIRECTION_DOWN){
			// The down search stays strictly above MAX_POS_Y, while the other three bounds include
			// their limit.
			for(float y = currentPosition.y - 1.0f; y > Constants.MAX_POS_Y; y--){
				if(checkBlockCollision(currentPosition.x, y) || checkWallCollision(currentPosition.x, y)){
					break;
				}else{
					currentPosition.y = currentPosition.y - 1;
				}
				if(checkMudCollision(currentPosition.x, y) || checkHoleCollision(block, currentPosition.x, y)){
					break;
				}
			}
		}

		//Left
		if(direction == Constants.DIRECTION_LEFT){
			 for(float x = currentPosition.x - 1.0f; x >= Constants.MIN_POS_X; x--){
				 if(checkBlockCollision(x, currentPosition.y) || checkWallCollision(x, currentPosition.y)){
					break;
				}else{
					currentPosition.x = currentPosition.x - 1;
				}
				if(checkMudCollision(x, currentPosition.y) || checkHoleCollision(block, x, currentPosition.y)){
					break;
				}
			 }
		}

		//Right
		if(direction == Constants.DIRECTION_RIGHT){
			for(float x = currentPosition.x + 1.0f; x <= Constants.MAX_POS_X; x++){
				if(checkBlockCollision(x, currentPosition.y) || checkWallCollision(x, currentPosition.y)){
					break;
				}else{
					currentPosition.x =  currentPosition.x + 1;
				}
				if(checkMudCollision(x, currentPosition.y) || checkHoleCollision(block, x, currentPosition.y)){
					break;
				}
			}
		}
		return currentPosition;
	}

	/// <summary>
	/// True when some block is more than 0 and less than 0.5 away from the point on both axes; a
	/// point exactly aligned on either axis matches nothing. kickBlock uses the same test. Offsets
	/// of 0.1 and 0.125 match.
	/// </summary>
	public bool checkBlockPosition(Vector2 kickPosition){
		foreach(Block block in blocks){
			float diffX = Math.Abs(block.transform.position.x - kickPosition.x);
			float diffY = Math.Abs(block.transform.position.y - kickPosition.y);
			if (diffX > 0f && diffX < 0.5f && diffY > 0f && diffY < 0.5f){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Keeps only the axis of the kick. Kicking up from y -3 to -1 gives (0, 2). Any other
	/// direction value gives (0, 0), which kickBlock treats as no move.
	/// </summary>
	private Vector2 getDestinationMove(Vector2 destinationWorld, Vector2 blockPosition, int direction){
		Vector2 destinationMove = new Vector2(0, 0);
		if(direction == Constants.DIRECTION_UP){
			destinationMove.y = destinationWorld.y - blockPosition.y;
		}else if(direction == Constants.DIRECTION_RIGHT){
			destinationMove.x  = destinationWorld.x - blockPosition.x;
		}else if(direction == Constants.DIRECTION_DOWN){
			destinationMove.y = destinationWorld.y - blockPosition.y;
		}else if(direction == Constants.DIRECTION_LEFT){
			destinationMove.x  = destinationWorld.x - blockPosition.x;
		}
		return destinationMove;
	}

	/// <summary>
	/// True when the block's matrix cell is on row 0, column 0, the last row or the last column.
	/// </summary>
	public bool checkBlockIsCloseToOuterWall(Block b){
		Vector2 pos = UnityConverter.fromWorldToMatrix(b.transform.position.x, b.transform.position.y);
		return pos.x == 0 || pos.y == 0 || pos.y == tiles.GetLength(0) -1 || pos.x == tiles.GetLength(1) -1;
	}

	/// <summary>
	/// The top row matches RED, the right column GREEN and the left column BLUE, each tested with
	/// counter % 3. The bottom row never matches. A counter of 5 gives colour 2.
	/// </summary>
	public bool checkBlockColorMatchesOuterWall(Block b){
		Vector2 pos = UnityConverter.fromWorldToMatrix(b.transform.position.x, b.transform.position.y);
		if (pos.y == 0 && (b.counter%3 == Constants.RED)){
			return true;
		}
		if (pos.x == tiles.GetLength(1) -1 && (b.counter%3 == Constants.GREEN)){
			return true;
		}
		if (pos.x == 0 && (b.counter%3 == Constants.BLUE)){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Steps: find the block by the kick point, play the kick sound, reject fixed or locked blocks,
	/// compute the slide, and only then update the matrix, counters, score and tip state before
	/// starting the move.
	/// </summary>
	public void kickBlock(Vector2 kickPosition, int direction){
		Block b = null;
		foreach (Block block in blocks){
			float diffX = Math.Abs(block.transform.position.x - kickPosition.x);
			float diffY = Math.Abs(block.transform.position.y - kickPosition.y);
			if (diffX > 0f && diffX < 0.5f && diffY > 0f && diffY < 0.5f){
				b = block;
				break;
			}
		}

		// A kick point with no block next to it plays no sound and counts nothing.
		if (b == null)
        {
			return;
		}

		if(DataPersistence.getSFXOption()){
			SoundLoader.playKickBlock(audioSources[1]);
		}

		// In RGB, a block on a border cell cannot be kicked. The kick sound has already played.
		if (currentLevel.gameMode == Constants.GAME_MODE_RGB && checkBlockIsCloseToOuterWall(b))
		{//the block is fixed to the outer wall
			return;
		}

		// Outside RGB, a counter of 0 marks a locked block that no longer moves.
		if (currentLevel.gameMode == Constants.GAME_MODE_RGB || b.counter != 0){ //RGB and not locked
			Vector2 destinationWorld = getBlockDestination(b, direction);
			RaycastHit2D hit;
			Vector2 destinationMove = getDestinationMove(destinationWorld, (Vector2)b.transform.position, direction);
			// A kick that moves nothing does not count, costs no score and does not use up a tip.
			if(destinationMove.x != 0 || destinationMove.y != 0)
            {
				// The matrix is updated before the move animation starts, so other code reading
				// tiles sees the destination at once.
				updateBlockPosition(kickPosition, destinationWorld);
				if (currentLevel.gameMode == Constants.GAME_MODE_RGB)
				{
					// Each RGB kick steps the counter, and the colour cycles with counter % 3;
					// going from 2 to 3 wraps the colour back to 0.
					b.counter = b.counter + 1;
				}else{
					// Each kick uses up one; the kick that brings the counter to 0 plays the
					// wrong-block sound, and the block is then locked.
					if (b.counter > 0)
					{
						b.counter = b.counter - 1;
						b.setBlockSprite(Constants.BLOCK_NORMAL_STATE);
						if (b.counter == 0){
							playWrongBlock();
						}
					}
				}
				kicks++;
				kicksText.text = I18n.Fields[Constants.stage_kicks] + kicks;
				// decreaseScore runs before isTipMove is cleared below, so a tip kick costs
				// TIP_MOVE_SCORE instead of BLOCK_SCORE.
				decreaseScore(Constants.BLOCK_SCORE);
				// After the player's first own kick, the tip button is gone for the rest of the
				// stage.
				if (!isTipMove && showTip){
					hideTipButton();
					showTip = false;
				}
				// A tip kick ends the loading state, frees the player and moves on to the next
				// tip.
				if (isTipMove){
					playerInstance.GetComponent<Player>().moving = false;
					loadingObject.GetComponent<Animation>().Stop();
					loadingObject.SetActive(false);
					isTipMove = false;
					increaseMoveTip();
				}
				// Move receives a whole-tile offset, which keeps blocks on integer positions for
				// the exact-x collision checks.
				b.Move((int)destinationMove.x, (int)destinationMove.y, out hit);
			}
		}
	}

	/// <summary>
	/// Stops every source that is playing, background music included.
	/// </summary>
	private void stopAllContinuosSounds(){
		foreach(AudioSource audioSource in audioSources)
        {
			if(audioSource.isPlaying){
				audioSource.Stop();
			}
		}
	}

	private void hideTipButton(){
		if (GameObject.Find("Canvas").transform.Find("TipButton").gameObject.activeSelf){
			GameObject.Find("TipButton").SetActive(false);
		}
	}

	/// <summary>
	/// Both points are rounded to whole matrix indices before the cells are written as [row,
	/// column]. curPosition is the kick point, which kickBlock only accepts within half a tile of
	/// the block.
	/// </summary>
	private void updateBlockPosition(Vector2 curPosition, Vector2 targetPosition){
		Vector2 curConvertedPosition = UnityConverter.fromWorldToMatrix(curPosition.x, curPosition.y);
		curConvertedPosition = new Vector2(Mathf.RoundToInt(curConvertedPosition.x), Mathf.RoundToInt(curConvertedPosition.y));
		Vector2 targetConvertedPosition = UnityConverter.fromWorldToMatrix(targetPosition.x, targetPosition.y);
		targetConvertedPosition = new Vector2(Mathf.RoundToInt(targetConvertedPosition.x), Mathf.RoundToInt(targetConvertedPosition.y));
		tiles[(int)curConvertedPosition.y, (int)curConvertedPosition.x] = Constants.EMPTY;
		tiles[(int)targetConvertedPosition.y, (int)targetConvertedPosition.x] = Constants.BLOCK;
	}

	public void checkEndGameHighlightGameMode(){
		// FindGameObjectsWithTag returns active objects only, so the stage ends once no active
		// Highlight-tagged object is left.
		if (GameObject.FindGameObjectsWithTag("Highlight").GetLength(0) == 0){
			endStage();
		}
	}

	/// <summary>
	/// Each of the three edges needs at least one block of its colour. A top-row block is judged
	/// only as RED, and the continue statements stop a corner block from also counting for another
	/// edge.
	/// </summary>
	public void checkEndGameRGBGameMode(){
		int[] checkColors = new int[4] {0, 0, 0, 0};
		foreach (Block b in blocks)
		{
			Vector2 pos = UnityConverter.fromWorldToMatrix(b.transform.position.x, b.transform.position.y);
			if (pos.y == 0){//RED
				if (b.counter%3 == Constants.RED){
					checkColors[0] = 1;
				}
				continue;
			}
			if (pos.x == tiles.GetLength(1)-1){//GREEN
				if (b.counter%3 == Constants.GREEN){
					checkColors[1] = 1;
				}
				continue;
			}
			if (pos.x == 0 && b.counter%3 == Constants.BLUE){//BLUE
				checkColors[3] = 1;
			}
		}
		
		if (checkColors[0] == 1 
			&& checkColors[1] == 1 
			&& checkColors[3] == 1 
			){
			endStage();
		}
	}

	/// <summary>
	/// Plays the click, hides the banner and starts the panel's slide-out animation; it does not
	/// load the next level itself.
	/// </summary>
	void nextLevel()
	{
		if(DataPersistence.getSFXOption()){
			SoundLoader.playButtonClick(audioSources[1]);
		}
		if (bannerView != null)
		{
			bannerView.Hide();
		}
		GameObject completePanel = GameObject.Find("Canvas").transform.Find("CompleteStagePanel").gameObject;
		Animation completeStageAnimation = completePanel.GetComponent<Animation>();
		completeStageAnimation.Play("end-panel-slide-out");
	}

	/// <summary>
	/// Waits one second, then asks GameManager.instance to load the next level.
	/// </summary>
	public IEnumerator delayNextLevel(){
		yield return new WaitForSeconds(1);
		GameManager.instance.nextLevel();
	}

	public int[,]getTiles(){
		return tiles;
	}

	public int getGameMode() {
		return currentLevel.gameMode;
	}

	public void increaseMoves() {
		// While a tip is running, moves grows by TIP_MOVE_SCORE instead of 1.
		if (isTipMove){
			moves = moves+Constants.TIP_MOVE_SCORE;
		}else{
			moves = moves+1;
		}
		movesText.text =  I18n.Fields[Constants.stage_moves] + moves;
	}

	public void decreaseScore(int amount){
		if (isTipMove){
			score = score - Constants.TIP_MOVE_SCORE;
		}else{
			score = score - amount; 
		}
		// Score never goes below zero, whatever the cost of the kick.
		if(score < 0){
			score = 0;
		}
		scoreText.text = I18n.Fields[Constants.stage_score] + score;
	}

	public bool getPauseState(){
		return pauseState;
	}

	/// <summary>
	/// Counts up by 5 first and then by 10. For a score of 37: 5, 15, 25, 35, then 45 would
	/// overshoot, so it shows 37. A score of 0 skips the loop, and the loop stops early if the text
	/// object is destroyed.
	/// </summary>
	IEnumerator endScoreAnimation(Text text){
		int diffScore = 0;
		while (diffScore < score)
		{
			if (diffScore + 10 > score)
			{
				diffScore = score;
			}
			else
			{
				if (diffScore%10 == 5)
				{
					diffScore += 10;
				}
				else
				{
					diffScore += 5;
				}
			}
			if (text.IsDestroyed())
			{
				break;
			}
			text.text = diffScore+" pts";
			yield return new WaitForSeconds(0.01f);
		}
	}

	/// <summary>
	/// Ends the camera shake, waits one second, then plays the player's fall animation and the
	/// falling sound.
	/// </summary>
	public IEnumerator nextAnimation()
    {
		GameObject.Find("Main Camera").GetComponent<CameraShake>().endShake();
		yield return new WaitForSeconds(1);
		playerInstance.GetComponent<Animator>().Play("fall-end-stage");
		playFalling();
	}

	/// <summary>
	/// Stops the quit-time saving and raises the saved max level. Finishing level 4 with max 4
	/// saves 5. Finishing the last level (number + 1 greater than the level count) also shows the
	/// abyss achievement.
	/// </summary>
	public void endStage(){
		
		CancelInvoke("quitStageDateControl");
		DataPersistence.deleteQuitStageDate();
		int maxLvl = DataPersistence.getMaxLevel(GameManager.instance.getLevelLoader().getSelectedContext());
		if (currentLevel.number+1 > maxLvl){
			DataPersistence.saveMaxLevel(GameManager.instance.getLevelLoader().getSelectedContext(), currentLevel.number+1);
		}
		if (currentLevel.number+1 > GameManager.instance.getLevelLoader().getLevelCount())
        {
			GooglePlayServicesManager.displayAbyssAchievement(GameManager.instance.getLevelLoader().getSelectedContext());
		}
		StartCoroutine(showEndStagePopup());
	}

	public IEnumerator showEndStagePopup(){
		// doingSetup stays set while the panel is up; this blocks pause and tips and makes a
		// restart from this panel free of hearts.
		GameManager.instance.doingSetup = true;
		yield return new WaitForSeconds(0.5f);
		if(DataPersistence.getSFXOption()){
			SoundLoader.playEndStage(audioSources[1]);
		}
		GameObject completePanel = GameObject.Find("Canvas").transform.Find("CompleteStagePanel").gameObject;
		Animation completeStageAnimation = completePanel.GetComponent<Animation>();
		completePanel.SetActive(true);
		Text endScore = completePanel.transform.Find("EndScore").GetComponent<Text>();
		// The button listeners are added every time this popup is shown.
		completePanel.transform.Find("NextButton").GetComponent<Button>().onClick.AddListener(nextLevel);
		completePanel.transform.Find("RestartButton").GetComponent<Button>().onClick.AddListener(restart);
		completePanel.transform.Find("QuitButton").GetComponent<Button>().onClick.AddListener(returnToMenu);
		RequestBanner();
		DataPersistence.saveLevelPoints(GameManager.instance.getLevelLoader().getSelectedContext(), currentLevel.number, score);
		currentLevel.savedScore = score;
		// 2 stars replaces only star3's image, 1 star replaces star2 and star3, and any other
		// value leaves the panel's images as they are.
		int stars = currentLevel.getStars();
		if (stars == 2){
			GameObject.Find("PanelStars").transform.Find("star3").transform.GetComponent<Image>().sprite = gameUISprites[15];
		}else if (stars == 1){
			GameObject.Find("PanelStars").transform.Find("star2").transform.GetComponent<Image>().sprite = gameUISprites[15];
			GameObject.Find("PanelStars").transform.Find("star3").transform.GetComponent<Image>().sprite = gameUISprites[15];
		}
		checkStarsAchievement();
		StartCoroutine("endScoreAnimation", endScore);
		completeStageAnimation.Play("3-stars");
	}

	/// <summary>
	/// In each abyss, stars are summed over levels in order and stop at the first level with no
	/// saved score. The selected abyss's sum is posted as its score, and the total over all abysses
	/// drives the stars achievement and leaderboard.
	/// </summary>
	private void checkStarsAchievement(){
		int totalStars = 0;
		var abysses = GameManager.instance.getLevelLoader().getAllAbysses();
		foreach(string abyss in abysses)
        {
			var levels = GameManager.instance.getLevelLoader().getAbyssLevels(abyss);
			int starsAbyss = 0;
			for (int i = 1; i <= levels.Count; i++)
			{
				Level level = (Level)levels[i-1];
				if (level.savedScore > 0){
					starsAbyss += level.getStars();
				}else{
					break;
				}
			}
			totalStars += starsAbyss;
			if (abyss == GameManager.instance.getLevelLoader().getSelectedContext()){
				GooglePlayServicesManager.postAbyssScore(GameManager.instance.getLevelLoader().getSelectedContext(), starsAbyss);
			}
		}
		GooglePlayServicesManager.displayStarsAchievement(totalStars);
		GooglePlayServicesManager.postAllStarsScore(totalStars);
	}

	void togglePauseMenu()
    {
		pauseProcess = true;
		if(DataPersistence.getSFXOption()){
			SoundLoader.playButtonClick(audioSources[1]);
		}
		GameObject pauseMenu = GameObject.Find("Canvas").transform.Find("PauseMenuPanel").gameObject;
		// The new state is the opposite of the panel's current active state, so opening and
		// closing go through this same method.
		pauseState = !pauseMenu.activeSelf;
		if (pauseState)
        {
            pauseMenu.SetActive(true);
            GameObject.Find("PauseMenuButton").SetActive(false);
			pauseAnimator.Play("pause-menu-slide-in");
			RequestBanner();
		}
		else
        {
            // The panel stays active until onPauseMenuCloseAnimationEnd turns it off and brings
            // the pause button back.
            pauseAnimator.Play("pause-menu-slide-out");
			if (bannerView != null)
			{
				bannerView.Hide();
			}
		}
		if (DataPersistence.getSFXOption()){
			if (pauseState){
				SoundLoader.playOpenPauseMenu(audioSources[1]);
			}else{
				SoundLoader.playClosePauseMenu(audioSources[1]);
			}
		}
	}

	public void onPauseMenuShowAnimationEnd(){
		pauseProcess = false;
	}

	public void onPauseMenuCloseAnimationEnd(){
		pauseProcess = false;
		GameObject.Find("Canvas").transform.Find("PauseMenuButton").gameObject.SetActive(true);
		GameObject.Find("Canvas").transform.Find("PauseMenuPanel").gameObject.SetActive(false);
	}

	void restart(){
		if(DataPersistence.getSFXOption()){
			SoundLoader.playButtonClick(audioSources[1]);
		}
		proceedRestart();
	}

	/// <summary>
	/// Restart goes ahead with hearts left or while doingSetup is set. A heart is taken only when
	/// doingSetup is clear, so restarting from the end panel costs nothing. Without hearts, the
	/// no-hearts dialog opens instead.
	/// </summary>
	private void proceedRestart(){
		if (bannerView != null)
		{
			bannerView.Hide();
		}
		if (DataPersistence.getHeartNumber() > 0 || GameManager.instance.doingSetup)
        {
			CancelInvoke("quitStageDateControl");
			DataPersistence.deleteQuitStageDate();
			stopAllContinuosSounds();
			if (!GameManager.instance.doingSetup){
				GameObject.Find("HeartPanel").GetComponent<HeartManager>().decreaseHeartNumber(true);
			}
			StartCoroutine(delayRestart());
		}else{
			noHeartsDialog.setPauseMenu(GameObject.Find("Canvas").transform.Find("PauseMenuPanel").gameObject);
			noHeartsDialog.showDialog(loadingObject);
		}
	}

	IEnumerator delayRestart(){
		// One second passes before the fade to the "Stage" scene starts.
		yield return new WaitForSeconds(1);
		StartCoroutine(GameObject.Find("TransitionRoot").GetComponent<SceneControl>().fadingSceneExchange("Stage"));
	}

	void returnToMenu(){
		if(DataPersistence.getSFXOption()){
			SoundLoader.playButtonClick(audioSources[1]);
		}
		proceedReturnToMenu();
	}

	/// <summary>
	/// Leaving the stage destroys the banner; restart hides it until the next set-up destroys it.
	/// </summary>
	private void proceedReturnToMenu(){
		if (bannerView != null)
		{
			bannerView.Destroy();
		}
		bannerWasCreated = false;
		CancelInvoke("quitStageDateControl");
		DataPersistence.deleteQuitStageDate();
		SoundLoader.stopSound(audioSources[0]);
		stopAllContinuosSounds();
		// As with restart, a heart is taken only when doingSetup is clear, so quitting from the
		// end panel costs nothing.
		if (!GameManager.instance.doingSetup){
			GameObject.Find("HeartPanel").GetComponent<HeartManager>().decreaseHeartNumber(true);
		}
		StartCoroutine(delayReturnMenu());
	}

	IEnumerator delayReturnMenu(){
		// The fade to "LevelSelection" starts after 0.6 s.
		yield return new WaitForSeconds(0.6f);
		StartCoroutine(GameObject.Find("TransitionRoot").GetComponent<SceneControl>().fadingSceneExchange("LevelSelection"));
	}

	/// <summary>
	/// Sprite 11 of the puzzle UI set shows an enabled option and sprite 12 a disabled one.
	/// </summary>
	private void setButtonSprite(Image button, bool option){
		if (option){
			button.sprite = stonoPuzzleUISprites[11];
		}else{
			button.sprite = stonoPuzzleUISprites[12];
		}
	}

	/// <summary>
	/// Block-move sounds use source 2, walking uses source 3 and music uses source 0; the one-shot
	/// effects share source 1. Stopping always works, but playing also needs the SFX option.
	/// </summary>
	public void playStopOnBlockMove(bool play){
		if (!play)
			SoundLoader.stopSound(audioSources[2]);
		else if (play && DataPersistence.getSFXOption())
			SoundLoader.playOnBlockMove(audioSources[2]);
	}

	public void playFalling(){
		if(DataPersistence.getSFXOption()){
			SoundLoader.playFalling(audioSources[1]);
		}
	}

	public void playStopStonoWalk(bool play){
		if (!play)
			SoundLoader.stopSound(audioSources[3]);
		else if (play && DataPersistence.getSFXOption())
			SoundLoader.playStonoWalk(audioSources[3]);
	}

	public void playOnBlockStop(){
		if(DataPersistence.getSFXOption())
			SoundLoader.playOnBlockStop(audioSources[1]);
	}

	public void playWrongBlock(){
		if(DataPersistence.getSFXOption())
			SoundLoader.playWrongBlock(audioSources[1]);
	}

	public void playPointAndClickEffect(){
		if(DataPersistence.getSFXOption()){
			SoundLoader.playPointAndClickEffect(audioSources[1]);
		}
	}

	private void playStopBackgroundMusic(){
		if(DataPersistence.getMusicOption()){
			SoundLoader.playStageBackgroundSound(audioSources[0]);
		}else{
			SoundLoader.stopSound(audioSources[0]);
		}
	}

	public void playBlockOnSlot(){
		if(DataPersistence.getSFXOption()){
			SoundLoader.playBlockOnSlot(audioSources[1]);
		}
	}

	/// <summary>
	/// The click plays under the old SFX setting; the new music setting is saved and applied to the
	/// background source at once.
	/// </summary>
	void toggleMusic(){
		if(DataPersistence.getSFXOption()){
			SoundLoader.playButtonClick(audioSources[1]);
		}
		bool option = !DataPersistence.getMusicOption();
		DataPersistence.saveMusicOption(option);
		setButtonSprite(GameObject.Find("MusicButton").GetComponent<Image>(), option);
		playStopBackgroundMusic();
	}

	/// <summary>
	/// The setting is flipped before the check, so the click plays only when SFX has just been
	/// turned on.
	/// </summary>
	void toggleSFX(){
		bool option = !DataPersistence.getSFXOption();
		DataPersistence.saveSFXOption(option);
		setButtonSprite(GameObject.Find("SFXButton").GetComponent<Image>(), option);
		if(option){
			SoundLoader.playButtonClick(audioSources[1]);
		}
	}

	public int getTipMoveEndDirection() {
		// Takes the end direction from the kick data of the tip that is currently pending.
		return currentLevel.getKickDirection(tipMove);
	}

	/// <summary>
	/// Tips run out at minSolution / 3 with integer division; a minSolution of 10 allows 3 tips,
	/// and the button hides after the third.
	/// </summary>
	public void increaseMoveTip(){
		tipMove++;
		if (tipMove >= (currentLevel.minSolution/3))
		{
			hideTipButton();
			showTip = false;
		}else{
			GameObject.Find("Canvas").transform.Find("TipButton").gameObject.SetActive(true);
		}
	}

	public void useTip(){
		// Ignored while a tip is already running or doingSetup is set.
		if (!isTipMove && !GameManager.instance.doingSetup){
			showLoading();
			if (DataPersistence.showAds())
			{
				RequestInterstitial();
			}
			else
			{
				performTipMove();
			}
		}
	}

	private void showLoading(){
		// Sets doingSetup and isTipMove and hides the tip button until the tip finishes or fails.
		GameManager.instance.doingSetup = true;
        isTipMove = true;
        GameObject.Find("TipButton").GetComponent<Button>().gameObject.SetActive(false);
		loadingText.text = I18n.Fields[Constants.ad_loading];
		loadingObject.SetActive(true);
		loadingObject.GetComponent<Animation>().Play("loading");
	}

	private void initActionMenu()
    {
		GameObject.Find("PauseMenuButton").GetComponent<Button>().onClick.AddListener(togglePauseMenu); 
		GameObject.Find("TipButton").GetComponent<Button>().onClick.AddListener(useTip); 
	}

	/// <summary>
	/// Sprite sets are loaded only once. Listeners are added on each setup, and the music and SFX
	/// buttons reflect the saved options.
	/// </summary>
	private void initPauseMenu()
    {
        if (gameUISprites == null)
        {
            gameUISprites = ResourceLoader.loadStageUISprites();
        }
        if (stonoPuzzleUISprites == null)
        {
            stonoPuzzleUISprites = ResourceLoader.loadStonoPuzzleUISprites();
        }

        Transform pauseMenu = GameObject.Find("Canvas").transform.Find("PauseMenuPanel");
		pauseAnimator = pauseMenu.GetComponent<Animation>();
		pauseMenu.Find("ResumeButton").GetComponent<Button>().onClick.AddListener(togglePauseMenu); 
		pauseMenu.Find("PauseMenuBackground").GetComponent<Button>().onClick.AddListener(togglePauseMenu); 
		pauseMenu.Find("RestartButton").GetComponent<Button>().onClick.AddListener(restart);
		pauseMenu.Find("QuitButton").GetComponent<Button>().onClick.AddListener(returnToMenu);
		pauseMenu.Find("MusicButton").GetComponent<Button>().onClick.AddListener(toggleMusic); 
		pauseMenu.Find("SFXButton").GetComponent<Button>().onClick.AddListener(toggleSFX); 

		GameObject.Find("Canvas").transform.Find("ControlsPanel").GetComponentInChildren<Button>().onClick.AddListener(hideControlsDelay);
		GameObject.Find("ControlsButton").GetComponent<Button>().onClick.AddListener(showControls);

		setButtonSprite(pauseMenu.Find("MusicButton").GetComponent<Image>(), DataPersistence.getMusicOption());
		setButtonSprite(pauseMenu.Find("SFXButton").GetComponent<Image>(), DataPersistence.getSFXOption());
		pauseState = false;
	}

	public GameObject getPlayerInstance(){
		return playerInstance;
	}

	public AudioSource getAudioSourceOneShot(){
		return audioSources[1];
	}

	void quitStageDateControl(){
		// Saves the current time; the InvokeRepeating call in SetupScene drives this.
		DataPersistence.saveQuitStageDate(DateTime.Now);
	}

	void OnDestroy()
	{
		// Same test as Start, so handlers are removed only where they were added.
		if (DataPersistence.showAds())
		{
			interstitial.OnAdClosed -= HandleOnAdClosed;
			interstitial.OnAdFailedToLoad -= HandleInterstitialFailedToLoad;
			interstitial.OnAdLoaded -= HandleInterstitialLoaded;
		}
	}

	/// <summary>
	/// doingSetup stays true while the controls panel is open.
	/// </summary>
	public void showControls(){
		GameManager.instance.doingSetup = true;
		GameObject.Find("Canvas").transform.Find("ControlsPanel").gameObject.SetActive(true);
	}

	public void hideControlsDelay(){
		// The panel closes at once, but doingSetup stays set until hideControls runs 0.1 s later.
		// Repeated clicks in that window are ignored.
		if (!IsInvoking("hideControls")){
			GameManager.instance.doingSetup = true;
			GameObject.Find("Canvas").transform.Find("ControlsPanel").gameObject.SetActive(false);
			Invoke("hideControls", 0.1f);
		}
	}

	void hideControls(){
		GameManager.instance.doingSetup = false;
	}

	/// <summary>
	/// Removes the first entry with the same instance id. The block then no longer counts for
	/// collisions, slot checks or RGB end checks.
	/// </summary>
	public void removeBlock(GameObject b){
		Block block = b.GetComponent<Block>();
		for (int i = 0; i < blocks.Count; i++)
		{
			Block auxBlock = (Block)blocks[i];
			if (auxBlock.GetInstanceID() == block.GetInstanceID()){
				blocks.RemoveAt(i);
				break;
			}
		}
	}
}

using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// No-hearts dialog: plays a rewarded video and refills hearts once it has been watched.
/// </summary>
public class NoHeartsDialogScript : MonoBehaviour {
    private Animation _animation;
    private bool started;
    
    // Will toggle pause menu - STONO WILL NOT MOVE BEHIND SHADOW
    private GameObject pauseMenu;

    /// <summary>
    /// Set when opened from the pause menu; that menu is hidden while the dialog is shown.
    /// </summary>
    public void setPauseMenu(GameObject pauseMenu){
        this.pauseMenu = pauseMenu;
    }

    private GoogleMobileAds.Api.RewardBasedVideoAd rewardBasedVideo;
    private bool adWactched;
    private ToastMessage toastMessage;

    // Use this for initialization
	void Start () {
		// Set the listeners dude
		transform.GetChild(0).Find("ButtonYes").GetComponent<Button>().onClick.AddListener(()=>
		{
			yesAction();
		});
		transform.GetChild(0).Find("ButtonNo").GetComponent<Button>().onClick.AddListener(()=>
		{
		    noAction();
		});
        
        // Pull this dude once
	    if (DataPersistence.showAds()){
		    // The rewarded video object is shared, so its handlers are removed in OnDestroy to
		    // avoid calls to a destroyed dialog.
		    rewardBasedVideo = RewardBasedVideoAd.Instance;
		    
		    // RewardBasedVideoAd is a singleton, so handlers should only be registered once.
		    rewardBasedVideo.OnAdRewarded += HandleOnAdRewarded;
		    rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
		    rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
		    rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
	    }
	    
	    toastMessage = GetComponent<ToastMessage>();
	}
    
    // Request a new video no matter what
    private void RequestRewardBasedVideo()
    {
        string adUnitId = Constants.NO_HEART_REWARD_VIDEO_ID;
        
        // Create an ad request.
        AdRequest request = AdUtils.buildAdRequest();

        // Pre-load the rewarded video ad.
        rewardBasedVideo.LoadAd(request, adUnitId);
        // Reset on every request so an earlier reward cannot refill hearts after a later video.
        adWactched = false;
    }
    
    /// <summary>
    /// Shows the video as soon as it loads, because loading starts only when the player taps Yes.
    /// </summary>
    public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        loadingObject.GetComponent<Animation>().Stop();
        loadingObject.SetActive(false);
        rewardBasedVideo.Show();
    }
       
    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // Stop dude
        loadingObject.GetComponent<Animation>().Stop();
        loadingObject.SetActive(false);
        toastMessage.showToastOnUiThread(I18n.Fields[Constants.ad_loading_error]);
    }
    
    /// <summary>
    /// Hearts refill only if the rewarded event came before the close; closing early just clears
    /// the loading panel.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        if (loadingObject.activeSelf){
            loadingObject.GetComponent<Animation>().Stop();
            loadingObject.SetActive(false);
        }
        
        if (adWactched){
            HeartManager heartManager;
        	
            // If is not playing
            if (pauseMenu == null){
	            // The heart panel lives in a different place during play, under the pause menu.
	            heartManager = GameObject.Find("HeartPanel").GetComponent<HeartManager>();
            }
            // In case is being called from pause menu
            else{
	            heartManager = GameObject.Find("Canvas").transform.Find("PauseMenuPanel").
								    transform.Find("HeartPanel").GetComponent<HeartManager>();
            }
				
			// Refills to five hearts.
			DataPersistence.saveHeartNumber(5);
			heartManager.updateHearts();
				
            hideDialog();
            adWactched = false;
        }
    }
    
    public void HandleOnAdRewarded(object sender, System.EventArgs args)
    {
        adWactched = true;
    }

    private void yesAction(){
	    // Without ads no video is loaded; the hearts refill at once, as a tip runs at once.
	    if (!DataPersistence.showAds()){
		    adWactched = true;
		    HandleRewardBasedVideoClosed(this, System.EventArgs.Empty);
		    return;
	    }
	    // Show video
        loadingObject.SetActive(true);
        loadingObject.transform.Find("LoadingText").GetComponent<Text>().text = I18n.Fields[Constants.ad_loading];
        loadingObject.GetComponent<Animation>().Play("loading");
        RequestRewardBasedVideo();
    }

    private void noAction(){
        hideDialog();
    }
    
	// Loading Prefab
	private GameObject loadingObject;
	
    /// <summary>
    /// loadingObject must be passed in before any ad event arrives, since every handler uses it.
    /// </summary>
    public void showDialog(GameObject loadingObject){
        
        if (pauseMenu != null){
		    pauseMenu.SetActive(false);
        }
        
        // Call the dialog
        gameObject.SetActive(true);
        
        if (_animation == null){
            _animation = GetComponent<Animation>();
        }
        _animation.Play("no-hearts-dialog-slide-in");
        
	    this.loadingObject = loadingObject;
    }

    public void hideDialog(){
        // The slide-out animation ends by calling hideDialogCallback, which deactivates the
        // dialog.
        _animation.Play("no-hearts-dialog-slide-out");
    }
    
    // Calls at the end of the hide animation
    private void hideDialogCallback(){
        if (pauseMenu != null){
            pauseMenu.SetActive(true);
        }
        
        gameObject.SetActive(false);
    }
    
    private void OnDestroy()
    {
        if (DataPersistence.showAds()){
            rewardBasedVideo.OnAdRewarded -= HandleOnAdRewarded;
            rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
        }
    }
    
}

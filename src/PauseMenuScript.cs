/*
 * Forwards animation-event callbacks from menu and end-of-level animations to the shared game
 * manager and its board manager.
 */
using UnityEngine;

public class PauseMenuScript : MonoBehaviour {

    /// <summary>
    /// Animation callback
    /// </summary>
    public void onPauseMenuCloseAnimationEnd()
    {
        GameManager.instance.getBoardManager().onPauseMenuCloseAnimationEnd();
    }
    public void onEndLevelCloseAnimationEnd()
    {
        // nextAnimation returns an iterator, so its body runs only when it is started as a
        // coroutine here.
        StartCoroutine(GameManager.instance.getBoardManager().nextAnimation());
    }

    public void onLevelImageAnimationCallback()
    {
        GameManager.instance.playPlayerFallAnimation();
    }

    public void onPauseMenuShowAnimationEnd()
    {
        GameManager.instance.getBoardManager().onPauseMenuShowAnimationEnd();
    }
}

/*
 * Relays an animation-end call to the HeartManager found on HeartPanel.
 */
using UnityEngine;

public class HeartAnimationScript : MonoBehaviour
{
    public void decreaseHeartAnimationEnd()
    {
        GameObject.Find("HeartPanel").GetComponent<HeartManager>().decreaseHeartAnimationEnd();
    }
}

/*
 * Keeps a stored count of up to five hearts, refills it over time and shows it on five UI images.
 * Start loads the sprites, finds Heart1 to Heart5 and calls updateHearts at once and then every 10
 * seconds. updateHearts adds one heart for each full recharge period since the saved start date,
 * saves the result and repaints all five slots. decreaseHeartNumber spends a heart and can play an
 * animation on the lost slot. When that animation ends, decreaseHeartAnimationEnd swaps the slot's
 * sprite, using the index that decreaseHeartNumber left in heartDisable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HeartManager : MonoBehaviour
{
    public DateTime time;

    private Sprite[] sprite;
    private GameObject[] hearts;
    /// <summary>
    /// Slot whose decrease animation is playing. decreaseHeartNumber sets it and
    /// decreaseHeartAnimationEnd reads it; until the first decrease it is 0.
    /// </summary>
    private int heartDisable;


    void Start()
    {
        // load the hearts images
        sprite = ResourceLoader.loadStonoPuzzleUISprites();

        // retrieve the heart reference
        hearts = new GameObject[5];
        hearts[0] = GameObject.Find("Heart1");
        hearts[1] = GameObject.Find("Heart2");
        hearts[2] = GameObject.Find("Heart3");
        hearts[3] = GameObject.Find("Heart4");
        hearts[4] = GameObject.Find("Heart5");

        // every 10 sec update heart number
        InvokeRepeating("updateHearts", 0f, 10f);
    }

    /// <summary>
    /// Update heart number (if need)
    /// </summary>
    public void updateHearts()
    {
        int heartNumber = DataPersistence.getHeartNumber();
        if (heartNumber < 5)
        {
            // calc the heart recharge
            DateTime startDate = DataPersistence.getHeartStartDate();
            int differenceInSeconds = DateUtils.differenceInSeconds(DateTime.Now, startDate);
            // Shorter gaps add nothing yet, so the saved start date stays as it is.
            if (differenceInSeconds >= Constants.HEART_RECHARGE_SECONDS)
            {
                // add the heart
                heartNumber += differenceInSeconds / Constants.HEART_RECHARGE_SECONDS;
                // Clamps the count to 5, however long the player was away.
                heartNumber = heartNumber > 5 ? 5 : heartNumber;
                // update the regeneration counter
                if (heartNumber < 5)
                {
                    // Moves the start date by whole periods only, 1200 seconds in the 1500-second
                    // example, so the 300 leftover seconds still count toward the next heart.
                    int recharetimestampInSeconds = differenceInSeconds / Constants.HEART_RECHARGE_SECONDS * Constants.HEART_RECHARGE_SECONDS;
                    startDate = startDate.AddSeconds(recharetimestampInSeconds);
                    // At a full count the start date is not moved; decreaseHeartNumber resets it
                    // when the count drops to 4.
                    DataPersistence.saveHeartStartDate(startDate);
                }

                DataPersistence.saveHeartNumber(heartNumber);
            }
        }

        // check if update the images
        for (int i = 0; i < hearts.Length; i++)
        {
            // update the images
            if (i < heartNumber)
            {
                // Runs even when nothing was recharged, so the images always match the stored
                // count: slots below heartNumber get sprite 1 and the rest get sprite 14.
                hearts[i].GetComponent<Image>().sprite = sprite[1];
            }
            else
            {
                hearts[i].GetComponent<Image>().sprite = sprite[14];
            }
        }
    }
    public void decreaseHeartAnimationEnd()
    {
        // Uses heartDisable as decreaseHeartNumber last set it; the sprite changes only after the
        // animation, not when the heart is spent.
        hearts[heartDisable].GetComponent<Image>().sprite = sprite[14];
    }
    /// <summary>
    /// Decrease the heart number (only when ads are shown)
    /// </summary>
    public void decreaseHeartNumber(bool animation)
    {
        // If this returns false, the count is left unchanged and no animation plays.
        if (DataPersistence.showAds())
        {
            int heartNumber = DataPersistence.getHeartNumber();
            if (heartNumber > 0)
            {
                // decrease the heart
                DataPersistence.saveHeartNumber(--heartNumber);
                // A count of 4 means it has just dropped from full, so the recharge clock starts
                // now. Lower counts keep the clock that is already running.
                if (heartNumber == 4)
                {
                    // remove and start the regeneration time
                    DataPersistence.saveHeartStartDate(DateTime.Now);
                }
                if (animation)
                {
                    // After the decrement, heartNumber is the index of the lost slot: with 3
                    // hearts the count becomes 2, and slot 2, the third image, animates.
                    hearts[heartNumber].GetComponent<Animation>().Play("decrease-heart");
                    heartDisable = heartNumber;
                }
            }
        }
    }
}

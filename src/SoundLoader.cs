/*
 * Plays the game's sound effects and tracks from fixed clip paths in Resources on an AudioSource
 * passed in by the caller. Most sounds go through playOneShot, which layers the clip over whatever
 * is playing. Walking, block movement and the stage background go through play, which replaces the
 * source's clip so stopSound can halt them.
 */
using UnityEngine;

public class SoundLoader
{
    public static void playKickBlock(AudioSource audioSource)
    {
        playOneShot(audioSource, "Sounds/420673__soundmaker01__basic-melee-hit");
    }

    public static void playBlockOnSlot(AudioSource audioSource)
    {
        playOneShot(audioSource, "Sounds/421002__soundmaker02__correct");
    }

    public static void playOpenPauseMenu(AudioSource audioSource)
    {
        playOneShot(audioSource, "Sounds/420506__soundmaker03__uprising1");
    }

    public static void playPointAndClickEffect(AudioSource audioSource)
    {
        playOneShot(audioSource, "Sounds/387435__soundmaker04__pop-click");
    }

    public static void playClosePauseMenu(AudioSource audioSource)
    {
        playOneShot(audioSource, "Sounds/420505__soundmaker03__uprising2");
    }

    public static void playOnBlockMove(AudioSource audioSource)
    {
        play(audioSource, "Sounds/420967__soundmaker05__rock-9-t");
    }

    public static void playButtonClick(AudioSource audioSource)
    {
        playOneShot(audioSource, "Sounds/414763__soundmaker06__click");
    }

    public static void playEndStage(AudioSource audioSource)
    {
        playOneShot(audioSource, "Sounds/270404__soundmaker07__jingle-achievement-00");
    }

    public static void playStonoWalk(AudioSource audioSource)
    {
        play(audioSource, "Sounds/414329__soundmaker08__walking-4");
    }

    public static void playOnBlockStop(AudioSource audioSource)
    {
        playOneShot(audioSource, "Sounds/339685__soundmaker09__06461-low-punch-cinematic-impact");
    }

    public static void playWrongBlock(AudioSource audioSource)
    {
        playOneShot(audioSource, "Sounds/181857__soundmaker10__training-program-incorrect2");
    }

    public static void playFalling(AudioSource audioSource)
    {
        playOneShot(audioSource, "Sounds/393006__soundmaker11__silbido-bomba-cayendo");
    }

    public static void playStageBackgroundSound(AudioSource audioSource)
    {
        play(audioSource, "Sounds/421026__soundmaker12__visions");
    }

    /// <summary>
    /// Assigning the clip and calling Play restarts the source with the new clip, replacing
    /// anything it was playing as its main clip.
    /// </summary>
    private static void play(AudioSource audioSource, string file)
    {
        // The clip is loaded from Resources on every call; a path with no clip yields null.
        var audioClip = Resources.Load<AudioClip>(file);
        audioSource.clip = audioClip;
        audioSource.Play();
    }

    /// <summary>
    /// PlayOneShot leaves audioSource.clip unchanged, so an effect does not replace a walking or
    /// background clip set by play.
    /// </summary>
    private static void playOneShot(AudioSource audioSource, string file)
    {
        var audioClip = Resources.Load<AudioClip>(file);
        audioSource.PlayOneShot(audioClip);
    }

    /// <summary>
    /// Stops the source's playback, including a clip started by play.
    /// </summary>
    public static void stopSound(AudioSource audioSource)
    {
        audioSource.Stop();
    }
}

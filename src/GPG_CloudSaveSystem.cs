using System;
using UnityEngine;

/// <summary>
/// Signs the player in to Play Games through Social.
/// </summary>
public class GPG_CloudSaveSystem
{
    public static GPG_CloudSaveSystem Instance { get; } = new GPG_CloudSaveSystem();

    public void autheticateUser(Action success, Action fail)
    {
        Social.localUser.Authenticate((bool signedIn) =>
        {
            if (signedIn)
            {
                success();
            }
            else
            {
                fail();
            }
        });
    }
}

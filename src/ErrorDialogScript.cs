using System;
using UnityEngine;

/// <summary>
/// A dialog with one OK button, which the scene wires to okAction: it hides the dialog and runs the
/// callback, if one was set.
/// </summary>
public class ErrorDialogScript : MonoBehaviour
{
    private Action actionCallback;

    public void setActionCallback(Action callback)
    {
        actionCallback = callback;
    }

    public void okAction()
    {
        gameObject.SetActive(false);
        if (actionCallback != null)
        {
            actionCallback();
        }
    }
}

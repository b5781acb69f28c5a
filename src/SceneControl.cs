/*
 * Runs scene fade transitions with the first child's Image and Animator. On start the overlay is
 * shown, then hidden once its alpha reaches exactly 0. fadingSceneExchange shows the overlay, sets
 * the animator's fade flag, and loads the named scene once the alpha reaches exactly 1. Callers
 * must run it through StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneControl : MonoBehaviour 
{
	private Image image;
	private Animator anim;
	private GameObject imageTransition;

	void Start ()
	{
		imageTransition = gameObject.transform.GetChild(0).gameObject;
		imageTransition.SetActive(true);
		image = imageTransition.GetComponent<Image> ();
		anim = imageTransition.GetComponent<Animator> ();
		StartCoroutine (destroyFadingIn ());
	}

	// For fading image to complete transparent 
	private IEnumerator destroyFadingIn()
	{
		yield return new WaitUntil(() => { return image.color.a == 0; });
		imageTransition.SetActive(false);
	}

	// Fade image to complete visible 
	public IEnumerator fadingSceneExchange(string scene)
	{
		imageTransition.SetActive(true);
		anim.SetBool ("fade", true);
		yield return new WaitUntil(() => { return image.color.a == 1; });
		SceneManager.LoadScene(scene);
	}
}

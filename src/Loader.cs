/*
 * Creates the shared game manager from its prefab when no instance exists yet.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loader : MonoBehaviour 
{
	public GameObject gameManager;
	
	void Awake ()
	{
		if (GameManager.instance==null){
			Instantiate(gameManager);
		}
	}
}

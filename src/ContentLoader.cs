/*
 * When no Main instance exists yet, loads the "Init" scene additively, which keeps the current
 * scene loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ContentLoader : MonoBehaviour {


	void Awake () 
	{	
		if(Main.Instance == null)
		{
			SceneManager.LoadScene("Init", LoadSceneMode.Additive);
		}
	}
}

using UnityEngine;
using UnityEngine.SceneManagement;

public class Preloading : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        // Loads in single mode, so "main" replaces this scene once it is ready.
        SceneManager.LoadSceneAsync("main");
    }
}

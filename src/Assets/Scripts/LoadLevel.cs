/*
 * Loads the scene at build index 0 when invoked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadLevel : MonoBehaviour {

	public void LoadLvl () {
		
		SceneManager.LoadScene (0);

	}
}

using UnityEngine;

/// <summary>
/// The root of the "Loader" scene: it loads the scene SceneController.LoadSceneWithLoader asked for.
/// </summary>
public class Loader : MonoBehaviour {

	void Start () {
		SceneController.LoadSceneAsync(SceneController.GetSceneNameToLoad());
	}
}

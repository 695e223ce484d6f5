using UnityEngine;

/*
 * Tells the GameController to shut down the app
 */
public class ExitGame : MonoBehaviour {
	
	/// <summary>
	/// The shutdown is handed to GameController rather than quitting here.
	/// </summary>
	public void Exit() {
		GameController.GetRef().ExitGame();
	}
	
}

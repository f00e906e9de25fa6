using UnityEngine;

/// <summary>
/// The menu. Its level-mode and time-mode buttons start a round, the reverse of
/// PlayController.BackMenu.
/// </summary>
public class BGSCript : MonoBehaviour {
	public GameObject menu;
	public GameObject panelGame;

	public void setactive(bool active) {
		menu.SetActive(active);
	}

	void LevelMode() {
		Level.GetInstance().loadLevelMode();
		Level.GetInstance().initLevel(Level.GetInstance().savedLevel);
		play();
	}

	void TimeMode() {
		Level.GetInstance().loadTimeMode();
		Level.GetInstance().initGame();
		play();
	}

	void play() {
		setactive(false);
		panelGame.SetActive(true);
		GameObject.Find("tk2dCamera").transform.position=new Vector3(0,0,-500);
		Instantiate(Resources.Load("Game"),new Vector3(0,0,0),transform.rotation);
	}
}

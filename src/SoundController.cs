/*
 * Reads the saved Sound preference (default True) at start and loops the menu clip if it is on,
 * otherwise shows the Sound Off sprite. Click flips the static isSound, saves it, and switches the
 * sprite and playback.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {
	public AudioClip menu;
	public static bool isSound;
	void Start() {
		string tmp = PlayerPrefs.GetString("Sound","True");
		isSound = System.Convert.ToBoolean(tmp);
		this.audio.loop = true;
		this.audio.clip = menu;
		if (isSound) {
			this.audio.Play();
		} else {
			this.GetComponent<UISprite>().spriteName = "Sound Off";
		}
	}
	public void Click() {
		isSound = !isSound;
		PlayerPrefs.SetString("Sound", isSound.ToString());
		if (isSound) {
			this.GetComponent<UISprite>().spriteName = "Sound On";
			this.audio.Play();
		} else {
			this.GetComponent<UISprite>().spriteName = "Sound Off";
			this.audio.Stop();
		}
	}
}

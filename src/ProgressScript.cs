/*
 * Refreshes the HUD each frame from Level's shared fields: score, high score, the level target or
 * the timed-mode countdown, and a combo multiplier bar. addBonus raises the multiplier and
 * restarts its five-second window. When the window runs out, the multiplier falls back to 1.
 */
using UnityEngine;

public class ProgressScript : MonoBehaviour {

	private const int timeMax=5;
	public UISprite progress;
	public UILabel text;
	public UILabel score;
	public UILabel highscore;
	public UILabel target;
	private float time;
	void Start () {
		highscore.text="High score: "+Level.highScore;
		target.gameObject.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () {
		if(Level.bonus<=1) {
			text.gameObject.SetActive(false);
			progress.gameObject.SetActive(false);
		} else {
			text.gameObject.SetActive(true);
			progress.gameObject.SetActive(true);
			time-=Time.deltaTime;
			if(time<0f) {
				time=timeMax;
				Level.bonus=1;
			}
			// The bar width follows the remaining window, so 2.5 seconds left gives half width.
			progress.transform.localScale=new Vector3(time/timeMax,1f,1f);
			text.text="x"+Level.bonus.ToString();
		}

		score.text="Score: "+Level.score;
		if(Level.mode==Level.LEVEL_MODE) {
			target.fontSize=34;
		} else {
			target.fontSize=54;
		}

		if(Level.mode==Level.LEVEL_MODE) {
			if(Level.GetInstance().targetBrick>0) {
				target.text= "Target: "+Level.GetInstance().targetBrick;
			} else {
				target.text="Target: 0";
			}
		} else if(Level.GetInstance().state==Level.PLAY ) {
			if(Level.GetInstance().time>0) {
				// The timed-mode clock counts down here only during PLAY and stops once it reaches
				// zero or just below.
				Level.GetInstance().time-=Time.deltaTime;
			}
			target.text=((int)Level.GetInstance().time).ToString();
		} else if(Level.GetInstance().state==Level.IDLE ) {
			target.text= "90";
		}

		highscore.text="High score: "+Level.highScore;
	}

	public void addBonus() {
		Level.bonus++;
		time=timeMax;
	}
}

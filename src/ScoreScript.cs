/*
 * Floating score label: init sets its text and position before Start places it.
 */
using UnityEngine;

public class ScoreScript : MonoBehaviour {
	float x;
	float y;
	int score;
	// Use this for initialization
	void Start () {
		transform.localPosition=new Vector3(x,y-3.6f,-1);
	}
	
	public void init(string des,float x,float y,int score) {
		GetComponent<UILabel>().text=des;
		this.x=x;
		this.y=y;
		this.score=score;
	}

	public void onFinish() {

		// The points reach Level.score 0.3 seconds later in Finish, and then the label is removed.
		Invoke("Finish",.3f);
		
	}

	void Finish() {
		Level.score+=score;
		DestroyImmediate(gameObject);
	}
}

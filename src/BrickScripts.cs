/*
 * Drives one brick object. On Start it rolls a random type and shows either a sprite or an
 * animation. It is later removed either through destruct or, after a thunder effect, through the
 * delayed detroy. Each removal path spawns a score label, an effect and a sound. Removing an
 * ordinary brick lowers the level's remaining target count in OnDestroy.
 */
using UnityEngine;

public class BrickScripts : MonoBehaviour {
	tk2dSprite image;
	public Brick data;
	tk2dSpriteAnimator anim;
	public GameObject effectEnd;
	public GameObject effectBoom;
	public GameObject effThunder;
	public GameObject effThunderExp;
	public GameObject effThunder1;
	public GameObject effThunderExp1;
	public bool isNeedCheck=false;
	public AudioClip sound_explode;
	public AudioClip sound_thunder;
	public AudioClip sound_normal;
	public GameObject score;
	// Use this for initialization
	void Start () {
		image=GetComponent<tk2dSprite>();
		// A roll of 0 to 99 below specialPercent gives a special brick; with specialPercent 4,
		// rolls 0 to 3 do, about one in 25.
		int rdSpecial=UnityEngine.Random.Range(0,100);
		if(rdSpecial<Level.GetInstance().specialPercent) {
			// Random.Range with ints excludes the upper bound, so ACROSS+1 yields 9, 10 or 11.
			data=new Brick(UnityEngine.Random.Range(Brick.BOOM,Brick.ACROSS+1));
		} else {
			// Ordinary types run from 0 to brickType-1, and the sprite name is the prefix plus
			// that number, so type 2 gives brick1/2.
			data=new Brick(UnityEngine.Random.Range(0,Level.GetInstance().brickType));
			image.SetSprite(Brick.IMAGENAME[0]+data.type);
			
		}
		anim=GetComponent<tk2dSpriteAnimator>();
		if(data.type==Brick.BOOM) {
			anim.Play("BrickBoom");
		} else if(data.type==Brick.ACROSS) {
			anim.Play("BrickSpecial2");
		} else if(data.type==Brick.CROSS) {
			anim.Play("BrickSpecial1");
		}
		isNeedCheck=false;
	}
	
	// Update is called once per frame
	void Update () {
		// This runs once the BrickEnd animation started by destruct has finished; then the effect
		// and sound play and the object is removed.
		if(data.isDetruct &&!anim.IsPlaying("BrickEnd")) {
			GameObject obj=Instantiate(effectEnd) as GameObject;
			obj.transform.position=transform.position-new Vector3(0,3.6f,2);
			AudioSource.PlayClipAtPoint(sound_normal, transform.position);
			DestroyImmediate(gameObject);
		}
		if(data.isCheck) {
			data.isCheck=false;
		 
		}
	}

	public void destruct() {	

		GameObject score=Instantiate(this.score) as GameObject;
		// The label position maps world units to label coordinates by scaling by 10 and offsetting
		// by 360 and 640, so world x 36 gives label x 0.
		score.GetComponent<ScoreScript>().init("+"+Level.bonus,-360+10*transform.position.x,-640+10*transform.position.y,Level.bonus);
		// Ordinary bricks wait for BrickEnd and finish in Update; special types are removed at
		// once with their own effect.
		if(data.type<8) {
		 
			anim.Play("BrickEnd");
			data.isDetruct=true;

		} else if(data.type==Brick.BOOM) {
			GameObject obj=Instantiate(effectBoom) as GameObject;
			obj.transform.position=transform.position-new Vector3(0,3.6f,20);
			AudioSource.PlayClipAtPoint(sound_explode, transform.position);
			DestroyImmediate(gameObject);
		} else if(data.type==Brick.ACROSS) {
			GameObject obj=Instantiate(effThunderExp) as GameObject;
			obj.transform.position=transform.position-new Vector3(0,3.6f,40);
			AudioSource.PlayClipAtPoint(sound_thunder, transform.position);
			DestroyImmediate(gameObject);
		}else if(data.type==Brick.CROSS) {
			GameObject obj=Instantiate(effThunderExp1) as GameObject;
			AudioSource.PlayClipAtPoint(sound_thunder, transform.position);
			obj.transform.position=transform.position-new Vector3(0,3.6f,40);
			DestroyImmediate(gameObject);
		}
		
	}

	/// <summary>
	/// The bolt effect is parented to this brick so it moves with it, and the brick is cleared one
	/// second later through detroy.
	/// </summary>
	public void thunder() { 
		GameObject obj=Instantiate(effThunder) as GameObject;
			obj.transform.parent=transform;
			obj.transform.position=transform.position-new Vector3(0,3.6f,10);
			Invoke("detroy",1f);
		}

	public void thunder1() { 
		GameObject obj=Instantiate(effThunder1) as GameObject;
			obj.transform.parent=transform;
			obj.transform.position=transform.position-new Vector3(0,3.6f,10);
			Invoke("detroy",1f);
		}

	void detroy() {
		GameObject score=Instantiate(this.score) as GameObject;
		score.GetComponent<ScoreScript>().init("+"+Level.bonus,-360+10*transform.position.x,-640+10*transform.position.y,Level.bonus);
		GameObject obj=Instantiate(effectEnd) as GameObject;
			obj.transform.position=transform.position-new Vector3(0,3.6f,2);
			AudioSource.PlayClipAtPoint(sound_normal, transform.position);
			DestroyImmediate(gameObject);
	}

	/// <summary>
	/// Only ordinary types count toward the level target, so removing a special brick leaves
	/// targetBrick unchanged.
	/// </summary>
	void OnDestroy() {
		if(data.type<8) {
 
			Level.GetInstance().targetBrick--;

		}
	}
}

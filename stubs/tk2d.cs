// Stand-in for the 2D Toolkit plug-in: the sprite and its animator, with the members the game calls.
// Nothing is drawn; an animation clip plays for clipLength seconds of game time, then stops.
using UnityEngine;

public class tk2dSprite : MonoBehaviour {
	public Color color=new Color(1, 1, 1);

	public void SetSprite(string spriteName) {
	}
}

public class tk2dSpriteAnimator : MonoBehaviour {
	public float clipLength;
	string clip;
	float end;

	public void Play(string name) {
		clip=name;
		end=Time.time+clipLength;
	}

	public bool IsPlaying(string name) {
		return clip==name && Time.time<end;
	}
}

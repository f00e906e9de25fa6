// Stand-in for the NGUI plug-in: a label's text and font size and a sprite's name, which the host
// prints in place of drawing them.
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text;
	public int fontSize;
}

public class UISprite : MonoBehaviour {
	public string spriteName;
}

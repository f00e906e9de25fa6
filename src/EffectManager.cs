using UnityEngine;

/// <summary>
/// The start banner: shows Text and goes away after 3 s, before play starts at 6 s.
/// </summary>
public class EffectManager : MonoBehaviour {
	public string Text;

	void Start () {
		GetComponent<UILabel>().text=Text;
		Invoke("Finish",3f);
	}

	void Finish() {
		DestroyImmediate(gameObject);
	}
}

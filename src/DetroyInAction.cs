using UnityEngine;

/// <summary>
/// Removes the game panel and everything on it at once.
/// </summary>
public class DetroyInAction : MonoBehaviour {

	public void destroy() {
		DestroyImmediate(gameObject);
	}
}

// Stand-in for the EasyTouch plug-in: the host raises the touch events with a finger's point, given
// in world units of the board the camera looks at.
using UnityEngine;

public class EasyTouch {
	public static System.Action<Gesture> On_TouchStart;
	public static System.Action<Gesture> On_TouchUp;
	public static System.Action<Gesture> On_Swipe;
}

public class Gesture {
	public Vector2 position;

	public Vector3 GetTouchToWordlPoint(float z) {
		return new Vector3(position.x, position.y, z);
	}
}

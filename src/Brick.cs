/*
 * Plain data for one brick: its type number and the flags set while it is cleared.
 */
using UnityEngine;

public class Brick {

	/// <summary>
	/// Special types sit above the ordinary range 0 to 7.
	/// </summary>
	public const int BOOM = 9;
	public const int CROSS = 10;
	public const int ACROSS = 11;
	public const float WIDTH = 9;
	public const float HEIGHT = 7.2f;
	public static string[] IMAGENAME=new string[]{"brick1/","bl1/","bl2/"};//img
	public int type;
	public bool isDetruct; 
	public bool isCheck;
	public bool isBoomed;
	public Brick (int type) {
		this.type=type;
		isDetruct=false;
		isCheck=false;
	}
}

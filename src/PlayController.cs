/*
 * Runs one round of a column brick game. After a delay it starts each column's feed timer
 * according to the level's push mode, and each frame it checks for a win or loss and drags any
 * lifted bricks toward the finger. EasyTouch events drive the input: a touch lifts a run of
 * same-typed bricks from the column under the finger, a swipe moves the drag target, and a release
 * drops them into the column under the finger. checkEatable then either fires a special brick or
 * destroys a connected group of four or more. pickUpList, matchList, curIndex and mousePos are
 * shared between these handlers.
 */
using UnityEngine;

public class PlayController : MonoBehaviour {

	public AudioClip sound_win;
	public AudioClip sound_fail;
	public GameObject popup;
	public CollumScripts[] listCol;
	public GameObject bg;
	public GameObject startLv;

	public System.Collections.Generic.List<BrickScripts> pickUpList;
	public Transform endPos;

	/// <summary>
	/// Holds the connected group found by checkBricks. It is reused by every check and emptied at
	/// the end of checkEatable.
	/// </summary>
	System.Collections.Generic.List<BrickScripts> matchList;

	private enum Direction {UP=0, DOWN=1, LEFT=2, RIGHT=3, NONE=4};
	
	/// <summary>
	/// Sign of the per-second tint change. One value is shared by all lifted bricks, so they pulse
	/// together.
	/// </summary>
	int tintDirection = 1;
	private int curIndex;
	/// <summary>
	/// Drag speed in world units per second, used by move.
	/// </summary>
	private float vMove = 200f;
	private Vector2 mousePos;

	private bool isPause;
	private bool isPress;

	public ProgressScript scr;
	
	
	void Start() {
		pickUpList = new System.Collections.Generic.List<BrickScripts>();
		matchList = new System.Collections.Generic.List<BrickScripts>();
		// Play state is set only after 6 seconds, so input and CheckGameState stay idle until
		// then.
		Invoke("startGame", 6f);
	}
	
	/// <summary>
	/// PLAY marks play as running. Input and CheckGameState do nothing in any other state.
	/// </summary>
	void startGame() {
		int feedInterval = 2;
		Level.GetInstance().state = Level.PLAY;
		if (Level.GetInstance().pushMode == 0) {
			        
			for (int i = 0; i < listCol.Length; i++) {
				listCol[i].startInvoke(1f, feedInterval);    
			}
		} else if (Level.GetInstance().pushMode == 1) {
			// Even columns start feeding at 1 s and odd columns at 3.5 s, so neighbouring columns
			// are staggered.
			for (int i = 0; i < listCol.Length; i++) {
				if (i % 2 == 0) {
					listCol[i].startInvoke(1f, feedInterval);
				} else {
					listCol[i].startInvoke(3.5f, feedInterval);
				}
			}
        } else if (Level.GetInstance().pushMode == 2) {
            // Pairs column i with 7 - i from the outside in: pairs (0,7), (1,6), (2,5) and (3,4)
            // start at 1, 2.25, 3.5 and 4.75 seconds.
            for (int i = 0; i < 4; i++) {
                listCol[i].startInvoke(1 + i * 1.25f, feedInterval);
                listCol[7 -i].startInvoke(1 + i * 1.25f, feedInterval);
            }
        }
	}
	
	/// <summary>
	/// Checks for the win condition first, then checks each column for a loss. Every ending sets
	/// POPUP, stops all column timers and shows a popup, whose buttons call Victory, GameOver,
	/// BackMenu or Continue by name.
	/// </summary>
	void CheckGameState() {
		Level level = Level.GetInstance();
		if (level.state == Level.PLAY) {
			if (Level.mode == Level.LEVEL_MODE) {
				// The level is won once targetBrick is zero or below, and the saved level becomes
				// the next one.
				if (level.targetBrick <= 0) {
					//save level
					Level.GetInstance().saveLevelMode(Level.GetInstance().levelNumber + 1);
                    
					for (int i = 0; i < listCol.Length; i++) {
						listCol[i].cancelInvoke();    
					}
					level.state = Level.POPUP;
					GameObject tmp = Instantiate(popup) as GameObject;
					AudioSource.PlayClipAtPoint(sound_win, this.transform.position);

					// The last text names the next level, so levelNumber 3 shows Level 4.
					tmp.GetComponent<ConfirmPopup>().init(gameObject, "Victory", "BackMenu", "Mission Completed", "Do you want to continue?", "Level " + (level.levelNumber + 1));
				}
			} else {
				// Time mode ends when time reaches zero or below. It plays the win sound, and its
				// confirm button replays through GameOver.
				if (level.time <= 0) {
					Level.GetInstance().saveTimeMode();

					for (int i = 0; i < listCol.Length; i++) {
						listCol[i].cancelInvoke();    
					}
					level.state = Level.POPUP;
					GameObject tmp = Instantiate(popup) as GameObject;
					AudioSource.PlayClipAtPoint(sound_win, this.transform.position);
					tmp.GetComponent<ConfirmPopup>().init(gameObject, "GameOver", "BackMenu", "Time up!", "Do you want to try again?", "Replay");
				}
			}
			
            // A column loses once its last brick sinks below endPos plus 3.6, which is half a
            // brick height. The loop runs only while no ending was shown this frame and breaks
            // after the first losing column, so only one popup is shown.
            for (int i = 0; i < listCol.Length && level.state == Level.PLAY; i++) {
                if (listCol[i].listBrick.Count == 0)
                    continue;
                // Only the last entry of each column is tested, and a null last entry is skipped.
                if (listCol[i].listBrick[listCol[i].listBrick.Count - 1] !=null)
                    if (listCol[i].listBrick[listCol[i].listBrick.Count - 1].transform.position.y < (endPos.position.y + 3.6f)) {
                        // On a loss in level mode the current level is saved, not the next one.
                        if (Level.mode == Level.LEVEL_MODE)
                            Level.GetInstance().saveLevelMode(Level.GetInstance().levelNumber);
                        level.state = Level.POPUP;
                        for (int j = 0; j < listCol.Length; j++) {
                            listCol[j].cancelInvoke();    
                        }
                        GameObject tmp = Instantiate(popup) as GameObject;
						    AudioSource.PlayClipAtPoint(sound_fail, this.transform.position);

                        tmp.GetComponent<ConfirmPopup>().init(gameObject, "GameOver", "BackMenu", "You lose!", "Do you want to try again?", "Replay");
                        break;
                    }
            }

		}
	}
	
	void GameOver(){
		// Unparents itself before the panel is destroyed, then spawns a fresh Game prefab from
		// Resources at the origin and removes this object with DestroyImmediate.
		GameObject panel = transform.parent.gameObject;
		transform.parent = null;
		panel.GetComponent<DetroyInAction>().destroy();
		// Restarts the same level in level mode, or a new game in time mode.
		if (Level.mode == Level.LEVEL_MODE)
			Level.GetInstance().initLevel(Level.GetInstance().levelNumber);
		else 
			Level.GetInstance().initGame();
		Instantiate(Resources.Load("Game"), new Vector3(0, 0, 0),transform.rotation);
		DestroyImmediate(this.gameObject);
	}
	void Victory() {
		// Acts only in level mode. Time mode never offers Victory.
		if (Level.mode == Level.LEVEL_MODE) {
			GameObject panel = transform.parent.gameObject;
			transform.parent = null;
			panel.GetComponent<DetroyInAction>().destroy();
			Level.GetInstance().initLevel(Level.GetInstance().levelNumber + 1);
			Instantiate(Resources.Load("Game"), new Vector3(0, 0, 0),transform.rotation);
			DestroyImmediate(this.gameObject);
		}
	}
	
	void BackMenu() {
		GameObject panel = transform.parent.gameObject;
		transform.parent = null;
		// Restores the background, hides PanelGame and moves tk2dCamera to a fixed position away
		// from the play area.
		GameObject.Find("BackGround").GetComponent<BGSCript>().setactive(true);
		panel.GetComponent<DetroyInAction>().destroy();
		GameObject.Find("PanelGame").SetActive(false);
		GameObject.Find("tk2dCamera").transform.position = new Vector3(-80, 0, -500);
		DestroyImmediate(this.gameObject);
		isPause = false;
		// Undoes the zero timeScale set by the pause popup, so the menu runs at normal speed.
		Time.timeScale = 1f;
	}
	
	/// <summary>
	/// Called by name from the pause popup's confirm button to undo the pause set in Update.
	/// </summary>
	public void Continue() {        
		Time.timeScale = 1f;
		isPause = false;
    }   
	
	void Update() {
		
		CheckGameState();
		
		// GetKey is true on every frame the key is held, and isPause keeps a second pause popup
		// from opening.
		if (Input.GetKey(KeyCode.Escape) && !isPause && Level.GetInstance().state == Level.PLAY) {
			GameObject tmp = Instantiate(popup) as GameObject;
			tmp.GetComponent<ConfirmPopup>().init(gameObject, "Continue", "BackMenu", "Pause", "Do you want to continue?", "Continue");
			Time.timeScale = 0f;
			isPause = true;
		}
		
		if (pickUpList.Count > 0) {
			for (int i = 0; i < pickUpList.Count; i++) {

			// Stacks the lifted bricks above the finger: entry i of n aims (n - i) brick heights
			// up. With 3 bricks, entry 0 aims 3 heights up and entry 2 aims 1 height up.
			move(pickUpList[i].transform, new Vector2(mousePos.x, mousePos.y + Brick.HEIGHT * (pickUpList.Count - i)));

				tk2dSprite tmpSprite = pickUpList[i].transform.GetComponent<tk2dSprite>();
				// Red at 1 or above starts dimming, and red below 0.5 starts brightening. All
				// three channels change by deltaTime per frame, and alpha stays at 1.
				if (tmpSprite.color.r >=1f) {
					tintDirection = -1;
				} else if (tmpSprite.color.r < 0.5f) {
					tintDirection = 1;
				}
				tmpSprite.color = new Color(tmpSprite.color.r + tintDirection * Time.deltaTime, tmpSprite.color.g + tintDirection * Time.deltaTime, tmpSprite.color.b + tintDirection * Time.deltaTime);
			}
		}
		
		
	}
	
	void OnEnable() {
		// The same handlers are removed in both OnDisable and OnDestroy. Removing a handler that
		// is not subscribed does nothing.
		EasyTouch.On_TouchStart +=On_TouchStart;
		EasyTouch.On_TouchUp +=On_TouchUp;
		EasyTouch.On_Swipe += On_Swipe;
		GameObject tmp = Instantiate(startLv) as GameObject;
		// Shows a banner reading Level N in level mode, or Start otherwise.
		tmp.transform.position = new Vector3(36, 64, -10);
		if (Level.mode == Level.LEVEL_MODE) {
			tmp.GetComponent<EffectManager>().Text = "Level " + Level.GetInstance().levelNumber;
		} else {
			tmp.GetComponent<EffectManager>().Text = "Start";
		}
	}
	void OnDisable() {
		UnsubscribeEvent();

	}
	void OnDestroy() {
		UnsubscribeEvent();	
	}
	void UnsubscribeEvent(){
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_Swipe -= On_Swipe;	
	}
	
	//input
	public void On_TouchStart(Gesture gesture) {
		if (Level.GetInstance().state != 1)
			return;
		if (isPause)
			return;
		// Blocks a second touch start until On_TouchUp clears isPress.
		if (!isPress) {
			isPress = true;
		} else
			return;
		// World x divided by Brick.WIDTH and truncated gives the column. Any x from 2*WIDTH up to
		// 3*WIDTH maps to column 2.
		int index = (int)(gesture.GetTouchToWordlPoint(0).x/Brick.WIDTH);
		mousePos = gesture.GetTouchToWordlPoint(0);
		curIndex = index;
		if (listCol[index].listBrick.Count > 0) {
			int type = listCol[index].listBrick[listCol[index].listBrick.Count - 1].data.type;
			// Type 8 and above are special bricks, and only the last brick is lifted, on its own.
			if (type >= 8) {
				BrickScripts brick =  listCol[index].listBrick[listCol[index].listBrick.Count - 1];
				pickUpList.Insert(0, brick);
			} else {
				// Walks back from the end of listBrick and collects the unbroken run of the same
				// type that is not being destroyed. Inserting at 0 keeps column order, with the
				// last brick last.
				for (int i = listCol[index].listBrick.Count - 1; i >= 0; i--) {
					if (listCol[index].listBrick[i].data.type == type && listCol[index].listBrick[i].data.isDetruct == false) {
						pickUpList.Insert(0, listCol[index].listBrick[i]);
					} else 
						break;
				}
			}
		} 
		// The lift only counts if the touch hits a collected brick: one at most one Brick.HEIGHT
		// above the touch, not below it, and within 4.5 horizontally. Otherwise the list is
		// cleared and the bricks stay put.
		bool success = false;
		for (int i = 0; i < pickUpList.Count; i++) {
			if (pickUpList[i].transform.position.y - mousePos.y <= Brick.HEIGHT) {
				if (pickUpList[i].transform.position.y - mousePos.y >= 0) {
					if (Mathf.Abs(pickUpList[i].transform.position.x - mousePos.x) <= 4.5f) {
						success = true;
						break;
					}
				}
			}
		}
		if (!success)
			pickUpList.Clear();
		else 
		{
			// Detached bricks leave their column list, so Update can drag them freely.
			for (int i = 0; i < pickUpList.Count; i++) {
				pickUpList[i].transform.parent = null;
				listCol[index].listBrick.Remove(pickUpList[i]);
			}
		}
		
	}
	
	public void On_TouchUp(Gesture gesture) {
		isPress = false;
		// The column under the release point receives every lifted brick, appended in list order.
		int index = (int)(gesture.GetTouchToWordlPoint(0).x/Brick.WIDTH);
		
		curIndex = index;
		// i stays at 0. Each pass moves the head brick and then removes it,
		// so the loop drains the whole list into the target column.
		for (int i = 0; i < pickUpList.Count; ) {
			pickUpList[i].transform.parent = listCol[curIndex].gameObject.transform.Find("BrickList");
			listCol[curIndex].listBrick.Add(pickUpList[i]);
			// Snaps x to column curIndex at offset 4.5 and keeps the current y. The brick's colour
			// is reset from the pulse and it is flagged with isNeedCheck.
			pickUpList[i].transform.position = new Vector3(curIndex*Brick.WIDTH + 4.5f, pickUpList[i].transform.position.y, pickUpList[i].transform.position.z);
			pickUpList[i].transform.GetComponent<tk2dSprite>().color = new Color(1, 1, 1);
			pickUpList[i].isNeedCheck = true;
			pickUpList.RemoveAt(i);
		}

		
	}
	
	public void checkEatable(int indexCol, int indexBrick) {
		// A special brick is destructed first and then fires its effect. Boom and Across are
		// exclusive branches, and Cross is tested separately. This path returns before matchList
		// is cleared, since nothing was added to it.
		if (listCol[indexCol].listBrick[indexBrick].data.type >= 8) {
			listCol[indexCol].listBrick[indexBrick].destruct();
			if (listCol[indexCol].listBrick[indexBrick].data.type == Brick.BOOM) {
				Boom(indexCol, indexBrick);
			} else if (listCol[indexCol].listBrick[indexBrick].data.type == Brick.ACROSS) {
				Across(indexCol, indexBrick);
			}
			
			if (listCol[indexCol].listBrick[indexBrick].data.type == Brick.CROSS) {
				Cross(indexCol, indexBrick);
			}
			return;
		} else {
			
			// A group of three does nothing. Four or more are destructed, and Progress receives
			// one bonus per group.
			checkBricks(indexCol, indexBrick);
			if (matchList.Count >= 4) {
				for (int i = 0; i < matchList.Count; i ++) {
					matchList[i].destruct();	
				}
				
				scr = GameObject.Find("Progress").GetComponent<ProgressScript>();
				scr.addBonus();
			}
		}
		// matchList is reused by every check, so it must be emptied before the next flood fill.
		matchList.Clear();
	}

	//end input
	
	void On_Swipe(Gesture gesture) {
		// Tracks the finger so Update drags the lifted bricks toward it.
		int index = (int)(gesture.GetTouchToWordlPoint(0).x/Brick.WIDTH);
		mousePos = gesture.GetTouchToWordlPoint(0);
		if (curIndex != index) {
			curIndex = index;
		}
	}
	
	/// <summary>
	/// DOWN is list index + 1 and UP is index - 1. LEFT and RIGHT take the same list index in the
	/// neighbouring column, so rows align by index, not by position. Any neighbour out of range
	/// gives null. The right edge and NONE both assume columns 0 to 7.
	/// </summary>
	private BrickScripts getBrick(int colIndex, int indexBrick, Direction direct) {
		switch (direct) {
		case Direction.DOWN:
			if (indexBrick + 1 >= listCol[colIndex].listBrick.Count)
				return null;
			else
				return listCol[colIndex].listBrick[indexBrick + 1];
			
		case Direction.UP:
			if (indexBrick - 1 < 0)
				return null;
			else
				return listCol[colIndex].listBrick[indexBrick - 1];
			
		case Direction.LEFT:
			if (colIndex - 1 < 0)
				return null;
			if (indexBrick >= listCol[colIndex - 1].listBrick.Count)
				return null;
			else
				return listCol[colIndex - 1].listBrick[indexBrick];
			
		case Direction.RIGHT:
			if (colIndex + 1 >= 8) 
				return null;
			if (indexBrick >= listCol[colIndex + 1].listBrick.Count)
				return null;
			else
				return listCol[colIndex + 1].listBrick[indexBrick];
			
		case Direction.NONE:
			if (colIndex < 0 || colIndex >= 8)
				return null;
			if (indexBrick < 0 || indexBrick >= listCol[colIndex].listBrick.Count)
				return null;
			return listCol[colIndex].listBrick[indexBrick];
			
		default :
			return null;
		}
	}
	
	/// <summary>
	/// Recursive flood fill over same-typed neighbours. isCheck marks a brick as visited, so each
	/// one is added once.
	/// </summary>
	private void checkBricks(int indexCol, int indexBrick) {
		BrickScripts cur = getBrick(indexCol , indexBrick, Direction.NONE);
		cur.data.isCheck = true;
		matchList.Add(cur);
		
		BrickScripts left = getBrick(indexCol, indexBrick, Direction.LEFT);
		if (left != null && !left.data.isCheck && left.data.type == cur.data.type) {
			checkBricks(indexCol - 1, indexBrick);
		}
		
		BrickScripts right = getBrick(indexCol, indexBrick, Direction.RIGHT);
		if (right != null && !right.data.isCheck && right.data.type == cur.data.type) {
			checkBricks(indexCol + 1, indexBrick);
		}
		
		BrickScripts up = getBrick(indexCol, indexBrick, Direction.UP);
		if (up != null && !up.data.isCheck && up.data.type == cur.data.type) {
			checkBricks(indexCol, indexBrick - 1);
		}
		
		BrickScripts down = getBrick(indexCol, indexBrick, Direction.DOWN);
		if (down != null && !down.data.isCheck && down.data.type == cur.data.type) {
			checkBricks(indexCol, indexBrick + 1);
		}
	}
	
	private void move(Transform aTrans, Vector2 pos) {
		// Snaps to the target when within 2 units. Otherwise it steps vMove * deltaTime along the
		// unit direction: at 60 fps that is about 3.3 units per frame. z is forced to -10.
		if (Vector2.Distance (aTrans.position, pos) < 2) {
			aTrans.position = new Vector3(pos.x, pos.y, aTrans.position.z);
			return;
		}
		Vector2 moveVec = pos - new Vector2(aTrans.position.x, aTrans.position.y);
		float distance = Mathf.Sqrt(moveVec.x*moveVec.x + moveVec.y*moveVec.y);
		Vector2 moveVector = new Vector2(moveVec.x/distance, moveVec.y/distance);
		aTrans.position = new Vector3(aTrans.position.x + moveVector.x * vMove * Time.deltaTime, aTrans.position.y + moveVector.y * vMove * Time.deltaTime, -10);
	}
    
	/// <summary>
	/// Returns the angle from p1 to p2 in degrees, in the range -180 to 180. From (0,0) to (0,1)
	/// gives 90.
	/// </summary>
	public static float GetAngleOfLineBetweenTwoPoints(Vector2 p1, Vector2 p2) {
        float xDiff = p2.x - p1.x;
        float yDiff = p2.y - p1.y;
        return Mathf.Atan2(yDiff, xDiff) * (180 / Mathf.PI);
    }
	
	/// <summary>
	/// Covers the 3x3 block around the brick, skipping cells that are out of range, null, already
	/// destructing or already boomed. Marking isBoomed first stops recursion from firing this brick
	/// again. Nested specials fire their effect and are then destructed.
	/// </summary>
	public void Boom(int indexCol, int indexBrick) {
		listCol[indexCol].listBrick[indexBrick].data.isBoomed = true;
		for (int j = indexCol -1; j <= indexCol + 1; j++) {
			for (int k = indexBrick - 1; k <= indexBrick + 1; k++) {
				if (j < 0 || j >= 8 || k < 0 || k >= listCol[j].listBrick.Count ||
				    listCol[j].listBrick[k] == null || listCol[j].listBrick[k].data.isDetruct == true || listCol[j].listBrick[k].data.isBoomed == true)
					continue;
				if (listCol[j].listBrick[k].data.type < 8) {
					listCol[j].listBrick[k].destruct();	
				} else if (listCol[j].listBrick[k].data.type == Brick.BOOM) {
					Boom(j, k);		
				    listCol[j].listBrick[k].destruct();
				} else if (listCol[j].listBrick[k].data.type == Brick.ACROSS) {
					Across(j, k);
					listCol[j].listBrick[k].destruct();
				
				} else if (listCol[j].listBrick[k].data.type == Brick.CROSS) {
					Cross(j, k);
					listCol[j].listBrick[k].destruct();
				}
			}
		}
	}

	/// <summary>
	/// Walks the same column from list index indexBrick - 1 down to 0. Ordinary bricks get
	/// thunder(), and specials are destructed before their effect fires.
	/// </summary>
	public void Across(int indexCol, int indexBrick) {
		listCol[indexCol].listBrick[indexBrick].data.isBoomed = true;
		for (int i = indexBrick - 1; i >=0; i --) {
			if (listCol[indexCol].listBrick[i] == null || listCol[indexCol].listBrick[i].data.isDetruct == true || listCol[indexCol].listBrick[i].data.isBoomed == true)
				continue;
			if (listCol[indexCol].listBrick[i].data.type < 8) {
				listCol[indexCol].listBrick[i].thunder();
			} else if (listCol[indexCol].listBrick[i].data.type == Brick.BOOM) {
				listCol[indexCol].listBrick[i].destruct();
				Boom (indexCol, i);
				
			} else if (listCol[indexCol].listBrick[i].data.type == Brick.ACROSS) {
				listCol[indexCol].listBrick[i].destruct();
				Across (indexCol, i);
				
			} else if (listCol[indexCol].listBrick[i].data.type == Brick.CROSS) {
				listCol[indexCol].listBrick[i].destruct();
				Cross (indexCol, i);
							
			}
		}
	}
	
	/// <summary>
	/// Hits the same list index in every other column among the eight, skipping any column that is
	/// too short. Ordinary bricks get thunder1(), and specials are destructed and then fire.
	/// </summary>
	public void Cross(int indexCol, int indexBrick) {
		listCol[indexCol].listBrick[indexBrick].data.isBoomed = true;
		
		for (int i = 0; i < 8; i++) {
			if (i == indexCol)
				continue;
			if (indexBrick >= listCol[i].listBrick.Count)
				continue;
			if (listCol[i].listBrick[indexBrick] == null || listCol[i].listBrick[indexBrick].data.isDetruct == true || listCol[i].listBrick[indexBrick].data.isBoomed == true)
				continue;
			if (listCol[i].listBrick[indexBrick].data.type < 8) {
				listCol[i].listBrick[indexBrick].thunder1();
			} else if (listCol[i].listBrick[indexBrick].data.type == Brick.BOOM) {
				listCol[i].listBrick[indexBrick].destruct();
				Boom (i, indexBrick);
				
			} else if (listCol[i].listBrick[indexBrick].data.type == Brick.ACROSS) {
				listCol[i].listBrick[indexBrick].destruct();
				Across (i, indexBrick);
				
			} else  if (listCol[i].listBrick[indexBrick].data.type == Brick.CROSS) {
				listCol[i].listBrick[indexBrick].destruct();
				Cross (i, indexBrick);
				
			}
		}
	}
}

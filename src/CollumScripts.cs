/*
 * Manages one column of bricks. It builds the starting stack and, while the repeating invoke runs,
 * spawns a new brick in a feeder driven by a PlayMaker state machine. Each frame it slides every
 * brick toward a slot derived from brickPanel's position. Slot 0 is at the panel and higher list
 * indices sit lower. Destroyed entries are dropped, so the bricks after them rise one slot and are
 * rechecked by the controller when they land.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollumScripts : MonoBehaviour {
	private const float vUpdate=500;
	public Transform feeder;
	public GameObject brick;

	PlayMakerFSM fsm;
	public List<BrickScripts> listBrick;
	public Transform brickPanel;
	public PlayController controller;
	GameObject incomingBrick;
	int index;
	public bool isNeedUpdate=true;
	void Start () {
		listBrick=new  List<BrickScripts>();
		fsm=feeder.GetComponent<PlayMakerFSM>();
		// The column index is x divided by brick width, so x 27 gives column 3; it is passed to
		// checkEatable.
		index= (int)(transform.position.x/Brick.WIDTH);
		for(int i=0;i<Level.GetInstance().startColume;i++) {
			GameObject obj=Instantiate(brick) as GameObject;

			obj.transform.parent=brickPanel;
			obj.transform.position=brickPanel.position+new Vector3(0,i*Brick.HEIGHT,-1);
			
			listBrick.Add(obj.GetComponent<BrickScripts>());

		}
	} 

	/// <summary>
	/// feed repeats every duration seconds after delay until cancelInvoke stops it.
	/// </summary>
	public void startInvoke(float delay,float duration) {
		InvokeRepeating("feed",delay,duration);
	}

	public void cancelInvoke() {
		CancelInvoke("feed");
	}

	void feed() {
		incomingBrick=Instantiate(brick) as GameObject;
		incomingBrick.transform.position=feeder.position+new Vector3(0,Brick.HEIGHT,-1);
		incomingBrick.transform.parent=feeder;
		fsm.Fsm.Event("FEED");
	}

	void Update () {

		if(incomingBrick!=null ) {
			// While the incoming brick is less than one brick height above the panel, the panel is
			// kept exactly one height below it, pushing the column down as the feeder moves.
			if(incomingBrick.transform.position.y-brickPanel.position.y<Brick.HEIGHT) {
				brickPanel.position=incomingBrick.transform.position-new Vector3(0,Brick.HEIGHT,0);
			}
		}

		if(isNeedUpdate) {
 
			for(int i=0;i<listBrick.Count;i++) {


				// A destroyed brick compares equal to null; every ordinary brick after it is
				// flagged for a check once it settles, and i is stepped back so the next entry is
				// not skipped.
				if(listBrick[i]==null) {
					for(int j=i+1;j<listBrick.Count;j++) {
						if(listBrick[j].data.type<8) {
							listBrick[j].isNeedCheck=true;
						}
					}
				 
						listBrick.RemoveAt(i--);
					
					continue;
				}
				Transform tr=listBrick[i].transform;
				// Slot i sits i brick heights below the panel, so slot 2 is 14.4 below; bricks
				// move at vUpdate units per second and snap onto the slot when they pass it.
				float y=brickPanel.position.y-i*Brick.HEIGHT;
				if(tr.position.y<y) {
					tr.position+=new Vector3(0,vUpdate*Time.deltaTime,0);
					if(tr.position.y>=y) {					 
						tr.position=new Vector3(tr.position.x,y,-1);
						// The check runs only when the brick lands on its slot, and once per flag.
						if(listBrick[i].isNeedCheck) {
							controller.checkEatable(index,i);
							listBrick[i].isNeedCheck=false;
						}
					} 
				} else if(tr.position.y>y) {
					tr.position-=new Vector3(0,vUpdate*Time.deltaTime,0);
					if(tr.position.y<=y) {
						tr.position=new Vector3(tr.position.x,y,-1);	
						if(listBrick[i].isNeedCheck ) {
							controller.checkEatable(index,i);
							listBrick[i].isNeedCheck=false;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Takes the incoming brick into the column and clears incomingBrick.
	/// </summary>
	void AddBrick() {
	 
		// Bricks are detached before the panel moves so their world positions stay put, then
		// reattached; the new brick goes in at index 0, shifting every slot down by one.
		BrickScripts[] mBrick=brickPanel.GetComponentsInChildren<BrickScripts>();
		foreach (BrickScripts brick in mBrick)
		{
			brick.transform.parent=null;
		}
		brickPanel.position=transform.position-new Vector3(0,4.2f,0);
		foreach (BrickScripts brick in mBrick)
		{
			brick.transform.parent=brickPanel;
		}

		incomingBrick.transform.parent=brickPanel;
		listBrick.Insert(0,incomingBrick.GetComponent<BrickScripts>());
		incomingBrick=null;
	}
}

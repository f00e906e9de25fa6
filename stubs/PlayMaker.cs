// Stand-in for the PlayMaker plug-in: an FSM that answers its event by sending a message to the
// object its own object hangs under.
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour {
	public string eventName;
	public string message;

	public Fsm Fsm {
		get { return new Fsm(this); }
	}
}

public class Fsm {
	PlayMakerFSM owner;

	public Fsm(PlayMakerFSM owner) {
		this.owner=owner;
	}

	public void Event(string name) {
		if(name==owner.eventName) {
			owner.transform.parent.SendMessage(owner.message);
		}
	}
}

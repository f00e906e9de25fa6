// The console host: builds the scene, reads one command a line from standard input, runs a frame
// after each (wait S runs S seconds of frames) and prints what the screen shows.
using System;
using System.Globalization;
using UnityEngine;

static class Program {
	const string usage="commands: level | time | sound | down X Y | drag X Y | up X Y | esc | yes | no | wait S | quit  (0 <= X < 72, 0 <= Y < 128)";

	static void Main() {
		// Invariant culture makes float.TryParse read "4.5" and ToString("0.#") print a dot
		// whatever the machine's locale is, so typed coordinates and printed positions agree.
		CultureInfo.DefaultThreadCurrentCulture=CultureInfo.InvariantCulture;
		Scene.Build("playerprefs.txt");
		// One frame before the first screen runs every Start, so the menu and its sound state are
		// set up when Show first prints them.
		Engine.Frame();
		Show();
		// The loop ends at the end of input or on "quit", with spaces around it allowed.
		for(string line;(line=Console.ReadLine())!=null && line.Trim()!="quit";) {
			string[] words=line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			float x=0, y=0, seconds=0;
			// A point needs exactly three words, both numbers, inside the 72 by 128 board: "down
			// 4.5 90" gives x 4.5 and y 90, while "down 80 10" fails and falls through to the
			// usage line.
			bool point=words.Length==3 && float.TryParse(words[1], out x) && float.TryParse(words[2], out y) && x>=0 && x<72 && y>=0 && y<128;
			Gesture gesture=new Gesture { position=new Vector2(x, y) };
			if(words.Length==1 && Array.IndexOf(new string[] {"level", "time", "sound", "yes", "no"}, words[0])>=0) {
				if(!Scene.Click(words[0])) {
					Console.WriteLine("no "+words[0]+" button on screen");
				}
			} else if(words.Length==1 && words[0]=="esc") {
				// Escape is held for exactly one frame: it is read by the frame at the end of this
				// pass and then cleared.
				Input.keys.Add(KeyCode.Escape);
			} else if(point && words[0]=="down") {
				Raise(EasyTouch.On_TouchStart, gesture);
			} else if(point && words[0]=="drag") {
				Raise(EasyTouch.On_Swipe, gesture);
			} else if(point && words[0]=="up") {
				Raise(EasyTouch.On_TouchUp, gesture);
			} else if(words.Length==2 && words[0]=="wait" && float.TryParse(words[1], out seconds) && seconds>=0) {
				// wait S runs S/0.02 frames, rounded up, and the frame below adds one more, so
				// "wait 1" plays 51 frames.
				Engine.Run(seconds);
			} else {
				Console.WriteLine(usage);
				// Skipping the frame and the screen means a bad command does not move game time
				// on.
				continue;
			}
			Engine.Frame();
			Input.keys.Clear();
			Show();
		}
	}

	/// <summary>
	/// An event nobody has subscribed to is null, so a touch before play starts does nothing.
	/// </summary>
	static void Raise(Action<Gesture> handler, Gesture gesture) {
		if(handler!=null) {
			handler(gesture);
		}
	}

	static void Show() {
		Console.WriteLine("---");
		if(GameObject.Find("Menu")!=null) {
			// Sound hangs under Menu in the built scene, so it is found whenever Menu is.
			Console.WriteLine("menu: [level] [time] [sound: "+GameObject.Find("Sound").GetComponent<UISprite>().spriteName+"]");
		}
		PlayController game=Scene.Controller();
		if(game!=null && game.pickUpList!=null) {
			for(int i=0;i<game.listCol.Length;i++) {
				string bricks="";
				foreach(BrickScripts brick in game.listCol[i].listBrick) {
					// A null entry in a column's list prints as ".".
					bricks+=brick==null ? " ." : " "+brick.data.type;
				}
				// The last brick in a column's list is its bottom one, which is the brick a touch
				// has to hit.
				BrickScripts bottom=game.listCol[i].listBrick.Count>0 ? game.listCol[i].listBrick[game.listCol[i].listBrick.Count-1] : null;
				Console.WriteLine("col "+i+":"+bricks+(bottom==null ? "" : "   bottom at "+bottom.transform.position.x.ToString("0.#")+","+bottom.transform.position.y.ToString("0.#")));
			}
			if(game.pickUpList.Count>0) {
				Console.WriteLine("carried: "+string.Join(" ", game.pickUpList.ConvertAll(brick => brick.data.type)));
			}
		}
		GameObject progress=GameObject.Find("Progress");
		if(progress!=null) {
			ProgressScript hud=progress.GetComponent<ProgressScript>();
			// In level mode the target is printed bare. In time mode it is prefixed with "time: ".
			// The bonus text and bar appear only while the bonus label is active.
			Console.WriteLine(hud.score.text+" | "+hud.highscore.text+" | "+(Level.mode==Level.LEVEL_MODE ? "" : "time: ")+hud.target.text
				+(hud.text.gameObject.activeSelf ? " | "+hud.text.text+" (bar "+hud.progress.transform.localScale.x.ToString("0.00")+")" : ""));
		}
		GameObject banner=GameObject.Find("StartLevel");
		if(banner!=null) {
			Console.WriteLine("banner: "+banner.GetComponent<UILabel>().text);
		}
		GameObject popup=GameObject.Find("Popup");
		if(popup!=null) {
			ConfirmPopup confirm=popup.GetComponent<ConfirmPopup>();
			Console.WriteLine("popup: "+confirm.title.text+" / "+confirm.message.text+" / [yes: "+confirm.yesLabel.text+"] [no]");
		}
		if(Engine.played.Count>0) {
			Console.WriteLine("sounds: "+string.Join(" ", Engine.played));
			// Clearing the list makes each screen show only the sounds played since the previous
			// one.
			Engine.played.Clear();
		}
	}
}

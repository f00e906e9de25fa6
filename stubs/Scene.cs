// Stand-in for the engine's scene and prefabs (assets, not written as files): builds in code the
// objects they hold, named and wired as the scripts look them up. Art and sounds are blank
// placeholders known by name. The console host and the tests both play in this scene.
using UnityEngine;

public static class Scene {
	// The buttons: the command, the object that shows it, the object its click goes to and the
	// message it sends, as the editor sets them on NGUI's buttons.
	static readonly string[][] buttons={
		new string[] {"level", "LevelMode", "BackGround", "LevelMode"},
		new string[] {"time", "TimeMode", "BackGround", "TimeMode"},
		new string[] {"sound", "Sound", "Sound", "Click"},
		new string[] {"yes", "Yes", "Popup", "Yes"},
		new string[] {"no", "No", "Popup", "No"}
	};

	public static void Build(string prefsFile) {
		Engine.Reset();
		PlayerPrefs.Open(prefsFile);
		new GameObject("tk2dCamera").transform.position=new Vector3(-80, 0, -500);
		GameObject background=new GameObject("BackGround");
		GameObject menu=Child(background, "Menu");
		Child(menu, "LevelMode");
		Child(menu, "TimeMode");
		GameObject sound=Child(menu, "Sound");
		sound.AddComponent<UISprite>().spriteName="Sound On";
		sound.AddComponent<AudioSource>();
		sound.AddComponent<SoundController>().menu=Clip("menu");
		BGSCript bg=background.AddComponent<BGSCript>();
		bg.menu=menu;
		bg.panelGame=new GameObject("PanelGame");
		GameObject progress=Child(bg.panelGame, "Progress");
		ProgressScript hud=progress.AddComponent<ProgressScript>();
		hud.progress=Child(progress, "Bar").AddComponent<UISprite>();
		hud.text=Label(progress, "Bonus");
		hud.score=Label(progress, "Score");
		hud.highscore=Label(progress, "HighScore");
		hud.target=Label(progress, "Target");
		bg.panelGame.SetActive(false);

		GameObject score=Prefab("ScoreLabel");
		score.AddComponent<UILabel>();
		score.AddComponent<ScoreScript>();
		score.AddComponent<ScoreAnimation>();
		GameObject brick=Prefab("Brick");
		brick.AddComponent<tk2dSprite>();
		brick.AddComponent<tk2dSpriteAnimator>().clipLength=0.5f;
		BrickScripts bricks=brick.AddComponent<BrickScripts>();
		bricks.effectEnd=Prefab("EffectEnd");
		bricks.effectBoom=Prefab("EffectBoom");
		bricks.effThunder=Prefab("EffThunder");
		bricks.effThunderExp=Prefab("EffThunderExp");
		bricks.effThunder1=Prefab("EffThunder1");
		bricks.effThunderExp1=Prefab("EffThunderExp1");
		bricks.sound_explode=Clip("explode");
		bricks.sound_thunder=Clip("thunder");
		bricks.sound_normal=Clip("normal");
		bricks.score=score;

		GameObject popup=Prefab("Popup");
		ConfirmPopup confirm=popup.AddComponent<ConfirmPopup>();
		confirm.title=Label(popup, "Title");
		confirm.message=Label(popup, "Message");
		confirm.yesLabel=Label(popup, "Yes");
		Child(popup, "No");
		GameObject banner=Prefab("StartLevel");
		banner.AddComponent<UILabel>();
		banner.AddComponent<EffectManager>();

		GameObject game=Prefab("Game");
		game.AddComponent<DetroyInAction>();
		PlayController controller=Child(game, "Controller").AddComponent<PlayController>();
		controller.sound_win=Clip("win");
		controller.sound_fail=Clip("fail");
		controller.popup=popup;
		controller.startLv=banner;
		// The end mark lies at the bottom of the board.
		controller.endPos=Child(game, "End").transform;
		controller.listCol=new CollumScripts[8];
		for(int i=0;i<8;i++) {
			GameObject collum=Child(game, "Collum"+i);
			collum.transform.localPosition=new Vector3(i*9+4.5f, 128, 0);
			CollumScripts col=collum.AddComponent<CollumScripts>();
			PlayMakerFSM fsm=Child(collum, "Feeder").AddComponent<PlayMakerFSM>();
			fsm.eventName="FEED";
			fsm.message="AddBrick";
			col.feeder=fsm.transform;
			col.brickPanel=Child(collum, "BrickList").transform;
			col.brickPanel.localPosition=new Vector3(0, -4.2f, 0);
			col.brick=brick;
			col.controller=controller;
			controller.listCol[i]=col;
		}
		Resources.assets["Game"]=game;
	}

	/// <summary>
	/// Clicks a button that is on screen; false when it is not.
	/// </summary>
	public static bool Click(string command) {
		foreach(string[] button in buttons) {
			if(button[0]==command && GameObject.Find(button[1])!=null) {
				GameObject.Find(button[2]).SendMessage(button[3]);
				return true;
			}
		}
		return false;
	}

	public static PlayController Controller() {
		GameObject controller=GameObject.Find("Controller");
		return controller==null ? null : controller.GetComponent<PlayController>();
	}

	static GameObject Child(GameObject parent, string name) {
		GameObject child=new GameObject(name);
		child.transform.parent=parent.transform;
		child.transform.localPosition=new Vector3(0, 0, 0);
		return child;
	}

	static UILabel Label(GameObject parent, string name) {
		return Child(parent, name).AddComponent<UILabel>();
	}

	static GameObject Prefab(string name) {
		GameObject prefab=new GameObject(name);
		prefab.SetActive(false);
		return prefab;
	}

	static AudioClip Clip(string name) {
		return new AudioClip { name=name };
	}

	// The score label's animation: when it ends, its event calls onFinish.
	class ScoreAnimation : MonoBehaviour {
		void Start() {
			Invoke("End", 0.5f);
		}

		void End() {
			SendMessage("onFinish");
		}
	}
}

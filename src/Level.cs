/*
 * Holds game rules and progress as a lazily created singleton plus static score fields. initLevel
 * and initGame set up level or timed play. The save and load methods keep the reached level and
 * high scores in PlayerPrefs. The init methods copy the loaded high scores into highScore, so
 * loading comes first.
 */
using UnityEngine;

public class Level  {

	public const int LEVEL_MODE=0;
	public const int TIME_MODE=1;
	public const int IDLE=0;
	public const int PLAY=1;
	public const int POPUP=2;
   	 
	public static int highScore=0;
	public static int score=0;
	public static int bonus;

	static Level aLevel;
	public int levelNumber;
	public int brickType=0;
	public int startColume;
	public int targetBrick;
 
	public static int mode=LEVEL_MODE;
	public int pushMode=0;
	public float time;
	public int state=IDLE;
	bool hasSpecial;
	public int specialPercent=0;
	int highscoreLevel;
	public int savedLevel;
	int highscoreTime=0;

	public static Level GetInstance() {
		if(aLevel==null) {
			aLevel=new Level();
		}
		return aLevel;
	}

	public void initLevel(int number) {
		state=IDLE;
		mode=LEVEL_MODE;
		score=0;
		levelNumber=number;
		brickType=4;
		startColume=4;
		bonus=1;
		targetBrick=80+20*(number-1);
		hasSpecial=true;
		highScore=highscoreLevel;
		specialPercent=4;
		// pushMode cycles 0, 1, 2 every five levels: level 12 gives (12/5)%3 = 2 and level 15
		// gives 0.
		pushMode=(number/5)%3;
		int decTarg=0;
		// Higher levels use more colours and subtract a growing amount from the target.
		if(number<=5) {
			brickType=3;
		} else if(number>5 && number <=15) {
			brickType=4;
			decTarg=100;
		} else if(number>15 && number <=30) {
			brickType=5;
			decTarg=250;
		} else if(number>30 && number <=50) {
			brickType=6;
			decTarg=600;
		} else if(number>50 && number <=75) {
			brickType=8;
			decTarg=1000;
		} else if(number>75) {
			brickType=8;
			decTarg=1000;
		}
		// The target grows by 20 bricks per level, less decTarg; level 20 gives 80+380-250 = 210.
		targetBrick=80+20*(number-1)-decTarg;
	}

	public void initGame() {
		time=90;
		state=IDLE;
		mode=TIME_MODE;
		score=0;
		brickType=4;
		startColume=4;
		bonus=1;
		hasSpecial=true;
		highScore=highscoreTime;
		specialPercent=4;
		pushMode=0;
	}

	public void saveLevelMode(int level) {
		PlayerPrefs.SetInt("Level",level);
		// The stored high score only rises, while the reached level is written whatever it is.
		if(score>highscoreLevel) { 
			highscoreLevel=score;
		}
		PlayerPrefs.SetInt("ScoreLevel",highscoreLevel); 
	}

	public void loadLevelMode() {
		savedLevel=PlayerPrefs.GetInt("Level",1);
		highscoreLevel=PlayerPrefs.GetInt("ScoreLevel",0);
	}

	public void saveTimeMode( ) {
		if(highscoreTime <score) {
			highscoreTime=score;
 		
			PlayerPrefs.SetInt("ScoreTime",score);
		}
	}

	public void loadTimeMode() {
		// With no stored value, the current score is the default.
		highscoreTime=PlayerPrefs.GetInt("ScoreTime",score);
	}
}

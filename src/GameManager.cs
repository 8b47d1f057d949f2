/*
 * Keeps the static game state machine and the player's saved stats, and announces each state
 * change through GameStatusChange. Idle runs only from Init or Ending, Game only from Idle, and
 * End only from Gaming. So a round runs Init→Idle→Gaming→Ending→Idle. Update advances Progress
 * during Gaming and adds to the travelled distance in every status except Ending. The Pause setter
 * freezes time only while Gaming. ThemeEnumUtils steps a theme forward or back through Void,
 * Tunnel, DeepSea and EX.
 */
using UnityEngine;
using System;
using DG.Tweening;
using I2.Loc;

namespace Weltavex{
/// <summary>
/// ExecuteInEditMode makes Awake, OnEnable and Update run in the editor too, which is why Update
/// checks Application.isPlaying.
/// </summary>
[ExecuteInEditMode]
public class GameManager : MonoBehaviour {
	
public enum GameStatusEnum{
	Idle,
	Gaming,
	Ending,
	Init
}

public enum ThemeEnum{
	Void,
	Tunnel,
	DeepSea,
	Watch,
	Immersion,
	Null = 7,
	EX = 8
}

public enum PlaneEnum{
	Loner
}

public enum GameTypeEnum{
	Normal,
	Zen,
	About,
	TouchGuide,
	Immersion
}

public const string Simplified_Chinese = "zh-CN";
public const string Chinese_Traditional = "zh-TW";
public const string American_English = "en-US";
public const string Portuguese_Brazil = "pt-BR";
public const string Russian = "ru";
public const string Ukrainian = "uk";
public const string Arabic = "ar";
public const string Hungarian = "hu";


[HideInInspector]public float endDuration = 2f;
public float endMinDuration = 3f;
public float endMaxDuration = 5f;
public float startDuration = 1f;
public float progressIncreaseSpeed = 0.01f;
public float DEBUGprogressIncSpeed = 0.5f;
public float voyageFactor = 0.01f;
public string version = "1.1.0";
public bool TestDataFlag = true;
public bool changeColor;
public string channel;
public bool ZenUnlockFlagForTest;
public bool TouchGuideFlagForTest;
public float AverageScoreForTest;

public GameObject myPrefab;

public static System.Action<GameStatusEnum> GameStatusChange;
public static System.Action<bool> GamePause;
public static GameManager Instance;
public static int HighestScore;
public static float Progress;
public static bool ShowTouchGuide;
public static float SingleVoyage;
public static float Voyage;
static float _AverageScore;
static GameTypeEnum _GameType;
static GameStatusEnum _Status = GameStatusEnum.Init;
static bool _Pause;
static int _RoundNum;
static int _Score;
static bool _TouchGuideFlag;
static bool _ZenUnlockFlag;

#region Unity函数

void Awake(){
	Screen.sleepTimeout = SleepTimeout.NeverSleep;
	HighestScore = PlayerPrefs.GetInt("HighestScore",0);
	_AverageScore = PlayerPrefs.GetFloat("AverageScore",0f);
	_RoundNum = PlayerPrefs.GetInt("RoundNum",0);
	Voyage = PlayerPrefs.GetFloat("Voyage",0f);
	_ZenUnlockFlag = PlayerPrefs.GetInt("ZenUnlockFlag",0) == 1;
	_TouchGuideFlag = PlayerPrefs.GetInt("TouchGuideFlag",0) == 1;
}

void OnEnable(){
	Instance = this;
}


// Use this for initialization
void Start () {
	if(SystemInfo.deviceModel.Contains("Meizu")){
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
	}
}

/// <summary>
/// When the app goes to the background, this saves Voyage and pauses. The Pause setter ignores the
/// request unless a round is being played.
/// </summary>
void OnApplicationPause( bool pauseStatus ) {
	if(pauseStatus){
		PlayerPrefs.SetFloat("Voyage",Voyage);
		if(!Pause){
			Pause = true;
		}
	}
}

	// Update is called once per frame
	void Update () {
		if(Application.isPlaying)
			{
			if(CurrStatus == GameStatusEnum.Gaming) {
				//	判断是否探路结束
				if(Progress < 1f) {
					// At 0.01 per second, Progress takes about 100 seconds to reach 1. The frame
					// that crosses 1 leaves it slightly above 1, and the next frame sets it to
					// exactly 1. With timeScale 0, deltaTime is 0, so a pause freezes it.
					Progress += progressIncreaseSpeed * Time.deltaTime;
				}
				else {
					Progress = 1f;
				}
			}
			if (CurrStatus != GameStatusEnum.Ending)
				{
				// Distance is speed × seconds × voyageFactor, so a speed of 50 with factor 0.01
				// adds 0.5 per second. It also accumulates in Idle and Init.
				Voyage += PlaneController.CurrSpeed * Time.deltaTime * voyageFactor;
				SingleVoyage += PlaneController.CurrSpeed * Time.deltaTime * voyageFactor;
				}
		}
	}
#endregion


#region 公有函数
//返回平均成绩
public static float AverageScore{
	get {return _AverageScore;}
	set {_AverageScore = value;}
}

public static GameTypeEnum CurrGameType{
	get {return _GameType;}
	set {if(_GameType != value){_GameType = value;}}
}

public static GameStatusEnum CurrStatus {
	get {return _Status;}
}

public static bool Pause{
	get {
		return _Pause;
	}
	set {
		// A request is ignored outside Gaming or when the value is unchanged. Then the time scale
		// stays as it is and GamePause is not raised.
		if(_Status == GameStatusEnum.Gaming && value != _Pause){
			_Pause = value;
			if(_Pause)
				{
				Time.timeScale = 0;
				}
			else
				{
				Time.timeScale = 1;
				}
			if(GamePause != null){
				GamePause(_Pause);
			}
		}
	}
}

public static int Score{
	get {return _Score;}
	set {_Score = value;}
}

public static bool ZenUnlockFlag{
	set {
		if(value != _ZenUnlockFlag){
			_ZenUnlockFlag = value;
			PlayerPrefs.SetInt("ZenUnlockFlag",value ? 1 : 0);
		}
	}
	get {return _ZenUnlockFlag;}
}

public static void CalAverageScore(bool save){
	if(save){
		_AverageScore = PlayerPrefs.GetFloat("AverageScore",0f);
	}
	// This is a running mean. With an average of 100 over 4 rounds and a score of 150, the result
	// is (400 + 150) / 5 = 110. With save false, only the in-memory value changes and the round
	// count stays the same. With save true, the stored average is reloaded first, so an earlier
	// preview is not counted twice.
	_AverageScore = (_AverageScore * _RoundNum + Score)/(_RoundNum + 1);
	if(save){
		_RoundNum ++;
		PlayerPrefs.SetFloat("AverageScore",_AverageScore);
		PlayerPrefs.SetInt("RoundNum",_RoundNum);
	}
}

public static void End(string endReason){
Debug.Log(endReason);
if (_Status == GameStatusEnum.Gaming) {
			if (!_TouchGuideFlag)
				{
				if (_GameType == GameTypeEnum.TouchGuide
					|| ((_GameType == GameTypeEnum.Normal || _GameType == GameTypeEnum.Immersion)
						&& InputManager.InputType == InputManager.inputTypeEnum.Touch))
					{
						_TouchGuideFlag = true;
						PlayerPrefs.SetInt("TouchGuideFlag", 1);
					}
				}

			// The status changes to Ending before EndSet and before any listener runs. endDuration
			// is filled before the event, so FollowCamera's shake reads the new length.
			_Status = GameStatusEnum.Ending;

			Instance.endDuration = PlaneController.Instance.EndSet();

			if(Score > HighestScore){
				HighestScore = Score;
				PlayerPrefs.SetInt("HighestScore",HighestScore);
			}

			CalAverageScore(true);

			AnalyticsManager.EndAGame (RenderManager.CurrTheme,_GameType,endReason,Score);
			if(GameStatusChange != null){
				GameStatusChange(_Status);
			}
		}
	}

public static void Game(GameTypeEnum type){
		if (_Status == GameStatusEnum.Idle) {
			Progress = 0;

			_Status = GameStatusEnum.Gaming;

			ShowTouchGuide = false;

			AnalyticsManager.StartAGame (RenderManager.CurrTheme,type);
			
			switch (type)
				{
				case GameTypeEnum.Normal:
						if (!_TouchGuideFlag && InputManager.InputType == InputManager.inputTypeEnum.Touch)
							{
							ShowTouchGuide = true;
							}
					break;
				// The TouchGuide type shows the guide but plays the round as Normal. That is why
				// _GameType is assigned after the switch.
				case GameTypeEnum.TouchGuide:
					ShowTouchGuide = true;
					type = GameTypeEnum.Normal;
					break;
				}

			SingleVoyage = 0;

			_GameType = type;
			if(GameStatusChange != null){
				GameStatusChange(_Status);
			}
		}
	}

public static void Idle(){
	if(_Status == GameStatusEnum.Init || _Status == GameStatusEnum.Ending){
		if(_Status == GameStatusEnum.Init){
			// OldPayFlag 0 means it has not been recorded yet. On the first Init it is fixed at 1
			// if Zen was already unlocked, or at -1 if not, and later launches keep that value.
			if(PlayerPrefs.GetInt("OldPayFlag",0) == 0){
				if(ZenUnlockFlag){
					PlayerPrefs.SetInt("OldPayFlag",1);
				}else{
					PlayerPrefs.SetInt("OldPayFlag",-1);
				}
			}
			if(!ZenUnlockFlag && PiecesManager.IsPieceUnlocked("1220")){
				ZenUnlockFlag = true;
				MainWidget.UnlockShowFlag = true;
			}


		}
		_Status = GameStatusEnum.Idle;
		if(GameStatusChange != null){
			GameStatusChange(_Status);
		}
		// Listeners on the Idle event still see the last round's Score, because the reset comes
		// after the event.
		Score = 0;

		// Restores the time scale and clears the pause in case the round ended while paused.
		Time.timeScale = 1;
		// _Pause is set directly because the Pause setter ignores changes outside Gaming.
		// GamePause is not raised here.
		_Pause = false;


	}
	}


/// <summary>
/// Only the first call, while the status is still Init, applies the current theme and curve at
/// once. Later calls just go to Idle.
/// </summary>
public static void InitIdle(){
	if(_Status == GameStatusEnum.Init){

		RenderManager.ChangeTheme(RenderManager.CurrTheme);
		CurveManager.Instance.ChangeImmediately();
	}
	Idle();
}

#endregion
}



public static class ThemeEnumUtils{
	
	/// <summary>
	/// Void→Tunnel→DeepSea→EX, and EX stays at EX. DeepSea needs an explicit jump because EX is 8,
	/// so ++ would give Watch. Watch, Immersion and Null come back unchanged.
	/// </summary>
	public static GameManager.ThemeEnum ThemeAdd(this GameManager.ThemeEnum theme){
		switch(theme){
		case GameManager.ThemeEnum.Void:
		case GameManager.ThemeEnum.Tunnel:
			theme ++;
			break;
		case GameManager.ThemeEnum.DeepSea:
		case GameManager.ThemeEnum.EX:
			theme = GameManager.ThemeEnum.EX;
			break;
		case GameManager.ThemeEnum.Null:
		default:
			break;
		}
		return theme;
	}

	/// <summary>
	/// Steps EX→DeepSea→Tunnel→Void, and Void stays at Void. Other values come back unchanged.
	/// </summary>
	public static GameManager.ThemeEnum ThemeMinus(this GameManager.ThemeEnum theme){
		switch(theme){
		case GameManager.ThemeEnum.Tunnel:
		case GameManager.ThemeEnum.DeepSea:
			theme --;
			break;
		case GameManager.ThemeEnum.EX:
			theme = GameManager.ThemeEnum.DeepSea;
			break;
		case GameManager.ThemeEnum.Void:
		case GameManager.ThemeEnum.Null:
		default:
			break;
		}
		return theme;
	}
}
}

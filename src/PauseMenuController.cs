/*
 * Runs the pause menu and main menu with Unity's immediate-mode GUI, along with the in-game quick
 * menu, modal dialogs and the command panel for recruited companions. Update reads buttons and
 * keys each frame and turns them into flags or a new currentPage, and OnGUI then draws from those
 * flags and that page, so the two share one set of state. Pausing saves Time.timeScale and sets it
 * to zero, and IsGamePaused treats a zero scale (or main-menu mode) as paused, so PauseGame and
 * UnPauseGame must be paired. Skip is a one-frame latch started whenever a dialog opens or closes,
 * so the key or click that did it is not handled again. Options changed on the settings pages
 * reach PlayerPrefs only through SaveSettings.
 */
using UnityEngine;
using System.Collections;
using ChartboostSDK;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Pause Menu")]
public class PauseMenuController : MonoBehaviour
{
	
	/// <summary>
	/// When set, the scene is the main menu: Awake opens the menu at once, IsGamePaused always
	/// returns true, and timeScale and the HUD are never touched.
	/// </summary>
	public bool isMainMenu;
	[HideInInspector]
	public bool hideGUI,ingameMenu,showDialog,showShop,showDestination,gameOver;
	/// <summary>
	/// None while playing; PauseGame sets Main, UnPauseGame sets None, and the other pages are
	/// reached only from Main.
	/// </summary>
	private Pages currentPage=Pages.None;
	private GameStatus gameStatus;
	private LevelStatus levelStateMachine;
	private AudioSource au;
	/// <summary>
	/// Holds the screen sleep setting seen in Awake, so SaveSettings can restore it when headset
	/// mode is turned off.
	/// </summary>
	private int sleepTimeout=30;
	/// <summary>
	/// Restored by UnPauseGame; PauseGame only overwrites it when the current scale is above zero,
	/// so pausing twice does not store a zero.
	/// </summary>
	private float savedTimeScale=1;
	
	/// <summary>
	/// Index into toolbarStrings; ShowToolbar maps 0 to 3 onto VolumeControl, Qualities,
	/// GameSettings and ShowDevice, so the label order must match that switch.
	/// </summary>
	private int toolbarInt=0;
	private string[] toolbarStrings=new string[]{"Audio","Graphics","Game","System"};
	/// <summary>
	/// Shared by every page's scroll view and moved by touch drags in Scroll.
	/// </summary>
	private Vector2 scrollPosition;
	/// <summary>
	/// Used only by the resolution list inside the graphics tab.
	/// </summary>
	private Vector2 scrollPosition2;
	/// <summary>
	/// Collected once in Awake; objects created later do not receive DidPause calls from HideGUI.
	/// </summary>
	private HideGuiWhenPaused[] hideScripts;
	private EnableWhenPaused[] enableScripts;
	/// <summary>
	/// Result of CheckPlayer; gates the Save Game and Save Endless buttons.
	/// </summary>
	private bool playerOK;
	/// <summary>
	/// True for a single frame after Skip starts, blocking escape, clicks and the dialog Action
	/// key.
	/// </summary>
	private bool skip;
	private bool loadLevels;
	/// <summary>
	/// newGame, endlessGame and currGame are one-frame shortcut flags set in Update from
	/// LaserSight, Jump and Action, and read by the menu buttons drawn in OnGUI.
	/// </summary>
	private bool newGame;
	private bool currGame;
	private bool endlessGame;
	private bool wasLocked;
	/// <summary>
	/// While true, OnGUI shows the current level name; ShowLevelName sets and clears it.
	/// </summary>
	private bool levelName;
	
	/// <summary>
	/// True in the frame Action is pressed during a text dialog; ShowButtons treats it as pressing
	/// Ok.
	/// </summary>
	private bool dialog;
	private string dialogTitle;
	private string[ ] dialogText;
	/// <summary>
	/// Message name sent to dialogScript on Ok; when dialogScript is null the dialog has a single
	/// button.
	/// </summary>
	private string dialogFunction;
	private GameObject dialogScript;
	/// <summary>
	/// -2 marks a text dialog, -1 a command to all recruits, and 0 or more the list index of one
	/// recruit.
	/// </summary>
	private int recruitNumber=-2;
	[HideInInspector]
	public float healthGUIWidth,oxigenGUIWidth,foodGUIWidth,armorGUIWidth;
	
	/// <summary>
	/// Seconds over which a touch fling slows to zero in Scroll.
	/// </summary>
	private float inertiaDuration=0.75f;
	private float scrollVelocity;
	private float timeTouchPhaseEnded;
	private Vector3 delta;
	private Vector3 prevpos;
	private int framesTouched;
	/// <summary>
	/// Becomes true once a drag has lasted more than 8 moved frames.
	/// </summary>
	private bool scroll;
	private float scrollFloat;
	
	public virtual void  Awake (){
		
		// A scene loaded while paused would still have timeScale 0, so the scale is reset before
		// anything else runs.
		Time.timeScale=1;
		sleepTimeout=Screen.sleepTimeout;
		if(Screen.fullScreen){GameStatus.fullscreenMode=true;}
		
		// savedRes is the baseline for the GUI scale factor in Qualities and the size used when
		// returning to fullscreen.
		GameStatus.savedRes.width =Screen.width;
		GameStatus.savedRes.height=Screen.height;
		
		// gameStatus must be found before PauseGame below, because CheckPlayer reads it.
		gameStatus=FindObjectOfType(typeof(GameStatus)) as GameStatus;
		hideScripts=FindObjectsOfType(typeof(HideGuiWhenPaused)) as HideGuiWhenPaused[];
		enableScripts=FindObjectsOfType(typeof(EnableWhenPaused)) as EnableWhenPaused[];
		levelStateMachine=FindObjectOfType(typeof(LevelStatus)) as LevelStatus;
		
		if(isMainMenu){
			// The main menu opens straight onto the menu page; time is not frozen because
			// isMainMenu skips that part of PauseGame.
			PauseGame();
		}else{
			
			Screen.lockCursor=true;
			if(GameStatus.headsetMode){
				// -1 keeps the screen from sleeping while a headset is worn.
				Screen.sleepTimeout=-1;
				HideGUI(false);
			}
		}
	}
	
	public virtual void  Start (){
		
		if(levelStateMachine!=null){
			au=GetComponent<AudioSource>();
			if(au!=null)
			{
				// ignoreListenerPause lets the pause music keep playing while PauseGame has
				// AudioListener.pause set.
				au.clip=levelStateMachine.levelPauseMusic;
				au.ignoreListenerPause=true;
				au.loop=true;
				au.playOnAwake=false;
			}
		}
		if(LevelStatus.player!=null){
			// Each bar width is cached only if that bar exists, leaving the others at zero.
			if(LevelStatus.player.playerGUI.healthGUI!=null){healthGUIWidth =LevelStatus.player.playerGUI.healthGUI.pixelInset.width;}
			if(LevelStatus.player.playerGUI.oxigenGUI!=null){oxigenGUIWidth=LevelStatus.player.playerGUI.oxigenGUI.pixelInset.width;}
			if(LevelStatus.player.playerGUI.foodGUI!=null) {foodGUIWidth  =LevelStatus.player.playerGUI.foodGUI.pixelInset.width;}
			if(LevelStatus.player.playerGUI.armorGUI!=null){armorGUIWidth =LevelStatus.player.playerGUI.armorGUI.pixelInset.width;}
		}
		// In arcade mode the level name is shown briefly after the intro ends.
		if(gameStatus.arcadeMode){StartCoroutine(ShowLevelName());}
	}
	
	public virtual void  Update ()
	{
		if(showDialog){
			// An open dialog closes on Cancel, or when the HUD has been shown again by another
			// path; otherwise a text dialog (recruitNumber -2) captures Action outside the skip
			// frame.
			if(!hideGUI || Input.GetButtonDown("Cancel")){
				CloseDialog();
			}else if(!skip && recruitNumber==-2){
				dialog=Input.GetButtonDown("Action");
			}
		}
		
		// Touch scrolling only runs while a menu is up.
		if(IsGamePaused()){Scroll();}
		
		// This empty branch swallows menu input during loading, fades, intros, dialogs and the
		// shop.
		if(GameStatus.isLoading || GameStatus.fade || LevelStatus.introIsPlaying || showDialog || showShop){
			
		}else if(IsGamePaused())
		{
			if(currentPage==Pages.Main)
			{
				// These shortcuts are consumed by PauseMenu during OnGUI in the same frame.
				newGame=Input.GetButtonDown("LaserSight");
				endlessGame=Input.GetButtonDown("Jump");
				
				if(loadLevels && Input.GetButtonDown("Action")){
					currentPage=Pages.LoadLevels;
				}else if(Input.GetButtonDown("Cancel") && !isMainMenu && !gameOver){
					UnPauseGame();
				}
			}else{
				// Action on the load page sets currGame, which ShowHorizontal treats as clicking
				// "Load current".
				if(currentPage==Pages.LoadLevels){currGame=Input.GetButtonDown("Action");}
				if(Input.GetButtonDown("Cancel")){currentPage=Pages.Main;}
			}
			
		}else if(currentPage==Pages.None)
		{
			// Gameplay input, reached only when unpaused with no page open; the skip frame stops
			// the escape that closed a dialog from reopening the menu.
			if(!skip && Input.GetKeyDown("escape")){
				PauseGame();
			}
			
			int i=0;
			
			if(showDestination){
				// Waiting for a ground click after "Move to ..." was chosen.
				if(!skip && Input.GetMouseButtonDown(0)){
					
					RaycastHit hit;
					var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					// Ray of 100 units against the navmesh mask. One recruit goes to the hit
					// point; for all recruits each one adds its offsetFromPlayer rotated by the
					// player's facing, so an offset of (2,0,0) puts that recruit two units to the
					// player's right of the clicked point.
					if (Physics.Raycast (ray, out hit,100.0f,LevelStatus.player.playerSpeech.commands.navmeshMask)) {
						for (i = 0; i <LevelStatus.player.recruitFriend.recruitedFriends.Count; i++){
							if(LevelStatus.player.recruitFriend.recruitedFriends[i]!=null){
								if(recruitNumber==-1 || i==recruitNumber){
									LevelStatus.player.recruitFriend.recruitedFriends[i].
									SendMessage("CommandMove", recruitNumber!=-1 ? hit.point : hit.point + LevelStatus.player.transform.TransformDirection (LevelStatus.player.recruitFriend.recruitedFriends[i].offsetFromPlayer),SendMessageOptions.DontRequireReceiver);
								}
							}
						}
						// ShowDestination clears showDestination one frame later, ending the wait
						// for a target.
						StartCoroutine(LevelStatus.player.playerSpeech.SayCommandWhere());
						StartCoroutine(ShowDestination());
					}
				}
			}else if(LevelStatus.player!=null && LevelStatus.player.recruitFriend !=null && LevelStatus.player.recruitFriend.recruitedFriends.Count>0){
				
				// F12 opens the all-recruits menu only when there is more than one recruit; F1, F2
				// and so on map to indexes 0, 1 and so on, because the key name is "f" plus i+1.
				if(LevelStatus.player.recruitFriend.recruitedFriends.Count>1 && Input.GetKeyDown("f12")){ShowCommandMenu(-1);}
				
				for (i = 0; i <LevelStatus.player.recruitFriend.recruitedFriends.Count; i++){
					if(LevelStatus.player.recruitFriend.recruitedFriends[i]!=null){
						if(Input.GetKeyDown("f"+(i+1)))	ShowCommandMenu(i);
					}
				}
			}
			
		}
	}
	
	public virtual void  OnGUI ()
	{
		// ads start
		GUI.enabled=!Chartboost.isImpressionVisible();
		// ads end
		if(gameStatus.mainMenu.guiSkin!=null){
			// GUI.skin is only replaced when the menu has a skin set.
			GUI.skin=gameStatus.mainMenu.guiSkin;
		}
		
		GUI.color=gameStatus.mainMenu.guiColor;
		// Every GUI call is scaled by guiMult, so rectangles divide screen pixels by guiMult: at
		// 1920 pixels wide with guiMult 2, full width is 960 units.
		GUI.matrix=Matrix4x4.TRS(Vector3.zero,Quaternion.identity,new Vector3(GameStatus.guiMult,GameStatus.guiMult,1.0f));
		
		// While loading or fading only the legal label below is drawn.
		if(!GameStatus.isLoading && !GameStatus.fade){
			
			if(isMainMenu)
			{
				if(GameStatus.isTablet){GUI.Label(new Rect(0,Screen.height/GameStatus.guiMult*0.01f,Screen.width/GameStatus.guiMult,Screen.height/GameStatus.guiMult*0.15f),gameStatus.mainMenu.gameTitle,gameStatus.mainMenu.titlesGuiStyle);}
			}else if(IsGamePaused())
			{
				if(gameStatus.mainMenu.alternateBackground!=null)
				{
					// The alternate background stands in when there is no pause camera effect or
					// effects are turned off.
					if(LevelStatus.pauseEffect==null || !GameStatus.enableEffects){
						GUIStyle backgroundStyle=new GUIStyle();
						backgroundStyle.normal.background=gameStatus.mainMenu.alternateBackground;
						GUI.Label (new Rect(0,0,Screen.width/GameStatus.guiMult,Screen.height/GameStatus.guiMult),string.Empty,backgroundStyle);
					}
				}
				if(GameStatus.isTablet){GUI.Label(new Rect(0,Screen.height/GameStatus.guiMult*0.01f,Screen.width/GameStatus.guiMult,Screen.height/GameStatus.guiMult*0.15f),!gameOver ? "Paused" : "Game Over",gameStatus.mainMenu.titlesGuiStyle);}
				
			}else{
				// Play-time overlays: quick menu, open dialog and recruit strip, drawn only while
				// a living player is visible and the game is not over.
				if(!gameOver && LevelStatus.player!=null && !LevelStatus.player.hidePlayer){
					if(ingameMenu && !hideGUI){ShowInGameMenu();}
					if(showDialog ){ShowDialog(recruitNumber);}
					if(!hideGUI && LevelStatus.player.recruitFriend !=null && LevelStatus.player.recruitFriend.recruitedFriends.Count>0){ShowRecruits();}
				}
				// Drawn in the bottom tenth of the screen.
				if(levelName){GUI.Label(new Rect(0,Screen.height/GameStatus.guiMult*0.9f,Screen.width/GameStatus.guiMult,Screen.height/GameStatus.guiMult*0.1f),GameStatus.currentLevelName,gameStatus.mainMenu.textGuiStyle);}
			}
			
			if(IsGamePaused())
			{
				// Each page method wraps its content in BeginPage and EndPage.
				switch(currentPage){
				case Pages.Main:
					// Quit icon in the top-right corner, offered only on the desktop main menu in
					// fullscreen outside a browser; its size comes from the chosen custom style.
					if(isMainMenu && !GameStatus.isTablet && !IsBrowser() && Screen.fullScreen && GUI.Button(new Rect(Screen.width/GameStatus.guiMult - (GUI.skin.customStyles[gameStatus.mainMenu.quitButtonStyleIndex].fixedWidth+10/GameStatus.guiMult),10/GameStatus.guiMult,
																													GUI.skin.customStyles[gameStatus.mainMenu.quitButtonStyleIndex].fixedWidth,GUI.skin.customStyles[gameStatus.mainMenu.quitButtonStyleIndex].fixedHeight),string.Empty,GUI.skin.customStyles[gameStatus.mainMenu.quitButtonStyleIndex]))
					{Application.Quit();}
						
					PauseMenu();
					break;
				case Pages.LoadLevels:
					ShowLevels();
					break;
				case Pages.Options:
					ShowToolbar();
					break;
				case Pages.Credits:
					ShowCredits();
					break;
				}
			}
		}
		// Runs on every OnGUI call, including during loading and fades.
		ShowLegal();
	}
	
	public virtual void  Scroll (){
		
		// A single touch drags the page: Began records the start, Moved adds the vertical change
		// since the last frame to scrollPosition.y, and Ended turns the last change into a fling
		// of 20 times its size, so a 5-unit last step gives 100 units per second.
		if(Input.touchCount==1)
		{
			var touch = Input.touches[0];
 
  			if(touch.phase == TouchPhase.Began){
     			prevpos = Input.mousePosition;
     			scrollVelocity = 0.0f;
     			framesTouched = 0;
  			}else if(touch.phase == TouchPhase.Canceled){
     			framesTouched = 0;
  			}else if(touch.phase == TouchPhase.Moved){
     			delta = Input.mousePosition - prevpos;
     			prevpos = Input.mousePosition;
     			scrollPosition.y = scrollPosition.y + delta.y;
     			framesTouched++;
  			}else if(touch.phase == TouchPhase.Ended){
     			scrollVelocity = delta.y*20;
     			timeTouchPhaseEnded = Time.time;
  			}
  			
			// Sliders on the settings pages check this to tell a long drag from a slider move.
			scroll=framesTouched>8;
		}else if(scrollVelocity!=0){
			
			// Without a touch the fling fades linearly: t runs from 0 at release to 1 after
			// inertiaDuration, so at 0.375 s the speed is half the starting value.
			var t = (Time.time - timeTouchPhaseEnded)/inertiaDuration;
			var frameVelocity = Mathf.Lerp(scrollVelocity, 0, t);
			scrollPosition.y = scrollPosition.y + frameVelocity* Time.deltaTime;
 
  			if(t >= inertiaDuration){scrollVelocity = 0;}
		}
	}
	
	public virtual void  PauseMenu (){
		
		// Buttons here act in the same OnGUI pass that reports the click.
		BeginPage(gameStatus.mainMenu.menuWidth*0.75f,gameStatus.mainMenu.menuHeight);
		
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		
		// "New Game" on the main menu starts the first level; "Continue" just resumes. Both are
		// hidden after game over.
		if(!gameOver && ((isMainMenu && newGame) || GUILayout.Button(!isMainMenu ? "Continue" : "New Game"))){
			UnPauseGame();
			if(isMainMenu){GameStatus.LoadLevelWithProgress(gameStatus.levels[0].level,(gameStatus.levels[0].loadFadeTexture));}
		}
		
		// Reloads the current scene with the current fade texture; after game over it is offered
		// only when whenGameOver is RestartLevelMenu.
		if(!isMainMenu && gameStatus.arcadeMode && ((!gameOver || gameStatus.mainMenu.whenGameOver==WhenGameOver.RestartLevelMenu) && GUILayout.Button("Restart Level"))){
			UnPauseGame();
			gameOver=true;
			GameStatus.LoadLevelWithProgress(Application.loadedLevelName,(GameStatus.currTexture));
		}
		
		// Arcade mode needs more than one level with the first done; quest mode needs the first
		// quest of the first level started or done. Update reads this value as left by the
		// previous draw.
		loadLevels=gameStatus.arcadeMode ? (gameStatus.levels.Length>1 && gameStatus.levels[0].levelDone) : ((gameStatus.levels[0].quests[0].questState!=QuestState.NotActivated) || gameStatus.levels[0].quests[0].questDone);
		if(loadLevels && GUILayout.Button("Load Game")){
			currentPage=Pages.LoadLevels;
		}
		
		// Ordinary saves are not offered in endless mode.
		if(playerOK && !gameStatus.endless && GUILayout.Button("Save Game")){
			UnPauseGame();
			gameStatus.SetCurrKeys(!gameStatus.endless);
			if(LevelStatus.player!=null){ LevelStatus.player.InfoText("Game Saved");}
		}
		
		// Endless War needs quest mode and a previous record; it saves resumable progress first,
		// then loads the last quest of the last level, e.g. with 3 levels whose last has 4 quests
		// it loads level index 2 with quest index 3.
		if(!gameStatus.arcadeMode && gameStatus.previousRecord!=0 && (endlessGame || GUILayout.Button("Endless War"))){
			UnPauseGame();
			if(!isMainMenu && (gameStatus.resumeGame || gameStatus.endless)){gameStatus.SetCurrKeys(!gameStatus.endless);}
			gameOver=true;
			gameStatus.resume=false;
			gameStatus.endless=true;
			GameStatus.currQuestIndex=gameStatus.levels[gameStatus.levels.Length-1].quests.Length-1;
			GameStatus.LoadLevelWithProgress(gameStatus.levels[gameStatus.levels.Length-1].level,(gameStatus.levels[gameStatus.levels.Length-1].loadFadeTexture));
		}
		
		// The endless counterpart of Save Game, passing false to SetCurrKeys.
		if(playerOK && gameStatus.endless && GUILayout.Button("Save Endless")){
			UnPauseGame();
			gameStatus.SetCurrKeys(!gameStatus.endless);
			if(LevelStatus.player!=null){ LevelStatus.player.InfoText("Game Saved");}
		}
		
		if(!isMainMenu && GUILayout.Button("Main Menu")){
			UnPauseGame();
			
			// Progress is stored before ResetGame clears the game state.
			if(gameStatus.resumeGame || gameStatus.endless){gameStatus.SetCurrKeys(!gameStatus.endless);}
			
			gameOver=true;
			gameStatus.ResetGame();
			if(gameStatus.mainMenu.fadeTexture!=null){
				// Fades with the texture if one is set, otherwise with the fade color.
				LevelLoadFade.FadeAndLoadLevel(gameStatus.mainMenuLevel,gameStatus.mainMenu.fadeTexture,gameStatus.mainMenu.fadeTime);
			}else{
		    	LevelLoadFade.FadeAndLoadLevel(gameStatus.mainMenuLevel,gameStatus.mainMenu.fadeColor,gameStatus.mainMenu.fadeTime);
			}
		}
		
		if(GUILayout.Button("Options")){
			currentPage=Pages.Options;			
		}
		
		if(isMainMenu && GUILayout.Button("Credits")){
			currentPage=Pages.Credits;			
		}
		
		// On tablets Quit is a list button instead of the corner icon.
		if(isMainMenu && GameStatus.isTablet && !IsBrowser() && GUILayout.Button("Quit")){Application.Quit();}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		EndPage();
	}
	
	public virtual void  ShowRecruits (){
		
		// A strip along the bottom edge, one button high, holding an avatar button per recruit.
		GUILayout.BeginArea(new Rect (0,Screen.height/GameStatus.guiMult-gameStatus.shopGuiStyles.buttonHeight, Screen.width/GameStatus.guiMult, Screen.height/GameStatus.guiMult),string.Empty,gameStatus.shopGuiStyles.buttonGuiStyle);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// "All" appears only with more than one recruit.
		if(LevelStatus.player.recruitFriend.recruitedFriends.Count>1 && GUILayout.Button("All",gameStatus.shopGuiStyles.buttonGuiStyle,GUILayout.Width(gameStatus.shopGuiStyles.buttonWidth),GUILayout.Height(gameStatus.shopGuiStyles.buttonHeight))){ShowCommandMenu(-1);}
		
		for (var i = 0; i <LevelStatus.player.recruitFriend.recruitedFriends.Count; i++){
			if(LevelStatus.player.recruitFriend.recruitedFriends[i]!=null){
				if(LevelStatus.player.recruitFriend.recruitedFriends.Count>1){GUILayout.Space(gameStatus.shopGuiStyles.buttonWidth*0.5f);}
				// The inactive avatar is used when a recruit's object is switched off and such an
				// avatar exists.
				var tex=(LevelStatus.player.recruitFriend.recruitedFriends[i].deactivatedAvatar!=null && !LevelStatus.player.recruitFriend.recruitedFriends[i].gameObject.activeSelf) ? 
					LevelStatus.player.recruitFriend.recruitedFriends[i].deactivatedAvatar : LevelStatus.player.recruitFriend.recruitedFriends[i].avatar;
				if(GUILayout.Button(tex,gameStatus.shopGuiStyles.buttonGuiStyle,GUILayout.Width(gameStatus.shopGuiStyles.buttonWidth),GUILayout.Height(gameStatus.shopGuiStyles.buttonHeight))){ShowCommandMenu(i);}
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	public virtual void  ShowCommandMenu ( int i ){
		
		// The command menu is a dialog: cursor unlocked, HUD hidden, recruitNumber set to the
		// target.
		Screen.lockCursor = false;
		HideGUI(true);
		recruitNumber=i;
		showDialog=true;
		dialogScript=null;
		// Indexes 0 to 5 get word titles; higher indexes fall back to "To " plus the index.
		dialogTitle=i==-1 ? "To all recruits" : i==0 ? "To one" : i==1 ? "To two" : i==2 ? "To three" : i==3 ? "To four" : i==4 ? "To five" : i==5 ? "To six" : "To " + i;
		// The key or click that opened the menu must not also act on it.
		StartCoroutine(Skip());
	}
	
	public virtual void  InGameMenu (){
		// Toggled from outside; ShowInGameMenu is drawn while this is true and the HUD is visible.
		ingameMenu=!ingameMenu;
	}
	
	public virtual void  ShowInGameMenu (){
		
		// Centered horizontally, 5 percent below the top, sized from the in-game menu settings.
		GUILayout.BeginArea(new Rect (Screen.width/(2*GameStatus.guiMult)-gameStatus.ingameMenu.ingameWidth*0.5f, Screen.height/GameStatus.guiMult*0.05f, gameStatus.ingameMenu.ingameWidth, gameStatus.ingameMenu.ingameHeight),string.Empty,gameStatus.ingameMenu.backGuiStyle);
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
			GUILayout.Label("Player controls:");
			GUILayout.BeginHorizontal();
			if(LevelStatus.player.tpsCam !=null){
				// The view button shows the current view; clicking switches startThirdPerson to
				// the other one.
				if(LevelStatus.player.tpsCam.startThirdPerson && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.tpsView),gameStatus.ingameMenu.buttonsGuiStyle)){
					LevelStatus.player.tpsCam.startThirdPerson=false;
				}else if(!LevelStatus.player.tpsCam.startThirdPerson && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.fpsView),gameStatus.ingameMenu.buttonsGuiStyle)){
					LevelStatus.player.tpsCam.startThirdPerson=true;
				}
			}
			// Sight state lives in a static on the TPS camera when the player has one, otherwise
			// on the FPS camera.
			if((LevelStatus.player.tpsCam !=null ? !TPSCamera.downSight : !FPSCamera.downSight) && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.outOfSight),gameStatus.ingameMenu.buttonsGuiStyle)){
				if(LevelStatus.player.tpsCam !=null){
					TPSCamera.downSight=true;
				}else{
					FPSCamera.downsight=true;
				}
			}else if((LevelStatus.player.tpsCam !=null ? TPSCamera.downSight : FPSCamera.downSight)&& GUILayout.Button(new GUIContent(gameStatus.ingameMenu.inSight),gameStatus.ingameMenu.buttonsGuiStyle)){
				if(LevelStatus.player.tpsCam !=null){
					TPSCamera.downSight=false;
				}else{
					FPSCamera.downsight=false;
				}
			}
			// Label shows current stance; either button calls Crouch on whichever animator the
			// player has.
			if((LevelStatus.player.tpsAnim !=null ? !LevelStatus.player.tpsAnim.crouch : !LevelStatus.player.fpsAnim.crouch) && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.standing),gameStatus.ingameMenu.buttonsGuiStyle)){
				if(LevelStatus.player.tpsAnim !=null){
					LevelStatus.player.tpsAnim.Crouch();
				}else{
					LevelStatus.player.fpsAnim.Crouch();
				}
			}else if((LevelStatus.player.tpsAnim !=null ? LevelStatus.player.tpsAnim.crouch : LevelStatus.player.fpsAnim.crouch)&& GUILayout.Button(new GUIContent(gameStatus.ingameMenu.crouched),gameStatus.ingameMenu.buttonsGuiStyle)){
				if(LevelStatus.player.tpsAnim !=null){
					LevelStatus.player.tpsAnim.Crouch();
				}else{
					LevelStatus.player.fpsAnim.Crouch();
				}
			}
			GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
			GUILayout.Label("Weapon controls:");
			GUILayout.BeginHorizontal();
			if(LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon!=null){
				// The fire-mode button shows the current mode and advances it Auto to Single,
				// Single to Burst, Burst to Auto, each step only if the weapon allows the target
				// mode.
				if(LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.useSingleFire && LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.burstMode==BurstMode.Auto && 
					GUILayout.Button(new GUIContent(gameStatus.ingameMenu.autoFireMode),gameStatus.ingameMenu.buttonsGuiStyle)){
					LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.burstMode=BurstMode.Single;
				}else if( LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.useBurstFire && LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.burstMode==BurstMode.Single && 
					GUILayout.Button(new GUIContent(gameStatus.ingameMenu.singleFireMode),gameStatus.ingameMenu.buttonsGuiStyle)){
					LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.burstMode=BurstMode.Burst;
				}else if( LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.useAutoFire && LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.burstMode==BurstMode.Burst && 
					GUILayout.Button(new GUIContent(gameStatus.ingameMenu.burstFireMode),gameStatus.ingameMenu.buttonsGuiStyle)){
					LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.burstMode=BurstMode.Auto;
				}
				// Every weapon switcher is told to swap between primary and secondary.
				if(!LevelStatus.player.primary && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.secondaryMode),gameStatus.ingameMenu.buttonsGuiStyle)){
					foreach(var s in LevelStatus.player.switchWeapons){
						s.PrimarySecondary();
					}
				}else if(LevelStatus.player.primary && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.primaryMode),gameStatus.ingameMenu.buttonsGuiStyle)){
					foreach(var s in LevelStatus.player.switchWeapons){
						s.PrimarySecondary();
					}
				}
			}
			if(GUILayout.Button(new GUIContent(gameStatus.ingameMenu.previousWeapon),gameStatus.ingameMenu.buttonsGuiStyle)){
				LevelStatus.player.playerWeapons.PreviousWeapon();
			}
			if(GUILayout.Button(new GUIContent(gameStatus.ingameMenu.nextWeapon),gameStatus.ingameMenu.buttonsGuiStyle)){
				LevelStatus.player.playerWeapons.NextWeapon();
			}
			// Drop is offered only while the current slot holds a weapon.
			if(LevelStatus.player.weapons[LevelStatus.player.currentWeapon].hasWeapon && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.dropWeapon),gameStatus.ingameMenu.buttonsGuiStyle)){
				LevelStatus.player.Drop(LevelStatus.player.currentWeapon,true);
			}
			GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
			GUILayout.Label("Go to pause menu:");
			GUILayout.FlexibleSpace();
			if(GUILayout.Button(new GUIContent(gameStatus.ingameMenu.pauseMenu),gameStatus.ingameMenu.buttonsGuiStyle)){
				// The quick menu is closed first so it does not come back on resume.
				ingameMenu=false;
				PauseGame();
			}
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
	public virtual void  PauseGame (){
		if(Time.timeScale>0){savedTimeScale=Time.timeScale;}
		// CheckPlayer runs before the menu is drawn, so the save buttons reflect the moment of
		// pausing.
		CheckPlayer();
		currentPage=Pages.Main;
		Screen.lockCursor=false;
		if(!isMainMenu){
			HideGUI(true);
			Time.timeScale=0;
			// In play, pausing also hides the HUD, freezes time, refreshes the camera and silences
			// the listener; only the pause music, which ignores the listener pause, plays.
			levelStateMachine.ChangeCamera(LevelStatus.currCamera);
			AudioListener.pause=true;
		}
		if(au!=null){au.pitch=1;au.Play();}
	}
	
	public virtual void  UnPauseGame (){
		
		// Fullscreen is reapplied at savedRes.
		if(GameStatus.fullscreenMode){Screen.SetResolution(GameStatus.savedRes.width,GameStatus.savedRes.height,true); }
		
		currentPage=Pages.None;
		Screen.lockCursor=true;
		if(!isMainMenu){
			// The HUD returns only when no intro is running and the player is missing or alive.
			if(!LevelStatus.introIsPlaying && (LevelStatus.player==null || !LevelStatus.player.isDead)){HideGUI(false);}
			Time.timeScale=savedTimeScale;
			levelStateMachine.ChangeCamera(LevelStatus.currCamera);
		}
		// Listener audio is unpaused even on the main menu.
		if(au!=null){au.Pause();}
		AudioListener.pause=false;
	}
	
	public virtual void SaveSettings (){
		// Booleans are stored as 1 or 0 ints.
		PlayerPrefs.SetFloat("listenerVolume",GameStatus.listenerVolume);
		PlayerPrefs.SetFloat("musicVolume",GameStatus.musicVolume);
		PlayerPrefs.SetInt("enableLights",GameStatus.enableLights ? 1 : 0);
		PlayerPrefs.SetInt("enableEffects",GameStatus.enableEffects ? 1 : 0);
		// The camera is refreshed so a newly enabled effect takes hold in play.
		if(GameStatus.enableEffects && !isMainMenu){levelStateMachine.ChangeCamera(LevelStatus.currCamera);}
		gameStatus.SetWaterEffects();
		
		// Radar keys are written only when the radar options are shown.
		if(gameStatus.showRadarMenu ){
			PlayerPrefs.SetInt("radar",GameStatus.showRadar ? 1 : 0);
			PlayerPrefs.SetInt("realMode",GameStatus.realMode ? 1 : 0);
		}
		
		PlayerPrefs.SetInt("autoAiming",gameStatus.autoAim.autoAiming ? 1 : 0);
		PlayerPrefs.SetInt("isSelectable",gameStatus.autoAim.isSelectable ? 1 : 0);
		PlayerPrefs.SetInt("relativeToPlayer",gameStatus.autoAim.relativeToPlayer ? 1 : 0);
		PlayerPrefs.SetInt("fightCamera",GameStatus.fightCamera ? 1 : 0);
		PlayerPrefs.SetInt("swipe",GameStatus.swipe ? 1 : 0);
		
		PlayerPrefs.SetFloat("mouseSensitivityX",GameStatus.mouseSensitivityX);
		PlayerPrefs.SetFloat("mouseSensitivityY",GameStatus.mouseSensitivityY);
		
		// Gyro and headset settings are written only on devices reporting a gyroscope.
		if(GameStatus.gyroSupported){
			PlayerPrefs.SetInt("headsetMode",GameStatus.headsetMode ? 1 : 0);
			PlayerPrefs.SetInt("useGyro",GameStatus.useGyro ? 1 : 0);
			PlayerPrefs.SetInt("fullVR",GameStatus.fullVR ? 1 : 0);
			PlayerPrefs.SetInt("fingerRotation",GameStatus.fingerRotation ? 1 : 0);
			PlayerPrefs.SetFloat("gyroSensitivity",GameStatus.gyroSensitivity);
			PlayerPrefs.SetFloat("gyroSmoothing",GameStatus.gyroSmoothing);
			
			// Headset mode disables sleep; otherwise the value saved in Awake returns.
			Screen.sleepTimeout=GameStatus.headsetMode ? -1 : sleepTimeout;
			if(LevelStatus.player!=null && LevelStatus.player.tpsAnim !=null){
				LevelStatus.player.tpsAnim.AttachGyro(GameStatus.useGyro || GameStatus.headsetMode);
				if(LevelStatus.player.tpsAnim.tpsMovement.fireJoystick !=null){
					// The fire joystick takes touches exclusively when aiming with the gyroscope
					// without autoaiming.
					LevelStatus.player.tpsAnim.tpsMovement.fireJoystick.touchExclusive=!gameStatus.autoAim.autoAiming && GameStatus.useGyro;
				}
			}
			
		}
	}
	
	public virtual void  BeginPage (float width,float height){
		
		var titleString="";
		
		// Titles are only drawn when the back style is "window"; other styles get a header box
		// further down.
		if(gameStatus.mainMenu.backGuiStyle=="window"){
			if(currentPage==Pages.Main){
				
				if (GameStatus.isTablet){
				titleString=(!isMainMenu ? (!gameOver ? "Pause Menu" : "Game Over Menu" ) : "Main Menu");
				}else{
				titleString=(!isMainMenu ? (!gameOver ? "Pause" : "Game Over" ) :gameStatus.mainMenu.gameTitle);
				}
				
			}else if(currentPage==Pages.LoadLevels){titleString="Load Game";
			}else if(currentPage==Pages.Options)   {titleString="Options";
			}else if(currentPage==Pages.Credits)   {titleString="Credits";
			}else if(showDialog){titleString=dialogTitle;}
		}
		
		if (GameStatus.isTablet){
			GUILayout.BeginArea(new Rect (Screen.width/(2*GameStatus.guiMult)-width*0.5f,
				Screen.height/(2*GameStatus.guiMult)-height*0.5f,width,height),titleString,gameStatus.mainMenu.backGuiStyle);
		}else{
		
			// fullPage when the screen height in GUI units exceeds the page height plus twice the
			// top padding. With 600 units, height 500 and padding 20, 600 > 540 so the page is
			// centered at y 50; with height 590, 600 >= 610 fails, height becomes 580 and the page
			// starts at y 20.
			bool fullPage = (Screen.height/GameStatus.guiMult>height+GUI.skin.window.padding.top*2);
			
			if(!(Screen.height/GameStatus.guiMult >=height+GUI.skin.window.padding.top)){height=Screen.height/GameStatus.guiMult-GUI.skin.window.padding.top;}
		 		GUILayout.BeginArea(new Rect (Screen.width/(2*GameStatus.guiMult)-width*0.5f,
								  fullPage ? Screen.height/(2*GameStatus.guiMult)-height*0.5f : GUI.skin.window.padding.top,
						 width,height),titleString,gameStatus.mainMenu.backGuiStyle);
		}
		
	 	if(gameStatus.mainMenu.backGuiStyle!="window"){
			switch(currentPage){
				case Pages.LoadLevels:
					GUILayout.Box("Select level to load:");
					break;
				case Pages.Credits   :
					GUILayout.Box("Credits:");
					break;
			}
		}else{
			GUILayout.Space(GUI.skin.window.padding.top);
		}
		
		// Options and LoadLevels open their own scroll view later, after their fixed headers;
		// EndPage closes exactly one either way.
		if(currentPage!=Pages.Options && currentPage!=Pages.LoadLevels){scrollPosition = GUILayout.BeginScrollView(scrollPosition);}
	}
	
	public virtual void  ShowBackButton (){
		if(currentPage==Pages.Options){
			if(GUILayout.Button("Save/Back")){
				SaveSettings();
				currentPage=Pages.Main;
			}
		}else if(GUILayout.Button("Back")){
			currentPage=Pages.Main;
		}
	}
	
	public virtual void  ShowButtons (){
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// With a target script, Ok sends dialogFunction to it before closing, and Cancel only
		// closes.
		if(dialogScript!=null){
			if(dialog || GUILayout.Button("Ok")){dialogScript.SendMessage(dialogFunction,SendMessageOptions.DontRequireReceiver);CloseDialog();}
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("Cancel")){CloseDialog();}
		}else if(dialog || GUILayout.Button(recruitNumber>-2 ? "Cancel" :"Ok")){CloseDialog();}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	
	public virtual void  EndPage (){
		
		GUILayout.EndScrollView();
		
		// Dialog buttons replace the back button; after game over they are not drawn.
		if(!gameOver && showDialog){
			ShowButtons();
		}else if(currentPage!=Pages.Main){
			ShowBackButton();
		}
		GUILayout.EndArea();
	}
	
	public virtual void  ShowLevels (){
		
		BeginPage(gameStatus.mainMenu.menuWidth,gameStatus.mainMenu.menuHeight);
		
		int i;
		int playerLevel=0;
		int playerQuest=0;
			
		// playerLevel is one past the highest finished level among all but the last; with levels 0
		// and 1 done out of 4 it is 2.
		for (i = 0; i <(gameStatus.levels.Length-1); i++){
			if(gameStatus.levels[i].levelDone){
				playerLevel=i+1;
			}
		}
		
		if(!gameStatus.arcadeMode){
			// playerQuest is the highest quest number in that level whose PlayerPrefs value under
			// its level name is 3.
			for (i = 0; i < gameStatus.levels[playerLevel].quests.Length; i++){
				if(PlayerPrefs.GetInt(gameStatus.levels[playerLevel].quests[i].level)==3 && gameStatus.levels[playerLevel].quests[i].number>playerQuest){
					playerQuest=gameStatus.levels[playerLevel].quests[i].number;
				}
			}
			// "Load current" appears when the saved resume point is at or past playerLevel, has a
			// quest, and its quest number fits that level's quest count.
			if(gameStatus.resumeLevelIndex>=playerLevel && gameStatus.resumeQuestIndex!=-1 && ((gameStatus.resumeQuestNumber==playerQuest && playerQuest<gameStatus.levels[playerLevel].quests.Length) || (gameStatus.resumeQuestNumber>playerQuest && gameStatus.resumeQuestNumber<=gameStatus.levels[playerLevel].quests.Length))){
				ShowHorizontal(gameStatus.resumeLevelIndex,gameStatus.resumeQuestIndex,true,"Load current");
			}
		}else if(playerLevel>1 && !gameStatus.levels[playerLevel].levelDone){
			ShowHorizontal(playerLevel,-1,false,"Load current");
		}
		
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		
			for (i = 0; i <gameStatus.levels.Length; i++){
				if(!gameStatus.arcadeMode){
					// For each quest position j from 1, a done quest at j-1 is listed; otherwise
					// any quest numbered j with a stored value of 3 is listed.
					for (var j = 1; j <=gameStatus.levels[i].quests.Length; j++){
						if(gameStatus.levels[i].quests[j-1].questDone){
							ShowHorizontal(i,j-1,false,"Load");
						}else{
							for (var q = 0; q <gameStatus.levels[i].quests.Length; q++){
								if(gameStatus.levels[i].quests[q].number==j && PlayerPrefs.GetInt(gameStatus.levels[i].quests[q].level)==3){
									ShowHorizontal(i,q,false,"Load");
								}
							}
						}
					}
				}
				
				// Each finished level also unlocks an entry for the next level as a whole, with
				// quest -1.
				if(gameStatus.levels[i].levelDone && i<(gameStatus.levels.Length-1)){
					ShowHorizontal(i+1,-1,false,"Load");
				}
			}
		
		EndPage();
	}
	
	public virtual void  ShowHorizontal ( int level,int quest,bool resume,string text){
		
		GUILayout.BeginHorizontal("box");
		
		// A negative quest shows the level's thumbnail and description, falling back to its scene
		// name; otherwise the quest's own.
		if(quest<0){
			if(gameStatus.levels[level].levelThumbnail!=null){GUILayout.Label(gameStatus.levels[level].levelThumbnail,GUILayout.ExpandWidth(false));}
			if(gameStatus.levels[level].levelDescription!=string.Empty){
				GUILayout.Label(gameStatus.levels[level].levelDescription);
			}else{
				GUILayout.Label(gameStatus.levels[level].level);
			}
		}else{
			if(gameStatus.levels[level].quests[quest].questThumbnail!=null){GUILayout.Label(gameStatus.levels[level].quests[quest].questThumbnail,GUILayout.ExpandWidth(false));}
			if(gameStatus.levels[level].quests[quest].questDescription!=string.Empty){
				GUILayout.Label(gameStatus.levels[level].quests[quest].questDescription);
			}else{
				GUILayout.Label(gameStatus.levels[level].quests[quest].level);
			}
		}
		// currGame stands in for a click only on the "Load current" row.
		if((currGame && text=="Load current") || GUILayout.Button(text,GUILayout.ExpandWidth(false))){
			UnPauseGame();
			
			if(!gameStatus.arcadeMode){
			// In quest mode, resumable progress is saved before the chosen quest becomes current.
			if(!isMainMenu && (gameStatus.resumeGame || gameStatus.endless)){gameStatus.SetCurrKeys(!gameStatus.endless);}
			gameStatus.endless=false;
			gameStatus.resume=resume;
			GameStatus.currQuestIndex=quest;
			}
			
			gameOver=true;
			GameStatus.LoadLevelWithProgress(gameStatus.levels[level].level,(gameStatus.levels[level].loadFadeTexture));
		}
		GUILayout.EndHorizontal();
	}
	
	public virtual void  ShowToolbar (){
		
		BeginPage(gameStatus.mainMenu.menuWidth,gameStatus.mainMenu.menuHeight);
		
		// The toolbar sits above the scroll view, so it stays fixed while the tab content scrolls.
		toolbarInt = GUILayout.Toolbar (toolbarInt, toolbarStrings);
		
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
	
		switch (toolbarInt) 
		{
			case 0: VolumeControl();break;
			case 1: Qualities();break;
			case 2: GameSettings();break;
			case 3: ShowDevice();break;
		}
		
		EndPage();
	}

	public virtual void  VolumeControl (){
		GUILayout.Label("Main volume: " + GameStatus.listenerVolume.ToString("f1"));
		scrollFloat=GameStatus.listenerVolume;
		GameStatus.listenerVolume = GUILayout.HorizontalSlider (scroll ? scrollFloat : GameStatus.listenerVolume, 0.0f, 1.0f);
		// Main volume applies at once; music volume is only stored here.
		AudioListener.volume=GameStatus.listenerVolume;
		GUILayout.Label("Music volume: " + GameStatus.musicVolume.ToString("f1"));
		scrollFloat=GameStatus.musicVolume;
		GameStatus.musicVolume = GUILayout.HorizontalSlider (scroll ? scrollFloat : GameStatus.musicVolume, 0.0f, 1.0f);
	}
	
	public virtual void  Qualities (){
		
		Resolution[] resolutions=Screen.resolutions;
		
		// The list is shown when there is more than one resolution, or in the editor.
		if(resolutions.Length>1 || Application.isEditor){
			if(!Screen.fullScreen){
				GUILayout.Label("Select fullscreen resolution:");
			}else{
				GUILayout.Label("Select resolution:");
			}
			
			scrollPosition2 = GUILayout.BeginScrollView(scrollPosition2,GUILayout.Width(0),GUILayout.Height(gameStatus.mainMenu.menuHeight*0.25f));
				foreach(Resolution res in resolutions){
					if(GUILayout.Button(res.width+"x"+res.height)){
						// In a browser the new resolution is always fullscreen.
						if(Screen.fullScreen || IsBrowser()){Screen.SetResolution(res.width,res.height,true); GameStatus.fullscreenMode=true;}else{Screen.SetResolution(res.width,res.height,false); GameStatus.fullscreenMode=false;}
						
						// All GUI sizes scale by new width over the stored width: going from 1280
						// to 1920 multiplies guiMult and the bar widths by 1.5.
						float scale=(float)res.width/GameStatus.savedRes.width;
						
						GameStatus.guiMult*=scale;
						
						GUIScaling guiScaling=FindObjectOfType(typeof(GUIScaling)) as GUIScaling;
						if(guiScaling!=null){guiScaling.ScaleGUI(scale);guiScaling.ScaleSticks();}
						
						if(LevelStatus.radar !=null){LevelStatus.radar.ScaleRadar();}
						
						if(LevelStatus.player!=null){
							healthGUIWidth *=scale;
							oxigenGUIWidth*=scale;
							foodGUIWidth  *=scale;
							armorGUIWidth *=scale;
							
							// Player.Start is rerun so the player HUD is rebuilt at the new scale.
							LevelStatus.player.Start();
						}
						gameStatus.ScaleProgress(scale);
						// savedRes becomes the new baseline, so the next change scales relative to
						// this one.
						GameStatus.savedRes=res;
						
					}
				}
			GUILayout.EndScrollView();
		
			if(Screen.fullScreen || GameStatus.fullscreenMode){
				GUILayout.Label("Fullscreen mode: "+GameStatus.savedRes.width+"x"+GameStatus.savedRes.height);
				// Exiting clears the flag and leaves fullscreen if currently in it.
				if(GUILayout.Button("Exit fullscreen mode")){GameStatus.fullscreenMode=false; if( Screen.fullScreen){Screen.fullScreen=false;}}
			}else{
				GUILayout.Label("Window mode: "+Screen.width+"x"+Screen.height);
				if(!IsBrowser() && GUILayout.Button("Switch to fullscreen mode")){GameStatus.fullscreenMode=true;Screen.SetResolution(GameStatus.savedRes.width,GameStatus.savedRes.height,true);}
			}
		}
		
		QualityControl();
		
	}
	
	public virtual void  QualityControl (){
		
		GameStatus.enableLights=GUILayout.Toggle(GameStatus.enableLights,"Enable lights and shadows");
		GameStatus.enableEffects=GUILayout.Toggle(GameStatus.enableEffects,"Enable camera effects");
		
		string[] names = QualitySettings.names;
		for (var i = 0; i < names.Length; i++)
		{
			// Shows the name of the current quality level only.
			if(i == QualitySettings.GetQualityLevel())GUILayout.Label("Quality: " + names[i]);
		}

		GUILayout.BeginHorizontal();
		// Each press moves one quality level down or up.
		if(GUILayout.Button("Decrease")){
			QualitySettings.DecreaseLevel();
		}
		if(GUILayout.Button("Increase")){
			QualitySettings.IncreaseLevel();
		}
		GUILayout.EndHorizontal();
	}
	
	public virtual void  GameSettings (){
		
		gameStatus.autoAim.autoAiming=GUILayout.Toggle(gameStatus.autoAim.autoAiming,"Autoaiming");
		// Autoaim sub-options are indented by three quarters of a toggle width and hidden under
		// the fight camera.
		if(gameStatus.autoAim.autoAiming && !GameStatus.fightCamera){
			GUILayout.BeginHorizontal();
			GUILayout.Space(GUI.skin.toggle.fixedWidth*0.75f);
			GUILayout.BeginVertical();
			gameStatus.autoAim.isSelectable=GUILayout.Toggle(gameStatus.autoAim.isSelectable,"Selectable Mode");
	    	gameStatus.autoAim.relativeToPlayer=GUILayout.Toggle(gameStatus.autoAim.relativeToPlayer,"Autoaiming relative to Player");
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
		}
		
		if(gameStatus.showRadarMenu ){
			GameStatus.showRadar=GUILayout.Toggle(GameStatus.showRadar,"Show Radar");
			
			if(GameStatus.showRadar){
				GUILayout.BeginHorizontal();
				GUILayout.Space(GUI.skin.toggle.fixedWidth*0.75f);
				GUILayout.BeginVertical();
				GameStatus.realMode=GUILayout.Toggle(GameStatus.realMode,"Hardcore Realistic Mode");
		    	GUILayout.EndVertical();
		    	GUILayout.EndHorizontal();
			}
		}
		
		GUILayout.Label("Camera Type:");
		GUILayout.BeginHorizontal();
		// Two toggles act as a radio pair: turning either on sets the shared flag to its side.
		if(GUILayout.Toggle(GameStatus.fightCamera,"Fight Camera",GUILayout.ExpandWidth(true))){
			GameStatus.fightCamera=true;
		}
		if(GUILayout.Toggle(!GameStatus.fightCamera,"PC/VR Headset",GUILayout.ExpandWidth(true))){
			GameStatus.fightCamera=false;
		}
		GUILayout.EndHorizontal();
		GUILayout.Label("Camera Control:");
		GUILayout.BeginHorizontal();
		if(GUILayout.Toggle(GameStatus.swipe,"Swipe",GUILayout.ExpandWidth(true))){
			GameStatus.swipe=true;
		}
		if(GUILayout.Toggle(!GameStatus.swipe,"Touchpad",GUILayout.ExpandWidth(true))){
			GameStatus.swipe=false;
		}
		GUILayout.EndHorizontal();
		GUILayout.Label("Camera Sensitivity X: " + GameStatus.mouseSensitivityX.ToString("f1"));
		scrollFloat=GameStatus.mouseSensitivityX;
		// Sensitivity ranges are 15 to 40 on X and 7.5 to 20 on Y.
		GameStatus.mouseSensitivityX = GUILayout.HorizontalSlider (scroll ? scrollFloat : GameStatus.mouseSensitivityX, 15.0f,40);
		GUILayout.Label("Camera Sensitivity Y: " + GameStatus.mouseSensitivityY.ToString("f1"));
		scrollFloat=GameStatus.mouseSensitivityY;
		GameStatus.mouseSensitivityY = GUILayout.HorizontalSlider (scroll ? scrollFloat : GameStatus.mouseSensitivityY,7.5f,20);
		
		if(GameStatus.gyroSupported){
			GameStatus.headsetMode=GUILayout.Toggle(GameStatus.headsetMode,"VR Headset Mode");
			// Headset mode hides the separate gyroscope options.
			if(!GameStatus.headsetMode){
				GameStatus.useGyro=GUILayout.Toggle(GameStatus.useGyro,"Use Gyroscope");
			
				if(GameStatus.useGyro){
					GUILayout.BeginHorizontal();
					GUILayout.Space(GUI.skin.toggle.fixedWidth*0.75f);
					GUILayout.BeginVertical();
					GameStatus.fullVR=GUILayout.Toggle(GameStatus.fullVR,"Virtual Reality Mode");
					// Full VR mode exposes filter speed from 0.1 to 1; otherwise gyro sensitivity
					// from 1 to 5.
					if(GameStatus.fullVR){
						GameStatus.fingerRotation = GUILayout.Toggle(GameStatus.fingerRotation,"Allow View Change");
						
						GUILayout.Label("Gyroscope Filter Speed (Max = No Filtering): " + GameStatus.gyroSmoothing.ToString("f2"));
						GameStatus.gyroSmoothing = GUILayout.HorizontalSlider (GameStatus.gyroSmoothing,0.1f,1.0f);
					}else{
						GUILayout.Label("Gyroscope Sensitivity: " + GameStatus.gyroSensitivity.ToString("f1"));
						GameStatus.gyroSensitivity = GUILayout.HorizontalSlider (GameStatus.gyroSensitivity,1.0f,5.0f);
					}
					GUILayout.EndVertical();
					GUILayout.EndHorizontal();
				}
			}
	    }
	}
	
	public virtual void  ShowDevice (){
		GUILayout.Label ("System memory: "+SystemInfo.systemMemorySize+" MB");
		// A warning box appears below 1024 MB of system memory.
		if(SystemInfo.systemMemorySize <1024){GUILayout.Label("Not Enough Memory to Run The Game!","box");}
		GUILayout.Label ("Processors Count: "+SystemInfo.processorCount+"\n"+SystemInfo.processorType);
		GUILayout.Label ("Graphics: "+SystemInfo.graphicsDeviceName+" "+SystemInfo.graphicsMemorySize+" MB\n"
								   +SystemInfo.graphicsDeviceVersion+"\n"
								   +"Shader Level "+SystemInfo.graphicsShaderLevel+"\n"
								   +SystemInfo.graphicsDeviceVendor);
		GUILayout.Label ("Gyroscope: "+(!SystemInfo.supportsGyroscope ? "No":"Yes"));
		if(!SystemInfo.supportsGyroscope){GUILayout.Label("Try To Run The Game On Device With Gyroscope Support!","box");}
		GUILayout.Label ("Accelerometer: "+(!SystemInfo.supportsAccelerometer ? "No":"Yes"));
		GUILayout.Label ("Operating System: "+SystemInfo.operatingSystem);
	}

	public virtual void  ShowCredits (){
		
		BeginPage(gameStatus.mainMenu.menuWidth,gameStatus.mainMenu.menuHeight);
		
		foreach(var text in gameStatus.mainMenu.credits){
			GUILayout.Label(text);
		}
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// The link button appears only when a credits address is set.
		if(gameStatus.mainMenu.creditsUrl!=string.Empty && GUILayout.Button(gameStatus.mainMenu.creditsButtonText)){Application.OpenURL(gameStatus.mainMenu.creditsUrl);}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		// Flexible space before each icon and after the last spreads them evenly.
		foreach(var icon in gameStatus.mainMenu.creditIcons){
			GUILayout.FlexibleSpace();
			GUILayout.Label(icon);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		EndPage();
	}

	public virtual void  ShowTask (){
		
		// Does nothing when there is no current task.
		if(GameStatus.currLevelTask==string.Empty){return;}
		
		Dialog("Current Task",new string[]{GameStatus.currLevelTask},null,null);
		
		StartCoroutine(LevelStatus.buttonController.SetNewTask(GameStatus.currLevelTask,false,0));
	}
	
	public virtual void  Dialog (string title,string[] text,string func,GameObject script){
		// A second dialog is ignored while one is open; the first must close first.
		if(showDialog){return;}
		dialog=false;
		
		dialogTitle		=title;
		dialogText		=text;
		dialogFunction 	=func;
		dialogScript	=script;
		
		Screen.lockCursor=false;
		HideGUI(true);
		// -2 marks this as a text dialog for ShowDialog and ShowButtons.
		recruitNumber=-2;
		showDialog=true;
		StartCoroutine(Skip());
		
	}
	
	public virtual void  ShowDialog ( int index){
		
		// Text dialogs use three quarters of the page height; recruit menus use the full height.
		BeginPage(gameStatus.mainMenu.menuWidth*0.75f,gameStatus.mainMenu.menuHeight*(index!=-2 ? 1.0f : 0.75f));
		
		if(index==-2){
			foreach(var text in dialogText){
				GUILayout.Label(text);
			}
		}else{
			
			var i=0;
			// Closes the menu and waits for a ground click in Update; Skip stops this click from
			// being that target.
			if(GUILayout.Button("Move to ...")){
				
				StartCoroutine(LevelStatus.player.playerSpeech.SayCommand(1,index));
				CloseDialog();
				Screen.lockCursor=false;
				showDestination=true;
				StartCoroutine(Skip());
			}
			if(GUILayout.Button("Return To Formation")){
				for(i=0;i<LevelStatus.player.recruitFriend.recruitedFriends.Count;i++){
					if(LevelStatus.player.recruitFriend.recruitedFriends[i]!=null){
						if(index==-1 || i==index){
							LevelStatus.player.recruitFriend.recruitedFriends[i].SendMessage("CommandReturn",SendMessageOptions.DontRequireReceiver);
						}
					}
				}
				// Commands 2 to 5 are sent to the selected recruit or to every recruit when index
				// is -1, each followed by its spoken line.
				StartCoroutine(LevelStatus.player.playerSpeech.SayCommand(2,index));
				CloseDialog();
			}
			if(GUILayout.Button("Cease Fire")){
				for(i=0;i<LevelStatus.player.recruitFriend.recruitedFriends.Count;i++){
					if(LevelStatus.player.recruitFriend.recruitedFriends[i]!=null){
						if(index==-1 || i==index){
							LevelStatus.player.recruitFriend.recruitedFriends[i].SendMessage("CommandCeaseFire",SendMessageOptions.DontRequireReceiver);
						}
					}
				}
				StartCoroutine(LevelStatus.player.playerSpeech.SayCommand(3,index));
				CloseDialog();
			}
			if(GUILayout.Button("Fire At Will")){
				for(i=0;i<LevelStatus.player.recruitFriend.recruitedFriends.Count;i++){
					if(LevelStatus.player.recruitFriend.recruitedFriends[i]!=null){
						if(index==-1 || i==index){
							LevelStatus.player.recruitFriend.recruitedFriends[i].SendMessage("CommandFireAtWill",SendMessageOptions.DontRequireReceiver);
						}
					}
				}
				StartCoroutine(LevelStatus.player.playerSpeech.SayCommand(4,index));
				CloseDialog();
			}
			if(GUILayout.Button("Dismiss")){
				for(i=0;i<LevelStatus.player.recruitFriend.recruitedFriends.Count;i++){
					if(LevelStatus.player.recruitFriend.recruitedFriends[i]!=null){
						if(index==-1 || i==index){
							LevelStatus.player.recruitFriend.recruitedFriends[i].Dismiss();
							LevelStatus.player.recruitFriend.recruitedFriends[i].isRecruit=false;
							// A dismissed recruit has all three distance limits set to
							// recruitDistance.
							LevelStatus.player.recruitFriend.recruitedFriends[i].minDistanceToPlayer=LevelStatus.player.recruitFriend.recruitDistance;
							LevelStatus.player.recruitFriend.recruitedFriends[i].maxDistanceToPlayer=LevelStatus.player.recruitFriend.recruitDistance;
							LevelStatus.player.recruitFriend.recruitedFriends[i].playerLostDistance=LevelStatus.player.recruitFriend.recruitDistance;
							if(index!=-1){
								LevelStatus.player.recruitFriend.recruitedFriends.RemoveAt(i);
							}
						}
					}
				}
				// After dismissing all recruits, or the last remaining one, the list is cleared
				// and recruiting is turned off.
				if(index==-1 || LevelStatus.player.recruitFriend.recruitedFriends.Count==0){
					LevelStatus.player.recruitFriend.recruitedFriends.Clear();
					LevelStatus.player.recruitFriend.activated=false;
				}
				StartCoroutine(LevelStatus.player.playerSpeech.SayCommand(5,index));
				CloseDialog();
			}
		
		}
		
		EndPage();
	}
	
	public virtual void  CloseDialog (){
		// Undoes Dialog: cursor locked, HUD back, and one skip frame so Cancel or the click is not
		// seen as a pause request.
		showDialog=false;
		dialogScript=null;
		Screen.lockCursor=true;
		HideGUI(false);
		StartCoroutine(Skip());
	}
	
	public virtual IEnumerator  Skip (){
		
		// skip stays true until the next frame starts.
		skip=true;
		yield return null;
		skip=false;
		
	}
	
	public virtual IEnumerator  ShowDestination (){
		
		// showDestination is cleared a frame later, after the cursor is locked again.
		Screen.lockCursor=true;
		yield return null;
		showDestination=false;
	}
	
	public virtual void  HideGUI (bool hide){
		
		hideGUI=hide;
		
		foreach(var s in hideScripts){s.DidPause(hide);}
		// Paused-only objects stay off during game over, since they get hide and not game over.
		foreach(var s in enableScripts){s.DidPause(hide && !gameOver);}
	}
	
	
	public virtual IEnumerator  GameOver (){
		// Waits 3 seconds of scaled time before opening the game-over menu, then shows the ad SDK
		// interstitial.
		yield return new WaitForSeconds(3);
		gameOver=true;
		PauseGame();
		
		// ads start
		Chartboost.showInterstitial(CBLocation.Default); 
		// ads end
	}
	
	public virtual void  CheckPlayer (){
		// Saving is allowed only outside the main menu, in resumable quest mode, for a living
		// player before game over, with a valid quest at or past the resume point that is neither
		// Activated nor Completed and is numbered beyond the saved quest (or equal when done), or
		// in endless mode, or on the last quest of the resume level with state 3; the player must
		// also have over 10 hit points, be grounded and not underwater.
		playerOK=!isMainMenu && gameStatus.resumeGame && !gameStatus.arcadeMode && LevelStatus.player!=null && !LevelStatus.player.isDead && !LevelStatus.pauseMenu.gameOver && GameStatus.currQuestIndex!=-1 && GameStatus.currLevelIndex>=gameStatus.resumeLevelIndex &&  GameStatus.currQuestIndex>=gameStatus.resumeQuestIndex 
				 &&  (gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState!=QuestState.Activated &&  gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState!=QuestState.Completed)
				 && (gameStatus.endless || ((GameStatus.currLevelIndex<gameStatus.resumeLevelIndex || gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState!=QuestState.Done) ? gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].number>gameStatus.resumeQuestNumber : gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].number>=gameStatus.resumeQuestNumber) || (GameStatus.currLevelIndex==gameStatus.resumeLevelIndex && gameStatus.resumeQuestNumber==gameStatus.levels[GameStatus.currLevelIndex].quests.Length && gameStatus.resumeQuestState==3))
				 && LevelStatus.player!=null && LevelStatus.player.playerHealth.hitPoints>10 && LevelStatus.player.cm!=null && LevelStatus.player.cm.grounded && !LevelStatus.player.underWater;
	}
	
	public virtual void ShowLegal (){
		if(!IsLegal()){
			// A 130 by 30 label in the bottom-right corner, shown only when IsLegal is false.
			GUI.Label(new Rect(Screen.width/GameStatus.guiMult-130,Screen.height/GameStatus.guiMult-30,130,30),"game-site.example");
		}
	}
	
	public virtual IEnumerator  ShowLevelName (){
		yield return (Time.timeSinceLevelLoad > 0);
		// Waits for the intro to finish, then one second, then shows the name for five seconds.
		while(LevelStatus.introDuration > 0){yield return null;}
		yield return new WaitForSeconds(1);
		levelName=true;
		yield return new WaitForSeconds(5);
		levelName=false;
	}
	
	public virtual bool IsGamePaused () {
		// The main menu counts as paused, so Scroll and page drawing run there too.
		return isMainMenu || Time.timeScale==0;
	}
	
	public virtual bool IsLegal () {
		// True outside a browser; in a browser only when the page address starts with a fixed
		// prefix.
		return !IsBrowser() || Application.absoluteURL.StartsWith("http://game-site.example/");
	}
	
	public static bool IsDashboard () {
		// True only in the macOS Dashboard player.
		return Application.platform == RuntimePlatform.OSXDashboardPlayer;
	}
	
	public static bool IsBrowser () {
		// True only in the Windows or macOS web player.
		return Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer;
	}
	
	public virtual void  OnApplicationFocus (bool focusStatus){
		// Called on both gaining and losing focus, and pauses either way.
		PauseGame();
	}

	public virtual void  OnApplicationPause (bool pause){
		// Pauses only when the application is being paused, not on resume.
		if(pause){PauseGame();}
	}
	
	public virtual void  OnApplicationQuit (){
		// Stores resumable progress on quit when CheckPlayer allows saving.
		CheckPlayer();
		if(playerOK){
			if(gameStatus.resumeGame || gameStatus.endless){gameStatus.SetCurrKeys(!gameStatus.endless);}
		}
    }
}

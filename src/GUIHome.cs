/*
 * Drives the in-game screen of a 3D grid swap puzzle. It loads a level through LevelManager, lets
 * the player pick a cell with on-screen sliders or a tap on the grid, shows the possible moves,
 * and confirms a swap. The field `state` sequences a turn through Select, ConfirmMove and
 * SwapItems, then alternates UpdatingGrid and ItemsMoving until the grid settles, and returns to
 * Select or ends the level when no moves remain. Update polls LevelManager each frame to leave the
 * animation states, and UpdateState shows and hides the UI groups for each state. UpdateStatistics
 * refreshes moves, score, targets and stars after each step. Level 0 runs a step-by-step tutorial
 * that captures button presses, and auto-play picks and confirms moves with delayed Invoke calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelbeVik;

public class GUIHome : GUIBase
{
	/// <summary>
	/// States of the play loop. Update compares state with previousState and calls UpdateState when
	/// they differ, so a bare assignment to state refreshes the UI on the next frame.
	/// </summary>
	enum StateId
	{
		Normal,
		Select,
		ConfirmMove,
		SwapItems,
		UpdatingGrid,
		ItemsMoving,
		EndLevel,
		AutoPlay
	}
	
	private const string GooglePlayURL = "https://store.example/android/cubency";
	private const string AppStoreURL = "https://store.example/ios/cubency";
	
	public Vector3 targetSize;
		
	public GameObject goAutoPlay;
	public GameObject goJewelIcons;
	public GameObject goLevelIntro;
	public GameObject goHighlight;
	public GameObject goSelected;
	public GameObject goSliders;
	public GameObject goSliderLineY;
	public GameObject goSliderLineX;
	public GameObject goLevelManager;
	public GameObject goSelectGroup;
	public GameObject goNextGroup;
	public GameObject goConfirmGroup;
	public GameObject goPossiblePool;
	public GameObject goShinyItemPool;
	/// <summary>
	/// Pooled particle shown on the picked cell during ConfirmMove. The Normal, Select and AutoPlay
	/// cases of UpdateState deactivate it and clear this reference.
	/// </summary>
	private GameObject goActiveSelectedParticle;
	private ObjectPooler opShinyItemPool;
	public AudioClip selectAudio;
	public AudioClip[] noMoveAudio;
	public AudioClip swapAudio;
	public AudioClip acLevelComplete;
		
	private LevelManager lvlMgr;
	public Vector3 min;
	public Vector3 max;
	/// <summary>
	/// World height of the Y slider sprite's bounds. The code also uses it as the track length for
	/// the X and Z sliders.
	/// </summary>
	public float sliderWidth;
	private float sliderHalfWidth;
	/// <summary>
	/// Overwritten once per axis in UpdateSliderLines, so after that method runs it holds the depth
	/// step.
	/// </summary>
	public float sliderStep;	
	/// <summary>
	/// Scratch position from UpdateSliderLines that keeps the position of the last line placed;
	/// UpdateSliderPos reads it as a base in ConfirmMove.
	/// </summary>
	private Vector3 sliderLinePos;
	
	/// <summary>
	/// Grid coordinates of the picked cell: x is the column, y the row and z the depth. They are
	/// stored as floats and cast to int where used.
	/// </summary>
	public Vector3 selection;
	/// <summary>
	/// Coordinates of the neighbour the picked cell will swap with. It is set by InitMoveSelection,
	/// the move sliders or a tap in ConfirmMove.
	/// </summary>
	public Vector3 moveSelection;
	private StateId state;
	
	private NotePoolScript srNotePool;
	public GameObject goNotePool;
	
	public LayerMask lmJewelery;
	//statistics
	public TextMesh tmMoves;
	private TextMesh tmLevel;
	private TextMesh tmScore;
	/// <summary>
	/// Maps each target jewel id of the level to the TextMesh showing its count. SetupTargets fills
	/// it, and every dialog setup iterates it in the same order to number its target rows.
	/// </summary>
	private Dictionary<int, TextMesh> targetsIdDictionary;
	public GameObject[] goTargets;
	
	//dialogs
	
	//level complete
	private LevelCompleteDlg scLevelCompleteDlg;
	
	//level fail
	private LevelFailDlg scLevelFailDlg;
	
	//level stuff
	private StateId previousState;
	private int currentLevel;
	/// <summary>
	/// Accumulated in UpdateStatistics from LevelManager.GetCollectedScore, so each call adds
	/// whatever was collected since the last call; only LoadLevel resets it.
	/// </summary>
	private int score;
	public Color cTargetReached;
	public Color cTargetNotReached;
	public GameObject goStar1;
	public GameObject goStar2;
	public GameObject goStar3;
	public AudioClip acStarActivate;
	
	//double hit
	public float doubleClickTime = 0.5f;
	/// <summary>
	/// Seconds since the last release. CheckButtonUp zeroes it and Update adds Time.deltaTime, so a
	/// second press on the same object within doubleClickTime counts as a double hit.
	/// </summary>
	private float doubleClickTimer;
	/// <summary>
	/// Object hit by the previous press. A press on the same object within doubleClickTime triggers
	/// the double-hit action, after which it is cleared.
	/// </summary>
	public GameObject goDoubleHit;
	
	//tutorial
	private bool tutorialMode;
	/// <summary>
	/// Current tutorial step, 0 to 6. It is advanced by TutorialOnButtonPressed and by a cell tap
	/// at step 2.
	/// </summary>
	private int tutorialStep;
	private TextMesh tmTutorialHeader;
	private TextMesh tmTutorialNote;
	private GameObject goTutorialNext;
	private GameObject goTutorial;
	
	/// <summary>
	/// Set in the inspector to log the count of loaded textures once; Update clears it after
	/// logging.
	/// </summary>
	public bool debugCheck;
	
	//Auto Play Mode
	public float autoPlayTime = 0.2f;
	/// <summary>
	/// Set when the AutoPlay state is entered. UpdateState then turns every later Select into
	/// AutoPlay, so moves continue by themselves until LoadLevel clears it.
	/// </summary>
	private bool autoPlay;
	
	
	
	//Slider
	public Transform trSliderSelectY;
	public Transform trSliderSelectX;
	public Transform trSliderSelectZ;
	public Transform trSliderX;
	public Transform trSliderY;
	public Transform trSliderZ;
	
	public Transform trSliderMoveX;
	public Transform trSliderMoveY;
	public Transform trSliderMoveZ;
	
	/// <summary>
	/// True while a press that began on a slider is held. Drag events then move that slider, and
	/// the release clears the flag without reaching the base button handling.
	/// </summary>
	private bool sliderHit;
	
	//slider movement
	public float swapMoveSpeed = 1f;
	
	public LayerMask selectionLayerMask;
	
	/// <summary>
	/// Resolves the dialogs and the child text meshes once by hierarchy path. Start and LoadLevel
	/// rely on these references, so the child paths must exist.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		GameObject goDialog = FindDialog("LevelFailDlg");
		scLevelFailDlg = goDialog.GetComponent<LevelFailDlg>();
		
		goDialog = FindDialog("LevelCompleteDlg");
		scLevelCompleteDlg = goDialog.GetComponent<LevelCompleteDlg>();
		
		tmMoves = transform.FindChild("GUICamera/Buttons/Statistics/Moves/CountTxt").GetComponent<TextMesh>();		
		tmLevel = transform.FindChild("GUICamera/Buttons/Statistics/Level/Txt").GetComponent<TextMesh>();		
		tmScore = transform.FindChild("GUICamera/Buttons/Statistics/Score/Txt").GetComponent<TextMesh>();		
		
		targetsIdDictionary = new Dictionary<int, TextMesh>();
		
		tmTutorialHeader = transform.FindChild("Tutorial/Header").GetComponent<TextMesh>();
		tmTutorialNote = transform.FindChild("Tutorial/Note").GetComponent<TextMesh>();
		goTutorialNext = transform.FindChild("Tutorial/TutorialNextBtn").gameObject;
		goTutorial = transform.FindChild("Tutorial").gameObject;
		
		// Auto-play is offered only after all targets are met; UpdateStatistics turns this object
		// back on then.
		goAutoPlay.SetActive(false);
		
	}
	
	/// <summary>
	/// CancelInvoke stops a pending AutoPlayConfirmMove scheduled by UpdateState.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if(targetsIdDictionary != null)
			targetsIdDictionary.Clear();
		CancelInvoke();
	}
	
	// Use this for initialization
	protected override void Start () 
	{
		base.Start();
	
		srNotePool = goNotePool.GetComponent<NotePoolScript>();
		opShinyItemPool = goShinyItemPool.GetComponent<ObjectPooler>();
		
		// LevelManager must be resolved before LoadLevel, which uses it throughout.
		lvlMgr = goLevelManager.GetComponent<LevelManager>();
		LoadLevel(GameManager.Instance.selectedLevel);
	}
	
	/// <summary>
	/// Puts a level at its start: it turns off auto-play, shows the intro, zeroes the score, enters
	/// Select and starts or hides the tutorial. LevelManager then builds the grid, and the sliders,
	/// selection and targets are rebuilt from its counts. RetryBtn and PlayGameBtn reuse it to
	/// restart.
	/// </summary>
	private void LoadLevel(int level)
	{
		goAutoPlay.SetActive(false);
		autoPlay = false;
		
		goLevelIntro.SetActive(true);
		goLevelIntro.GetComponent<LevelIntro>().SetLevel(level);
		
		score = 0;
		currentLevel = level;
		state = StateId.Select;
		UpdateState();
		
		if(level == 0)
		{
			tutorialMode = true;
			tutorialStep = 0;
			UpdateTutorial();
		}
		else
		{
			tutorialMode = false;
			if(goTutorial.activeSelf)
				goTutorial.SetActive(false);
		}
			
		//loads level with currentIndex
		lvlMgr.LoadLevel(level);
		// Slider lines and step sizes depend on the new row, column and depth counts, so this must
		// follow lvlMgr.LoadLevel.
		UpdateSliderLines();
		
		selection = Vector3.zero;
		UpdateSlidersWithSelection();
		
		//update targets
		SetupTargets();
		
		// Besides refreshing the labels, this adds LevelManager.GetCollectedScore to the freshly
		// zeroed score.
		UpdateStatistics();
		
	}
	
	/// <summary>
	/// Per-frame loop in this order: escape handling, state-change detection, polling of the
	/// animation states, then the base button handling and the single-touch path.
	/// </summary>
	protected override void Update () 
	{
		
		if(debugCheck)
		{
			debugCheck = false;
			string debugInfo = "Textures: " + Resources.FindObjectsOfTypeAll(typeof(Texture)).Length;
			Debug.Log(debugInfo);
		}
		
		//count double hit time
		doubleClickTimer += Time.deltaTime;
		
		// Escape is handled only when CheckDialogClose returns false. The name it outputs then
		// decides the action: in the tutorial, or on the level complete or intro dialog, escape
		// goes straight to the map; otherwise it opens the quit dialog.
		string name;
		
		//if no dialog is open
		if (Input.GetKeyUp(KeyCode.Escape) && !CheckDialogClose(out name))
		{			
			//show quit level dialog
			if(!tutorialMode && name != "LevelCompleteDlg" && name != "LevelIntroDlg")
				OpenDialog(GUISettings.DialogId.QuitLevel);
			//quit level and head to map scene
			else
				ChangeSkene("Map");
			// Returning skips the rest of the frame, including state polling, once a scene change
			// or dialog has been requested.
			return;
		}
		
		
		
		// Catches states assigned without a call to UpdateState, such as ItemsMoving from
		// UpdateGrid or the transitions below, and refreshes the UI for them.
		if (state != previousState)
		{
			previousState = state;
			UpdateState();
		}
		

		// SwapItems waits until both swapped jewels are Idle before the grid is checked.
		if (state == StateId.SwapItems && lvlMgr.swapJewel1.state == GameConsts.JewelStates.Idle && lvlMgr.swapJewel2.state == GameConsts.JewelStates.Idle)
		{
			state = StateId.UpdatingGrid;
		}
		
		// Once every item is idle after LevelManager.UpdateGrid, the grid is checked again.
		// UpdatingGrid and ItemsMoving alternate for as long as CheckFinishedMove returns true.
		if (state == StateId.ItemsMoving && lvlMgr.AllItemsInIdle())
		{
			state = StateId.UpdatingGrid;
		}
				
		// These checks come after the change detection, so UpdateGrid runs in the same frame that
		// UpdatingGrid is set.
		if (state == StateId.UpdatingGrid)
		{
			UpdateGrid();
		}
		
		//check for button hit
		base.Update();
		
		
		// Only single-finger touches are handled here; began, ended and moved map onto the same
		// press, release and drag handling as the pointer path.
		if(Input.touchCount == 1)
		{
			Touch t = Input.GetTouch(0);
			if(t.phase == TouchPhase.Began) //down
			{
				CheckButtonDown(t.position);
			}
			else if(t.phase == TouchPhase.Ended) //up
			{
				CheckButtonUp(t.position);
			}
			else if(t.phase == TouchPhase.Moved && sliderHit)
			{
				// goS is the slider's object set by CheckButtonDown, so its name selects the axis.
				UpdateSliderPos(goS.name, guiCamera.ScreenToWorldPoint(t.position));
			}
		}
	}
	
	
	/// <summary>
	/// Drag callback from the base class. While a slider is held, the pointer is converted to GUI
	/// camera world space and that slider's selection is updated.
	/// </summary>
	protected override void InputMoved(Vector3 pos)
	{
		if(sliderHit)
		{
			UpdateSliderPos(goS.name, guiCamera.ScreenToWorldPoint(pos));
		}
	}
	
	///////////
	/// SLIDERS
	///////////
	
	private void UpdateSliderLines()
	{

		// Rebuilds the divider lines on the three sliders for the current grid. A track of length
		// L with n cells gets n-1 lines spaced L/n apart, counted from the top end. Example: a 6
		// unit track with 3 rows gives half 3 and step 2, so i = 1 lands at centre + 1 and i = 2
		// at centre - 1.
		Transform tParent = goSliders.transform.FindChild("Lines");
		
		//remove the lines of the level loaded before
		foreach(Transform tLine in tParent)
			Destroy(tLine.gameObject);
		
		Transform tSliderY = goSliders.transform.FindChild("SliderY");
		Transform tSliderZ = goSliders.transform.FindChild("SliderZ");
		
		// The bounds are in world space, so sliderWidth is the world height of the Y slider
		// sprite.
		min = tSliderY.GetComponent<SpriteRenderer>().bounds.min;
		max = tSliderY.GetComponent<SpriteRenderer>().bounds.max;
		
		sliderWidth = max.y - min.y;
		sliderHalfWidth = sliderWidth / 2f;
		
		sliderStep = sliderWidth / lvlMgr.rowCount;
		
		//add slider lines for rows (y axis)
		for(int i = 1; i < lvlMgr.rowCount; i++)
		{
			GameObject item = Instantiate(goSliderLineY) as GameObject;
			item.transform.parent = tParent;
			//y slider position
			sliderLinePos = tSliderY.position;
			sliderLinePos.y = sliderLinePos.y + sliderHalfWidth  - (i * sliderStep);
			
			item.transform.position = sliderLinePos;
			item.SetActive(true);
		}
		
		// Column lines are offset along x from trSliderX with the same track length, counting from
		// the right end.
		sliderStep = sliderWidth / lvlMgr.colCount;
		
		//add slider lines for columns (x axis)
		for(int i = 1; i < lvlMgr.colCount; i++)
		{
			GameObject item = Instantiate(goSliderLineX) as GameObject;
			item.transform.parent = tParent;
			//x slider position
			sliderLinePos = trSliderX.position;
			sliderLinePos.x = sliderLinePos.x + sliderHalfWidth  - (i * sliderStep);
			
			item.transform.position = sliderLinePos;
			item.SetActive(true);
		}
		
		sliderStep = sliderWidth / lvlMgr.depthCount;
		
		//add slider lines for depth (z axis)
		for(int i = 1; i < lvlMgr.depthCount; i++)
		{
			// Depth lines reuse the Y line prefab because the Z slider is vertical too.
			GameObject item = Instantiate(goSliderLineY) as GameObject;
			item.transform.parent = tParent;
			//z slider position
			sliderLinePos = tSliderZ.position;
			sliderLinePos.y = sliderLinePos.y + sliderHalfWidth  - (i * sliderStep);
			
			item.transform.position = sliderLinePos;
			item.SetActive(true);
		}
	}
	
	/// <summary>
	/// Offset of the centre of cell sel from the middle of a track split into count cells: sel*step
	/// + step/2 - half. With a 6 unit track and 3 cells, cells 0, 1 and 2 give -2, 0 and +2. A
	/// count of 0 makes the step 0, so the result is -half.
	/// </summary>
	private float GetSliderOffset(int sel, int count)
	{
		float sliderStep;
		if(count != 0)
			sliderStep = sliderWidth / count;
		else
			sliderStep = 0;
		return sel * sliderStep + sliderStep / 2f - sliderHalfWidth;
	}
	
	/// <summary>
	/// Moves the three slider knobs to the centre of the selected column, row and depth, then moves
	/// the highlight. Rows and depth subtract the offset so that index 0 sits at the top, while
	/// columns add it so that index 0 sits at the left.
	/// </summary>
	private void UpdateSlidersWithSelection()
	{
		//slider for columns (x axis)
		Vector3 tV = trSliderSelectX.localPosition;
		tV.x = trSliderX.localPosition.x + GetSliderOffset((int)selection.x, lvlMgr.colCount);
		trSliderSelectX.localPosition = tV;
		
		//slider for rows (y axis)
		tV = trSliderSelectY.position;
		tV.y = trSliderY.localPosition.y - GetSliderOffset((int)selection.y, lvlMgr.rowCount);
		trSliderSelectY.position = tV;
		
		//slider for depth (z axis)
		tV = trSliderSelectZ.position;
		tV.y = trSliderZ.localPosition.y - GetSliderOffset((int)selection.z, lvlMgr.depthCount);
		trSliderSelectZ.position = tV;
		
		UpdateSelection();
		
	}
	
	/// <summary>
	/// Offset of the far edge of cell sel: sel*step + step - half. With 6 units and 3 cells, cells
	/// 0, 1 and 2 end at -1, +1 and +3. UpdateSliderPos compares the pointer with these edges.
	/// </summary>
	private float GetSliderLineOffset(int sel, int count)
	{
		float sliderStep;
		if(count != 0)
			sliderStep = sliderWidth / count;
		else
			sliderStep = 0;
		return sel * sliderStep + sliderStep - sliderHalfWidth;
	}
	
	/// <summary>
	/// Turns a slider press or drag position into an index. Outside ConfirmMove it changes the
	/// selection; in ConfirmMove it moves the swap target instead, but only in directions
	/// LevelManager allows.
	/// </summary>
	private void UpdateSliderPos(string name, Vector3 pos)
	{
		if(state != StateId.ConfirmMove)
		{
			if(name == "SliderX")
			{
				// The first column whose right edge lies right of the pointer wins. With a 6 unit
				// track centred at 0 and 3 columns, x = 0.5 fails column 0 (edge -1) and matches
				// column 1 (edge +1). A pointer past the last edge leaves the selection unchanged.
				for(int col = 0; col < lvlMgr.colCount; col++)
				{
					float xcel = trSliderX.position.x + GetSliderLineOffset(col, lvlMgr.colCount);
					if(pos.x < xcel)
					{
						selection.x = col;
						UpdateSlidersWithSelection();
						break;
					}
				}
			}
			else if(name == "SliderY")
			{
				// Rows count downward because the edge is subtracted. In the same 6 unit, 3 row
				// example, row 0 matches any pointer above centre + 1, and otherwise the first row
				// whose lower edge lies below the pointer wins.
				for(int row = 0; row < lvlMgr.rowCount; row++)
				{
					float ycel = trSliderY.position.y - GetSliderLineOffset(row, lvlMgr.rowCount);
					if(pos.y > ycel)
					{
						selection.y = row;
						UpdateSlidersWithSelection();
						break;
					}
				}			
			}
			else if(name == "SliderZ")
			{
				// Depth follows the same downward rule as rows, on the Z slider.
				for(int dep = 0; dep < lvlMgr.depthCount; dep++)
				{
					float zcel = trSliderZ.position.y - GetSliderLineOffset(dep, lvlMgr.depthCount);
					if(pos.y > zcel)
					{
						selection.z = dep;
						UpdateSlidersWithSelection();
						break;
					}
				}
			}
			
		}
		else if(state == StateId.ConfirmMove)
		{
			if(name == "SliderX" && (lvlMgr.canGoLeft || lvlMgr.canGoRight))
			{
				
			}
			else if(name == "SliderY" && (lvlMgr.canGoUp || lvlMgr.canGoDown))
			{
				// Up is tried first and returns when it matches, so down is checked only
				// otherwise. Both compare the pointer with a line derived from sliderLinePos and
				// place trSliderMoveY half a step above that line.
				if(lvlMgr.canGoUp)
				{
					float ycel = sliderLinePos.y + sliderWidth / 2f - ((selection.y - 1) * (sliderWidth / lvlMgr.rowCount));
					if(pos.y > ycel)
					{
						moveSelection.y = selection.y - 1;
						
						Vector3 tV = trSliderMoveY.position;
						tV.y = ycel + sliderWidth / lvlMgr.rowCount / 2f;
						trSliderMoveY.position = tV;
						
						UpdateSelection();
						return;
					}
				}
				if(lvlMgr.canGoDown)
				{
					float ycel = sliderLinePos.y + sliderWidth / 2f - ((selection.y + 1) * (sliderWidth / lvlMgr.rowCount));
					if(pos.y > ycel)
					{
						moveSelection.y = selection.y + 1;
						
						Vector3 tV = trSliderMoveY.position;
						tV.y = ycel + sliderWidth / lvlMgr.rowCount / 2f;
						trSliderMoveY.position = tV;
						
						UpdateSelection();
					}
				}
			}
			else if(name == "SliderZ" && (lvlMgr.canGoForward || lvlMgr.canGoBackward))
			{
				// Forward (z + 1) is tried before backward (z - 1), using the same
				// compare-then-place pattern as rows.
				if(lvlMgr.canGoForward)
				{
					float zcel = sliderLinePos.y + sliderWidth / 2f - ((selection.z + 1) * (sliderWidth / lvlMgr.depthCount));
					if(pos.y > zcel)
					{
						moveSelection.z = selection.z + 1;
						
						Vector3 tV = trSliderMoveZ.position;
						tV.y = zcel + sliderWidth / lvlMgr.depthCount / 2f;
						trSliderMoveZ.position = tV;
						
						UpdateSelection();
						return;
					}
				}
				if(lvlMgr.canGoBackward)
				{
					float zcel = sliderLinePos.y + sliderWidth / 2f - ((selection.z - 1) * (sliderWidth / lvlMgr.depthCount));
					if(pos.y > zcel)
					{
						moveSelection.z = selection.z - 1;
						
						Vector3 tV = trSliderMoveZ.position;
						tV.y = zcel + sliderWidth / lvlMgr.depthCount / 2f;
						trSliderMoveZ.position = tV;
						
						UpdateSelection();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Starts the swap target at the first allowed neighbour, in the order up, down, left, right,
	/// forward, backward. If none is allowed, moveSelection equals selection. Example: selection
	/// (2,1,0) with only canGoDown and canGoRight set gives (2,2,0).
	/// </summary>
	private void InitMoveSelection()
	{
		moveSelection = selection;
		if(lvlMgr.canGoUp) 
			moveSelection.y = selection.y - 1;
		else if(lvlMgr.canGoDown) 
			moveSelection.y = selection.y + 1;
		else if(lvlMgr.canGoLeft) 
			moveSelection.x = selection.x - 1;
		else if(lvlMgr.canGoRight) 
			moveSelection.x = selection.x + 1;		
		else if(lvlMgr.canGoForward) 
			moveSelection.z = selection.z + 1;
		else if(lvlMgr.canGoBackward) 
			moveSelection.z = selection.z - 1;
	}
		
	//button stuff
	
	protected override void OnButtonPressed(string name)
	{
		// Records whether a case handled the name; unhandled names go on to the base class.
		// RetryBtn without lives leaves this false, so the base class also receives that press.
		bool used = false;
		
		// In tutorial mode the presses go to the tutorial, which waits for the one it asks for.
		if(tutorialMode)
		{
			TutorialOnButtonPressed(name);
			return;
		}
		
		switch(name)
		{
		case "HomeBtn":
			Application.LoadLevel("Home");
			used = true;
			break;
		
		case "SelectButton":
			state = StateId.Select;
			UpdateState();
			used = true;
			break;
			
		case "NextButton":
			// Has LevelManager compute the possible moves for the highlighted cell, and CanMove
			// reports whether any exist. On success the cell is marked, the swap target is
			// initialised and ConfirmMove is entered.
			lvlMgr.ActivatePossibleMoves(goHighlight.transform.position);
			
			//IF can move do something
			if(lvlMgr.CanMove())
			{
				AudioManager.Instance.PlayClip(selectAudio);
				
				goSelected.transform.position = goHighlight.transform.position;
				// The pooled particle stays referenced until a state that clears it; see
				// UpdateState.
				goActiveSelectedParticle = opShinyItemPool.GetPooledObject();
				goActiveSelectedParticle.transform.position = goHighlight.transform.position;
				goActiveSelectedParticle.SetActive(true);
				
				InitMoveSelection();
				state = StateId.ConfirmMove;
				UpdateState();
			}
			else //Not Move
			{
				// Random.Range with int arguments excludes the upper bound, so any clip may play.
				AudioManager.Instance.PlayClip(noMoveAudio[Random.Range(0, noMoveAudio.Length)]);
				if(srNotePool != null)
					srNotePool.ShowNote("No possible moves!");
			}
			used = true;
			break;
			
		case "CancelNext":
				AudioManager.Instance.PlayClip(btnAudio);
				state = StateId.Normal;
				UpdateState();
			used = true;
			break;
			
		case "ConfirmButton":
			// The swap starts before the state change. The move counter is then lowered but never
			// below zero, and UpdateStatistics adds any collected score. Update then waits for
			// both swapped jewels to become idle.
			AudioManager.Instance.PlayClip(swapAudio);
				
			lvlMgr.SwapObjects(selection, moveSelection);
			
			state = StateId.SwapItems;
			UpdateState();
			
			if(lvlMgr.moves > 0 ) lvlMgr.moves--;
			
			//update current score and targets
			UpdateStatistics();
			used = true;
			break;
			
		case "CancelConfirm":
			AudioManager.Instance.PlayClip(btnAudio);
			state = StateId.Select;
			UpdateState();
			used = true;
			break;
			
		case "SettingsBtn":
			CloseDialog(GUISettings.DialogId.Menu);
			OpenDialog(GUISettings.DialogId.Settings);
			used = true;
			break;
			
		case "MenuButton":
			// Toggles the menu according to its current active state.
			GameObject go =  GetDialog(GUISettings.DialogId.Menu);
			if(go.activeSelf)
				CloseDialog(GUISettings.DialogId.Menu);
			else
				OpenDialog(GUISettings.DialogId.Menu);
			used = true;
			break;
			
		case "RetryBtn":
			// Restarting needs at least one life. Without one, the buy-lives dialog opens and used
			// stays false.
			if(GameManager.Instance.gamePrefs.Player.Lives > 0)
			{
				CloseDialog(GUISettings.DialogId.LevelFail);
				
				//close level complete as it will still be there if clicked on NextLevelBtn
				CloseDialog(GUISettings.DialogId.LevelComplete);
				LoadLevel(currentLevel);
				used = true;
			}
			else
			{
				OpenDialog(GUISettings.DialogId.BuyLives);
			}
			
			break;			
		
		case "QuitLevelBtn":
			OpenDialog(GUISettings.DialogId.QuitLevel);
			used = true;
			break;	
		
		case "LevelCompleteExitBtn":
			CloseDialog(GUISettings.DialogId.LevelComplete);
			//back to map
			ChangeSkene("Map");
			used = true;
			break;
		
		// Sharing runs as a coroutine so the screenshot can wait for the end of the frame.
		case "ShareLevelBtn":
			StartCoroutine(ShareLevelComplete());
			used = true;
			break;
			
		// Advances to the next level index and stores it in GameManager. ChangeLevel only shows
		// the intro dialog; the level loads when PlayGameBtn is pressed.
		case "LevelCompleteNextBtn":
			CloseDialog(GUISettings.DialogId.LevelComplete);
			++currentLevel;
			
			GameManager.Instance.selectedLevel = currentLevel;
			
			ChangeLevel();
			
			used = true;
			break;
		
		case "PlayGameBtn":
			CloseDialog(GUISettings.DialogId.LevelIntro);
			LoadLevel(currentLevel);
			used = true;
			break;
		
		case "LevelIntroExitBtn":
			ChangeSkene("Map");
			used = true;
			break;
		
		case "NoMoreMovesExitBtn":
			//show level fail dlg
			CloseDialog(GUISettings.DialogId.NoMoreMoves);
			OpenLevelFailDlg();
			used = true;
			break;
		
		// Spends 5 diamonds for 5 more moves, saves, and resumes play in Select. With fewer than 5
		// diamonds it opens the buy-diamonds dialog instead.
		case "BuyMovesBtn":
			if(GameManager.Instance.gamePrefs.Player.Diamonds >= 5)
			{
				//add 5 moves and go back to game play
				lvlMgr.moves += 5;
				GameManager.Instance.gamePrefs.Player.DecreaseDiamonds(5);
				GameManager.Instance.Save();
				CloseDialog(GUISettings.DialogId.NoMoreMoves);
				UpdateStatistics();
				state = StateId.Select;
				UpdateState();
			}
			else
			{
				//show buy diamonds dialog
				OpenDialog(GUISettings.DialogId.BuyDiamonds);
			}
			used = true;
			break;
		
		case "LevelFailExitBtn":
			ChangeSkene("Map");
			used = true;
			break;
		
		case "QuitLevelExitBtn":
			CloseDialog(GUISettings.DialogId.QuitLevel);
			used = true;
			break;
		
		case "CancelQuitLevelBtn":
			
			CloseDialog(GUISettings.DialogId.QuitLevel);
			used = true;
			break;
			
		case "OkQuitLevelBtn":
			// Quitting a level costs a life, which is saved before leaving for the map.
			GameManager.Instance.gamePrefs.Player.DecreaseLives();
			GameManager.Instance.Save();
			CloseDialog(GUISettings.DialogId.QuitLevel);
			ChangeSkene("Map");
			used = true;
			break;
		// Entering AutoPlay makes UpdateState set autoPlay, pick a move and schedule its
		// confirmation.
		case "AutoPlayBtn":
			AutoPlay ap = goAutoPlay.GetComponent<AutoPlay>();
			ap.goAutoPlayBtn.SetActive(false);
			ap.goAutoPlayTxt.SetActive(true);
			state = StateId.AutoPlay;
			UpdateState();
			used = true;
			break;
		}
		
		
		
		if(!used)
			base.OnButtonPressed(name);
	}
	
	
	/////////////////////
	//GRID STUFF
	/////////////////////
	
	private void UpdateGrid()
	{
		// Advances the grid by one step per call from Update. If CheckFinishedMove reports more
		// work, LevelManager.UpdateGrid starts it and the state waits in ItemsMoving. Otherwise
		// the turn ends, in EndLevel when no moves are left or back in Select. UpdateState has no
		// case for EndLevel, so the UI stays as it is.
		if(lvlMgr.CheckFinishedMove())
		{
			lvlMgr.UpdateGrid();
			state = StateId.ItemsMoving;
		}
		else
		{
			if(lvlMgr.moves == 0)
			{	
				state = StateId.EndLevel;
				EndOfLevel();
			}
			else
			{
				state = StateId.Select;
				UpdateState();
			}
		}
		
		UpdateStatistics();
	}
	
	private IEnumerator SwapItems()
	{
		Debug.Log("SwapItems() Start");
		
		//update items to correct position
		lvlMgr.SwapObjects(selection, moveSelection);
		
		while(lvlMgr.swapJewel1.state != GameConsts.JewelStates.Idle || lvlMgr.swapJewel2.state != GameConsts.JewelStates.Idle)
			yield return new WaitForSeconds(0.1f);
		
		while(lvlMgr.CheckFinishedMove())
		{	
			UpdateStatistics();
		
			yield return new WaitForSeconds(0.1f);
			
			lvlMgr.UpdateGrid();
			
			yield return StartCoroutine(WaitUntilMoveFinished());
		} 
		if(lvlMgr.moves == 0)
		{	
			state = StateId.EndLevel;
		}
		else
		{
			state = StateId.Select;
		}
		
		UpdateStatistics();
		
	}
	
	private void CheckShuffle()
	{
	}
	
	/// <summary>
	/// Charges a life and saves before showing the fail dialog. It then fills one target row per
	/// entry of targetsIdDictionary, with index i as the row, and calls Finished last.
	/// </summary>
	private void OpenLevelFailDlg()
	{
		GameManager.Instance.gamePrefs.Player.DecreaseLives();
		GameManager.Instance.Save();
		
		scLevelFailDlg.level = currentLevel;
	
		OpenDialog(GUISettings.DialogId.LevelFail);
		scLevelFailDlg.SetUp(currentLevel, score, lvlMgr.GetStarsCount(score));
		
		//targets
		int i = 0;
		foreach (KeyValuePair<int, TextMesh> entry in targetsIdDictionary)
		{
			int count = 0;
			int countMax = 0;
			lvlMgr.GetTargetCounters(entry.Key, out count, out countMax);
			
			scLevelFailDlg.SetUpTarget(i, entry.Key, count, countMax);
			
			i++;
		}
		
		scLevelFailDlg.Finished();
	}
	
	/// <summary>
	/// Runs when no moves are left and the grid has settled. Success needs every target's count at
	/// or above its maximum, so a level without targets counts as success. On success the score and
	/// stars are saved and the total score submitted; otherwise the no-more-moves dialog opens with
	/// the same summary.
	/// </summary>
	private void EndOfLevel()
	{
		//check targets
		int count = 0;
		int countMax = 0;
		bool success = true;
		
		foreach (KeyValuePair<int, TextMesh> entry in targetsIdDictionary)
		{
			lvlMgr.GetTargetCounters(entry.Key, out count, out countMax);
			// One unmet target is enough to fail, so the loop stops early.
			if(count < countMax)
			{
				success = false;
				break;
			}

		}
		
		if (success)
		{
			//set up new highest score
			GameManager.Instance.gamePrefs.Player.SetLevelScore(currentLevel, lvlMgr.GetStarsCount(score), score);
			GameManager.Instance.Save();
			
			//check leader boards
			int totalScore = GameManager.Instance.gamePrefs.Player.GetTotalScore();
			
			FBManager.SubmitScore(totalScore);
			
			//if success show level complete dialog
			OpenDialog(GUISettings.DialogId.LevelComplete);
			scLevelCompleteDlg.SetUp(currentLevel, score, lvlMgr.GetStarsCount(score));
			
			int i = 0;
			foreach (KeyValuePair<int, TextMesh> entry in targetsIdDictionary)
			{
				lvlMgr.GetTargetCounters(entry.Key, out count, out countMax);
				scLevelCompleteDlg.SetUpTarget(i, entry.Key, count, countMax);
				
				i++;
			}
			
			scLevelCompleteDlg.Finished();
			GameManager.Instance.Save();
		}
		else
		{
			OpenDialog(GUISettings.DialogId.NoMoreMoves);
			
			GameObject go = FindDialog("NoMoreMovesDlg");
			NoMoreMoves scNoMoreMovesDlg = go.GetComponent<NoMoreMoves>();
			
			//same as above > level complete
			scNoMoreMovesDlg.SetUp(currentLevel, score, lvlMgr.GetStarsCount(score));
			
			int i = 0;
			foreach (KeyValuePair<int, TextMesh> entry in targetsIdDictionary)
			{
				lvlMgr.GetTargetCounters(entry.Key, out count, out countMax);
				scNoMoreMovesDlg.SetUpTarget(i, entry.Key, count, countMax);
				
				i++;
			}
			
			scNoMoreMovesDlg.Finished();
		}
	}
	
	private IEnumerator WaitUntilMoveFinished()
	{
		while(!lvlMgr.AllItemsInIdle())
		{
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	///////////////////
	///CLICK OVERRIDES
	///////////////////
	
	protected override bool CheckButtonDown(Vector3 pos)
	{

		//check for any buttons or slider hits
			buttonHit = false;
			// First looks for UI colliders under the point in GUI camera space: blockers swallow
			// the press, sliders start a drag and buttons get the pressed scale. Unless auto-play
			// is on, it then raycasts into the grid, and the meaning of a hit depends on state.
			// Returns true when the press hit something handled here.
			sliderHit = false;
			goS = null;
			
			Vector3 worldPos = guiCamera.ScreenToWorldPoint(pos);
			
			Collider2D col = Physics2D.OverlapPoint(worldPos, uiLayerMask);
			if(col != null)
			{
				if(col.tag == "BtnBlocker" )
				{
					return true;
				}
				//slider
				else if(col.tag == "UISlider")
				{
					goS = col.transform.gameObject;
					
					sliderHit = true;
					// Jumps the slider to the pressed point at once, before any drag.
					UpdateSliderPos(goS.name,worldPos);
					return true;
				}
				//button
				else if(col.tag == "UIButton" )
				{
					goS = col.transform.gameObject;
					if(goS != null)
					{
						buttonHit = true;
						goS.transform.localScale = btnPressScale;
						
						return true;
					}
				}
			}
			//check for move click
			if(autoPlay)
				return true;
			

			// In ConfirmMove, a tap on an object in selectionLayerMask sets the swap target from
			// its grid coordinates. A second tap on the same object within doubleClickTime
			// confirms the swap as if ConfirmButton were pressed.
			if(state == StateId.ConfirmMove)
			{
				Ray ray = UnityEngine.Camera.main.ScreenPointToRay(pos);
			
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 50, selectionLayerMask))
                {
					//update double hit to make move
					if(hit.transform.gameObject == goDoubleHit && doubleClickTimer <= doubleClickTime)
					{
						goDoubleHit = null;
						
						//make move
						OnButtonPressed("ConfirmButton");
						return true;
					}
					else
					{
						//set up double hit
						goDoubleHit = hit.transform.gameObject;
						
						goS = hit.transform.gameObject;
						int i;
						int j;
						int k;
						lvlMgr.GetPositionCoordinates(hit.transform.position, out i, out j, out k);
						
						moveSelection.x = i;
						moveSelection.y = j;
						moveSelection.z = k;
						UpdateSelection();
						return true;
					}
				}
			}
			else if(state == StateId.Select || state == StateId.Normal)
			{
				// In Select or Normal, a tap on a jewel selects its cell, with the raycast
				// reaching at most 50 units. A second tap on the same jewel within doubleClickTime
				// acts as NextButton, but only in Select.
				Ray ray = UnityEngine.Camera.main.ScreenPointToRay(pos);
			
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 50, lmJewelery))
                {
					//update double hit to NextButton if state == Select
					if(hit.transform.gameObject == goDoubleHit && doubleClickTimer <= doubleClickTime)
					{
						goDoubleHit = null;
					
						//make move
						if(state == StateId.Select)
						{
							OnButtonPressed("NextButton");
							return true;
						}
					}
					else
					{
						//set up double hit
						goDoubleHit = hit.transform.gameObject;
					}


						int i;
						int j;
						int k;
						lvlMgr.GetPositionCoordinates(hit.transform.position, out i, out j, out k);
						selection.x = i;
						selection.y = j;
						selection.z = k;
						if(state == StateId.Normal || state == StateId.Normal)
						{
							// In the tutorial, a cell tap matters only at step 2, where it
							// advances the tutorial. At other steps the tap is consumed without
							// leaving Normal.
							if(tutorialMode)
							{
								if(tutorialStep == 2)
								{
									tutorialStep++;
									goDoubleHit = null;
									UpdateTutorial();
									
									UpdateSlidersWithSelection();
								}
								return true;
							}
							else
							{
								// Outside the tutorial, tapping a jewel in Normal switches to
								// Select and clears the double-hit target, so the next tap starts
								// a fresh pair.
								goDoubleHit = null;
								state = StateId.Select;
								UpdateState();
							}
						}
						
						//update sliders with selection
						UpdateSlidersWithSelection();
					return true;
				}
			}
			return false;
	}
	
	/// <summary>
	/// Every release restarts the double-hit timer, so the second press must follow the first
	/// release within doubleClickTime. A release that ends a slider drag stops here without
	/// reaching the base button handling.
	/// </summary>
	protected override void CheckButtonUp(Vector3 pos)
	{
		//reset double click timer
		doubleClickTimer = 0f;
		
		//slider reset
		if(sliderHit)
		{
			sliderHit = false;
			return;
		}
		
		//call base
		base.CheckButtonUp(pos);
	}
	
	/// <summary>
	/// Places the highlight at the world position of selection in Select, or of moveSelection in
	/// ConfirmMove; other states leave it in place. Cells are 2 units apart and centred on the
	/// origin: x = 2*col - (cols - 1), y = (rows - 1) - 2*row, z = 2*dep - (depth - 1). With 3
	/// columns, columns 0, 1 and 2 map to x -2, 0 and +2, and row 0 is at the top.
	/// </summary>
	private void UpdateSelection()
	{
		Vector3 tv;
		//new sliders
		if(state == StateId.Select)
		{
			tv.x = -1 * lvlMgr.colCount + 1 + selection.x * 2f;
			tv.y = lvlMgr.rowCount - 1 - selection.y * 2f;
			tv.z = -1 * lvlMgr.depthCount + 1 + selection.z * 2f;
			
			goHighlight.transform.position = tv;
		}
		else if(state == StateId.ConfirmMove)
		{
			tv.x = -1 * lvlMgr.colCount + 1 + moveSelection.x * 2f;
			tv.y = lvlMgr.rowCount - 1 - moveSelection.y * 2f;
			tv.z = -1 * lvlMgr.depthCount + 1 + moveSelection.z * 2f;
			
			goHighlight.transform.position = tv;
		}
	}
	
	/////////
	/// STATE
	/////////
	
	private void UpdateState()
	{
		//check if autoplay
		if(state == StateId.Select && autoPlay)
		{
			// While auto-play is on, Select is replaced by AutoPlay so the next move is chosen
			// automatically.
			state = StateId.AutoPlay;
		}
		// Syncing previousState stops Update from calling this again for the same state.
		previousState = state;
		
		switch(state)
		{
		case StateId.Normal:
			goSliders.SetActive(false);
			goHighlight.SetActive(false);
			goNextGroup.SetActive(false);
			goConfirmGroup.SetActive(false);
			// During the tutorial the select group is shown by the tutorial steps instead.
			if(!tutorialMode)
				goSelectGroup.SetActive(true);
			goSelected.SetActive(false);

			if(goActiveSelectedParticle != null)
			{
				goActiveSelectedParticle.SetActive(false);
				goActiveSelectedParticle = null;
			}

			break;
		
		case StateId.Select:
			
			goSliders.SetActive(true);
			goHighlight.SetActive(true);
			goNextGroup.SetActive(true);
			goConfirmGroup.SetActive(false);
			goSelectGroup.SetActive(false);
			// Moves the highlight back to selection, since state is already Select here.
			UpdateSelection();
			goSelected.SetActive(false);
			
			//deactivate possible move indicators
			lvlMgr.DisablePossibleMoveBoxes();
			
			//new move sliders
			trSliderMoveX.gameObject.SetActive(false);
			trSliderMoveY.gameObject.SetActive(false);
			trSliderMoveZ.gameObject.SetActive(false);

			if(goActiveSelectedParticle != null)
			{
				goActiveSelectedParticle.SetActive(false);
				goActiveSelectedParticle = null;
			}
			break;
		
		case StateId.ConfirmMove:
			goSliders.SetActive(false);
			goNextGroup.SetActive(false);
			// In auto-play the confirm buttons stay hidden, and AutoPlayConfirmMove is invoked
			// after autoPlayTime seconds.
			if(!autoPlay)
				goConfirmGroup.SetActive(true);
			goSelectGroup.SetActive(false);
			goSelected.SetActive(true);
			
			//activate sliders depending on what can move!
			if(lvlMgr.canGoLeft || lvlMgr.canGoRight)
			{
				trSliderMoveX.gameObject.SetActive(true);
			}
			
			if(lvlMgr.canGoUp || lvlMgr.canGoDown)
			{
				trSliderMoveY.gameObject.SetActive(true);
			}
			
			if(lvlMgr.canGoForward || lvlMgr.canGoBackward)
			{
				trSliderMoveZ.gameObject.SetActive(true);
			}
			
			
			if(goActiveSelectedParticle != null)
			{
				goActiveSelectedParticle.SetActive(true);
			}
			
			UpdateSelection();
			
			//autoplay update
			if(autoPlay)
				Invoke("AutoPlayConfirmMove", autoPlayTime);
			
			break;
		
		case StateId.SwapItems:
			goConfirmGroup.SetActive(false);
			goSliders.SetActive(false);
			goHighlight.SetActive(false);
			goSelected.SetActive(false);
			break;
		// Sets autoPlay and calls AutoPlayFindSelection, which re-enters UpdateState for
		// ConfirmMove from inside this case. That inner call schedules the confirmation.
		case StateId.AutoPlay:
			AutoPlay ap = goAutoPlay.GetComponent<AutoPlay>();
			ap.goAutoPlayBtn.SetActive(false);
			ap.goAutoPlayTxt.SetActive(true);
			goSliders.SetActive(false);
			goNextGroup.SetActive(false);
			goConfirmGroup.SetActive(false);
			goSelectGroup.SetActive(false);
			
			//deactivate possible move indicators
			lvlMgr.DisablePossibleMoveBoxes();
			
			//new move sliders
			trSliderMoveX.gameObject.SetActive(false);
			trSliderMoveY.gameObject.SetActive(false);
			trSliderMoveZ.gameObject.SetActive(false);
			
			if(goActiveSelectedParticle != null)
			{
				goActiveSelectedParticle.SetActive(false);
				goActiveSelectedParticle = null;
			}
			
			//toggle autoplay
			autoPlay = true;
			AutoPlayFindSelection();
			break;
		}
	}
	
	
	////////////////
	/// UPDATE STATS
	////////////////
	
	private void UpdateStatistics()
	{
		//update level number
		tmLevel.text = currentLevel.ToString();
		
		//update number of moves
		tmMoves.text = lvlMgr.moves.ToString();
		
		//get the success cube count
		score += lvlMgr.GetCollectedScore();
		
		//update score
		tmScore.text = score.ToString();

		// Shows each target label as count/max and colours it as reached once count is at least
		// max. success stays true only if every target is reached.
		int count = 0;
		int countMax = 0;
		bool success = true;
		foreach (KeyValuePair<int, TextMesh> entry in targetsIdDictionary)
		{
			lvlMgr.GetTargetCounters(entry.Key, out count, out countMax);
			entry.Value.text = count.ToString() + "/" + countMax.ToString();
			
			if(count >= countMax)
			{
				entry.Value.color = cTargetReached;
			}				
			else
			{
				entry.Value.color = cTargetNotReached;
				success = false;
			}
		}

		// With all targets met and moves left, the auto-play button is set up once; the activeSelf
		// check keeps later calls from resetting it. An empty target list also counts as met.
		if(success && !goAutoPlay.activeSelf && lvlMgr.moves > 0)
		{
			goAutoPlay.SetActive(true);
			AutoPlay ap = goAutoPlay.GetComponent<AutoPlay>();
			ap.goAutoPlayBtn.SetActive(true);
			ap.goAutoPlayTxt.SetActive(false);
		}
		
		// Each star is toggled to match the star count, and the sound plays only when a star turns
		// on, so repeated calls with the same score stay silent. Example: a count of 2 shows stars
		// 1 and 2 and hides star 3.
		int starCount = lvlMgr.GetStarsCount(score);
		
		if(starCount > 0)
		{
			if(!goStar1.activeSelf)
			{
				AudioManager.Instance.PlayClip(acStarActivate);
				goStar1.SetActive(true);
			}
		}
		else if(goStar1.activeSelf)
		{
			goStar1.SetActive(false);
		}
		
		if(starCount > 1)
		{
			if(!goStar2.activeSelf)
			{
				AudioManager.Instance.PlayClip(acStarActivate);
				goStar2.SetActive(true);
			}
		}
		else if(goStar2.activeSelf)
		{
			goStar2.SetActive(false);
		}
		
		if(starCount > 2)
		{
			if(!goStar3.activeSelf)
			{
				AudioManager.Instance.PlayClip(acStarActivate);
				goStar3.SetActive(true);
			}
		}
		else if(goStar3.activeSelf)
		{
			goStar3.SetActive(false);
		}
	}
	
	private void SetupTargets()
	{
		//set active and inactive
		int count = 0;
		// Hides every target slot, then shows one slot per LevelManager target in dictionary
		// order. The code requires no more targets than goTargets has entries, and the label path
		// uses the same index, so TargetN pairs with goTargets[N].
		for(int i = 0; i < goTargets.Length; i++)
		{
			goTargets[i].SetActive(false);
		}
		
		// Clearing before refilling is needed because Dictionary.Add throws on a duplicate key
		// when a level is reloaded.
		targetsIdDictionary.Clear();
		
		JewelIcons jewelIcons = goJewelIcons.GetComponent<JewelIcons>();
		
		foreach (KeyValuePair<int, int> entry in lvlMgr.targetsDictionary)
		{
			goTargets[count].SetActive(true);
			
			
			//set Icon
			goTargets[count].transform.FindChild("Icon").GetComponent<SpriteRenderer>().sprite = jewelIcons.GetJewelIcon(entry.Key);
			
			Transform t = transform.FindChild("GUICamera/Buttons/Statistics/Goals/Target" + count.ToString() + "/Count");
			
			
			targetsIdDictionary.Add(entry.Key, t.GetComponent<TextMesh>());
			
			count++;
		}
	}
	
	private IEnumerator ShareLevelComplete()
	{
		// Hides the ad banner before the capture, and waiting for the end of the frame lets
		// ReadPixels read the finished frame. The banner is shown again after the share call.
		AdManager.HideBanner();
 		yield return new WaitForEndOfFrame();
		int width = Screen.width;
        int height = Screen.height;
        // Screen-sized RGB24 texture. Apply uploads the read pixels before the texture is shared,
        // and the texture is destroyed once the share call returns.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
		
        string msg = "Just completed Cubency level " + currentLevel.ToString() + "\nGet Cubency on:";
    	// Each store line is appended only when its address string is non-empty.
    	if(GooglePlayURL.Length > 0)
    		msg += "\nGoogle Play: " + GooglePlayURL;
    	if(AppStoreURL.Length > 0)
    		msg += "\nApp Store: " + AppStoreURL;
    	
		SPShareUtility.ShareMedia("Cubency", msg, tex);
		
		AdManager.ShowBanner();
		
		Destroy(tex);
	}
	
	private void ChangeLevel()
	{
		// Sets the intro dialog's level from GameManager and activates the dialog directly rather
		// than through OpenDialog.
		GameObject go = FindDialog("LevelIntroDlg");
		LevelIntroDlg dlg = go.GetComponent<LevelIntroDlg>();
		dlg.level = GameManager.Instance.selectedLevel;
		
		go.SetActive(true);
	}
	
	private void UpdateTutorial()
	{
		if(tutorialStep < 0 && tutorialStep > 3)
			tutorialStep = 0;
		
		// Header and note text come from Strings.Tutorial by step index; a step beyond the header
		// array keeps the previous text.
		if(tutorialStep < Strings.Tutorial.StepHeaders.Length)
		{
			tmTutorialHeader.text = Strings.Tutorial.StepHeaders[tutorialStep];
			tmTutorialNote.text = Strings.Tutorial.StepNotes[tutorialStep];
		}
		
		// Each step shows just the UI it needs. Steps 3, 5 and 6 also drive the game: step 3
		// enters Select, step 5 runs the same possible-move check as NextButton, and step 6
		// performs the confirmed swap.
		switch(tutorialStep)
		{
			//first tutorial popup about the game
		case 0:
			goSelectGroup.SetActive(false);
			//show full tutorial and next button
			goTutorial.SetActive(true);
			goTutorial.GetComponent<Tutorial>().SetStep(tutorialStep);
			goTutorialNext.SetActive(true);
			break;
			
			//next stop : cubes
		case 1:
			goTutorial.GetComponent<Tutorial>().SetStep(tutorialStep);
			break;
			
			//next stop : select button
		case 2:
			//show select button
			goSelectGroup.SetActive(true);
			goTutorial.GetComponent<Tutorial>().SetStep(tutorialStep);
			break;
			
			//next stop : explain select button
		case 3:
			state = StateId.Select;
			UpdateState();
			goNextGroup.SetActive(false);
			goTutorial.GetComponent<Tutorial>().SetStep(tutorialStep);
			break;
			
			//next stop : show next button
		case 4:
			goNextGroup.SetActive(true);
			goTutorial.GetComponent<Tutorial>().SetStep(tutorialStep);
			break;
			
			//next stop : show possible moves
		case 5:
			lvlMgr.ActivatePossibleMoves(goHighlight.transform.position);
			
			//IF can move do something
			if(lvlMgr.CanMove())
			{
				AudioManager.Instance.PlayClip(selectAudio);
				
				goSelected.transform.position = goHighlight.transform.position;
				goActiveSelectedParticle = opShinyItemPool.GetPooledObject();
				goActiveSelectedParticle.transform.position = goHighlight.transform.position;
				goActiveSelectedParticle.SetActive(true);
				
				InitMoveSelection();
				state = StateId.ConfirmMove;
				UpdateState();
				
				goTutorial.GetComponent<Tutorial>().SetStep(tutorialStep);
			}
			else //Not Move
			{
				// With no possible move, the step drops back to 4, where the tutorial waits for
				// NextButton again.
				tutorialStep = 4;
				AudioManager.Instance.PlayClip(noMoveAudio[Random.Range(0, noMoveAudio.Length)]);
				if(srNotePool != null)
					srNotePool.ShowNote("No possible moves!");
			}
			break;
			
			//next stop : confirm and swap
		case 6:
			//make sure first level cannot be played again as tutorial will mess it up
			GameManager.Instance.gamePrefs.Player.tutorialPlayed = true;
			
			// Swaps like ConfirmButton but spends no move and skips the statistics refresh here;
			// Update still drives the grid afterwards.
			lvlMgr.SwapObjects(selection, moveSelection);
			
			state = StateId.SwapItems;
			UpdateState();
			
			goTutorial.GetComponent<Tutorial>().SetStep(tutorialStep);
			
			break;
		}
	}
	
	private void TutorialOnButtonPressed(string name)
	{
		//exit button - show banner and go back to map
		if(name == "EndTutorialBtn" || name == "TutorialExitBtn")
		{
			// Either exit button shows the banner again and returns to the map.
			MelbeVik.AdManager.ShowBanner();
			ChangeSkene("Map");
		}
		//btn next
		else if(name == "TutorialNextBtn")
		{
			tutorialStep++;
			UpdateTutorial();
		}
		else if(name == "TutorialPrevBtn")
		{
			// Going back from step 3 or 4 first restores the state the earlier step had: Normal
			// before step 3 and Select before step 4.
			if(tutorialStep == 3)
			{
				state = StateId.Normal;
				UpdateState();
			}
			else if(tutorialStep == 4)
			{
				state = StateId.Select;
				UpdateState();
			}
			
			tutorialStep--;
			UpdateTutorial();
		}
		else // do nothing - wait until the player does what he has to
		{
			// Only the action a step asks for advances it: SelectButton at step 2, NextButton at
			// step 4 and ConfirmButton at step 5. Any other press is dropped.
			if(tutorialStep == 2)
			{
				if(name == "SelectButton")
				{
					tutorialStep++;
					UpdateTutorial();
				}
			}
			else if (tutorialStep == 4)
			{
				if(name == "NextButton")
				{
					tutorialStep++;
					UpdateTutorial();
				}
			}
			else if (tutorialStep == 5)
			{
				if(name == "ConfirmButton")
				{
					tutorialStep++;
					UpdateTutorial();
				}
			}
		}
	}
	
	private void AutoPlayFindSelection()
	{
		//find what to select
		
		state = StateId.Select;
		// Scans cells by row, then column, then depth, asking LevelManager for possible moves at
		// each highlighted position, and stops at the first cell that can move. State is forced to
		// Select first so that UpdateSelection moves the highlight to each candidate.
		for(int i = 0; i < lvlMgr.rowCount; i++)
		{
			for(int j = 0; j < lvlMgr.colCount; j++)
			{
				for(int k = 0; k < lvlMgr.depthCount; k++)
				{
					selection.x = j;
					selection.y = i;
					selection.z = k;
					UpdateSelection();
					
					lvlMgr.ActivatePossibleMoves(goHighlight.transform.position);
					
					if(lvlMgr.CanMove())
					{
						AudioManager.Instance.PlayClip(selectAudio);
						
						goSelected.transform.position = goHighlight.transform.position;
						
						InitMoveSelection();
						state = StateId.ConfirmMove;
						// This nested UpdateState for ConfirmMove schedules AutoPlayConfirmMove
						// because autoPlay is already true.
						UpdateState();
						return;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Invoked by UpdateState after autoPlayTime, it mirrors ConfirmButton: it swaps, enters
	/// SwapItems, spends a move if any remain and refreshes the statistics.
	/// </summary>
	private void AutoPlayConfirmMove()
	{
		AudioManager.Instance.PlayClip(swapAudio);
			
		lvlMgr.SwapObjects(selection, moveSelection);
		
		state = StateId.SwapItems;
		UpdateState();
		
		if(lvlMgr.moves > 0 ) lvlMgr.moves--;
		
		//update current score and targets
		UpdateStatistics();
	}
}

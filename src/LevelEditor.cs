/*
 * Runs an in-game level editor: Start launches MainLoop and Setup. Setup loads the prefab,
 * material and audio lists in parallel coroutines, imports the level named by Global.editorLevel,
 * finds the sun and the five category parents, then starts SlowLoop, MediumLoop and FastLoop. Each
 * frame MainLoop turns input into selection, arrow-drag brush resizing, move or rotate, and edit
 * keys, while OnGUI draws the panels. Many GUI controls only write fields (skyBoxChoice, the
 * enabled toggles, matSelections, ambientChoice) that MediumLoop pushes into the scene every 0.1
 * seconds. SelectPrefab sets the shared selection state (selected, brush, brushParameters,
 * brushMaterials, arrows) and Deselect clears it.
 */
using UnityEngine;
using Boo.Lang.Runtime;
using System;
using System.Collections;

/// <summary>
/// The public scene references (previewParent, previewCamera, sunModel, grid, skin, the layer
/// masks, selectionShader, editorArrow, screenshot) are dereferenced without null checks by Setup,
/// the loops and OnGUI, so each must be assigned in the Inspector.
/// </summary>
[Serializable]
public class LevelEditor : MonoBehaviour
{
	/// <summary>
	/// Prefab array listed in the sidebar. LoadList sets it, and until Setup shows the brushes the
	/// sidebar list is empty.
	/// </summary>
	private object[] currentList;

	/// <summary>
	/// Prefab last clicked in the sidebar. The add-to-scene button does nothing while this is null.
	/// </summary>
	private GameObject currentPrefab;

	/// <summary>
	/// MainLoop spins it at 50 degrees per second. BuildPrefabListItem moves its local z back to
	/// fit each preview.
	/// </summary>
	public Transform previewParent;

	/// <summary>
	/// Display copy of currentPrefab with its colliders and audio sources destroyed. Each sidebar
	/// click replaces it.
	/// </summary>
	private GameObject preview;

	public Camera previewCamera;

	/// <summary>
	/// Found by the "Sun" tag after import. Its light feeds the shaft and bloom values in
	/// MediumLoop and the sliders in the properties panel.
	/// </summary>
	private GameObject sun;

	public GameObject sunModel;

	/// <summary>
	/// Category roots found by tag in Setup. SetParent files each spawned object under one of them,
	/// and MediumLoop matches their active state to the enabled toggles.
	/// </summary>
	private GameObject brushesParent;

	private GameObject propsParent;

	private GameObject plantsParent;

	private GameObject effectsParent;

	private GameObject gameplayParent;

	public GameObject grid;

	public GUISkin skin;

	private Vector2 prefabScroll;

	private Vector2 saveOpenScroll;

	/// <summary>
	/// Camera speed in units per second for MouseLook. Planar movement is multiplied by fast (1 or
	/// 10).
	/// </summary>
	private float moveSpeed;

	/// <summary>
	/// Every loaded prefab, in the order brushes, props, plants, effects, gameplay. Copy and
	/// remove-platform find a prefab by comparing its name with a scene object's name, so spawned
	/// names must stay in the FormatObjectName form.
	/// </summary>
	private GameObject[] allPrefabs;

	/// <summary>
	/// Fractional drag built up while resizing with an arrow. It is applied in whole units once its
	/// size reaches 1, then reset to 0.
	/// </summary>
	private float resize;

	/// <summary>
	/// Help text in two columns. Line n of helpTextNames is the action for line n of helpTextKeys,
	/// so the two must keep the same order and line count.
	/// </summary>
	private string helpTextNames;

	private string helpTextKeys;

	private bool showProperties;

	private bool showHelp;

	/// <summary>
	/// Hidden from the Inspector but public. OnGUI draws at most one of the workshop, save, open
	/// and delete windows, checked in that order.
	/// </summary>
	[HideInInspector]
	public bool showWorkshop;

	[HideInInspector]
	public bool showSave;

	[HideInInspector]
	public bool showOpen;

	[HideInInspector]
	public bool showDelete;

	private bool showTransform;

	private bool showPlatformButton;

	/// <summary>
	/// SlowLoop rebuilds these rects from the screen size once a second. MainLoop also tests clicks
	/// against them so a click on a panel does not select or move scene objects.
	/// </summary>
	private Rect topbarRect;

	private Rect sidebarRect;

	private Rect statusbarRect;

	private Rect helpRect;

	private Rect propertiesRect;

	private Rect saveOpenRect;

	private Rect objectRect;

	private Rect transformRect;

	private Rect workshopRect;

	/// <summary>
	/// One surfacesList index per material slot of the selected brush, driven by sliders.
	/// Array.IndexOf gives -1 for a material that is not in the list.
	/// </summary>
	private int[] matSelections;

	private string workshopLevelName;

	private string workshopLevelTitle;

	private string workshopLevelDescription;

	/// <summary>
	/// Visibility toggles from the properties panel. MediumLoop applies them to the category
	/// parents and grid.
	/// </summary>
	private bool brushesEnabled;

	private bool propsEnabled;

	private bool plantsEnabled;

	private bool effectsEnabled;

	private bool gameplayEnabled;

	private bool gridEnabled;

	/// <summary>
	/// Text typed into the transform panel. GetInputValues fills them, and SetInputValues applies
	/// only the fields that parse as numbers.
	/// </summary>
	private string inputPosX;

	private string inputPosY;

	private string inputPosZ;

	private string inputRotX;

	private string inputRotY;

	private string inputRotZ;

	private string inputSizeX;

	private string inputSizeY;

	private string inputSizeZ;

	/// <summary>
	/// Its width and height set the render texture size in TakeScreenshot. PublishToWorkshop
	/// encodes it as the PNG thumbnail.
	/// </summary>
	public Texture2D screenshot;

	/// <summary>
	/// Copied from GUIUtility.hotControl in OnGUI. MainLoop ignores all scene input while it is
	/// non-zero, that is, while a GUI control is being dragged or edited.
	/// </summary>
	public int hotControl;

	/// <summary>
	/// OnGUI draws nothing while this is false.
	/// </summary>
	private bool showUI;

	/// <summary>
	/// Layers hit by the placement ray from the screen centre when adding a prefab.
	/// </summary>
	public LayerMask worldLayerMask;

	private object[] brushesList;

	private object[] propsList;

	private object[] plantsList;

	private object[] effectsList;

	private object[] gameplayList;

	/// <summary>
	/// The three loading flags below are set by their loaders. Setup polls them before it uses any
	/// list.
	/// </summary>
	private bool prefabLoadingDone;

	/// <summary>
	/// Index into skyboxesList. The properties slider sets it and MediumLoop applies it to
	/// RenderSettings.skybox.
	/// </summary>
	private int skyBoxChoice;

	private object[] skyboxesList;

	private object[] surfacesList;

	private bool materialLoadingDone;

	private int ambientChoice;

	private int musicChoice;

	private object[] ambientSoundsList;

	private object[] musicList;

	private bool audioLoadingDone;

	/// <summary>
	/// Multiplied with SettingsInfo.sensitivity to give degrees of camera turn per unit of mouse
	/// axis.
	/// </summary>
	private float mouseXLookSpeed;

	private float mouseYLookSpeed;

	private float mouseXLook;

	private float mouseYLook;

	/// <summary>
	/// Raw mouse axis deltas for this frame, read by GetInput.
	/// </summary>
	private float mouseX;

	private float mouseY;

	/// <summary>
	/// Key axes. The positive keys give 1 and the negative ones -1, so adding a pair gives -1, 0 or
	/// 1, and holding both gives 0.
	/// </summary>
	private float forward;

	private float backward;

	private float right;

	private float left;

	private float up;

	private float down;

	private bool fire1;

	private bool fire1Down;

	private bool fire1Up;

	private bool fire2;

	/// <summary>
	/// 10 while the speed key is held, otherwise 1.
	/// </summary>
	private float fast;

	private bool fire3Down;

	private bool manipulateA;

	private bool manipulateADown;

	private bool manipulateAUp;

	private bool manipulateB;

	private bool manipulateBDown;

	private bool manipulateBUp;

	private bool deleteDown;

	private bool copyDown;

	private bool resetDown;

	private bool zoomDown;

	private bool modeNextDown;

	private bool modeLastDown;

	private bool toggleGridDown;

	/// <summary>
	/// Root transform of the current selection, or null. Manipulate, Edit and most of the object
	/// panel assume it is set.
	/// </summary>
	private Transform selected;

	/// <summary>
	/// Select tests abstractLayerMask first and clickLayerMask only when that misses, so arrow
	/// handles take priority over scene objects.
	/// </summary>
	public LayerMask clickLayerMask;

	public LayerMask abstractLayerMask;

	public Shader selectionShader;

	/// <summary>
	/// Original shaders, parallel to selectedMaterials, saved by Highlight and put back by
	/// Lowlight.
	/// </summary>
	private Shader[] selectedShaders;

	private Material[] selectedMaterials;

	private MovingPlatform platformScript;

	private AmbientSound ambientSoundScript;

	private Music musicScript;

	private Vector3 selectedOffset;

	/// <summary>
	/// False while a SelectPrefab coroutine is climbing the hierarchy, so further clicks do not
	/// start another one.
	/// </summary>
	private bool canSelect;

	private GameObject topGo;

	/// <summary>
	/// The selected object when its tag is PrefabBrush, otherwise null. A non-null value switches
	/// the panels, snapping and arrows to brush behaviour.
	/// </summary>
	private GameObject brush;

	private bool specialBrush;

	/// <summary>
	/// Six handle slots indexed by direction: 0 up, 1 down, 2 left, 3 right, 4 back, 5 front. Slots
	/// a brush type does not use keep destroyed handles, which Unity's bool test reads as false.
	/// </summary>
	private GameObject[] arrows;

	/// <summary>
	/// Local mesh bounds captured by Arrows. AddArrow places handles from it and GetInputValues
	/// shows its size.
	/// </summary>
	private Bounds brushBounds;

	public GameObject editorArrow;

	/// <summary>
	/// Index of the arrow being dragged, or -1 when no resize is active.
	/// </summary>
	private int brushManipDirection;

	/// <summary>
	/// Brush extents in the order up, down, left, right, back, front, matching the Brush fields.
	/// CreateBrush adds each opposite pair to the reference mesh size.
	/// </summary>
	private float[] brushParameters;

	private Material[] brushMaterials;

	/// <summary>
	/// One flag per mode, index 0 move and 1 rotate. ChangeMode keeps exactly one flag set.
	/// </summary>
	private bool[] manipMode;

	/// <summary>
	/// Unsnapped position and rotation built up during a drag. Snapping from these each frame lets
	/// small mouse deltas add up instead of being rounded away every frame.
	/// </summary>
	private Vector3 setRot;

	private Vector3 setPos;

	private bool canManipulate;

	/// <summary>
	/// World units moved per unit of raw mouse axis.
	/// </summary>
	private float mouseManipMod;

	/// <summary>
	/// Position and scale grid (0.5) and angle step in degrees (5) used by Snap, Manipulate and
	/// brush rounding.
	/// </summary>
	private float snapSize;

	private float snapAngle;

	/// <summary>
	/// Name shown in the status bar and passed to FileSize. SaveLevel and Setup set it.
	/// </summary>
	private string levelName;

	private string levelFileSizeString;

	/// <summary>
	/// Map names from Global.GetMaps, refreshed when the open or save window is opened.
	/// </summary>
	private string[] allMaps;

	private string saveFieldName;

	/// <summary>
	/// Sets the defaults. The help key column is built here from SettingsInfo, so it shows the
	/// bindings as they were when the component was created.
	/// </summary>
	public LevelEditor()
	{
		this.prefabScroll = Vector2.zero;
		this.saveOpenScroll = Vector2.zero;
		this.moveSpeed = 10f;
		this.helpTextNames = "Move Camera: " + "\n" + "Select/Move: " + "\n" + "Move Alternate A: " + "\n" + "Move Alternate B: " + "\n" + "Deselect: " + "\n" + "Copy: " + "\n" + "Delete: " + "\n" + "Reset Camera: " + "\n" + "Reset Transform: " + "\n" + "Zoom to Object: ";
		this.helpTextKeys = SettingsInfo.fire2Key.code + " + " + SettingsInfo.forwardKey.code + SettingsInfo.leftKey.code + SettingsInfo.backwardKey.code + SettingsInfo.rightKey.code + "\n" + SettingsInfo.fire1Key.code + "\n" + SettingsInfo.fire1Key.code + " + " + SettingsInfo.manipulateKey.code + "\n" + SettingsInfo.fire1Key.code + " + " + SettingsInfo.manipulateAltKey.code + "\n" + SettingsInfo.fire3Key.code + "\n" + SettingsInfo.copyKey.code + "\n" + SettingsInfo.deleteKey.code + "\n" + SettingsInfo.fire2Key.code + " + " + SettingsInfo.resetKey.code + "\n" + SettingsInfo.fire1Key.code + " + " + SettingsInfo.resetKey.code + "\n" + SettingsInfo.zoomKey.code;
		this.workshopLevelName = string.Empty;
		this.workshopLevelTitle = string.Empty;
		this.workshopLevelDescription = string.Empty;
		this.brushesEnabled = true;
		this.propsEnabled = true;
		this.plantsEnabled = true;
		this.effectsEnabled = true;
		this.gameplayEnabled = true;
		this.gridEnabled = true;
		this.inputPosX = string.Empty;
		this.inputPosY = string.Empty;
		this.inputPosZ = string.Empty;
		this.inputRotX = string.Empty;
		this.inputRotY = string.Empty;
		this.inputRotZ = string.Empty;
		this.inputSizeX = string.Empty;
		this.inputSizeY = string.Empty;
		this.inputSizeZ = string.Empty;
		this.showUI = true;
		this.mouseXLookSpeed = 0.5f;
		this.mouseYLookSpeed = 0.5f;
		this.canSelect = true;
		this.arrows = new GameObject[6];
		this.brushManipDirection = -1;
		this.brushParameters = new float[6];
		this.manipMode = new bool[]
		{
			true,
			false
		};
		this.mouseManipMod = 0.05f;
		this.snapSize = 0.5f;
		this.snapAngle = 5f;
		this.levelName = "untitled";
		this.levelFileSizeString = string.Empty;
		this.saveFieldName = string.Empty;
	}

	/// <summary>
	/// Turns off headless mode if it is on, then starts input handling and loading together.
	/// MainLoop can run before Setup has finished.
	/// </summary>
	public virtual new void Start()
	{
		if (Global.headless)
		{
			Global.Headless(false);
		}
		this.InvokeMainLoop(true);
		this.StartCoroutine("Setup");
	}

	/// <summary>
	/// Stops any running MainLoop before the optional restart, so two copies never run at once.
	/// Passing false pauses all editor input.
	/// </summary>
	public virtual void InvokeMainLoop(bool invoke)
	{
		this.StopCoroutine("MainLoop");
		if (invoke)
		{
			this.StartCoroutine("MainLoop");
		}
	}

	/// <summary>
	/// Order matters here. The resource lists must exist before LoadList and the skybox and music
	/// matching, and the import must finish before the sun and category parents can be found by
	/// tag.
	/// </summary>
	public virtual IEnumerator Setup()
	{
		Global.menusEnabled = true;
		Global.testing = false;
		this.musicScript = Global.ReturnMusicScript();
		this.StartCoroutine("LoadPrefabs");
		this.StartCoroutine("LoadMaterials");
		this.StartCoroutine("LoadAudio");
		// The three loaders yield between steps, so this waits until all three have set their done
		// flags.
		while (!this.audioLoadingDone || (!this.prefabLoadingDone || !this.materialLoadingDone))
		{
			yield return null;
		}
		this.LoadList(this.brushesList);
		// Deletes any "untitled" map before the import starts.
		Global.DeleteLevel("untitled");
		this.StartCoroutine_Auto(Global.ImportLevel(Global.editorLevel));
		while (!Global.loadingIsDone)
		{
			yield return null;
		}
		this.levelName = Global.editorLevel;
		// Clears the request so a later reload of the editor scene, as in NewLevel, does not
		// import the same level again.
		Global.editorLevel = string.Empty;
		this.FileSize();
		this.sun = GameObject.FindWithTag("Sun");
		// Attaches the sun model to the imported sun at zero offset, so it follows the sun's
		// transform.
		this.sunModel.transform.parent = this.sun.transform;
		this.sunModel.transform.localPosition = Vector3.zero;
		this.sunModel.transform.localRotation = Quaternion.identity;
		// The last matching skybox wins. skyBoxChoice stays 0 when the current skybox is not in
		// the list.
		for (int i = 0; i < this.skyboxesList.Length; i++)
		{
			if (RuntimeServices.EqualityOperator(RenderSettings.skybox, this.skyboxesList[i]))
			{
				this.skyBoxChoice = i;
			}
		}
		// Takes levelTrack as the choice only when it is a valid index into musicList.
		for (int j = 0; j < this.musicList.Length; j++)
		{
			if (this.musicScript.levelTrack == j)
			{
				this.musicChoice = j;
			}
		}
		this.brushesParent = GameObject.FindWithTag("Brushes");
		this.propsParent = GameObject.FindWithTag("Props");
		this.plantsParent = GameObject.FindWithTag("Plants");
		this.effectsParent = GameObject.FindWithTag("Effects");
		this.gameplayParent = GameObject.FindWithTag("Gameplay");
		Global.ReadSettings();
		Global.ApplySettings();
		// Stops the loops before starting them, so only one copy of each runs.
		this.StopCoroutine("SlowLoop");
		this.StopCoroutine("MediumLoop");
		this.StopCoroutine("FastLoop");
		this.StartCoroutine("SlowLoop");
		this.StartCoroutine("MediumLoop");
		this.StartCoroutine("FastLoop");
	}

	/// <summary>
	/// Per-frame editor input. Scene input is skipped while a GUI control is hot, and the coroutine
	/// yields once per frame.
	/// </summary>
	public virtual IEnumerator MainLoop()
	{
		for (;;)
		{
			this.previewParent.transform.Rotate(new Vector3(0f, 50f, 0f) * Time.deltaTime);
			if (this.hotControl == 0)
			{
				// Hides the cursor while looking with fire2, or while dragging with fire1 after a
				// press that began in the scene.
				bool hideCursor = this.fire2;
				if (!hideCursor)
				{
					hideCursor = this.fire1;
					if (hideCursor)
					{
						hideCursor = this.canManipulate;
					}
				}
				Screen.showCursor = !hideCursor;
				this.GetInput();
				if (this.fire1Down)
				{
					// Input.mousePosition counts y from the bottom but GUI rects count from the
					// top. With a 1080 px screen, mouse y 1070 becomes GUI y 10, inside the top
					// bar.
					Vector2 mousePos = new Vector2(Input.mousePosition.x, (float)Screen.height - Input.mousePosition.y);
					// A press counts as a scene press only if it misses the bars and the object
					// panel, and misses each optional window that is open. The outcome is kept in
					// canManipulate for the rest of the drag.
					if (!this.topbarRect.Contains(mousePos) && !this.sidebarRect.Contains(mousePos) && !this.statusbarRect.Contains(mousePos) && !this.objectRect.Contains(mousePos) && (!this.helpRect.Contains(mousePos) || !this.showHelp) && (!this.propertiesRect.Contains(mousePos) || !this.showProperties) && (!this.saveOpenRect.Contains(mousePos) || (!this.showOpen && !this.showSave && !this.showDelete)) && (!this.workshopRect.Contains(mousePos) || !this.showWorkshop))
					{
						this.canManipulate = true;
						if (this.canSelect)
						{
							this.Select();
						}
					}
					else
					{
						this.canManipulate = false;
					}
				}
				else if (this.fire1Up && this.brush)
				{
					// On release after an arrow drag, each extent is rounded to snapSize: 2.3
					// becomes round(4.6) × 0.5 = 2.5. The brush is then rebuilt with its materials
					// and the handles are rebuilt.
					int i = 0;
					float[] parameters = this.brushParameters;
					for (int count = parameters.Length; i < count; i++)
					{
						parameters[i] = Mathf.Round(parameters[i] / this.snapSize) * this.snapSize;
					}
					this.CreateBrush(true);
					this.Arrows();
					this.brushManipDirection = -1;
				}
				// Holding fire2 alone gives camera look. With a selection and no fire2, the frame
				// is spent on manipulating and editing instead.
				if (this.fire2 && !this.fire1)
				{
					this.MouseLook();
					if (this.resetDown)
					{
						// Reset key during look sends the camera to (0, 5, -5), pitched down 45
						// degrees.
						Camera.main.transform.position = new Vector3(0f, 5f, -5f);
						Camera.main.transform.eulerAngles = new Vector3(45f, 0f, 0f);
					}
				}
				else if (this.selected)
				{
					this.Manipulate();
					this.Edit();
				}
				if (this.fire3Down)
				{
					this.Deselect();
				}
				// Only one of zoom, grid toggle, next mode and previous mode is handled per frame,
				// in that order.
				if (this.zoomDown)
				{
					if (this.selected)
					{
						// Puts the camera 5 units above and 5 behind the selection, at the same
						// 45-degree pitch as the reset view.
						Camera.main.transform.position = this.selected.position + new Vector3(0f, 5f, -5f);
						Camera.main.transform.eulerAngles = new Vector3(45f, 0f, 0f);
					}
				}
				else if (this.toggleGridDown)
				{
					this.gridEnabled = !this.gridEnabled;
				}
				else if (this.modeNextDown)
				{
					// ChangeMode clamps the index, so next from rotate stays on rotate and
					// previous from move stays on move.
					this.ChangeMode(this.GetMode() + 1);
				}
				else if (this.modeLastDown)
				{
					this.ChangeMode(this.GetMode() - 1);
				}
				// Resizing keeps running each frame from the direction Select chose, until the
				// release branch sets it back to -1.
				if (this.brushManipDirection != -1)
				{
					this.ManipulateBrush(this.brushManipDirection);
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Projects mouse motion onto the dragged arrow's up axis, which AddArrow points outward.
	/// Whole-unit steps are then applied to that side's extent.
	/// </summary>
	public virtual void ManipulateBrush(int direction)
	{
		if (Mathf.Abs(this.mouseX) + Mathf.Abs(this.mouseY) > 0f)
		{
			Vector3 normal = new Vector3(0f, 0f, 0f);
			Vector3 mouseAxis = new Vector3(0f, 0f, 0f);
			switch (direction)
			{
			case 0:
				normal = Vector3.up;
				mouseAxis = Camera.main.transform.up;
				break;
			case 1:
				normal = Vector3.up;
				mouseAxis = Camera.main.transform.up;
				break;
			case 2:
				normal = Vector3.right;
				mouseAxis = Camera.main.transform.right;
				break;
			case 3:
				normal = Vector3.right;
				mouseAxis = Camera.main.transform.right;
				break;
			case 4:
				normal = Vector3.forward;
				mouseAxis = Camera.main.transform.right;
				break;
			case 5:
				normal = Vector3.forward;
				mouseAxis = Camera.main.transform.right;
				break;
			default:
				Debug.Log("Invalid brush direction.");
				break;
			}
			float coarseMod = Vector3.Dot(mouseAxis, normal);
			// Mouse X goes into both x and z, so sideways motion can drive arrows that point along
			// either horizontal axis.
			Vector3 mouseVec = new Vector3(this.mouseX, this.mouseY, this.mouseX);
			// At 0.02 per unit, 50 units of mouse motion along the arrow add 1.0 to resize.
			float finalAxis = Vector3.Dot(this.arrows[direction].transform.up, mouseVec) * 0.02f;
			this.resize += finalAxis;
			if (!(Mathf.Abs(this.resize) < 1f))
			{
				// Rounding keeps the extents whole. A value of -1.3 becomes a step of -1.
				this.resize = Mathf.Round(this.resize);
				this.brushParameters[direction] += this.resize;
				// If CreateBrush rejects the new size, the step is undone so brushParameters still
				// matches the mesh.
				if (!this.CreateBrush(false))
				{
					this.brushParameters[direction] -= this.resize;
				}
				this.resize = 0f;
				this.Arrows();
			}
		}
	}

	/// <summary>
	/// Returns false, without touching the mesh, when any axis would be under 0.9 or over 5000.1,
	/// or a grass brush would be over 128.1 in x or z. With finalize the brush is rebuilt with
	/// brushMaterials; otherwise it is a preview rebuild with null materials.
	/// </summary>
	public virtual bool CreateBrush(bool finalize)
	{
		Brush brushScript = (Brush)this.brush.GetComponent(typeof(Brush));
		Vector3 originalSize = brushScript.referenceMesh.bounds.size;
		// Each axis is the reference size plus both opposite extents. A reference height of 1 with
		// up 2 and down 1 gives y = 4.
		Vector3 newSize = new Vector3(originalSize.x + this.brushParameters[2] + this.brushParameters[3], originalSize.y + this.brushParameters[0] + this.brushParameters[1], originalSize.z + this.brushParameters[4] + this.brushParameters[5]);
		int accepted;
		if (newSize.x < 0.9f || newSize.y < 0.9f || !(newSize.z >= 0.9f))
		{
			accepted = 0;
		}
		else if (newSize.x > 5000.1f || newSize.y > 5000.1f || !(newSize.z <= 5000.1f))
		{
			accepted = 0;
		}
		else if (brushScript.brushType == BrushType.Grass && (newSize.x > 128.1f || !(newSize.z <= 128.1f)))
		{
			accepted = 0;
		}
		else
		{
			if (finalize)
			{
				brushScript.Create(this.brushParameters, this.brushMaterials, true);
			}
			else
			{
				brushScript.Create(this.brushParameters, null, false);
			}
			accepted = 1;
		}
		return accepted != 0;
	}

	/// <summary>
	/// Rebuilds the panel layout from the screen size once a second, so after a window resize the
	/// panels can lag by up to a second.
	/// </summary>
	public virtual IEnumerator SlowLoop()
	{
		for (;;)
		{
			// Camera pixel rects count y from the bottom. Bottom H-270 with height 220 puts the
			// top edge 50 px below the screen top, which lines up with objectRect (10, 50, 200,
			// 220) in GUI coordinates.
			this.previewCamera.pixelRect = new Rect(10f, (float)Screen.height - 270f, 200f, 220f);
			this.topbarRect = new Rect(10f, 10f, (float)Screen.width - 20f, 30f);
			this.sidebarRect = new Rect(10f, 280f, 200f, (float)Screen.height - 290f);
			this.statusbarRect = new Rect(220f, (float)Screen.height - 40f, (float)Screen.width - 230f, 30f);
			this.helpRect = new Rect(220f, (float)Screen.height - 210f, 300f, 160f);
			this.propertiesRect = new Rect((float)Screen.width - 260f, 50f, 250f, (float)Screen.height - 100f);
			this.saveOpenRect = new Rect((float)Screen.width * 0.5f - 45f, (float)Screen.height * 0.5f - 230f, 300f, 460f);
			this.workshopRect = new Rect((float)Screen.width * 0.5f - 145f, (float)Screen.height * 0.5f - 230f, 500f, 460f);
			this.objectRect = new Rect(10f, 50f, 200f, 220f);
			// The object panel and the transform panel share one rect; OnGUI draws one or the
			// other.
			this.transformRect = new Rect(10f, 50f, 200f, 220f);
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Pushes GUI choices into the scene ten times a second. Camera.main must have SunShafts and
	/// Bloom components, since both are fetched once and used without checks.
	/// </summary>
	public virtual IEnumerator MediumLoop()
	{
		SunShafts shafts = (SunShafts)Camera.main.GetComponent(typeof(SunShafts));
		Bloom bloom = (Bloom)Camera.main.GetComponent(typeof(Bloom));
		for (;;)
		{
			shafts.sunColor = RenderSettings.fogColor * Global.sunShaftsColorMod;
			// Shaft intensity scales with fog density × 20. At sun intensity 1 and a modifier of
			// 1, density 0.05 gives 1, the clamp limit, and 0.025 gives 0.5.
			shafts.sunShaftIntensity = Mathf.Clamp01(this.sun.light.intensity * Global.sunShaftsIntensityMod * (RenderSettings.fogDensity * 20f));
			bloom.bloomIntensity = Mathf.Clamp01(this.sun.light.intensity);
			if (this.skyboxesList != null && !RuntimeServices.EqualityOperator(RenderSettings.skybox, this.skyboxesList[this.skyBoxChoice]))
			{
				RenderSettings.skybox = (Material)RuntimeServices.Coerce(this.skyboxesList[this.skyBoxChoice], typeof(Material));
			}
			// When the material sliders have made brushMaterials differ from the renderer's
			// materials, the brush is rebuilt with the new set.
			if (this.brush && !RuntimeServices.EqualityOperator(this.brush.renderer.sharedMaterials, this.brushMaterials))
			{
				this.CreateBrush(true);
			}
			// Applies the ambient slider choice to the selected sound object, converting the entry
			// to AudioClip if needed.
			if (this.ambientSoundScript && !RuntimeServices.EqualityOperator(this.ambientSoundScript.sound, this.ambientSoundsList[this.ambientChoice]))
			{
				object sound = this.ambientSoundsList[this.ambientChoice];
				if (!(sound is AudioClip))
				{
					sound = RuntimeServices.Coerce(sound, typeof(AudioClip));
				}
				this.ambientSoundScript.sound = (AudioClip)sound;
			}
			if (this.musicList != null && this.musicScript.levelTrack != this.musicChoice)
			{
				this.musicScript.levelTrack = this.musicChoice;
			}
			// SetActive is called only when the state differs from the toggle. Because the toggles
			// are checked again every 0.1 s, any direct SetActive elsewhere, as in EnableParents,
			// is undone shortly afterwards.
			if (this.brushesParent.activeSelf != this.brushesEnabled)
			{
				this.brushesParent.SetActive(this.brushesEnabled);
			}
			if (this.propsParent.activeSelf != this.propsEnabled)
			{
				this.propsParent.SetActive(this.propsEnabled);
			}
			if (this.plantsParent.activeSelf != this.plantsEnabled)
			{
				this.plantsParent.SetActive(this.plantsEnabled);
			}
			if (this.effectsParent.activeSelf != this.effectsEnabled)
			{
				this.effectsParent.SetActive(this.effectsEnabled);
			}
			if (this.gameplayParent.activeSelf != this.gameplayEnabled)
			{
				this.gameplayParent.SetActive(this.gameplayEnabled);
			}
			if (this.grid.activeSelf != this.gridEnabled)
			{
				this.grid.SetActive(this.gridEnabled);
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Rescales the handles every frame so they follow camera moves smoothly.
	/// </summary>
	public virtual IEnumerator FastLoop()
	{
		for (;;)
		{
			this.ArrowScale();
			yield return null;
		}
	}

	/// <summary>
	/// Within 20 units a handle is scaled to distance / 20, held between 0.25 and 1: at 10 units
	/// 0.5, at 2 units 0.25. Beyond 20 it is scale 1.
	/// </summary>
	public virtual void ArrowScale()
	{
		for (int i = 0; i < this.arrows.Length; i++)
		{
			if (this.arrows[i])
			{
				float distance = Vector3.Distance(Camera.main.transform.position, this.arrows[i].transform.position);
				if (distance < 20f)
				{
					float scale = Mathf.Clamp(distance / 20f, 0.25f, 1f);
					this.arrows[i].transform.localScale = new Vector3(scale, scale, scale);
				}
				else
				{
					this.arrows[i].transform.localScale = Vector3.one;
				}
			}
		}
	}

	/// <summary>
	/// Makes every category and the grid active before an export. The enabled toggles are left as
	/// they are, so MediumLoop hides the same categories again within 0.1 s.
	/// </summary>
	public virtual void EnableParents()
	{
		this.brushesParent.SetActive(true);
		this.propsParent.SetActive(true);
		this.plantsParent.SetActive(true);
		this.effectsParent.SetActive(true);
		this.gameplayParent.SetActive(true);
		this.grid.SetActive(true);
	}

	/// <summary>
	/// Immediate-mode GUI, redrawn for every GUI event. Panels share state through the show flags,
	/// and the optional windows are an else-if chain, so only the first open one is drawn.
	/// </summary>
	public virtual new void OnGUI()
	{
		if (this.showUI)
		{
			GUI.skin = this.skin;
			// Global.menusEnabled greys out every control while it is false.
			GUI.enabled = Global.menusEnabled;
			GUI.depth = 0;
			this.hotControl = GUIUtility.hotControl;
			GUILayout.BeginArea(this.topbarRect, this.skin.box);
			GUILayout.BeginHorizontal(new GUILayoutOption[0]);
			if (GUILayout.Button(Language.brushes, new GUILayoutOption[0]))
			{
				this.LoadList(this.brushesList);
			}
			if (GUILayout.Button(Language.props, new GUILayoutOption[0]))
			{
				this.LoadList(this.propsList);
			}
			if (GUILayout.Button(Language.plants, new GUILayoutOption[0]))
			{
				this.LoadList(this.plantsList);
			}
			if (GUILayout.Button(Language.effects, new GUILayoutOption[0]))
			{
				this.LoadList(this.effectsList);
			}
			if (GUILayout.Button(Language.gameplay, new GUILayoutOption[0]))
			{
				this.LoadList(this.gameplayList);
			}
			GUILayout.FlexibleSpace();
			// Each toggle returns its new value. The active mode's toggle returns true and
			// re-selects its mode on every draw, while clicking the inactive one returns true and
			// switches. Clicking the active toggle returns false and does nothing, so one mode
			// always stays on.
			if (GUILayout.Toggle(this.manipMode[0], Language.editorMove, new GUILayoutOption[0]))
			{
				this.ChangeMode(0);
			}
			if (GUILayout.Toggle(this.manipMode[1], Language.editorRotate, new GUILayoutOption[0]))
			{
				this.ChangeMode(1);
			}
			GUILayout.FlexibleSpace();
			// Each top-bar action closes the other windows and clears the selection first, so no
			// highlight shader or handle is left in place when the dialog acts.
			if (GUILayout.Button(Language.editorNew, new GUILayoutOption[0]))
			{
				this.showTransform = false;
				this.showWorkshop = false;
				this.showOpen = false;
				this.showDelete = false;
				this.showSave = false;
				this.Deselect();
				this.Dialog(5, string.Empty);
			}
			if (GUILayout.Button(Language.editorOpen, new GUILayoutOption[0]))
			{
				this.Deselect();
				// Refreshes the map list each time the window opens, so files added or removed
				// since are shown.
				this.allMaps = Global.GetMaps();
				this.showTransform = false;
				this.showWorkshop = false;
				this.showSave = false;
				this.showOpen = true;
			}
			if (GUILayout.Button(Language.editorSave, new GUILayoutOption[0]))
			{
				this.Deselect();
				this.allMaps = Global.GetMaps();
				this.showTransform = false;
				this.showWorkshop = false;
				this.showOpen = false;
				this.showDelete = false;
				this.showSave = true;
			}
			if (GUILayout.Button(Language.editorTest, new GUILayoutOption[0]))
			{
				this.Deselect();
				this.showTransform = false;
				this.showWorkshop = false;
				this.showOpen = false;
				this.showDelete = false;
				this.showSave = false;
				this.Dialog(4, string.Empty);
			}
			if (GUILayout.Button(Language.editorExit, new GUILayoutOption[0]))
			{
				this.Deselect();
				this.showTransform = false;
				this.showWorkshop = false;
				this.showOpen = false;
				this.showDelete = false;
				this.showSave = false;
				this.Dialog(3, string.Empty);
			}
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			GUILayout.BeginArea(this.sidebarRect, this.skin.box);
			GUILayout.BeginVertical(new GUILayoutOption[0]);
			this.prefabScroll = GUILayout.BeginScrollView(this.prefabScroll, false, true, new GUILayoutOption[0]);
			// Draws one button per prefab. Clicking one makes it current and rebuilds the preview.
			if (this.currentList != null && this.currentList.Length > 0)
			{
				int i = 0;
				while (i < this.currentList.Length)
				{
					this.BuildPrefabListItem(this.currentList[i]);
					i++;
				}
			}
			GUILayout.EndScrollView();
			GUILayout.Space(10f);
			// Places the new object where a 60-unit ray from the screen centre meets the world
			// layers. A miss places it in mid-air at the ray's end.
			if (GUILayout.Button(Language.addToScene + " ==>", new GUILayoutOption[0]) && this.currentPrefab)
			{
				RaycastHit hit = default(RaycastHit);
				Ray ray = Camera.main.ScreenPointToRay(new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.5f, 0f));
				GameObject go = null;
				if (Physics.Raycast(ray, out hit, 60f, (int)this.worldLayerMask))
				{
					go = this.SpawnPrefab(this.currentPrefab, hit.point, Quaternion.identity);
					Vector3[] boundsArray = new Vector3[]
					{
						Vector3.zero,
						Vector3.zero
					};
					if ((Brush)go.GetComponent(typeof(Brush)))
					{
						boundsArray = new Vector3[]
						{
							go.renderer.bounds.center,
							go.renderer.bounds.size
						};
						// Brushes are pushed out by half their size along the hit normal, so they
						// rest on the surface. A size of (2, 4, 2) on an upward normal is raised
						// by 2.
						go.transform.position = go.transform.position + Vector3.Scale(boundsArray[1] * 0.5f, hit.normal);
					}
					else
					{
						boundsArray = Global.GetRendererCenterAndSize(go);
						// Other objects get their bounds reduced by 0.1 in y, not below 0, and are
						// pushed out only if those bounds still contain the hit point.
						boundsArray[1] -= new Vector3(0f, 0.1f, 0f);
						boundsArray[1].y = Mathf.Clamp(boundsArray[1].y, 0f, float.PositiveInfinity);
						if (new Bounds(boundsArray[0], boundsArray[1]).Contains(hit.point))
						{
							go.transform.position = go.transform.position + Vector3.Scale(boundsArray[1] * 0.5f, hit.normal);
						}
					}
				}
				else
				{
					go = this.SpawnPrefab(this.currentPrefab, ray.origin + ray.direction * 60f, Quaternion.identity);
				}
				if (go)
				{
					// The new object is snapped to the grid, then selected through SelectPrefab as
					// if it had been clicked.
					this.Snap(go.transform);
					this.Deselect();
					this.StartCoroutine("SelectPrefab", go);
				}
			}
			GUILayout.EndVertical();
			GUILayout.EndArea();
			GUILayout.BeginArea(this.statusbarRect, this.skin.box);
			GUILayout.BeginHorizontal(new GUILayoutOption[0]);
			if (GUILayout.Button(Language.editorHelp, new GUILayoutOption[0]))
			{
				this.showHelp = !this.showHelp;
			}
			GUILayout.FlexibleSpace();
			// levelFileSizeString holds a rich-text colour tag that FileSize picks by size band.
			GUILayout.Label(this.levelName + "    " + this.levelFileSizeString, new GUILayoutOption[0]);
			GUILayout.FlexibleSpace();
			// The button still draws without Steam, but clicking it does nothing unless
			// Global.useSteam is set.
			if (GUILayout.Button(Language.editorWorkshop, new GUILayoutOption[0]) && Global.useSteam)
			{
				this.Deselect();
				// Starts the title from the current level name and takes a new thumbnail each time
				// the window opens.
				this.workshopLevelTitle = Global.FormatTitle(this.levelName);
				this.StartCoroutine_Auto(this.TakeScreenshot());
				this.showProperties = false;
				this.showHelp = false;
				this.showOpen = false;
				this.showDelete = false;
				this.showSave = false;
				this.showWorkshop = true;
			}
			if (GUILayout.Button(Language.editorProperties, new GUILayoutOption[0]))
			{
				this.showProperties = !this.showProperties;
			}
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			if (this.showHelp)
			{
				GUILayout.BeginArea(this.helpRect, this.skin.box);
				GUILayout.BeginHorizontal(new GUILayoutOption[0]);
				GUILayout.Label(this.helpTextNames, new GUILayoutOption[0]);
				GUILayout.FlexibleSpace();
				GUILayout.Label(this.helpTextKeys, new GUILayoutOption[0]);
				GUILayout.EndHorizontal();
				GUILayout.EndArea();
			}
			if (this.selected)
			{
				if (!this.showTransform)
				{
					GUILayout.BeginArea(this.objectRect, this.skin.box);
					// For non-brushes the panel shows the pivot position. Clicking the text fills
					// the input fields and opens the transform panel, where the moving-platform
					// button is offered only for PrefabProp objects.
					if (!this.brush)
					{
						if (GUILayout.Button(string.Concat(new object[]
						{
							this.selected.name,
							"\n",
							"\n",
							"X: ",
							this.selected.position.x.ToString("f1"),
							" / Y: ",
							this.selected.position.y.ToString("f1"),
							" / Z: ",
							this.selected.position.z.ToString("f1"),
							"\n",
							"\n",
							"X: ",
							this.selected.eulerAngles.x.ToString("f1"),
							" / Y: ",
							this.selected.eulerAngles.y.ToString("f1"),
							" / Z: ",
							this.selected.eulerAngles.z.ToString("f1")
						}), "TextButton", new GUILayoutOption[0]))
						{
							this.GetInputValues();
							this.showOpen = false;
							this.showDelete = false;
							this.showSave = false;
							this.showTransform = true;
							this.showPlatformButton = (this.selected.tag == "PrefabProp");
						}
						if (this.platformScript)
						{
							GUILayout.Label(Language.speed + " " + this.platformScript.speed.ToString("f1"), new GUILayoutOption[0]);
							// Speed runs from 0 to 5 and phase from 0 to 1, written straight into
							// the selected platform.
							this.platformScript.speed = GUILayout.HorizontalSlider(this.platformScript.speed, 0f, 5f, new GUILayoutOption[0]);
							GUILayout.Label(Language.phase + " " + this.platformScript.phase.ToString("f1"), new GUILayoutOption[0]);
							this.platformScript.phase = GUILayout.HorizontalSlider(this.platformScript.phase, 0f, 1f, new GUILayoutOption[0]);
						}
						if (this.ambientSoundScript)
						{
							GUILayout.Label(Language.sound + " " + this.ambientSoundScript.sound.name, new GUILayoutOption[0]);
							// The slider value is truncated to a sound index. MediumLoop applies
							// it within 0.1 s.
							this.ambientChoice = (int)GUILayout.HorizontalSlider((float)this.ambientChoice, 0f, (float)(this.ambientSoundsList.Length - 1), new GUILayoutOption[0]);
						}
					}
					else
					{
						// Brush position is shown as the world bounds centre, and size as the
						// local mesh size, which does not include transform scale.
						Vector3 center = this.brush.renderer.bounds.center;
						Vector3 size = ((MeshFilter)this.brush.GetComponent(typeof(MeshFilter))).mesh.bounds.size;
						if (GUILayout.Button(string.Concat(new object[]
						{
							this.selected.name,
							"\n",
							"\n",
							"X: ",
							center.x.ToString("f1"),
							" / Y: ",
							center.y.ToString("f1"),
							" / Z: ",
							center.z.ToString("f1"),
							"\n",
							"\n",
							"X: ",
							this.selected.eulerAngles.x.ToString("f1"),
							" / Y: ",
							this.selected.eulerAngles.y.ToString("f1"),
							" / Z: ",
							this.selected.eulerAngles.z.ToString("f1"),
							"\n",
							"\n",
							"X: ",
							size.x.ToString("f1"),
							" / Y: ",
							size.y.ToString("f1"),
							" / Z: ",
							size.z.ToString("f1")
						}), "TextButton", new GUILayoutOption[0]))
						{
							this.GetInputValues();
							this.showOpen = false;
							this.showSave = false;
							this.showDelete = false;
							this.showTransform = true;
							this.showPlatformButton = true;
						}
						// One slider per material slot, each choosing a surface index. The chosen
						// Material goes into brushMaterials, and MediumLoop rebuilds the brush
						// when that differs from the renderer.
						if (!this.specialBrush)
						{
							for (int j = 0; j < this.brush.renderer.sharedMaterials.Length; j++)
							{
								GUILayout.Label(this.matSelections[j] + ": " + this.brushMaterials[j].name, new GUILayoutOption[0]);
								this.matSelections[j] = (int)GUILayout.HorizontalSlider((float)this.matSelections[j], 0f, (float)(this.surfacesList.Length - 1), new GUILayoutOption[0]);
								object surface = this.surfacesList[this.matSelections[j]];
								if (!(surface is Material))
								{
									surface = RuntimeServices.Coerce(surface, typeof(Material));
								}
								this.brushMaterials[j] = (Material)surface;
							}
						}
					}
					GUILayout.EndArea();
				}
				else
				{
					GUILayout.BeginArea(this.transformRect, this.skin.box);
					GUILayout.Label(Language.objectPosition, new GUILayoutOption[0]);
					GUILayout.BeginHorizontal(new GUILayoutOption[0]);
					GUILayout.Label("X:", new GUILayoutOption[0]);
					// Fields are text so partial input can be typed. Nothing reaches the object
					// until OK calls SetInputValues.
					this.inputPosX = GUILayout.TextField(this.inputPosX, new GUILayoutOption[]
					{
						GUILayout.Width(33f)
					});
					GUILayout.Label("Y:", new GUILayoutOption[0]);
					this.inputPosY = GUILayout.TextField(this.inputPosY, new GUILayoutOption[]
					{
						GUILayout.Width(33f)
					});
					GUILayout.Label("Z:", new GUILayoutOption[0]);
					this.inputPosZ = GUILayout.TextField(this.inputPosZ, new GUILayoutOption[]
					{
						GUILayout.Width(33f)
					});
					GUILayout.EndHorizontal();
					GUILayout.Label(Language.objectRotation, new GUILayoutOption[0]);
					GUILayout.BeginHorizontal(new GUILayoutOption[0]);
					GUILayout.Label("X:", new GUILayoutOption[0]);
					this.inputRotX = GUILayout.TextField(this.inputRotX, new GUILayoutOption[]
					{
						GUILayout.Width(33f)
					});
					GUILayout.Label("Y:", new GUILayoutOption[0]);
					this.inputRotY = GUILayout.TextField(this.inputRotY, new GUILayoutOption[]
					{
						GUILayout.Width(33f)
					});
					GUILayout.Label("Z:", new GUILayoutOption[0]);
					this.inputRotZ = GUILayout.TextField(this.inputRotZ, new GUILayoutOption[]
					{
						GUILayout.Width(33f)
					});
					GUILayout.EndHorizontal();
					if (this.brush)
					{
						GUILayout.Label(Language.objectSize, new GUILayoutOption[0]);
						GUILayout.BeginHorizontal(new GUILayoutOption[0]);
						GUILayout.Label("X:", new GUILayoutOption[0]);
						this.inputSizeX = GUILayout.TextField(this.inputSizeX, new GUILayoutOption[]
						{
							GUILayout.Width(33f)
						});
						GUILayout.Label("Y:", new GUILayoutOption[0]);
						this.inputSizeY = GUILayout.TextField(this.inputSizeY, new GUILayoutOption[]
						{
							GUILayout.Width(33f)
						});
						GUILayout.Label("Z:", new GUILayoutOption[0]);
						this.inputSizeZ = GUILayout.TextField(this.inputSizeZ, new GUILayoutOption[]
						{
							GUILayout.Width(33f)
						});
						GUILayout.EndHorizontal();
					}
					if (this.platformScript)
					{
						// Turns a platform back into a plain object. Each prefab whose name
						// matches the platform's carried object is spawned at the platform's start
						// point. Brushes get their six extents back, plus surface materials
						// reloaded from Resources by formatted name. The platform is then
						// destroyed and the selection cleared.
						if (GUILayout.Button(Language.removePlatform, new GUILayoutOption[0]))
						{
							int p = 0;
							GameObject[] prefabs = this.allPrefabs;
							int prefabCount = prefabs.Length;
							while (p < prefabCount)
							{
								if (this.platformScript.platform.name == prefabs[p].name)
								{
									GameObject restored = this.SpawnPrefab(prefabs[p], this.platformScript.startPoint.position, this.platformScript.startPoint.rotation);
									this.Snap(restored.transform);
									if ((Brush)this.platformScript.platform.GetComponent(typeof(Brush)))
									{
										Brush brushScript = (Brush)this.platformScript.platform.GetComponent(typeof(Brush));
										float[] newBrushParameters = new float[]
										{
											brushScript.up,
											brushScript.down,
											brushScript.left,
											brushScript.right,
											brushScript.back,
											brushScript.front
										};
										Material[] newMaterials = new Material[this.platformScript.platform.renderer.materials.Length];
										for (int k = 0; k < newMaterials.Length; k++)
										{
											newMaterials[k] = (Material)Resources.Load("Materials/Surfaces/" + Global.FormatObjectName(this.platformScript.platform.renderer.materials[k].name), typeof(Material));
										}
										((Brush)restored.GetComponent(typeof(Brush))).Create(newBrushParameters, newMaterials, true);
									}
								}
								p++;
							}
							UnityEngine.Object.Destroy(this.selected.gameObject);
							this.Deselect();
						}
					}
					else if (this.showPlatformButton && GUILayout.Button(Language.movingPlatform, new GUILayoutOption[0]))
					{
						// Wraps the selection in a new MovingPlatform at the same pose. Brushes
						// also pass their extents and materials. SetPlatform runs before Destroy,
						// and Unity defers destruction to the end of the frame, so it can still
						// read the original.
						GameObject platformPrefab = (GameObject)Resources.Load("Prefabs/Objects/Gameplay/MovingPlatform", typeof(GameObject));
						GameObject spawned = null;
						string tag = this.selected.tag;
						if (tag != null)
						{
							if (RuntimeServices.EqualityOperator(tag, "PrefabProp"))
							{
								spawned = this.SpawnPrefab(platformPrefab, this.selected.position, this.selected.rotation);
								this.Snap(spawned.transform);
								((MovingPlatform)spawned.GetComponent(typeof(MovingPlatform))).SetPlatform(this.selected.gameObject, null, null);
								UnityEngine.Object.Destroy(this.selected.gameObject);
								this.Deselect();
							}
							else if (RuntimeServices.EqualityOperator(tag, "PrefabBrush"))
							{
								spawned = this.SpawnPrefab(platformPrefab, this.selected.position, this.selected.rotation);
								this.Snap(spawned.transform);
								((MovingPlatform)spawned.GetComponent(typeof(MovingPlatform))).SetPlatform(this.selected.gameObject, this.brushParameters, this.brushMaterials);
								UnityEngine.Object.Destroy(this.selected.gameObject);
								this.Deselect();
							}
							else
							{
								Debug.Log("This object cannot be a platform: " + this.selected.tag);
							}
						}
						else
						{
							Debug.Log("This object cannot be a platform: " + this.selected.tag);
						}
					}
					GUILayout.BeginHorizontal(new GUILayoutOption[0]);
					// OK applies the typed values. Cancel closes the panel and keeps the typed
					// text, which GetInputValues overwrites on the next open.
					if (GUILayout.Button(Language.ok, new GUILayoutOption[0]))
					{
						this.SetInputValues();
						this.showTransform = false;
					}
					if (GUILayout.Button(Language.cancel, new GUILayoutOption[0]))
					{
						this.showTransform = false;
					}
					GUILayout.EndHorizontal();
					GUILayout.EndArea();
				}
			}
			if (this.showProperties)
			{
				GUILayout.BeginArea(this.propertiesRect, this.skin.box);
				GUILayout.BeginVertical(new GUILayoutOption[0]);
				GUILayout.BeginHorizontal(new GUILayoutOption[0]);
				this.brushesEnabled = GUILayout.Toggle(this.brushesEnabled, Language.brushes, new GUILayoutOption[0]);
				this.propsEnabled = GUILayout.Toggle(this.propsEnabled, Language.props, new GUILayoutOption[0]);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal(new GUILayoutOption[0]);
				this.plantsEnabled = GUILayout.Toggle(this.plantsEnabled, Language.plants, new GUILayoutOption[0]);
				this.effectsEnabled = GUILayout.Toggle(this.effectsEnabled, Language.effects, new GUILayoutOption[0]);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal(new GUILayoutOption[0]);
				this.gridEnabled = GUILayout.Toggle(this.gridEnabled, Language.grid, new GUILayoutOption[0]);
				this.gameplayEnabled = GUILayout.Toggle(this.gameplayEnabled, Language.gameplay, new GUILayoutOption[0]);
				GUILayout.EndHorizontal();
				GUILayout.Label(Language.sunColor, new GUILayoutOption[0]);
				// Color is a struct, so each channel is copied out, changed and written back, one
				// slider at a time.
				Color sunColor = this.sun.light.color;
				sunColor.r = GUILayout.HorizontalSlider(this.sun.light.color.r, 0f, 1f, new GUILayoutOption[0]);
				this.sun.light.color = sunColor;
				sunColor = this.sun.light.color;
				sunColor.g = GUILayout.HorizontalSlider(this.sun.light.color.g, 0f, 1f, new GUILayoutOption[0]);
				this.sun.light.color = sunColor;
				sunColor = this.sun.light.color;
				sunColor.b = GUILayout.HorizontalSlider(this.sun.light.color.b, 0f, 1f, new GUILayoutOption[0]);
				this.sun.light.color = sunColor;
				GUILayout.Label(Language.sunIntensity, new GUILayoutOption[0]);
				this.sun.light.intensity = GUILayout.HorizontalSlider(this.sun.light.intensity, 0f, 1f, new GUILayoutOption[0]);
				GUILayout.Label(Language.shadowIntensity, new GUILayoutOption[0]);
				this.sun.light.shadowStrength = GUILayout.HorizontalSlider(this.sun.light.shadowStrength, 0f, 1f, new GUILayoutOption[0]);
				GUILayout.Space(10f);
				GUILayout.Label(Language.fogColor, new GUILayoutOption[0]);
				Color fogColor = RenderSettings.fogColor;
				fogColor.r = GUILayout.HorizontalSlider(RenderSettings.fogColor.r, 0f, 1f, new GUILayoutOption[0]);
				RenderSettings.fogColor = fogColor;
				fogColor = RenderSettings.fogColor;
				fogColor.g = GUILayout.HorizontalSlider(RenderSettings.fogColor.g, 0f, 1f, new GUILayoutOption[0]);
				RenderSettings.fogColor = fogColor;
				fogColor = RenderSettings.fogColor;
				fogColor.b = GUILayout.HorizontalSlider(RenderSettings.fogColor.b, 0f, 1f, new GUILayoutOption[0]);
				RenderSettings.fogColor = fogColor;
				GUILayout.Label(Language.fogDensity, new GUILayoutOption[0]);
				// Fog density is capped at 0.05, the value at which the ×20 factor in MediumLoop
				// reaches 1.
				RenderSettings.fogDensity = GUILayout.HorizontalSlider(RenderSettings.fogDensity, 0f, 0.05f, new GUILayoutOption[0]);
				GUILayout.Space(10f);
				GUILayout.Label(Language.ambientColor, new GUILayoutOption[0]);
				Color ambientColor = RenderSettings.ambientLight;
				ambientColor.r = GUILayout.HorizontalSlider(RenderSettings.ambientLight.r, 0f, 1f, new GUILayoutOption[0]);
				RenderSettings.ambientLight = ambientColor;
				ambientColor = RenderSettings.ambientLight;
				ambientColor.g = GUILayout.HorizontalSlider(RenderSettings.ambientLight.g, 0f, 1f, new GUILayoutOption[0]);
				RenderSettings.ambientLight = ambientColor;
				ambientColor = RenderSettings.ambientLight;
				ambientColor.b = GUILayout.HorizontalSlider(RenderSettings.ambientLight.b, 0f, 1f, new GUILayoutOption[0]);
				RenderSettings.ambientLight = ambientColor;
				GUILayout.Space(10f);
				if (this.skyboxesList != null)
				{
					GUILayout.Label(Language.skybox + " " + this.skyBoxChoice, new GUILayoutOption[0]);
					// Only the index is stored here. MediumLoop swaps the skybox, and likewise the
					// music track below.
					this.skyBoxChoice = (int)GUILayout.HorizontalSlider((float)this.skyBoxChoice, 0f, (float)(this.skyboxesList.Length - 1), new GUILayoutOption[0]);
				}
				if (this.musicList != null)
				{
					GUILayout.Label(Language.music + " " + this.musicChoice, new GUILayoutOption[0]);
					this.musicChoice = (int)GUILayout.HorizontalSlider((float)this.musicChoice, 0f, (float)(this.musicList.Length - 1), new GUILayoutOption[0]);
				}
				GUILayout.EndVertical();
				GUILayout.EndArea();
			}
			if (this.showWorkshop)
			{
				GUILayout.BeginArea(this.workshopRect, this.skin.box);
				GUILayout.BeginVertical(new GUILayoutOption[0]);
				GUILayout.Label(Language.editorWorkshop, new GUILayoutOption[0]);
				GUILayout.BeginHorizontal(new GUILayoutOption[0]);
				GUILayout.Box(this.screenshot, "Screenshot", new GUILayoutOption[]
				{
					GUILayout.Width(320f),
					GUILayout.Height(180f)
				});
				GUILayout.BeginVertical(new GUILayoutOption[0]);
				GUILayout.Label(Language.editorTitle, new GUILayoutOption[0]);
				// Title is capped at 64 characters. The file name is derived from it again on
				// every draw, so the two always match.
				this.workshopLevelTitle = GUILayout.TextField(this.workshopLevelTitle, 64, new GUILayoutOption[]
				{
					GUILayout.Width(168f)
				});
				GUILayout.Space(20f);
				GUILayout.Label(Language.editorFileName, new GUILayoutOption[0]);
				this.workshopLevelName = Global.FormatFileName(this.workshopLevelTitle);
				GUILayout.Label(this.workshopLevelName, new GUILayoutOption[0]);
				GUILayout.Space(20f);
				if (GUILayout.Button(Language.retakeScreenshot, new GUILayoutOption[0]))
				{
					this.StartCoroutine_Auto(this.TakeScreenshot());
				}
				GUILayout.EndVertical();
				GUILayout.EndHorizontal();
				GUILayout.Space(20f);
				GUILayout.Label(Language.editorDescription, new GUILayoutOption[0]);
				this.workshopLevelDescription = GUILayout.TextArea(this.workshopLevelDescription, 400, new GUILayoutOption[]
				{
					GUILayout.Height(160f)
				});
				// A single pass turns three newlines into two. Four typed newlines become three,
				// and the next draw turns those into two.
				this.workshopLevelDescription = this.workshopLevelDescription.Replace("\n" + "\n" + "\n", "\n" + "\n");
				GUILayout.Space(20f);
				GUILayout.BeginHorizontal(new GUILayoutOption[0]);
				if (GUILayout.Button(Language.editorPublish, new GUILayoutOption[0]))
				{
					this.Dialog(6, string.Empty);
				}
				if (GUILayout.Button(Language.cancel, new GUILayoutOption[0]))
				{
					this.showWorkshop = false;
				}
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
				GUILayout.EndArea();
			}
			else if (this.showSave)
			{
				GUILayout.BeginArea(this.saveOpenRect, this.skin.box);
				GUILayout.BeginVertical(new GUILayoutOption[0]);
				GUILayout.Label(Language.editorSave, new GUILayoutOption[0]);
				this.saveOpenScroll = GUILayout.BeginScrollView(this.saveOpenScroll, false, true, new GUILayoutOption[0]);
				for (int l = 0; l < this.allMaps.Length; l++)
				{
					this.BuildMapListSaveItem(this.allMaps[l]);
				}
				GUILayout.EndScrollView();
				this.saveFieldName = GUILayout.TextField(this.saveFieldName, new GUILayoutOption[0]);
				GUILayout.BeginHorizontal(new GUILayoutOption[0]);
				if (GUILayout.Button(Language.editorSave, new GUILayoutOption[0]))
				{
					// Saves to directoryRoot/Maps/<name>.txt. An existing file goes to dialog 0
					// with the name instead of being written here.
					this.saveFieldName = Global.FormatFileName(this.saveFieldName);
					string path = Global.directoryRoot + "Maps/" + this.saveFieldName + ".txt";
					if (System.IO.File.Exists(path))
					{
						this.Dialog(0, this.saveFieldName);
					}
					else
					{
						this.SaveLevel(this.saveFieldName);
						this.showSave = false;
					}
				}
				if (GUILayout.Button(Language.cancel, new GUILayoutOption[0]))
				{
					this.showSave = false;
				}
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
				GUILayout.EndArea();
			}
			else if (this.showOpen)
			{
				GUILayout.BeginArea(this.saveOpenRect, this.skin.box);
				GUILayout.BeginVertical(new GUILayoutOption[0]);
				GUILayout.Label(Language.editorOpen, new GUILayoutOption[0]);
				this.saveOpenScroll = GUILayout.BeginScrollView(this.saveOpenScroll, false, true, new GUILayoutOption[0]);
				for (int m = 0; m < this.allMaps.Length; m++)
				{
					this.BuildMapListOpenItem(this.allMaps[m]);
				}
				GUILayout.EndScrollView();
				GUILayout.BeginHorizontal(new GUILayoutOption[0]);
				// Delete swaps the open list for the delete list. Cancel there goes back to open.
				if (GUILayout.Button(Language.editorDelete, new GUILayoutOption[0]))
				{
					this.showOpen = false;
					this.showDelete = true;
				}
				if (GUILayout.Button(Language.cancel, new GUILayoutOption[0]))
				{
					this.showOpen = false;
				}
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
				GUILayout.EndArea();
			}
			else if (this.showDelete)
			{
				GUILayout.BeginArea(this.saveOpenRect, this.skin.box);
				GUILayout.BeginVertical(new GUILayoutOption[0]);
				GUILayout.Label("<b><color=#ff2222>" + Language.editorDelete.ToUpper() + "!</color></b>", new GUILayoutOption[0]);
				this.saveOpenScroll = GUILayout.BeginScrollView(this.saveOpenScroll, false, true, new GUILayoutOption[0]);
				for (int n = 0; n < this.allMaps.Length; n++)
				{
					this.BuildMapListDeleteItem(this.allMaps[n]);
				}
				GUILayout.EndScrollView();
				if (GUILayout.Button(Language.cancel, new GUILayoutOption[0]))
				{
					this.showDelete = false;
					this.showOpen = true;
				}
				GUILayout.EndVertical();
				GUILayout.EndArea();
			}
		}
	}

	/// <summary>
	/// Exports the current scene to "autosave" and publishes those bytes with the screenshot PNG.
	/// Without an object tagged "Steam" it returns before doing anything, publishSuccess included.
	/// </summary>
	public virtual void PublishToWorkshop()
	{
		if (!GameObject.FindWithTag("Steam"))
		{
			return;
		}
		SteamWorkshop steamWorkshop = Global.ReturnWorkshopScript();
		SteamWorkshop.publishSuccess = false;
		// Clears the selection and enables every category first, so the export is made with no
		// highlight shaders or arrow handles and with all categories active.
		this.Deselect();
		this.EnableParents();
		Global.ExportLevel("autosave");
		byte[] thumbnailBytes = this.screenshot.EncodeToPNG();
		byte[] mapBytes = Global.ReadMapBytes("autosave");
		// The title is compared in lower case but the file name as it is, since the name already
		// comes from FormatFileName. Reserved names are replaced with fixed untitled names.
		if (this.workshopLevelTitle.ToLower() == "untitled" || this.workshopLevelName == "untitled" || this.workshopLevelTitle.ToLower() == "autosave" || this.workshopLevelName == "autosave")
		{
			this.workshopLevelTitle = "Untitled Map";
			this.workshopLevelName = "untitled_map";
		}
		this.StartCoroutine_Auto(steamWorkshop.PublishMap(this.workshopLevelName, this.workshopLevelTitle, this.workshopLevelDescription, mapBytes, thumbnailBytes));
	}

	/// <summary>
	/// Renders Camera.main into a temporary texture the size of screenshot, with the grid hidden
	/// and a fixed culling mask. It then copies the pixels into screenshot and restores the mask,
	/// target and grid toggle.
	/// </summary>
	public virtual IEnumerator TakeScreenshot()
	{
		int currentMask = Camera.main.cullingMask;
		Camera.main.cullingMask = -4194305;
		bool currentGrid = this.gridEnabled;
		this.gridEnabled = false;
		this.grid.SetActive(false);
		RenderTexture rt = new RenderTexture(this.screenshot.width, this.screenshot.height, 24, RenderTextureFormat.ARGB32);
		rt.antiAliasing = 8;
		rt.generateMips = false;
		rt.anisoLevel = 8;
		rt.filterMode = FilterMode.Trilinear;
		Camera.main.targetTexture = rt;
		// Waits for the end of the frame before the manual Render and ReadPixels, which reads from
		// RenderTexture.active.
		yield return new WaitForEndOfFrame();
		Camera.main.Render();
		RenderTexture.active = rt;
		this.screenshot.ReadPixels(new Rect(0f, 0f, (float)rt.width, (float)rt.height), 0, 0);
		RenderTexture.active = null;
		Camera.main.targetTexture = null;
		UnityEngine.Object.Destroy(rt);
		this.screenshot.Apply();
		this.gridEnabled = currentGrid;
		this.grid.SetActive(this.gridEnabled);
		Camera.main.cullingMask = currentMask;
	}

	/// <summary>
	/// Applies the panel values in the order size, rotation, position, then snaps. Empty or
	/// unparsable fields are skipped. For brushes, typed positions refer to the bounds centre,
	/// which matches what GetInputValues shows.
	/// </summary>
	public virtual void SetInputValues()
	{
		Vector3 brushCenter = new Vector3(0f, 0f, 0f);
		Vector3 centerOffset = new Vector3(0f, 0f, 0f);
		if (this.brush)
		{
			// The clone is kept so a rejected size can be rolled back as a whole.
			float[] oldParameters = (float[])this.brushParameters.Clone();
			// Pivot minus bounds centre. Adding this to a typed centre gives the pivot position.
			// For non-brushes it stays zero.
			centerOffset = this.selected.position - this.selected.renderer.bounds.center;
			brushCenter = this.selected.renderer.bounds.center;
			Bounds brushRefBounds = ((Brush)this.brush.GetComponent(typeof(Brush))).referenceMesh.bounds;
			float changeAmount = default(float);
			bool parsedSizeX = Global.TryStringToFloat(this.inputSizeX);
			bool parsedSizeY = Global.TryStringToFloat(this.inputSizeY);
			bool parsedSizeZ = Global.TryStringToFloat(this.inputSizeZ);
			if (parsedSizeX)
			{
				float inputValue = Global.StringToFloat(this.inputSizeX);
				// The change in size is rounded, then split between the two sides. A change of 3
				// gives left +1 (floor 1.5) and right +2 (ceil). A change of -3 gives left -2 and
				// right -1.
				changeAmount = inputValue - (this.brushParameters[2] + this.brushParameters[3] + brushRefBounds.size.x);
				changeAmount = Mathf.Round(changeAmount);
				this.brushParameters[2] = this.brushParameters[2] + (float)Mathf.FloorToInt(changeAmount / 2f);
				this.brushParameters[3] = this.brushParameters[3] + (float)Mathf.CeilToInt(changeAmount / 2f);
			}
			if (parsedSizeY)
			{
				float inputValue = Global.StringToFloat(this.inputSizeY);
				changeAmount = inputValue - (this.brushParameters[0] + this.brushParameters[1] + brushRefBounds.size.y);
				changeAmount = Mathf.Round(changeAmount);
				// On y the ceiling half goes to up and the floor half to down, the reverse of the
				// x and z split.
				this.brushParameters[0] = this.brushParameters[0] + (float)Mathf.CeilToInt(changeAmount / 2f);
				this.brushParameters[1] = this.brushParameters[1] + (float)Mathf.FloorToInt(changeAmount / 2f);
			}
			if (parsedSizeZ)
			{
				float inputValue = Global.StringToFloat(this.inputSizeZ);
				changeAmount = inputValue - (this.brushParameters[4] + this.brushParameters[5] + brushRefBounds.size.z);
				changeAmount = Mathf.Round(changeAmount);
				this.brushParameters[4] = this.brushParameters[4] + (float)Mathf.FloorToInt(changeAmount / 2f);
				this.brushParameters[5] = this.brushParameters[5] + (float)Mathf.CeilToInt(changeAmount / 2f);
			}
			if (!this.CreateBrush(true))
			{
				this.brushParameters = oldParameters;
			}
			this.Arrows();
		}
		bool parsedRotX = Global.TryStringToFloat(this.inputRotX);
		bool parsedRotY = Global.TryStringToFloat(this.inputRotY);
		bool parsedRotZ = Global.TryStringToFloat(this.inputRotZ);
		if (parsedRotX)
		{
			float inputValue = Global.StringToFloat(this.inputRotX);
			Vector3 eulerAngles = this.selected.eulerAngles;
			eulerAngles.x = inputValue;
			this.selected.eulerAngles = eulerAngles;
			if (this.brush)
			{
				// After each rotation the pivot is moved back so the bounds centre returns to
				// where it was before, on that axis.
				float newX = this.selected.position.x - (this.selected.renderer.bounds.center.x - brushCenter.x);
				Vector3 position = this.selected.position;
				position.x = newX;
				this.selected.position = position;
			}
		}
		if (parsedRotY)
		{
			float inputValue = Global.StringToFloat(this.inputRotY);
			Vector3 eulerAngles = this.selected.eulerAngles;
			eulerAngles.y = inputValue;
			this.selected.eulerAngles = eulerAngles;
			if (this.brush)
			{
				float newY = this.selected.position.y - (this.selected.renderer.bounds.center.y - brushCenter.y);
				Vector3 position = this.selected.position;
				position.y = newY;
				this.selected.position = position;
			}
		}
		if (parsedRotZ)
		{
			float inputValue = Global.StringToFloat(this.inputRotZ);
			Vector3 eulerAngles = this.selected.eulerAngles;
			eulerAngles.z = inputValue;
			this.selected.eulerAngles = eulerAngles;
			if (this.brush)
			{
				float newZ = this.selected.position.z - (this.selected.renderer.bounds.center.z - brushCenter.z);
				Vector3 position = this.selected.position;
				position.z = newZ;
				this.selected.position = position;
			}
		}
		bool parsedPosX = Global.TryStringToFloat(this.inputPosX);
		bool parsedPosY = Global.TryStringToFloat(this.inputPosY);
		bool parsedPosZ = Global.TryStringToFloat(this.inputPosZ);
		if (parsedPosX)
		{
			float inputValue = Global.StringToFloat(this.inputPosX);
			Vector3 position = this.selected.position;
			// Places the pivot so that, for brushes, the bounds centre lands on the typed value.
			position.x = centerOffset.x + inputValue;
			this.selected.position = position;
		}
		if (parsedPosY)
		{
			float inputValue = Global.StringToFloat(this.inputPosY);
			Vector3 position = this.selected.position;
			position.y = centerOffset.y + inputValue;
			this.selected.position = position;
		}
		if (parsedPosZ)
		{
			float inputValue = Global.StringToFloat(this.inputPosZ);
			Vector3 position = this.selected.position;
			position.z = centerOffset.z + inputValue;
			this.selected.position = position;
		}
		this.Snap(this.selected);
	}

	/// <summary>
	/// Fills the transform fields with one decimal. Non-brushes show the pivot and placeholder
	/// sizes. Brushes show the bounds centre and the brushBounds size from the last Arrows call.
	/// </summary>
	public virtual void GetInputValues()
	{
		if (!this.brush)
		{
			this.inputPosX = this.selected.position.x.ToString("f1");
			this.inputPosY = this.selected.position.y.ToString("f1");
			this.inputPosZ = this.selected.position.z.ToString("f1");
			this.inputRotX = this.selected.eulerAngles.x.ToString("f1");
			this.inputRotY = this.selected.eulerAngles.y.ToString("f1");
			this.inputRotZ = this.selected.eulerAngles.z.ToString("f1");
			this.inputSizeX = "0.0";
			this.inputSizeY = "0.0";
			this.inputSizeZ = "0.0";
		}
		else
		{
			Bounds rendererBounds = this.brush.renderer.bounds;
			this.inputPosX = rendererBounds.center.x.ToString("f1");
			this.inputPosY = rendererBounds.center.y.ToString("f1");
			this.inputPosZ = rendererBounds.center.z.ToString("f1");
			this.inputRotX = this.selected.eulerAngles.x.ToString("f1");
			this.inputRotY = this.selected.eulerAngles.y.ToString("f1");
			this.inputRotZ = this.selected.eulerAngles.z.ToString("f1");
			this.inputSizeX = this.brushBounds.size.x.ToString("f1");
			this.inputSizeY = this.brushBounds.size.y.ToString("f1");
			this.inputSizeZ = this.brushBounds.size.z.ToString("f1");
		}
	}

	/// <summary>
	/// Loads one folder per frame to spread the cost. It then joins all five lists into allPrefabs
	/// before setting the done flag.
	/// </summary>
	public virtual IEnumerator LoadPrefabs()
	{
		this.prefabLoadingDone = false;
		this.brushesList = Resources.LoadAll("Prefabs/Objects/Brushes", typeof(GameObject));
		yield return null;
		this.propsList = Resources.LoadAll("Prefabs/Objects/Props", typeof(GameObject));
		yield return null;
		this.plantsList = Resources.LoadAll("Prefabs/Objects/Plants", typeof(GameObject));
		yield return null;
		this.effectsList = Resources.LoadAll("Prefabs/Objects/Effects", typeof(GameObject));
		yield return null;
		this.gameplayList = Resources.LoadAll("Prefabs/Objects/Gameplay", typeof(GameObject));
		yield return null;
		UnityScript.Lang.Array allPrefabsArray = new UnityScript.Lang.Array();
		int i = 0;
		object[] brushes = this.brushesList;
		int brushCount = brushes.Length;
		while (i < brushCount)
		{
			allPrefabsArray.Add((GameObject)RuntimeServices.Coerce(brushes[i], typeof(GameObject)));
			i++;
		}
		int j = 0;
		object[] props = this.propsList;
		int propCount = props.Length;
		while (j < propCount)
		{
			allPrefabsArray.Add((GameObject)RuntimeServices.Coerce(props[j], typeof(GameObject)));
			j++;
		}
		int k = 0;
		object[] plants = this.plantsList;
		int plantCount = plants.Length;
		while (k < plantCount)
		{
			allPrefabsArray.Add((GameObject)RuntimeServices.Coerce(plants[k], typeof(GameObject)));
			k++;
		}
		int l = 0;
		object[] effects = this.effectsList;
		int effectCount = effects.Length;
		while (l < effectCount)
		{
			allPrefabsArray.Add((GameObject)RuntimeServices.Coerce(effects[l], typeof(GameObject)));
			l++;
		}
		int m = 0;
		object[] gameplay = this.gameplayList;
		int gameplayCount = gameplay.Length;
		while (m < gameplayCount)
		{
			allPrefabsArray.Add((GameObject)RuntimeServices.Coerce(gameplay[m], typeof(GameObject)));
			m++;
		}
		this.allPrefabs = (GameObject[])allPrefabsArray.ToBuiltin(typeof(GameObject));
		this.prefabLoadingDone = true;
	}

	/// <summary>
	/// Removes surfaces whose string form starts with an underscore, except one equal to
	/// "_invisible". The i-- after RemoveAt rechecks the slot the next item has shifted into.
	/// </summary>
	public virtual IEnumerator LoadMaterials()
	{
		this.materialLoadingDone = false;
		this.skyboxesList = Resources.LoadAll("Materials/Skyboxes", typeof(Material));
		yield return null;
		this.surfacesList = Resources.LoadAll("Materials/Surfaces", typeof(Material));
		yield return null;
		UnityScript.Lang.Array surfacesArray = new UnityScript.Lang.Array(this.surfacesList);
		for (int i = 0; i < surfacesArray.length; i++)
		{
			if (surfacesArray[i].ToString().StartsWith("_") && !RuntimeServices.EqualityOperator(surfacesArray[i].ToString(), "_invisible"))
			{
				surfacesArray.RemoveAt(i);
				i--;
			}
		}
		this.surfacesList = (object[])surfacesArray.ToBuiltin(typeof(Material));
		this.materialLoadingDone = true;
	}

	/// <summary>
	/// Not a real coroutine. It loads everything at once and returns an empty enumerator, so
	/// StartCoroutine finishes immediately with the flag set.
	/// </summary>
	public virtual IEnumerator LoadAudio()
	{
		this.audioLoadingDone = false;
		this.ambientSoundsList = Resources.LoadAll("Audio/Ambient", typeof(AudioClip));
		this.musicList = Music.tracks;
		this.audioLoadingDone = true;
		return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
	}

	/// <summary>
	/// Sets the sidebar list. For the gameplay list a filtered copy without MovingPlatform entries
	/// is shown instead, so platforms are only made through the transform panel. gameplayList
	/// itself is left unchanged.
	/// </summary>
	public virtual void LoadList(object[] list)
	{
		if (RuntimeServices.op_Equality((Array)list, (Array)this.gameplayList))
		{
			UnityScript.Lang.Array gameplayArray = new UnityScript.Lang.Array(list);
			for (int i = 0; i < gameplayArray.length; i++)
			{
				if (gameplayArray[i].ToString().StartsWith("MovingPlatform"))
				{
					gameplayArray.RemoveAt(i);
					i--;
				}
			}
			list = (object[])gameplayArray.ToBuiltin(typeof(object));
		}
		this.currentList = list;
	}

	/// <summary>
	/// Picks a category parent from the tag. Grass brushes, which are PrefabBrush objects with
	/// MeshGrass, go under plants. Unknown or null tags go under props, with a log message.
	/// </summary>
	public virtual void SetParent(GameObject go)
	{
		Transform parent = null;
		string tag = go.tag;
		if (tag != null)
		{
			if (RuntimeServices.EqualityOperator(tag, "PrefabBrush"))
			{
				if (!(MeshGrass)go.GetComponent(typeof(MeshGrass)))
				{
					parent = this.brushesParent.transform;
				}
				else
				{
					parent = this.plantsParent.transform;
				}
			}
			else if (RuntimeServices.EqualityOperator(tag, "PrefabProp"))
			{
				parent = this.propsParent.transform;
			}
			else if (RuntimeServices.EqualityOperator(tag, "PrefabPlant"))
			{
				parent = this.plantsParent.transform;
			}
			else if (RuntimeServices.EqualityOperator(tag, "PrefabEffect"))
			{
				parent = this.effectsParent.transform;
			}
			else if (RuntimeServices.EqualityOperator(tag, "PrefabGameplay"))
			{
				parent = this.gameplayParent.transform;
			}
			else
			{
				parent = this.propsParent.transform;
				Debug.Log("Parent not found for " + go.name);
			}
		}
		else
		{
			parent = this.propsParent.transform;
			Debug.Log("Parent not found for " + go.name);
		}
		go.transform.parent = parent;
	}

	/// <summary>
	/// Always switches to move mode. The new object is named in the FormatObjectName form that copy
	/// matching relies on, prepared for the editor, parented by tag, and registered as an ambient
	/// node if it has AmbientSound.
	/// </summary>
	public virtual GameObject SpawnPrefab(GameObject prefab, Vector3 pos, Quaternion rot)
	{
		this.ChangeMode(0);
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, pos, rot);
		go.name = Global.FormatObjectName(go.name);
		Global.EditorPrefabProperties(go);
		this.SetParent(go);
		if ((AmbientSound)go.GetComponent(typeof(AmbientSound)))
		{
			this.AddAmbientSound(go);
		}
		return go;
	}

	/// <summary>
	/// Rebuilds the ambient script's node array with the new node added, then calls Play.
	/// </summary>
	public virtual void AddAmbientSound(GameObject node)
	{
		UnityScript.Lang.Array nodes = new UnityScript.Lang.Array((IEnumerable)Global.ReturnAmbientScript().nodes);
		nodes.Add(node);
		GameObject[] newNodes = (nodes.ToBuiltin(typeof(GameObject)) as GameObject[]);
		Global.ReturnAmbientScript().nodes = newNodes;
		Global.ReturnAmbientScript().Play();
	}

	/// <summary>
	/// Rebuilds the node array without the given node, and calls Stop once no nodes are left.
	/// </summary>
	public virtual void RemoveAmbientSound(GameObject node)
	{
		UnityScript.Lang.Array nodes = new UnityScript.Lang.Array((IEnumerable)Global.ReturnAmbientScript().nodes);
		for (int i = 0; i < nodes.length; i++)
		{
			if (RuntimeServices.EqualityOperator(nodes[i], node))
			{
				nodes.RemoveAt(i);
			}
		}
		GameObject[] newNodes = (nodes.ToBuiltin(typeof(GameObject)) as GameObject[]);
		Global.ReturnAmbientScript().nodes = newNodes;
		if (newNodes.Length <= 0)
		{
			Global.ReturnAmbientScript().Stop();
		}
	}

	/// <summary>
	/// Draws one sidebar button. A click makes that prefab current and builds a non-interactive
	/// preview centred on previewParent. Deselect also turns the preview camera back on.
	/// </summary>
	public virtual void BuildPrefabListItem(object prefab)
	{
		GameObject go = prefab as GameObject;
		if (GUILayout.Button(go.name, new GUILayoutOption[0]))
		{
			this.currentPrefab = go;
			UnityEngine.Object.Destroy(this.preview);
			this.preview = (GameObject)UnityEngine.Object.Instantiate(this.currentPrefab);
			this.Deselect();
			// Destroying the colliders keeps the preview out of raycasts. Destroying the audio
			// sources keeps it silent.
			Collider[] colliders = Global.GetColliders(this.preview);
			int i = 0;
			int colliderCount = colliders.Length;
			while (i < colliderCount)
			{
				UnityEngine.Object.Destroy(colliders[i]);
				i++;
			}
			AudioSource[] audioSources = Global.GetAudioSources(this.preview);
			int j = 0;
			int audioSourceCount = audioSources.Length;
			while (j < audioSourceCount)
			{
				UnityEngine.Object.Destroy(audioSources[j]);
				j++;
			}
			Vector3[] bounds = new Vector3[]
			{
				Vector3.zero,
				Vector3.zero
			};
			if ((Brush)this.preview.GetComponent(typeof(Brush)))
			{
				bounds = new Vector3[]
				{
					this.preview.renderer.bounds.center,
					this.preview.renderer.bounds.size
				};
			}
			else
			{
				bounds = Global.GetRendererCenterAndSize(this.preview);
			}
			Vector3 center = bounds[0];
			Vector3 size = bounds[1];
			this.preview.transform.position = this.previewParent.position;
			// Subtracting the bounds centre puts the visual centre on previewParent, so the spin
			// turns the object about its middle.
			this.preview.transform.position = this.preview.transform.position - center;
			this.preview.transform.parent = this.previewParent;
			// Distance is 1.5 × the diagonal of the bounds. A size of (2, 2, 1) has a diagonal of
			// 3, giving a local z of 4.5.
			float distance = size.magnitude * 1.5f;
			Vector3 localPosition = this.previewParent.localPosition;
			localPosition.z = distance;
			this.previewParent.localPosition = localPosition;
			this.preview.tag = "Untagged";
			// The root and every renderer's object are moved to the HUD layer, and the tag is
			// cleared.
			this.preview.gameObject.layer = LayerMask.NameToLayer("HUD");
			Renderer[] renderers = Global.GetRenderers(this.preview.gameObject);
			int k = 0;
			int rendererCount = renderers.Length;
			while (k < rendererCount)
			{
				renderers[k].gameObject.layer = LayerMask.NameToLayer("HUD");
				k++;
			}
		}
	}

	/// <summary>
	/// Clears the selection first so no highlight shaders or handles are in the scene during
	/// export. Then it enables all categories, exports, and refreshes the size label.
	/// </summary>
	public virtual void SaveLevel(string levelToSave)
	{
		this.Deselect();
		this.EnableParents();
		this.levelName = levelToSave;
		Global.ExportLevel(levelToSave);
		this.FileSize();
	}

	/// <summary>
	/// Reloads the editor scene. The new instance's Setup imports this name from Global.editorLevel
	/// and then clears it.
	/// </summary>
	public virtual void OpenLevel(string levelToLoad)
	{
		this.Deselect();
		Global.editorLevel = levelToLoad;
		Global.LoadLevel("leveleditor");
	}

	public virtual void DeleteThisLevel(string levelToDelete)
	{
		this.Deselect();
		Global.DeleteLevel(levelToDelete);
	}

	/// <summary>
	/// Reads all input once per frame into fields, so every step of the frame sees the same state.
	/// Mode next and previous use the pan keys.
	/// </summary>
	public virtual void GetInput()
	{
		this.forward = ((!Input.GetKey(SettingsInfo.forwardKey.code)) ? 0f : 1f);
		this.backward = ((!Input.GetKey(SettingsInfo.backwardKey.code)) ? 0f : -1f);
		this.right = ((!Input.GetKey(SettingsInfo.rightKey.code)) ? 0f : 1f);
		this.left = ((!Input.GetKey(SettingsInfo.leftKey.code)) ? 0f : -1f);
		this.up = ((!Input.GetKey(SettingsInfo.upKey.code)) ? 0f : 1f);
		this.down = ((!Input.GetKey(SettingsInfo.downKey.code)) ? 0f : -1f);
		this.mouseX = Input.GetAxisRaw("Mouse X");
		this.mouseY = Input.GetAxisRaw("Mouse Y");
		this.fire1 = Input.GetKey(SettingsInfo.fire1Key.code);
		this.fire1Down = Input.GetKeyDown(SettingsInfo.fire1Key.code);
		this.fire1Up = Input.GetKeyUp(SettingsInfo.fire1Key.code);
		this.fire2 = Input.GetKey(SettingsInfo.fire2Key.code);
		this.fast = ((!Input.GetKey(SettingsInfo.speedKey.code)) ? 1f : 10f);
		this.fire3Down = Input.GetKeyDown(SettingsInfo.fire3Key.code);
		this.mouseXLook = this.mouseX * SettingsInfo.sensitivity * this.mouseXLookSpeed;
		this.mouseYLook = this.mouseY * SettingsInfo.sensitivity * this.mouseYLookSpeed;
		this.manipulateA = Input.GetKey(SettingsInfo.manipulateKey.code);
		this.manipulateADown = Input.GetKeyDown(SettingsInfo.manipulateKey.code);
		this.manipulateAUp = Input.GetKeyUp(SettingsInfo.manipulateKey.code);
		this.manipulateB = Input.GetKey(SettingsInfo.manipulateAltKey.code);
		this.manipulateBDown = Input.GetKeyDown(SettingsInfo.manipulateAltKey.code);
		this.manipulateBUp = Input.GetKeyUp(SettingsInfo.manipulateAltKey.code);
		this.deleteDown = Input.GetKeyDown(SettingsInfo.deleteKey.code);
		this.copyDown = Input.GetKeyDown(SettingsInfo.copyKey.code);
		this.resetDown = Input.GetKeyDown(SettingsInfo.resetKey.code);
		this.zoomDown = Input.GetKeyDown(SettingsInfo.zoomKey.code);
		this.modeNextDown = Input.GetKeyDown(SettingsInfo.panRightKey.code);
		this.modeLastDown = Input.GetKeyDown(SettingsInfo.panLeftKey.code);
		this.toggleGridDown = Input.GetKeyDown(SettingsInfo.toggleGridKey.code);
	}

	/// <summary>
	/// Yaw turns about world up and pitch about the camera's own right axis, so the horizon stays
	/// level. Vertical movement is in world space and ignores fast. Planar movement is in camera
	/// space: at speed 10 with fast 10 and 60 fps, about 1.67 units per frame.
	/// </summary>
	public virtual void MouseLook()
	{
		Camera.main.transform.Rotate(0f, this.mouseXLook, 0f, Space.World);
		Camera.main.transform.Rotate(-this.mouseYLook, 0f, 0f, Space.Self);
		Vector3 upVec = new Vector3(0f, this.up + this.down, 0f) * Time.deltaTime * this.moveSpeed;
		Vector3 forwardVec = new Vector3(this.right + this.left, 0f, this.forward + this.backward) * Time.deltaTime * this.moveSpeed * this.fast;
		Camera.main.transform.Translate(upVec, Space.World);
		Camera.main.transform.Translate(forwardVec, Space.Self);
	}

	/// <summary>
	/// A ray from the cursor, up to 1000 units, is tested against the handle layers first. A handle
	/// hit starts a resize in its direction and keeps the selection. A miss clears the selection
	/// and then tries the clickable layers.
	/// </summary>
	public virtual void Select()
	{
		RaycastHit hit = default(RaycastHit);
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f));
		if (!Physics.Raycast(ray, out hit, 1000f, (int)this.abstractLayerMask))
		{
			this.Deselect();
			if (Physics.Raycast(ray, out hit, 1000f, (int)this.clickLayerMask))
			{
				this.StartCoroutine("SelectPrefab", hit.transform.gameObject);
			}
		}
		else
		{
			for (int i = 0; i < this.arrows.Length; i++)
			{
				if (hit.collider.gameObject == this.arrows[i])
				{
					this.brushManipDirection = i;
				}
			}
		}
	}

	/// <summary>
	/// Climbs from the clicked object to the first ancestor tagged Prefab… or Sun, at most 10 steps
	/// and one frame per step, stopping at the root. Clicking the current selection again changes
	/// nothing but the preview camera.
	/// </summary>
	public virtual IEnumerator SelectPrefab(GameObject go)
	{
		this.canSelect = false;
		GameObject parentObject = go;
		for (int i = 0; i < 10; i++)
		{
			if (RuntimeServices.ToBool(!parentObject.tag.StartsWith("Prefab")) && RuntimeServices.ToBool(!parentObject.tag.StartsWith("Sun")))
			{
				if (parentObject.transform.parent)
				{
					parentObject = parentObject.transform.parent.gameObject;
				}
				yield return null;
			}
		}
		this.topGo = parentObject;
		if (this.topGo.transform != this.selected)
		{
			this.selected = this.topGo.transform;
			this.setRot = this.selected.eulerAngles;
			this.setPos = this.selected.position;
			if (RuntimeServices.EqualityOperator(this.selected.tag, "PrefabBrush"))
			{
				this.setRot = this.selected.eulerAngles;
				this.setPos = this.selected.position;
				this.brush = this.selected.gameObject;
				this.brushMaterials = this.brush.renderer.sharedMaterials;
				if (((Brush)this.brush.GetComponent(typeof(Brush))).specialBrush)
				{
					this.specialBrush = true;
				}
				// Finds each brush material in surfacesList for the sliders, then copies the Brush
				// extents into brushParameters in the shared order before rebuilding the brush and
				// its handles.
				this.matSelections = new int[this.brushMaterials.Length];
				for (int j = 0; j < this.brushMaterials.Length; j++)
				{
					this.matSelections[j] = Array.IndexOf<object>(this.surfacesList, this.brushMaterials[j]);
				}
				Brush myBrush = (Brush)this.brush.GetComponent(typeof(Brush));
				this.brushParameters = new float[]
				{
					myBrush.up,
					myBrush.down,
					myBrush.left,
					myBrush.right,
					myBrush.back,
					myBrush.front
				};
				this.CreateBrush(true);
				this.Arrows();
			}
			if ((MovingPlatform)this.selected.GetComponent(typeof(MovingPlatform)))
			{
				this.platformScript = (MovingPlatform)this.selected.GetComponent(typeof(MovingPlatform));
			}
			if ((AmbientSound)this.selected.GetComponent(typeof(AmbientSound)))
			{
				this.ambientSoundScript = (AmbientSound)this.selected.GetComponent(typeof(AmbientSound));
				// The last matching clip sets ambientChoice. If none matches, the previous choice
				// stays.
				for (int k = 0; k < this.ambientSoundsList.Length; k++)
				{
					if (RuntimeServices.EqualityOperator(this.ambientSoundScript.sound, this.ambientSoundsList[k]))
					{
						this.ambientChoice = k;
					}
				}
			}
			this.Highlight();
		}
		// The preview camera is off while something is selected. Deselect turns it back on.
		this.previewCamera.enabled = false;
		this.canSelect = true;
	}

	/// <summary>
	/// Destroys all handles, then adds the ones this brush type supports, but only while a brush is
	/// selected and the transform panel is closed. A dome gets only the up handle, and a box gets
	/// all six.
	/// </summary>
	public virtual void Arrows()
	{
		GameObject[] oldArrows = this.arrows;
		int arrowCount = oldArrows.Length;
		int i = 0;
		while (i < arrowCount)
		{
			UnityEngine.Object.Destroy(oldArrows[i]);
			i++;
		}
		if (this.brush && !this.showTransform)
		{
			this.brushBounds = ((MeshFilter)this.brush.GetComponent(typeof(MeshFilter))).mesh.bounds;
			BrushType brushType = ((Brush)this.brush.GetComponent(typeof(Brush))).brushType;
			switch (brushType)
			{
			case BrushType.Box:
				this.AddArrow(0);
				this.AddArrow(1);
				this.AddArrow(2);
				this.AddArrow(3);
				this.AddArrow(4);
				this.AddArrow(5);
				break;
			case BrushType.Wedge:
				this.AddArrow(1);
				this.AddArrow(2);
				this.AddArrow(3);
				this.AddArrow(4);
				break;
			case BrushType.Cylinder:
				this.AddArrow(0);
				this.AddArrow(1);
				this.AddArrow(5);
				break;
			case BrushType.Stairs:
				this.AddArrow(2);
				this.AddArrow(3);
				this.AddArrow(4);
				break;
			case BrushType.CurveOut:
				this.AddArrow(0);
				this.AddArrow(1);
				this.AddArrow(5);
				break;
			case BrushType.CurveIn:
				this.AddArrow(0);
				this.AddArrow(1);
				this.AddArrow(5);
				break;
			case BrushType.Arc:
				this.AddArrow(2);
				this.AddArrow(3);
				this.AddArrow(4);
				this.AddArrow(5);
				break;
			case BrushType.Dome:
				this.AddArrow(0);
				break;
			case BrushType.Grass:
				this.AddArrow(2);
				this.AddArrow(3);
				this.AddArrow(4);
				this.AddArrow(5);
				break;
			default:
				Debug.Log("Invalid brush type.");
				break;
			}
		}
	}

	/// <summary>
	/// Places a handle at the brush's local bounds centre plus the extent along the matching axis.
	/// Its rotation is turned so its up axis points outward: Euler z +90 turns up to -x for left,
	/// and x -90 turns it to -z for back. ManipulateBrush relies on that up axis.
	/// </summary>
	public virtual void AddArrow(int direction)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(this.editorArrow, this.brush.transform.position, this.brush.transform.rotation);
		Quaternion rot = go.transform.rotation;
		Vector3 pos = go.transform.TransformPoint(this.brushBounds.center);
		switch (direction)
		{
		case 0:
			rot *= Quaternion.Euler(new Vector3(0f, 0f, 0f));
			pos += go.transform.up * this.brushBounds.extents.y;
			go.name = "ArrowUp";
			break;
		case 1:
			rot *= Quaternion.Euler(new Vector3(0f, 0f, 180f));
			pos += -go.transform.up * this.brushBounds.extents.y;
			go.name = "ArrowDown";
			break;
		case 2:
			rot *= Quaternion.Euler(new Vector3(0f, 0f, 90f));
			pos += -go.transform.right * this.brushBounds.extents.x;
			go.name = "ArrowLeft";
			break;
		case 3:
			rot *= Quaternion.Euler(new Vector3(0f, 0f, -90f));
			pos += go.transform.right * this.brushBounds.extents.x;
			go.name = "ArrowRight";
			break;
		case 4:
			rot *= Quaternion.Euler(new Vector3(-90f, 0f, 0f));
			pos += -go.transform.forward * this.brushBounds.extents.z;
			go.name = "ArrowBack";
			break;
		case 5:
			rot *= Quaternion.Euler(new Vector3(90f, 0f, 0f));
			pos += go.transform.forward * this.brushBounds.extents.z;
			go.name = "ArrowFront";
			break;
		default:
			UnityEngine.Object.Destroy(go);
			Debug.Log("No such parameter.");
			break;
		}
		go.transform.position = pos;
		go.transform.rotation = rot;
		this.arrows[direction] = go;
	}

	/// <summary>
	/// Only non-brushes are highlighted. Each material's shader is saved and swapped for
	/// selectionShader until Lowlight.
	/// </summary>
	public virtual void Highlight()
	{
		if (!(Brush)this.selected.GetComponent(typeof(Brush)))
		{
			this.selectedMaterials = Global.GetMaterials(this.selected.gameObject);
			this.selectedShaders = new Shader[this.selectedMaterials.Length];
			for (int i = 0; i < this.selectedMaterials.Length; i++)
			{
				this.selectedShaders[i] = this.selectedMaterials[i].shader;
				this.selectedMaterials[i].shader = this.selectionShader;
			}
		}
	}

	/// <summary>
	/// Restores the saved shaders and clears both arrays, so calling it again does nothing.
	/// </summary>
	public virtual void Lowlight()
	{
		if (this.selectedMaterials != null)
		{
			for (int i = 0; i < this.selectedMaterials.Length; i++)
			{
				this.selectedMaterials[i].shader = this.selectedShaders[i];
			}
		}
		this.selectedMaterials = null;
		this.selectedShaders = null;
	}

	/// <summary>
	/// Clears all selection state, destroys the handles (Arrows finds no brush), ends any resize
	/// and turns the preview camera back on.
	/// </summary>
	public virtual void Deselect()
	{
		this.Lowlight();
		this.selectedOffset = Vector3.zero;
		this.selected = null;
		this.brush = null;
		this.specialBrush = false;
		this.brushMaterials = null;
		this.matSelections = null;
		this.platformScript = null;
		this.ambientSoundScript = null;
		this.showTransform = false;
		this.showPlatformButton = false;
		this.Arrows();
		this.brushManipDirection = -1;
		this.previewCamera.enabled = true;
	}

	/// <summary>
	/// Returns the index of the last set flag, or 0 if none is set.
	/// </summary>
	public virtual int GetMode()
	{
		bool targetBehavior = true;
		int outputBehavior = default(int);
		for (int i = 0; i < this.manipMode.Length; i++)
		{
			if (this.manipMode[i] == targetBehavior)
			{
				outputBehavior = i;
			}
		}
		return outputBehavior;
	}

	/// <summary>
	/// Clamps the index: ChangeMode(2) with two modes selects rotate, and ChangeMode(-1) selects
	/// move.
	/// </summary>
	public virtual void ChangeMode(int mode)
	{
		for (int i = 0; i < this.manipMode.Length; i++)
		{
			this.manipMode[i] = (i == Mathf.Clamp(mode, 0, this.manipMode.Length - 1));
		}
	}

	/// <summary>
	/// Limits a coordinate to -5000 to 5000, the same size as the brush size cap.
	/// </summary>
	public virtual float ClampCoord(float coordinate)
	{
		coordinate = Mathf.Clamp(coordinate, -5000f, 5000f);
		return coordinate;
	}

	/// <summary>
	/// Runs only when no arrow resize is active and the press began in the scene. Each frame it
	/// adds mouse motion to setPos or setRot and snaps the result onto the object.
	/// </summary>
	public virtual void Manipulate()
	{
		if (this.brushManipDirection == -1 && this.canManipulate)
		{
			if (this.manipMode[0])
			{
				Vector3 move = this.selected.position;
				if (this.fire1)
				{
					if (this.manipulateA || this.manipulateB)
					{
						// With either modifier held, only vertical motion from mouse Y is used.
						move = new Vector3(0f, this.mouseY * this.mouseManipMod, 0f);
					}
					else
					{
						Vector3 y = Vector3.up;
						Vector3 x = Camera.main.transform.right;
						// Cross(right, up) gives the camera's horizontal forward: right (1, 0, 0)
						// gives (0, 0, 1). Mouse X then moves along right and mouse Y along that
						// forward, both flat on the ground plane.
						Vector3 z = Vector3.Cross(x, y);
						Vector3.OrthoNormalize(ref z, ref x, ref y);
						move = x * this.mouseX * this.mouseManipMod + z * this.mouseY * this.mouseManipMod;
					}
					this.setPos += move;
					Vector3 position = this.selected.position;
					// With mouseManipMod 0.05 and a mouse delta of 3 per frame, setPos grows by
					// 0.15 per frame. After four frames, 0.6 snaps to round(1.2) × 0.5 = 0.5.
					position.x = Mathf.Round(this.setPos.x / this.snapSize) * this.snapSize;
					this.selected.position = position;
					position = this.selected.position;
					position.y = Mathf.Round(this.setPos.y / this.snapSize) * this.snapSize;
					this.selected.position = position;
					position = this.selected.position;
					position.z = Mathf.Round(this.setPos.z / this.snapSize) * this.snapSize;
					this.selected.position = position;
					if (this.brush)
					{
						this.Arrows();
					}
				}
			}
			else if (this.manipMode[1])
			{
				Vector3 rotate = this.selected.eulerAngles;
				Vector3 brushOldCenter = default(Vector3);
				if ((Brush)this.selected.GetComponent(typeof(Brush)))
				{
					brushOldCenter = this.selected.renderer.bounds.center;
				}
				if (this.fire1)
				{
					// Modifier A rotates about x and B about z, using the average of both mouse
					// axes. Without a modifier, mouse X turns about y. The angles snap to 5
					// degrees.
					if (this.manipulateA)
					{
						rotate = new Vector3((this.mouseX + this.mouseY) * 0.5f, 0f, 0f);
					}
					else if (this.manipulateB)
					{
						rotate = new Vector3(0f, 0f, (this.mouseX + this.mouseY) * 0.5f);
					}
					else
					{
						rotate = new Vector3(0f, this.mouseX, 0f);
					}
					this.setRot += rotate;
					float xAxis = Mathf.Round(this.setRot.x / this.snapAngle) * this.snapAngle;
					float yAxis = Mathf.Round(this.setRot.y / this.snapAngle) * this.snapAngle;
					float zAxis = Mathf.Round(this.setRot.z / this.snapAngle) * this.snapAngle;
					this.selected.rotation = Quaternion.Euler(xAxis, yAxis, zAxis);
					if (this.brush)
					{
						this.Arrows();
						// The pivot is moved back by how far the bounds centre shifted, so a brush
						// turns about its visual centre.
						this.selected.position = this.selected.position - (this.selected.renderer.bounds.center - brushOldCenter);
					}
				}
			}
		}
	}

	/// <summary>
	/// Handles one edit key per frame, checked in the order delete, copy, reset.
	/// </summary>
	public virtual void Edit()
	{
		if (this.deleteDown)
		{
			// PrefabGhost and Sun objects cannot be deleted. Ambient nodes are unregistered before
			// being destroyed.
			if (!RuntimeServices.EqualityOperator(this.selected.tag, "PrefabGhost") && !RuntimeServices.EqualityOperator(this.selected.tag, "Sun"))
			{
				if ((AmbientSound)this.selected.GetComponent(typeof(AmbientSound)))
				{
					this.RemoveAmbientSound(this.selected.gameObject);
				}
				UnityEngine.Object.Destroy(this.selected.gameObject);
				this.Deselect();
			}
		}
		else if (this.copyDown)
		{
			// Spawns a copy, in the same pose, of every prefab whose name matches the selection.
			// Brushes also get the extents and shared materials, and text effects their text. The
			// original stays selected.
			if (!RuntimeServices.EqualityOperator(this.selected.tag, "PrefabGhost") && !(MovingPlatform)this.selected.GetComponent(typeof(MovingPlatform)))
			{
				this.Snap(this.selected);
				this.ChangeMode(0);
				int i = 0;
				GameObject[] prefabs = this.allPrefabs;
				int prefabCount = prefabs.Length;
				while (i < prefabCount)
				{
					if (this.selected && this.selected.gameObject.name == prefabs[i].name)
					{
						GameObject go = this.SpawnPrefab(prefabs[i], this.selected.position, this.selected.rotation);
						this.Snap(go.transform);
						if ((Brush)this.selected.GetComponent(typeof(Brush)))
						{
							Brush selectedScript = (Brush)this.selected.GetComponent(typeof(Brush));
							float[] newBrushParameters = new float[]
							{
								selectedScript.up,
								selectedScript.down,
								selectedScript.left,
								selectedScript.right,
								selectedScript.back,
								selectedScript.front
							};
							Material[] newMaterials = this.selected.renderer.sharedMaterials;
							((Brush)go.GetComponent(typeof(Brush))).Create(newBrushParameters, newMaterials, true);
						}
						if ((TextEffect)this.selected.GetComponent(typeof(TextEffect)))
						{
							TextEffect selectedText = (TextEffect)this.selected.GetComponent(typeof(TextEffect));
							((TextEffect)go.GetComponent(typeof(TextEffect))).SetText(selectedText.size, selectedText.style, selectedText.text);
						}
					}
					i++;
				}
			}
			else
			{
				Debug.Log("This object cannot be copied.");
			}
		}
		else if (this.resetDown)
		{
			if (this.manipMode[0])
			{
				if (!(Brush)this.selected.GetComponent(typeof(Brush)))
				{
					Vector3 position = this.selected.position;
					position.y = 0f;
					this.selected.position = position;
				}
				else
				{
					// For brushes the pivot is moved so the bounds bottom sits at y 0. A pivot at
					// 3 with the bottom at 1 moves to 2.
					Vector3 offset = this.selected.position - (this.selected.renderer.bounds.center - this.selected.renderer.bounds.extents);
					Vector3 position = this.selected.position;
					position.y = offset.y;
					this.selected.position = position;
				}
			}
			else if (this.manipMode[1])
			{
				if (!(Brush)this.selected.GetComponent(typeof(Brush)))
				{
					this.selected.eulerAngles = Vector3.zero;
				}
				else
				{
					this.setRot = this.selected.eulerAngles;
					Vector3 oldCenter = this.selected.renderer.bounds.center;
					this.selected.eulerAngles = Vector3.zero;
					// The brush's rotation is cleared and its pivot moved back so the bounds
					// centre stays where it was.
					this.selected.position = this.selected.position - (this.selected.renderer.bounds.center - oldCenter);
				}
			}
			this.Arrows();
		}
	}

	/// <summary>
	/// Rounds each position and scale axis to snapSize and each Euler angle to snapAngle: x 1.3
	/// becomes 1.5 and 12 degrees becomes 10.
	/// </summary>
	public virtual void Snap(Transform trans)
	{
		Vector3 position = trans.position;
		position.x = Mathf.Round(trans.position.x / this.snapSize) * this.snapSize;
		trans.position = position;
		position = trans.position;
		position.y = Mathf.Round(trans.position.y / this.snapSize) * this.snapSize;
		trans.position = position;
		position = trans.position;
		position.z = Mathf.Round(trans.position.z / this.snapSize) * this.snapSize;
		trans.position = position;
		Vector3 eulerAngles = trans.eulerAngles;
		eulerAngles.x = Mathf.Round(trans.eulerAngles.x / this.snapAngle) * this.snapAngle;
		trans.eulerAngles = eulerAngles;
		eulerAngles = trans.eulerAngles;
		eulerAngles.y = Mathf.Round(trans.eulerAngles.y / this.snapAngle) * this.snapAngle;
		trans.eulerAngles = eulerAngles;
		eulerAngles = trans.eulerAngles;
		eulerAngles.z = Mathf.Round(trans.eulerAngles.z / this.snapAngle) * this.snapAngle;
		trans.eulerAngles = eulerAngles;
		Vector3 localScale = trans.localScale;
		localScale.x = Mathf.Round(trans.localScale.x / this.snapSize) * this.snapSize;
		trans.localScale = localScale;
		localScale = trans.localScale;
		localScale.y = Mathf.Round(trans.localScale.y / this.snapSize) * this.snapSize;
		trans.localScale = localScale;
		localScale = trans.localScale;
		localScale.z = Mathf.Round(trans.localScale.z / this.snapSize) * this.snapSize;
		trans.localScale = localScale;
	}

	/// <summary>
	/// Reloads the editor scene. Setup has already cleared Global.editorLevel, so the new instance
	/// imports the empty name.
	/// </summary>
	public virtual void NewLevel()
	{
		Global.LoadLevel("leveleditor");
	}

	/// <summary>
	/// Saving as "autosave" also sets levelName, so the status bar then shows "autosave".
	/// </summary>
	public virtual void TestLevel()
	{
		this.SaveLevel("autosave");
		Global.mapToLoad = "autosave";
		this.StartCoroutine_Auto(Global.LaunchTestServer());
	}

	public virtual void Exit()
	{
		Global.testing = false;
		Resources.UnloadUnusedAssets();
		Global.LoadLevel("mainmenu");
	}

	/// <summary>
	/// Converts the saved level's size into a coloured label: under 100 kB, 100 to 249 kB, or 250
	/// kB and over, each with its own colour.
	/// </summary>
	public virtual void FileSize()
	{
		int theKilobytes = Global.GetLevelProperties(this.levelName);
		if (theKilobytes < 100)
		{
			this.levelFileSizeString = "<color=#00ff00ff>" + theKilobytes + "kB" + "</color>";
		}
		else if (theKilobytes >= 100 && theKilobytes < 250)
		{
			this.levelFileSizeString = "<color=#ffff00ff>" + theKilobytes + "kB" + "</color>";
		}
		else if (theKilobytes >= 250)
		{
			this.levelFileSizeString = "<color=#ff0000ff>" + theKilobytes + "kB" + "</color>";
		}
	}

	public virtual void BuildMapListDeleteItem(string mapFile)
	{
		if (GUILayout.Button(mapFile, new GUILayoutOption[0]))
		{
			this.Dialog(2, mapFile);
		}
	}

	public virtual void BuildMapListOpenItem(string mapFile)
	{
		if (GUILayout.Button(mapFile, new GUILayoutOption[0]))
		{
			this.Dialog(1, mapFile);
		}
	}

	/// <summary>
	/// Picking an existing name only fills the text field. The overwrite check happens when Save is
	/// pressed.
	/// </summary>
	public virtual void BuildMapListSaveItem(string mapFile)
	{
		if (GUILayout.Button(mapFile, new GUILayoutOption[0]))
		{
			this.saveFieldName = mapFile;
		}
	}

	/// <summary>
	/// Sends a numbered request to the EditorDialogBox on this object. The calls here use 0
	/// overwrite on save, 1 open, 2 delete, 3 exit, 4 test, 5 new and 6 publish.
	/// </summary>
	public virtual void Dialog(int dialogNum, string stringToPass)
	{
		((EditorDialogBox)this.GetComponent(typeof(EditorDialogBox))).OpenDialogBox(dialogNum, stringToPass);
	}

	public virtual void Main()
	{
	}
}

/*
 * Draws a full-screen loading overlay with an animated sprite-sheet spinner, the global loading
 * status and a random tip, and fades it in before a level change and out once loading is done.
 * Loader and UnLoader start the Loading and UnLoading coroutines. These coroutines set the shared
 * fade value and the rectangles that OnGUI reads every frame. The component enables itself while a
 * coroutine runs and disables itself after fading out, so OnGUI draws only then. Dedicated servers
 * and headless instances skip all drawing.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AutoLoad : MonoBehaviour
{
    public GUISkin skin;
    public Texture2D loadIcon;
    public Texture2D blackTexture;
	private float fade;
	
	private float framesPerSecond;
	private Rect offsetRect;
    private Vector2 offset;
	private int frameWidth;
	private int frameHeight;

	private int frames;
	private int rows;
	private int columns;

	private Rect blackRect;
	private Rect loadingRect;
	private Rect noteRect;
	private string note;
	
	private string[] tips;
	
	public AutoLoad()
	{
		fade = 1.0f;
		frameWidth = 128;
        frameHeight = 128;
		framesPerSecond = 30;
		frames = 16;
		rows = 4;
		columns = 4;
		note = string.Empty;
		tips = new string[] { "The faster you run, the more damage you do.", "Use the SHARE menu to send maps to the host.", "Hold the JUMP button to charge your jumps.", "Share your maps with others using the SHARE menu.", "Play music with the /PLAY command." };
	}
	
	/////////////
	//LOADING
	/////////////
	
	public virtual void Loader()
	{
		StartCoroutine ("Loading");
	}

	public virtual void UnLoader(string levelName)
	{
		StartCoroutine("UnLoading", levelName);
	}
	
	/////////////
	//UI
	/////////////
	
	public virtual void OnGUI()
	{
		GUI.skin = skin;

		//BACKGROUND
	    GUI.depth = -2;
		GUI.color = new Color(0,0,0,fade);
        GUI.DrawTexture(blackRect, blackTexture);
		
		//LOADING SQUARES
		GUI.BeginGroup(loadingRect);
			GUI.color = new Color(1,1,1,fade);
				GUI.DrawTexture(offsetRect, loadIcon);
		GUI.EndGroup();
		
		GUI.Label(loadingRect, Global.loadingStatus, "LoadLabel");
		GUI.Label(noteRect, note, "MediumWhite");
	}

	//////////////
	//SCREEN UI
	//////////////
	
	public virtual IEnumerator Loading()
	{
		if (Global.isDedicatedServer || Global.headless)
		{
			loadIcon = null;
			yield break;
		}
		
		note = RandomTip();
		
		enabled = true;
		fade = 1;
		
		while (Global.loadingIsDone == false)
		{
			//ANIMATION
			
			int index = (int)(Time.time * framesPerSecond) % frames;
			
   			int xIndex = index % rows;
			int yIndex = index / columns;
						
			// The rectangles are rebuilt every frame so the overlay follows screen size changes.
			noteRect = new Rect(Screen.width / 2 - 200, Screen.height / 2 - 200, 400, 400);
			loadingRect = new Rect(Screen.width - frameWidth - 10, Screen.height - frameHeight - 10, frameWidth, frameHeight);
			blackRect = new Rect(-10, -10, Screen.width + 10, Screen.height + 10);

			offset = new Vector2(xIndex * frameWidth, yIndex * frameHeight);
			// The whole sheet is drawn shifted by the negative offset inside the frame-sized group
			// in OnGUI, so the group's clipping shows only the chosen frame.
			offsetRect = new Rect(-offset.x, -offset.y, loadIcon.width, loadIcon.height);
						
		    yield return null;
		}
		
		//FADE OUT
			
		while (fade > 0)
		{
			// Fading at three units per second takes about a third of a second from 1 to 0.
			fade -= Time.deltaTime * 3;
			yield return null;
		}
		
		fade = 0;
		enabled = false;
	}
    
    public virtual IEnumerator UnLoading(string levelName)
	{
	    if (!Global.isDedicatedServer && !Global.headless)
		{
            note = string.Empty;
			Global.loadingStatus = Language.pleaseWait;
            enabled = true;
            fade = 0;
            
            while (fade < 1)
            {
                fade += Time.deltaTime * 3;
                yield return null;
            }
            
            fade = 1;            
        }
		
		// On dedicated or headless instances the fade is skipped and the level loads at once.
		Application.LoadLevel(levelName);
	}
	
	/////////////
	//RANDOM TIP
	/////////////
	
	public virtual string RandomTip()
	{
		string myString = string.Empty;
		// Random.Range with ints excludes the upper bound, so every tip can be picked and the
		// index stays in range.
		myString = "<size=32>" + tips[Random.Range(0,tips.Length)] + "</size>";
				
		return myString;
	}
}

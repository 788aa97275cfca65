/*
 * Switches camera, fog, audio and surface settings when the active camera crosses a fixed water
 * height. Start caches the level camera, its AudioSource and its child cameras, and records the
 * scene's fog as the above-water values. Update then applies the full above-water or underwater
 * set once per crossing, tracked by belowWater. Each switch also calls the sky system's sound
 * script, so its reverb and ambient objects follow the new belowWater value. SwitchCamera rebinds
 * everything to another camera and sets belowWater so the next Update reapplies the right set.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Underwater Effects")]
[System.Serializable] // Serializable!!!
public class UnderwaterEffects : MonoBehaviour
{
	//---------------------------------------------------------------------
	//                      * PUBLIC VARIABLES *
	//---------------------------------------------------------------------
	
	public float waterLevel=0;
	
	/// <summary>
	/// Component type names looked up on every cached camera: underwater they follow
	/// GameStatus.enableEffects, and above water they are turned off.
	/// </summary>
	public string[] underwaterEffects={ "BlurEffect","TwirlEffect" }; // choose what effects to disable underwater
	
	public Renderer underwaterSurface=null; // choose a renderer for above water mesh and underwater mesh
	
	public AudioClip uAudio=null; // please use these sounds only if you haven't set the listeners of the cameras on yourself!
	public Color uColor=new Color(1,1,1,1); // sets at player's ambient light color in-game
	public float uDensity=0.05f;
	
	/// <summary>
	/// The opposite list: turned off underwater, and set from GameStatus.enableEffects above water.
	/// </summary>
	public string[] disableEffects=null; // choose what effects to disable above water
	
	public Renderer waterSurface=null; // choose a renderer for above water mesh and underwater mesh
	
	public AudioClip aAudio=null;
	public GameObject aAudioObject=null; // choose a stereo source object that gets enabled above water
	
	//---------------------------------------------------------------------
	//                  * HIDE PUBLIC VARIABLES *
	//---------------------------------------------------------------------
	
	[HideInInspector]
	public bool belowWater=true;
	
	//---------------------------------------------------------------------
	//                      * PRIVATE VARIABLES *
	//---------------------------------------------------------------------
	
	private Color aColor=new Color(1,1,1,1);
	/// <summary>
	/// These are defaults only until Start copies the scene's fog density, color and mode into
	/// them.
	/// </summary>
	private float aDensity=0.008f;
	
	private FogMode aMode;
	
	private Transform currCamera; // set in start!!
	
	private AudioSource currAudio;
	
	//---------------------------------------------------------------------
	
	private MonoBehaviour uEffect;
	/// <summary>
	/// Scratch references reused inside the effect loops.
	/// </summary>
	private MonoBehaviour dEffect;
	
	private Camera[] cams;
	
	//---------------------------------------------------------------------
	//  Called on first update cycle
	//---------------------------------------------------------------------
	
	public virtual void Start()
	{
		currCamera=LevelStatus.currCamera;
		currAudio=currCamera.GetComponent(typeof(AudioSource)) as AudioSource;
		
		// Passing true includes inactive child cameras, so effects on cameras that are switched
		// off are set too.
		cams=currCamera.GetComponentsInChildren<Camera>(true);
		
		// abovee water settings //
		
		aDensity=RenderSettings.fogDensity;
		aColor=RenderSettings.fogColor;
		aMode=RenderSettings.fogMode;
	}
		
	//---------------------------------------------------------------------
	//  Called every update cycle
	//---------------------------------------------------------------------
		
	public virtual void Update()
	{
		// belowWater starts true, so a camera that begins above water makes the first Update run
		// the above-water switch. The comparisons are strict, so a camera exactly at waterLevel
		// never triggers a switch.
		if(belowWater)
		{
			if(currCamera.position.y>waterLevel)
			{
				belowWater=false;
			
				// sound //

                if (currAudio != null && aAudio != null)
                {
                    // With no above-water clip, the camera source is stopped so the underwater
                    // loop does not carry on.
                    currAudio.clip = aAudio;
                    currAudio.loop = true;
                    currAudio.Play();
                }
                else if (currAudio != null)
                {
                    currAudio.Stop();
                }
				
				if(aAudioObject!=null)
					aAudioObject.SetActive(true);

				// fog //
				
				RenderSettings.fogMode=aMode;
				RenderSettings.fogDensity=aDensity;
				// Above water, the fog color follows the sky's current fog color when a sky system
				// exists; otherwise the color recorded in Start is used.
				RenderSettings.fogColor=LevelStatus.skySystem!=null?LevelStatus.skySystem.currentFogColor:aColor;
			
				// distant effects //
				
				if(LevelStatus.skySystem!=null) LevelStatus.skySystem.soundsScript.SetInHouseEffect();
				
				// camera effects //
				
				foreach(Camera c in cams)
				{
					// underwater //
				
					for(int i=0;i<underwaterEffects.Length;i++)
					{
						// Effects are found by type name; a name with no matching component on a
						// camera is skipped.
						uEffect=c.GetComponent(underwaterEffects[i]) as MonoBehaviour;
						if(uEffect!=null) uEffect.enabled=false;
					}
				
					//-------------------------------------------------------------
				
					// disable //
				
					for(int i=0;i<disableEffects.Length;i++)
					{
						dEffect=c.GetComponent(disableEffects[i]) as MonoBehaviour;
						if(dEffect!=null) dEffect.enabled=GameStatus.enableEffects;
					}
				}
				
				//-------------------------------------------------------------
				
				if(waterSurface!=null && underwaterSurface!=null)
				{
					// The surfaces swap only when both renderers are set.
					waterSurface.enabled=true; 
					underwaterSurface.enabled=false;
				}
			}
		}
		else
		{
			if(currCamera.position.y<waterLevel)
			{	
				belowWater=true;
				
				if(currAudio!=null && uAudio!=null)
				{
				   currAudio.clip=uAudio;
				   currAudio.loop=true;
				   currAudio.Play();
				}
				else if(currAudio!=null)
				{
				   currAudio.Stop();
				}
				
				if(aAudioObject!=null)
					aAudioObject.SetActive(false);
				
				//-------------------------------------------------------------
				
				RenderSettings.fogMode=FogMode.ExponentialSquared;
				RenderSettings.fogDensity=uDensity;
				// Underwater fog color is the sky's ambient light tinted by uColor as a
				// componentwise product. For example, ambient (0.5,0.5,0.5) times uColor
				// (0.2,0.6,1) gives (0.1,0.3,0.5).
				RenderSettings.fogColor=LevelStatus.skySystem!=null?LevelStatus.skySystem.currentAmbientLight*uColor:uColor;
			
				// distant effects //
				
				if(LevelStatus.skySystem!=null) LevelStatus.skySystem.soundsScript.SetInHouseEffect();
				
				// camera effects //
				
				foreach(Camera c in cams)
				{
					// underwater //
				
					for(int i=0;i<underwaterEffects.Length;i++)
					{
						uEffect=c.GetComponent(underwaterEffects[i]) as MonoBehaviour;
						// Underwater effects follow the global effects setting rather than being
						// forced on.
						if(uEffect!=null) uEffect.enabled=GameStatus.enableEffects;
					}
				
					//-------------------------------------------------------------
				
					// disable //
				
					for(int i=0;i<disableEffects.Length;i++)
					{
						dEffect=c.GetComponent(disableEffects[i]) as MonoBehaviour;
						if(dEffect!=null) dEffect.enabled=false;
					}
				}
				
				//-------------------------------------------------------------
				
				if(waterSurface!=null && underwaterSurface!=null)
				{
					waterSurface.enabled=false; 
					underwaterSurface.enabled=true;
				}
			}   
		}
	}
	
	//---------------------------------------------------------------------
	//  Called when settings a new camera
	//---------------------------------------------------------------------
	
	public virtual void SwitchCamera(Transform newCamera)
	{
		// The old camera's loop is stopped before rebinding, since later switches touch only the
		// new camera's source.
		if(currAudio!=null) currAudio.Stop();

		currCamera=newCamera;
		currAudio=newCamera.GetComponent(typeof(AudioSource)) as AudioSource;
		
		cams=newCamera.GetComponentsInChildren<Camera>(true);
		
		// The flag is set opposite to where the camera is: above water gives true and below gives
		// false. The next Update then sees a crossing and reapplies audio, fog and effects for the
		// new camera. For example, waterLevel 0 and camera y 5 give true, and Update runs the
		// above-water branch.
		belowWater=waterLevel<currCamera.position.y;
	}
}

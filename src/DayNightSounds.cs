/*
 * Drives looping ambient audio from the level's sky state: a day bed and a night bed that
 * crossfade around dawn and dusk, a cave loop, and a sea loop whose loudness comes from a
 * grayscale map sampled at the camera position. Awake configures the sources and picks random
 * clips. Start shifts the day window and calls SetupSounds to set the first volumes without a
 * fade. Update then pauses, plays and mixes the sources every frame from LevelStatus flags.
 * SetInHouseEffect is called from outside, including by UnderwaterEffects, to match the camera
 * reverb and the otherSounds object to the surroundings.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Audio/Day Night Sounds")]
[System.Serializable] // Serializable!!!
public class DayNightSounds : MonoBehaviour
{
	//---------------------------------------------------------------------
	//                      * PUBLIC VARIABLES *
	//---------------------------------------------------------------------
	
	public AudioClip[] daySounds;
	public AudioSource daySoundsSource;
	
	public AudioClip[] nightSounds;
	public AudioSource nightSoundsSource;
	
	/// <summary>
	/// Seconds used both as the SmoothDamp smoothing time and, halved, as the delay before the
	/// incoming bed gets its full target; it also sets how far Start moves the day window earlier.
	/// </summary>
	public float mixTime=30;
	
	public GameObject otherSounds;
	public AudioSource cavesSoundSource;
	
	public AudioSource seaSoundSource;
	public Texture2D seaSoundTexture;
	public Rect seaMapRectangle;
	
	[HideInInspector]
	public bool inHouse=false;
	
	[HideInInspector]
	public bool accessedOutside=true;
	
	//---------------------------------------------------------------------
	//                      * PRIVATE VARIABLES *
	//---------------------------------------------------------------------
	
	private bool changed=false;
	
	/// <summary>
	/// Day is when the sky time lies strictly between these two bounds; Start recomputes both from
	/// mixTime.
	/// </summary>
	private float dayStartTime=0.25f;
	private float dayEndTime=0.75f;
	
	private float origSeaVolume=1;
	
	private float origDayVolume=1; // volume will be set to 0 if the sounds are not playing - this is the original volume
	private float origNightVolume=1; 
	private float currDayVolume; // current volume (is either the original volume or 0)
	private float currNightVolume;
	
	private float dVelocity; // velocities used when mixing sounds
	private float nVelocity;
	
	/// <summary>
	/// Each timer holds the Time.time after which the incoming bed's target volume is restored; -1
	/// counts as already passed.
	/// </summary>
	private float mixDayTimer=-1;
	private float mixNightTimer=-1;
	
	private AudioReverbZone inHouseEffect;
	
	/// <summary>
	/// Grayscale sample of the sea map, from 0 to 1; it stays 0 when there is no sea source, so the
	/// day and night beds are then not reduced.
	/// </summary>
	private float seaSoundVolume;
	/// <summary>
	/// The smoothed volumes that actually drive the sources; they chase currDayVolume and
	/// currNightVolume.
	/// </summary>
	private float newDayVolume;
	private float newNightVolume;
	
	//---------------------------------------------------------------------
	//  Called when script starts or is instantiated for the first time
	//---------------------------------------------------------------------
	
	public virtual void Awake()
	{
		// At least one bed source is needed; otherwise the component disables itself, so Update
		// never runs.
		if(daySoundsSource==null && nightSoundsSource==null)
		{
			Debug.Log("No AudioSource was assigned for DayNightSounds script!");
			enabled=false;
			return;
		}
				
		if(cavesSoundSource!=null)
		{
			cavesSoundSource.loop=true;
			cavesSoundSource.playOnAwake=false;
		}
		
		if(seaSoundSource!=null)
		{
			origSeaVolume=seaSoundSource.volume;
			seaSoundSource.loop=true;
			seaSoundSource.playOnAwake=false;
		}
		
		// The random clip is set here so the bed has a clip before its first Play; with an empty
		// clip array the source is left as assigned and origDayVolume keeps its default of 1.
		if(daySounds.Length!=0 && daySoundsSource!=null)
		{
			origDayVolume=daySoundsSource.volume;
			daySoundsSource.loop=true;
			daySoundsSource.playOnAwake=false;
			
			daySoundsSource.clip=daySounds[Random.Range(0,daySounds.Length)];
		}
	
		if(nightSounds.Length!=0 && nightSoundsSource!=null)
		{
			origNightVolume=nightSoundsSource.volume;
			nightSoundsSource.loop=true;
			nightSoundsSource.playOnAwake=false;
			
			nightSoundsSource.clip=nightSounds[Random.Range(0,nightSounds.Length)];
		}
	}
	
	//---------------------------------------------------------------------
	//  Called on the first update cycle
	//---------------------------------------------------------------------
	
	public virtual void Start()
	{
		float daynightLength=86400/LevelStatus.skySystem.dayInterval;
		
		// Both bounds move earlier by the same offset, mixTime/3600*0.5 scaled by
		// daynightLength/24. For example, mixTime 30 with daynightLength 24 gives about 0.0042, so
		// day runs from about 0.2458 to 0.7458.
		dayStartTime=0.25f-(mixTime/3600*0.5f*daynightLength/24);
		dayEndTime=0.75f-(mixTime/3600*0.5f*daynightLength/24);
		
		SetupSounds();
	}
	
	//---------------------------------------------------------------------
	//  Called every graphics update
	//---------------------------------------------------------------------
	
	public virtual void Update()
	{
		// While paused, every source is paused and mixing stops; the Play calls below resume the
		// sources once time runs again.
		if(Time.timeScale==0)
		{
			if(cavesSoundSource!=null)
				cavesSoundSource.Pause();
				
			if(seaSoundSource!=null)
				seaSoundSource.Pause();
			
			if(daySoundsSource!=null)
				daySoundsSource.Pause();
			
			if(nightSoundsSource!=null)
				nightSoundsSource.Pause();
			
			return;
		}
		
		// CAVES //
		
		if(cavesSoundSource!=null)
		{
			// The pause test and the play test are opposite, so at most one acts per frame. The
			// loop plays only in caves while above water.
			if(cavesSoundSource.isPlaying)
			{
				if(!LevelStatus.skySystem.caves || LevelStatus.underwaterScript.belowWater)
				  cavesSoundSource.Pause();
			}
			
			if(!cavesSoundSource.isPlaying)
			{
				if(LevelStatus.skySystem.caves && !LevelStatus.underwaterScript.belowWater)
				  cavesSoundSource.Play();
			}
		}	
		
		// SEA //
		
		if(seaSoundSource!=null)
		{
			// The camera's x and z are mapped to 0-1 across seaMapRectangle (PointToNormalized
			// clamps them), and the texture is read mirrored on both axes. The sample's grayscale
			// then scales the volume read in Awake.
			Vector2 normalizedPoint=Rect.PointToNormalized(seaMapRectangle,new Vector2(LevelStatus.currCamera.position.x,LevelStatus.currCamera.position.z));
			
			seaSoundVolume=seaSoundTexture.GetPixelBilinear(1-normalizedPoint.x,1-normalizedPoint.y).grayscale;
			
			seaSoundSource.volume=origSeaVolume*seaSoundVolume;
			
			// Sea is silent in caves, indoors and underwater; its volume is still updated above,
			// so it is right when play resumes.
			if(LevelStatus.skySystem.caves || inHouse || LevelStatus.underwaterScript.belowWater)
			  seaSoundSource.Pause();
			else if(!seaSoundSource.isPlaying)
			  seaSoundSource.Play();
		}
		
		// SUN AND MOON SOUNDS //
		
		if(daySoundsSource!=null)
		{
			// SmoothDamp eases the applied volume toward the current target over about mixTime
			// seconds. Multiplying by 1 minus the sea volume fades the bed where the map is
			// bright: a sample of 0.75 leaves a quarter of the bed volume.
			newDayVolume=Mathf.SmoothDamp(newDayVolume,currDayVolume,ref dVelocity,mixTime);
			daySoundsSource.volume=newDayVolume*(1-seaSoundVolume);
			
			if(LevelStatus.skySystem.caves || inHouse || LevelStatus.underwaterScript.belowWater)
			  daySoundsSource.Pause();
			else if(!daySoundsSource.isPlaying)
			  daySoundsSource.Play();
		}
		
		if(nightSoundsSource!=null)
		{
			newNightVolume=Mathf.SmoothDamp(newNightVolume,currNightVolume,ref nVelocity,mixTime);
			nightSoundsSource.volume=newNightVolume*(1-seaSoundVolume);
			
			if(LevelStatus.skySystem.caves || inHouse || LevelStatus.underwaterScript.belowWater)
			  nightSoundsSource.Pause();
			else if(!nightSoundsSource.isPlaying)
			  nightSoundsSource.Play();
		}
			
		// The outgoing bed's target drops to 0 at once, while the incoming bed's target is
		// restored only after its timer passes. By day, mixNightTimer is pushed to now plus
		// mixTime/2 every frame, so after dusk the night bed waits about 15 s when mixTime is 30.
		// At night, mixDayTimer is pushed the same way once the night target is in place.
		if(LevelStatus.skySystem.time>dayStartTime && LevelStatus.skySystem.time<dayEndTime) // day?
		{
			currNightVolume=0;
			
			if(Time.time>mixDayTimer)
			{
				currDayVolume=origDayVolume;
				
				// changed is true after a night. On the first restored day frame a new random day
				// clip is chosen, and changed is then cleared so the clip is not picked again
				// every frame.
				if(changed && daySoundsSource!=null && daySounds.Length!=0) daySoundsSource.clip=daySounds[Random.Range(0,daySounds.Length)];
			
				changed=false;
			}

			mixNightTimer=Time.time+(mixTime*0.5f);
		}
		else // night
		{
			currDayVolume=0;
			
			if(Time.time>mixNightTimer)
			{
				currNightVolume=origNightVolume;
				
				// This mirrors the day case: one new night clip is picked per dusk, then changed
				// blocks further picks until the next day.
				if(!changed && nightSoundsSource!=null && nightSounds.Length!=0) nightSoundsSource.clip=nightSounds[Random.Range(0,nightSounds.Length)];
			
				changed=true;
				
				mixDayTimer=Time.time+(mixTime*0.5f);
			}
		}
	}
	
	//---------------------------------------------------------------------
	//  Setup Sounds
	//---------------------------------------------------------------------
	
	public virtual void SetupSounds()
	{
		// The applied volumes jump straight to their final values, so the level starts without a
		// fade. The matching timer is set to now, so the target is restored on the first frame
		// after this one.
		if(LevelStatus.skySystem.time>dayStartTime && LevelStatus.skySystem.time<dayEndTime) // day?
		{
			newDayVolume=origDayVolume;
			newNightVolume=0;
			mixDayTimer=Time.time;
		}
		else // night
		{
			newDayVolume=0;
			newNightVolume=origNightVolume;
			mixNightTimer=Time.time;
		}
	}
	
	//---------------------------------------------------------------------
	//  Sets the reverb and other sounds for the current surroundings
	//---------------------------------------------------------------------
	
	public virtual void SetInHouseEffect()
	{
		// With no player, the zone found on an earlier call is reused.
		if(LevelStatus.player!=null) inHouseEffect=LevelStatus.player.camTransform.GetComponent("AudioReverbZone") as AudioReverbZone;
		
		if(inHouseEffect!=null)
		{
			inHouseEffect.enabled=false;
			
			// Underwater wins over caves, and caves win over indoors; Off is used only when none
			// of these applies.
			inHouseEffect.reverbPreset=!LevelStatus.underwaterScript.belowWater? 
			                           (LevelStatus.skySystem.caves? AudioReverbPreset.StoneCorridor:(inHouse? AudioReverbPreset.Room:AudioReverbPreset.Off))
			                           :AudioReverbPreset.Underwater;

			inHouseEffect.enabled=true;
		}
		
		//-------------------------------------------------------------
		
		if(otherSounds!=null)
		  otherSounds.SetActive(!LevelStatus.skySystem.caves && !inHouse && !LevelStatus.underwaterScript.belowWater);
	}
}

/*
 * Crossfades two looping sources, fight music and background music, following LevelStatus.fight,
 * by moving each source's volume toward a target with SmoothDamp. Start keeps each source's
 * inspector volume as its full level and silences it. Update then sets one target to that level
 * times GameStatus.musicVolume and the other to zero. The changed flag and the two mix timers
 * delay each switch by mixInterval seconds in the new state and choose a new clip when the state
 * flips. Other scripts hold all music through the pause field, and ResetMusic rerolls both clips.
 */
using UnityEngine;

[AddComponentMenu ("Shooter Engine/Audio/Background Music")]

[System.Serializable]
public class BackgroundMusic : MonoBehaviour
{
	public AudioClip[] fightMusic;
	public AudioClip[] alternateFightMusic;
	public AudioSource fightMusicSource;
	public AudioClip[] backMusic;
	public AudioClip[] alternateBackMusic;
	public AudioSource backMusicSource;
	public float mixTime=2;
	public float mixInterval=1;
	[HideInInspector]
	public bool pause=false;
	
	private bool changed=false;
	private float origFightVolume=1;
	private float origBackVolume=1;
	private float currFightVolume=0;
	private float currBackVolume=0;
	private float fVelocity=0;
	private float bVelocity=0;
	private float mixFightTimer=-1;
	private float mixBackTimer=-1;
	
	public void Start ()
	{
		if(fightMusicSource == null && backMusicSource == null)
		{
			Debug.Log("No AudioSource was assigned for BackgroundMusic script!");
			enabled=false;
			return;
		}
	//setting initial fight music params
		if(fightMusicSource != null)
		{
			origFightVolume=fightMusicSource.volume;
			fightMusicSource.volume=0f;
			fightMusicSource.loop=true;
			if(fightMusic.Length != 0) fightMusicSource.clip=fightMusic[Random.Range(0,fightMusic.Length)];
			fightMusicSource.playOnAwake=false;
		}
		//setting initial back music params
		if(backMusicSource != null)
		{
			origBackVolume=backMusicSource.volume;
			backMusicSource.volume=0f;
			backMusicSource.loop=true;
			if(backMusic.Length != 0) backMusicSource.clip=backMusic[Random.Range(0,backMusic.Length)];
			backMusicSource.playOnAwake=false;
		}
	}
	
	public void Update ()
	{
		// Pausing sets the volume to zero first, so on resume the music fades back in through
		// SmoothDamp rather than jumping to its old level. Any one of these conditions holds the
		// music, including a time scale of 0.5 or less.
		if(pause || Time.timeScale <= 0.5f || LevelStatus.introIsPlaying || GameStatus.musicVolume==0)
		{
			if(fightMusicSource != null && fightMusicSource.isPlaying)
			{
				fightMusicSource.volume=0;
				fightMusicSource.Pause();
			}
			if(backMusicSource != null && backMusicSource.isPlaying)
			{
				backMusicSource.volume=0;
				backMusicSource.Pause();
			}
			return;
		}
	//transiting fight music
		if(fightMusicSource != null)
		{
			// mixTime is SmoothDamp's smooth time, so a larger value gives a slower crossfade.
			// fVelocity and bVelocity carry the damping state from one frame to the next.
			fightMusicSource.volume=Mathf.SmoothDamp(fightMusicSource.volume,currFightVolume,ref fVelocity,mixTime);
		}
	//transiting back music
		if(backMusicSource != null)
		{
			backMusicSource.volume=Mathf.SmoothDamp(backMusicSource.volume,currBackVolume,ref bVelocity,mixTime);
		}
	//if fight is active
		if(LevelStatus.fight)
		{
			currBackVolume=0;
			if(Time.time > mixFightTimer)
			{
				currFightVolume=origFightVolume*GameStatus.musicVolume;
				if(fightMusic.Length>0 && fightMusicSource != null)
				{
					if(changed)
					{
						// The alternate list is used only when it is not empty and the current
						// player is its state machine's alternatePlayer.
						fightMusicSource.clip=alternateFightMusic.Length>0 && LevelStatus.player!=null && LevelStatus.player==LevelStatus.player.levelStateMachine.alternatePlayer ? alternateFightMusic[Random.Range(0,alternateFightMusic.Length)] : fightMusic[Random.Range(0,fightMusic.Length)];
					}
					if(!fightMusicSource.isPlaying) fightMusicSource.Play();
				}
				changed=false;
			}
			// This timer is reset on every fight frame, so background music comes back only after
			// mixInterval seconds with no fight. For example, with mixInterval 1, a fight that
			// ends at 10.0s lets it start after 11.0s.
			mixBackTimer=Time.time + mixInterval;
		}
		else
		{
			currFightVolume=0;
			if(Time.time > mixBackTimer)
			{
				currBackVolume=origBackVolume*GameStatus.musicVolume;
				if(backMusic.Length>0 && backMusicSource != null)
				{
					if(!changed)
					{
						backMusicSource.clip=alternateBackMusic.Length>0 && LevelStatus.player!=null && LevelStatus.player==LevelStatus.player.levelStateMachine.alternatePlayer ? alternateBackMusic[Random.Range(0,alternateBackMusic.Length)] : backMusic[Random.Range(0,backMusic.Length)];
					}
					if(!backMusicSource.isPlaying) backMusicSource.Play();
				}
				changed=true;
				mixFightTimer=Time.time + mixInterval;
			}
		}
	}
	
	public void ResetMusic()
	{
		//fight
		if(fightMusic.Length>0 && fightMusicSource != null)
		{
			fightMusicSource.clip=alternateFightMusic.Length>0 && LevelStatus.player!=null && LevelStatus.player==LevelStatus.player.levelStateMachine.alternatePlayer ? alternateFightMusic[Random.Range(0,alternateFightMusic.Length)] : fightMusic[Random.Range(0,fightMusic.Length)];
		}
		//back
		if(backMusic.Length>0 && backMusicSource != null)
		{
			backMusicSource.clip=alternateBackMusic.Length>0 && LevelStatus.player!=null && LevelStatus.player==LevelStatus.player.levelStateMachine.alternatePlayer ? alternateBackMusic[Random.Range(0,alternateBackMusic.Length)] : backMusic[Random.Range(0,backMusic.Length)];
		}
	}
}

/*
 * Plays background music through a scene object tagged "Music" and one static clip shared by all
 * calls. PlayTrack loads a clip by name from Resources, unloads the previous one, and schedules
 * the new clip on that object's audio source. The other methods find the object again on each call
 * to stop, set volume, mute or briefly mute it. Duck is a coroutine, so it only runs when passed
 * to StartCoroutine.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class Music : MonoBehaviour
{
	public int levelTrack = 0;
	/// <summary>
	/// Index 0 stands for silence; the other names are file names under Resources/Audio/Music.
	/// </summary>
	[NonSerialized] public static string[] tracks = {"0_none",
		                                 "1_the_rise_of_the_king",
		                                 "2_im_not_from_mars",
		                                 "3_action_drums",
		                                 "4_air_fleeing",
		                                 "5_merciless",
		                                 "6_the_heroes_return",
		                                 "7_victoriae",
		                                 "8_when_the_sky_goes_dark"
	                                 };
	[NonSerialized] public static AudioClip music;
	
	public static void PlayTrack(int track)
	{
		// Servers and headless runs load no clip and only drop the reference.
		if(Global.isDedicatedServer || Global.headless)
		{
			music = null;
		}
		else if(Application.loadedLevelName == "gamelevel" || Application.loadedLevelName == "mainmenu")
		{
			// With 9 names, track 10 becomes 1, track 9 becomes 0 and plays nothing, and a
			// negative number stays negative and is skipped.
			track %= tracks.Length;	// prevent accessing nonexistent tracks
			if(track > 0)
			{ // there's music to play!
				GameObject musicPlayer = GameObject.FindWithTag("Music");
				if(musicPlayer)
					musicPlayer.audio.Stop();
				
				if (music)
				{
					// Unloading the old clip before loading the next keeps only one music clip in
					// memory.
					Resources.UnloadAsset(music);
				}
				music = (AudioClip)Resources.Load("Audio/Music/" + tracks[track],
				                                  typeof(AudioClip));
				
				if(musicPlayer) {
					musicPlayer.audio.volume = SettingsInfo.musicVolume;
					musicPlayer.audio.clip = music;
					// Playback starts two seconds from now on the audio clock.
					musicPlayer.audio.PlayScheduled(AudioSettings.dspTime + 2);
				} else {
					Debug.Log("No music player found in scene.");
				}
			}
		}
	}
	
	public static void StopTrack()
	{
		GameObject musicPlayer = GameObject.FindWithTag("Music");
		if(musicPlayer) {
			musicPlayer.audio.Stop();
		}
		
		if (music)
		{
			Resources.UnloadAsset(music);
		}
	}
	
	public static void SetVolume(float newVolume)
	{
		GameObject musicPlayer = GameObject.FindWithTag("Music");
		if(musicPlayer) {
			musicPlayer.audio.volume = newVolume;
		}
	}
	
	public static void Mute(bool muted)
	{
		GameObject musicPlayer = GameObject.FindWithTag("Music");
		if(musicPlayer) {
			musicPlayer.audio.mute = muted;
		}
	}
	
	public static IEnumerator Duck(float duration)
	{
		GameObject musicPlayer = GameObject.FindWithTag("Music");
		
		if(musicPlayer)
		{
			musicPlayer.audio.mute = true;
			yield return new WaitForSeconds(duration);
			
			// The object is looked up again because it may be gone after the wait.
			musicPlayer = GameObject.FindWithTag("Music");
			
			if(musicPlayer)
				musicPlayer.audio.mute = false;
		}
	}
}

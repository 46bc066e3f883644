/*
 * Keeps no more than one of the three music sources playing: PlayMusic stops the other two tracks
 * and starts the requested one only when it is not already playing, so repeated calls do not
 * restart it from the beginning.
 */
using UnityEngine;

public class MusicManager : Singleton<MusicManager>
{
	public enum Track
	{
		Menu,
		Ingame,
		Endgame
	}

	public AudioSource menuMusic;
	public AudioSource ingameMusic;
	public AudioSource endgameMusic;

	public void PlayMusic(Track track)
	{
		switch (track)
		{
        case Track.Menu:
			if(!menuMusic.isPlaying) menuMusic.Play();
			ingameMusic.Stop();
			endgameMusic.Stop();
            break;
        case Track.Ingame:
			menuMusic.Stop();
			if(!ingameMusic.isPlaying) ingameMusic.Play();
			endgameMusic.Stop();
            break;
        case Track.Endgame:
			menuMusic.Stop();
			ingameMusic.Stop();
			if(!endgameMusic.isPlaying) endgameMusic.Play();
            break;
		}
	}
}

/*
 * Plays track 0 outside the scene named "Level" and a random other track inside it, re-picking
 * when the clip ends or the scene changes between the two cases, and applies the music volume from
 * settings every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Music : MonoBehaviour{
  public AudioClip[] tracks;
  public int track;
  public AudioSource sound;
  public Settings settings;

  void Setup(){
    PickTrack();
  }

  void Update(){
    if(!sound.isPlaying){
      PickTrack();
    }else{
      if(SceneManager.GetActiveScene().name != "Level" && track != 0){
        PickTrack();
      }else if(SceneManager.GetActiveScene().name == "Level" && track == 0){
        PickTrack();
      }
    }
    sound.volume = settings.musicVolume/100f;
  }

  public void PickTrack(){
    if(SceneManager.GetActiveScene().name != "Level"){
      track = 0;
    }else{
      int previousTrack = track;
      Random.InitState(System.DateTime.Now.Millisecond);
      // The int form of Random.Range excludes tracks.Length, so track 0 is never drawn here; the
      // loop redraws until the result differs from the previous track.
      while(previousTrack == track){
        track = Random.Range(1, tracks.Length);
      }
    }
    sound.clip = tracks[track];
    sound.Play();
  }
}

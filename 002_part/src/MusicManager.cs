/*
 * Keeps one music source alive across scene loads; MusicOn reads and writes its mute flag
 * inverted, and releasing M toggles it.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {

	public AudioSource musicSource;
	
	public static MusicManager musicManager;
	
	void Awake () {
		musicManager = this;
		DontDestroyOnLoad(gameObject);
	}
	
	void OnEnable () {
		musicManager = this;
	}
	
	public static bool MusicOn {
		get {
			return !musicManager.musicSource.mute;
		}
		
		set {
			musicManager.musicSource.mute = !value;
		}
	}
	
	void Update () {
		if(Input.GetKeyUp(KeyCode.M)) {
			musicSource.mute = !musicSource.mute;
		}
	}
}

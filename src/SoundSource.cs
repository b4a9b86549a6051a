/*
 * Holds the game's audio clips set in the inspector. Awake publishes this component through
 * Vars.soundSource and keeps it across scene loads, and getSnd maps a field name to its clip.
 */
using UnityEngine;

public class SoundSource : MonoBehaviour {

	public AudioClip snd_bgm;
	public AudioClip snd_btn;
	public AudioClip snd_gameSet;
	public AudioClip snd_shotSet;
	public AudioClip snd_shopResult;
	public AudioClip snd_bounce;
	public AudioClip snd_lazer;
	public AudioClip snd_call;
	public AudioClip snd_hole;
	public AudioClip snd_win;
	public AudioClip snd_continue;
	public AudioClip snd_gameOver;

	void Awake() {
		Vars.soundSource = this.GetComponent<SoundSource>();
		DontDestroyOnLoad (this.gameObject);
	}

	/// <summary>
	/// An unknown name falls back to snd_btn. Every comparison runs and none returns early, so the
	/// matching name decides the result.
	/// </summary>
	public AudioClip getSnd(string name) {
		AudioClip clip = snd_btn;
		if (name == "snd_bgm") clip = snd_bgm;
		if (name == "snd_btn") clip = snd_btn;
		if (name == "snd_gameSet") clip = snd_gameSet;
		if (name == "snd_shotSet") clip = snd_shotSet;
		if (name == "snd_shopResult") clip = snd_shopResult;
		if (name == "snd_bounce") clip = snd_bounce;
		if (name == "snd_lazer") clip = snd_lazer;
		if (name == "snd_call") clip = snd_call;
		if (name == "snd_hole") clip = snd_hole;
		if (name == "snd_win") clip = snd_win;
		if (name == "snd_continue") clip = snd_continue;
		if (name == "snd_gameOver") clip = snd_gameOver;
		return clip;
	}
}

/*
 * While enabled, any UI click plays the click sound, clears the fade-in flag and loads the
 * GamePlay scene.
 */
using UnityEngine;

public class HowToPlayEventHandler : MonoBehaviour {
	public AudioSource ClickAudio;
	void OnEnable()
	{
		UICamera.onClick += OnClickDelegate;
	}

	void OnDisable()
	{
		UICamera.onClick -= OnClickDelegate;
	}

	void OnClickDelegate(GameObject obj)
	{
		ClickAudio.Play();
		SingletonPlayerPref.Instance.ShouldFadeIn = false;
		Application.LoadLevel("GamePlay");
	}
}

/*
 * Applies the saved sound and music switches to audio mixers on Awake and after each toggle.
 * Joystick and sensitivity changes are only saved.
 */
using UnityEngine;
using UnityEngine.Audio;

public class OptionsManager : MonoBehaviour
{
	public AudioMixerGroup musicMixer;
	public AudioMixerGroup soundMixer;

	protected void Awake()
	{
		this.ApplyOptions();
	}

	private void ApplyOptions()
	{
		bool soundOn = Prefs.GetBool(Options.SoundOn, true);
		bool musicOn = Prefs.GetBool(Options.MusicOn, true);

		// Mixer volumes are in decibels: 0 leaves the level unchanged and -80 is effectively
		// silent. Preferences that were never set count as on.
		this.musicMixer.audioMixer.SetFloat("MusicVolume", musicOn ? 0 : -80);
		this.soundMixer.audioMixer.SetFloat("SoundVolume", soundOn ? 0 : -80);
	}

	public void OnSoundToggleChanged(bool value)
	{
		Options.ToggleSound(value);
		this.ApplyOptions();
	}

	public void OnMusicToggleChanged(bool value)
	{
		Options.ToggleMusic(value);
		this.ApplyOptions();
	}

	public void OnJoystickToggleChanged(bool value)
	{
		Options.ToggleJoystick(value);
	}

	public void OnSensitivityChanged(float value)
	{
		Options.SetSensitivity(value);
	}
}

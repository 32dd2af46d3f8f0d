/// <summary>
/// Names the preference keys for sound, music, joystick and sensitivity, and stores each setting
/// under its key through Prefs.
/// </summary>
public class Options
{
	public const string SoundOn = "Sound";
	public const string MusicOn = "Music";
	public const string JoystickOn = "Joystick";
	public const string Sensitivity = "Sensitivity";

	public static void ToggleSound(bool isOn)
	{
		Prefs.SetBool(SoundOn, isOn, false);
	}
	
	public static void ToggleMusic(bool isOn)
	{
		Prefs.SetBool(MusicOn, isOn, false);
	}

	public static void ToggleJoystick(bool isOn)
	{
		Prefs.SetBool(JoystickOn, isOn, false);
	}

	public static void SetSensitivity(float value)
	{
		Prefs.SetFloat(Sensitivity, value, false);
	}
}

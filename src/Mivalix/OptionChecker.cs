/*
 * On Awake, shows the saved option in a Toggle or Slider.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Mivalix
{
	public class OptionChecker : MonoBehaviour
	{
		public OptionType optionType;
		public string option;

		private void Awake()
		{
			// Options with no saved value default to on or 1; other types change nothing.
			switch (this.optionType)
			{
				case OptionType.Toggle:
					this.GetComponent<Toggle>().isOn = Prefs.GetBool(this.option, true);
					break;
				case OptionType.Slider:
					this.GetComponent<Slider>().value = Prefs.GetFloat(this.option, 1f);
					break;
			}
		}
	}
}

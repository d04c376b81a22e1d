// Stand-in for the engine's UI module (UnityEngine.UI) and the Switch add-on: the called members,
// holding their values.
using System;

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color color = new Color(0, 0, 0);
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1);
	}

	public class Button : Behaviour
	{
		public Image image => GetComponent<Image>();
	}

	public class Slider : Behaviour
	{
		public float minValue, maxValue = 1;
		float v;
		public float value
		{
			get => v;
			set => v = Math.Clamp(value, minValue, maxValue);
		}
	}

	public class InputField : Behaviour
	{
		public string text = "";
	}

	public class Dropdown : Behaviour
	{
		public int value;
	}

	// the Switch add-on: a toggle whose change calls its callback
	public class Switch : Behaviour
	{
		public Action onValueChanged;
		bool on;
		public bool isOn
		{
			get => on;
			set
			{
				if (on == value)
					return;
				on = value;
				onValueChanged?.Invoke();
			}
		}
	}
}

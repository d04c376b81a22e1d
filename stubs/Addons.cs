// Stand-ins for the engine add-ons that the scripts use: an on-screen joystick, a radial slider
// and a GUI animation system. Only the called members.
using System;
using UnityEngine;

public class Joystick : MonoBehaviour
{
	public float Horizontal, Vertical;
}

public class GUIAnimSystem
{
	public static GUIAnimSystem Instance = new GUIAnimSystem();
	public bool m_AutoAnimation = true;
}

namespace KreliStudio
{
	// a radial slider whose change calls its callback
	public class UIRadialSlider : MonoBehaviour
	{
		public Action onValueChanged;
		float v;
		public float Value
		{
			get => v;
			set
			{
				if (v == value)
					return;
				v = value;
				onValueChanged?.Invoke();
			}
		}
	}
}

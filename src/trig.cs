using UnityEngine;

/// <summary>
/// A gate's trigger volume: triggered while the drone is inside it.
/// </summary>
public class trig : MonoBehaviour
{
	public bool triggered;

	void OnTriggerEnter(Collider other)
	{
		triggered = true;
	}

	void OnTriggerExit(Collider other)
	{
		triggered = false;
	}
}

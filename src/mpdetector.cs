using UnityEngine;

/// <summary>
/// On the drone: reports the mission pad below it. mpdetected is the pad's number (missionpad1 ..
/// missionpad8) while the drone is over it, 0 otherwise; gother is that pad.
/// </summary>
public class mpdetector : MonoBehaviour
{
	public int mpdetected;
	public GameObject gother;

	void OnTriggerEnter(Collider other)
	{
		string n = other.gameObject.name;
		if (n.Length > 10 && n.Substring(0, 10) == "missionpad" && int.TryParse(n.Substring(10), out int mp))
		{
			mpdetected = mp;
			gother = other.gameObject;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject == gother)
		{
			mpdetected = 0;
			gother = null;
		}
	}
}

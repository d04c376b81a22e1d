using UnityEngine;

/// <summary>
/// Wheel speeds read by cylinder.
/// </summary>
public class values : MonoBehaviour
{
	public float lspeed;
	public float rspeed;
}

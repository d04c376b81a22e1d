/// <summary>
/// A PID loop: proportional, integral over timeFrame and derivative over timeFrame of the error.
/// </summary>
[System.Serializable]
public class PID
{
	public float kp, ki, kd;
	float integral;
	float lasterror;

	public float Update(float setpoint, float actual, float timeFrame)
	{
		float error = setpoint - actual;
		integral += error * timeFrame;
		float derivative = (error - lasterror) / timeFrame;
		lasterror = error;
		return kp * error + ki * integral + kd * derivative;
	}
}

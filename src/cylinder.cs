using UnityEngine;

public class cylinder : MonoBehaviour
{
    public int isright=0;
    public values vals;
    
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Raised so the default angular velocity cap does not limit the motor's target speed.
        GetComponent<Rigidbody>().maxAngularVelocity = 50f;

        HingeJoint hinge = GetComponent<HingeJoint>();
        JointMotor motor = hinge.motor;
        
	    // 0 selects the left speed; any other value selects the right.
	    if (isright==0)
	        motor.targetVelocity = vals.lspeed;
        else
	        motor.targetVelocity = vals.rspeed;
	// With freeSpin the motor only drives and never brakes.
	motor.freeSpin = true;
        motor.force = 100;
        hinge.motor = motor;
        hinge.useMotor = true;
    }
    void Update()
    {
    }
}

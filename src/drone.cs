using UnityEngine.UI;
using UnityEngine;

public class drone : MonoBehaviour
{
    public float force;
    public float torque;
    public Vector3 forcePosition;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Using forces for movement
        Vector3 forcePos = transform.TransformPoint(forcePosition);
        Rigidbody r = GetComponent<Rigidbody>();
        // Objects without a Rigidbody are skipped.
        if (r)
        {
           // Acceleration mode ignores mass. Lift acts along local up at the offset point.
           r.AddForceAtPosition(transform.up * force * 2, forcePos, ForceMode.Acceleration);
           // Torque about local Y gives yaw.
           r.AddRelativeTorque(new Vector3(0, torque, 0));

	    } 
    }

    void Update()
    {

    } 
	

}

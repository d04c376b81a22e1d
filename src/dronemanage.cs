/*
 * Simulates a four-propeller drone flight controller. Each physics step updates the telemetry
 * text, feeds the joysticks into the targets in manual mode, and measures altitude, local position
 * and heading. PID loops then set the power of each propeller, push the body sideways and tilt the
 * visual model. Power goes to the drone motor components, which apply lift and yaw torque. Buttons
 * and input fields shift the goal through takeoff, land, MoveForwardBack, MoveLeftRight and
 * navigatetomp. gflyx/gflyz hold that goal in world axes. A crash collision sets fall, and while
 * fall stays nonzero all power is zero.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class dronemanage : MonoBehaviour
{
    public GameObject[] Propellers; // helices
    public GameObject[] PropellerEffects; // mini helice remote
    /// <summary>
    /// Power per propeller that balances the drone. Audio pitch is the average power divided by
    /// this value.
    /// </summary>
    float equilibreforce = 120.17f;
    /// <summary>
    /// Signed power per propeller, indexed in step with Propellers, PropellerEffects and motors.
    /// FixedUpdate reads four entries from each.
    /// </summary>
    public float[] power;

    public drone[] motors;
    public AudioSource audios;
    /// <summary>
    /// 1 once the audio source has been started, so Play is called only once per spin-up.
    /// </summary>
    int playing;

    public GameObject subdrone;


    public float flylevel = 1.0f;
    public PID pid;
    public PID pidrotation;
    public PID pidx;
    public PID PidZ;
    public float altitude = 0.0f;

    public float orientation = 0.0f; // en deg
    public float flyorientation = 0.0f; // en deg

    public float flyx = 0.0f;
    public float gflyx = 0.0f;
    public float flyz = 0.0f;
    public float gflyz = 0.0f;

    public float PosZ = 0;
    public float lastz = 0.0f;
    public float speedz = 0.0f;
    public float PosX = 0;
    public float lastx = 0.0f;
    public float speedx = 0.0f;
    public float cmdx;
    public float cmdz;

    public float AccelX;
    public float AccelZ;
    /// <summary>
    /// 1 while flight is requested and 0 for landing, written by takeoff, land and switchtakeoff.
    /// </summary>
    int fly_takeoff;
    public Slider turnslider;
    public Slider levelslider;
    public InputField ForwardBackInput;
    public InputField LeftRightInput;
    public float lasta;
    public float lastb;
    public int xmove;
    public int zmove;

    /// <summary>
    /// Set to 1 by a crash collision. While it is nonzero, FixedUpdate zeroes all power and skips
    /// the control code.
    /// </summary>
    public int fall;

    public Text high;
    public Text rot;
    public Text LeftRightText;
    public Text ForwardBackText;

    public Joystick updown;
    public Joystick rotate;
    public Joystick move;
    

    public UnityEngine.UI.Switch progmode;
    public Image itakeoff;
	public Image itakeoffvisu;
    public Dropdown ModeDropdown;
    public Text progmp;
    public Image tovisu;
    public Image TakeoffImage;
    public Sprite ton;
    public Sprite toff;
    public Sprite tonvisu;
    public Sprite toffvisu;

    public mpdetector PadDetector;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Any contact other than the object named floor or a mission pad counts as a crash. It levels
    /// the visual model and frees all rigidbody constraints so physics can tumble the drone.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        int mp = 0;
        // The length test keeps Substring in range. A name of exactly ten characters does not
        // count as a pad.
        if ((collision.collider.gameObject.name.Length > 10) && (collision.collider.gameObject.name.Substring(0, 10) == "missionpad"))
            mp = 1;
        if ((collision.collider.gameObject.name != "floor") && (mp == 0))
        {
            fall = 1;
            subdrone.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
            gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        }
    }


    void FixedUpdate()
    {
        
        high.text=altitude.ToString("0.00")+"m, "+gameObject.GetComponent<Rigidbody>().velocity.y.ToString("0.00")+"m/s";
        // Wraps the heading into -180..180 for display only, so 270 shows as -90deg.
        float orient = orientation;
        while (orient>180)
            orient-=360;
        while (orient<-180)
            orient+=360;
        rot.text=orient.ToString("0")+"deg";
        // X is shown negated, so the displayed left-right sign is the opposite of world x.
        LeftRightText.text=(-gameObject.transform.position.x).ToString("0.00")+"m, "+(-gameObject.GetComponent<Rigidbody>().velocity.x).ToString("0.00")+"m/s";
        ForwardBackText.text=gameObject.transform.position.z.ToString("0.00")+"m, "+gameObject.GetComponent<Rigidbody>().velocity.z.ToString("0.00")+"m/s";

   
	if (!progmode.isOn)
        {
            ModeDropdown.gameObject.SetActive(true);
            progmp.gameObject.SetActive(false);
            itakeoff.enabled=true;
            itakeoffvisu.enabled=false;
            updown.transform.GetChild(0).gameObject.SetActive(true);
            move.transform.GetChild(0).gameObject.SetActive(true);
            rotate.transform.GetChild(0).gameObject.SetActive(true);
	        // Joystick deflection nudges the targets each step. Full up adds 0.1 to the altitude
	        // slider, full sideways turns the heading slider by 10 degrees, and the move stick
	        // adds a tenth of its axes to the goal.
	        levelslider.value+=updown.Vertical/10;
            turnslider.value+=rotate.Horizontal*10;
            MoveForwardBack(move.Vertical/10);
            MoveLeftRight(move.Horizontal/10);
        } else
        {
            ModeDropdown.gameObject.SetActive(false);
            progmp.gameObject.SetActive(true);
            itakeoffvisu.enabled=true;
            itakeoff.enabled=false;
            updown.transform.GetChild(0).gameObject.SetActive(false);
            move.transform.GetChild(0).gameObject.SetActive(false);
            rotate.transform.GetChild(0).gameObject.SetActive(false);
        }
        flyorientation = turnslider.value;
        // Spins each propeller mesh by its power in degrees per step and shows its effect only
        // above 10. Motor force is power/100. Torque is positive for propellers 0 and 2 and
        // negative for 1 and 3, so equal powers cancel and only the turn term yaws the drone.
        for (int i=0;i<4;i++)
        {
            Propellers[i].transform.Rotate(new Vector3(0f, power[i], 0f));
            if (Math.Abs(power[i])>10)
            {
                PropellerEffects[i].transform.Rotate(new Vector3(0f, 1f, 0f));
                PropellerEffects[i].SetActive(true);
            }
            else
                PropellerEffects[i].SetActive(false);

            motors[i].force = power[i]/100;
            motors[i].torque = (i==0 || i==2)?power[i]:-power[i];
        }
        // Expresses the world-axis goal along the drone's own axes, the same frame as PosX/PosZ
        // below.
        Vector3 go = new Vector3(gflyx, 0.0f, gflyz);
        Vector3 p = transform.InverseTransformDirection(go);
        
        flyx = p.x;
        flyz = p.z; 
        // Position is the world position taken along the drone's axes, and altitude is its y minus
        // 0.05. speedx and speedz are per-second finite differences of these values.
        Vector3 relativePos = transform.InverseTransformDirection(transform.position);
        altitude = relativePos.y - 0.05f;
        PosX = relativePos.x;
        speedx=(PosX-lastx)/Time.deltaTime;
        lastx=PosX;
        PosZ = relativePos.z;
        speedz=(PosZ-lastz)/Time.deltaTime;
        lastz=PosZ;
        orientation = transform.rotation.eulerAngles.y;
        // Shifts the heading by whole turns to within 180 of the target, so the rotation PID takes
        // the short way. With a target of 10 and a heading of 350, the heading becomes -10.
        while ((orientation - flyorientation) > 180)
            orientation -= 360;
        while ((orientation - flyorientation) < -180)
            orientation += 360;

        if (fall!=0)
	    {
            playing = 0;
            audios.Stop();
            power[0] = 0;
            power[1] = 0;
            power[2] = 0;
            power[3] = 0;
            return;
        }
	    // Control runs while flight is requested or the drone is above ground. After land,
	    // flylevel 0 lets the altitude PID bring it down before the power spools off.
	    if ((fly_takeoff != 0) || (altitude>0.001))
	    {
            if (fly_takeoff == 1)
                flylevel = levelslider.value;
            else
                flylevel = 0;

            // The altitude PID gets three times the step time, and its output is clamped to ±100
            // power.
            float adjust = pid.Update(flylevel, altitude, Time.deltaTime*3);
            if (adjust>100)
                adjust=100;
            if (adjust<-100)
                adjust=-100;

            // The yaw correction, divided by 100, is added to propellers 0 and 2 and subtracted
            // from 1 and 3.
            float turn = pidrotation.Update(flyorientation, orientation, Time.deltaTime/2)/100;

            // Horizontal motion does not come from the propellers. The position PID outputs,
            // clamped to ±80, are turned back into world axes and applied as a direct force.
            cmdx=pidx.Update(flyx, PosX, Time.deltaTime);
            cmdz=PidZ.Update(flyz, PosZ, Time.deltaTime);
            if (cmdx>80)
                cmdx=80;
            if (cmdx<-80)
                cmdx=-80;
            if (cmdz>80)
                cmdz=80;
            if (cmdz<-80)
                cmdz=-80;
            Vector3 force = new Vector3(cmdx, 0.0f, cmdz);
            Vector3 finalfx = transform.TransformDirection(force);
            gameObject.GetComponent<Rigidbody>().AddForce(finalfx);
        
            // Visual tilt is a twentieth of each command, capped at ±10 degrees, so cmdx 80 gives
            // a roll of -4.
            float roll = -cmdx/20;

            if (roll>10)
                roll=10;
            if (roll<-10)
                roll=-10;
            float pitch =  cmdz/20;
            if (pitch>10)
                pitch=10;
            if (pitch<-10)
                pitch=-10;

            // lasta and lastb move toward roll and pitch by 0.1 degree per step, which eases the
            // tilt of subdrone.
            if (lasta>roll)
                lasta-=0.1f;
            if (lasta<roll)
                lasta+=0.1f;
            if (lastb>pitch)
                lastb-=0.1f;
            if (lastb<pitch)
                lastb+=0.1f;

            subdrone.transform.localEulerAngles = new Vector3(lastb, 0.0f, lasta);
            // Each power is the balance value plus the altitude and yaw terms, plus a random
            // offset of up to 0.005.
            power[0] = equilibreforce + adjust + turn + UnityEngine.Random.Range(0f, 0.005f);
            power[1] = equilibreforce + adjust - turn + UnityEngine.Random.Range(0f, 0.005f);
            power[2] = equilibreforce + adjust + turn + UnityEngine.Random.Range(0f, 0.005f);
            power[3] = equilibreforce + adjust - turn + UnityEngine.Random.Range(0f, 0.005f);

            if (playing == 0)
            {
                playing = 1;
                audios.Play();
            }

            // Pitch is held between 0.8 and 1.2, so an average power of 144.2 gives about 1.2.
            float f = (power[0] + power[1] + power[2] + power[3]) / 4 / equilibreforce;
            if (f > 1.2)
                f = 1.2f;
            if ((f!=0)&&(f<0.8))
                f=0.8f;
            audios.pitch = f;

	    } else
        {

            // On the ground with no takeoff request, each power spins down by 2 per step to zero.
            // Once all four reach zero the sound stops.
            if (power[0] > 2)
                power[0] -= 2;
            else
                power[0] = 0;
            if (power[1] > 2)
                power[1] -= 2;
            else
                power[1] = 0;
            if (power[2] > 2)
                power[2] -= 2;
            else
                power[2] = 0;
            if (power[3] > 2)
                power[3] -= 2;
            else
                power[3] = 0;
            audios.pitch = (power[0] + power[1] + power[2] + power[3]) / 4 / equilibreforce;
            if ((power[0] == 0) && (power[1] == 0) && (power[2] == 0) && (power[3] == 0))
            {
                playing = 0;
                audios.Stop();
            }

        }


        if (fall == 0)
	    {
            Vector3 v = gameObject.GetComponent<Rigidbody>().velocity;
            // max speed 8 m/s on each axis
            if (v.x > 8)
                v.x = 8;
            if (v.x < -8)
                v.x = -8;
            if (v.y > 8)
                v.y = 8;
            if (v.y < -8)
                v.y = -8;
            if (v.z>8)
                v.z=8;
            if (v.z<-8)
                v.z=-8;

            gameObject.GetComponent<Rigidbody>().velocity = v;
	    }
    }

      /// <summary>
      /// Adds v along the drone's forward axis to the world goal, so the move is relative to the
      /// current heading. When facing world +x, v=1 adds 1 to gflyx.
      /// </summary>
      public void MoveForwardBack(float v)
     {
         Vector3 go = new Vector3(0f,0f, v);
         Vector3 p = transform.TransformDirection(go);
	    gflyx+=p.x;
	    gflyz+=p.z;
     }

     /// <summary>
     /// Input-field handler that clears the field and does nothing unless flight is requested. Text
     /// that fails to parse counts as 0, which leaves the goal unchanged. The field is cleared in
     /// every case.
     /// </summary>
     public void fbchange()
     {
	        if (fly_takeoff==0)
	        {
		        ForwardBackInput.text=string.Empty;
		        return;
	        }
	        float v=0f;
            try
            {
           	    v=float.Parse(ForwardBackInput.text);
            }
	        catch (System.Exception)
            {
            }
            if (v!=0)
	        {
                MoveForwardBack(v);
	        }
		    ForwardBackInput.text=string.Empty;
     }

     /// <summary>
     /// Works like MoveForwardBack but along the drone's right axis, and it also sets xmove and
     /// zmove.
     /// </summary>
     public void MoveLeftRight(float v)
     {
         Vector3 go = new Vector3(v, 0.0f, 0.0f);
         Vector3 p = transform.TransformDirection(go);
	    gflyx+=p.x;
	    gflyz+=p.z;
	    xmove=1;
	    zmove=1;
     }

     /// <summary>
     /// Same flow as fbchange, applied to the left-right field.
     /// </summary>
     public void rlbchange()
     {
	        if (fly_takeoff==0)
	        {
		        LeftRightInput.text=string.Empty;
		        return;
	        }
	        float v=0f;
	        try
            {
                v=float.Parse(LeftRightInput.text);
	        }
	        catch (System.Exception)
            {
            }
            if (v!=0)
	        {
                MoveLeftRight(v);
	        }
		    LeftRightInput.text=string.Empty;

	
     }

     /// <summary>
     /// takeoff and land change the request and the tovisu sprite. switchtakeoff updates
     /// TakeoffImage instead.
     /// </summary>
     public void takeoff()
     {
     	fly_takeoff=1;
	    tovisu.sprite = tonvisu; 
     }

     public void land()
     {
     	fly_takeoff=0;
	    tovisu.sprite = toffvisu; 
     }

     public void switchtakeoff()
     {
        // Flips between 0 and 1. This holds only because the other setters also write 0 or 1.
        fly_takeoff=1-fly_takeoff;
        if (fly_takeoff==1)
	        TakeoffImage.sprite = ton; 
        if (fly_takeoff==0)
	        TakeoffImage.sprite = toff; 

     }

    /// <summary>
    /// If the detector currently sees pad mp, adds the offset from the drone to that pad plus (X,
    /// Y, Z) to the goal and returns 0. x and z go to the world goal and y to the altitude slider.
    /// Otherwise it returns -1 and changes nothing.
    /// </summary>
    public int navigatetomp(int mp, float X, float Y, float Z)
    {
        if ((PadDetector) && (PadDetector.mpdetected==mp))
        {
            float x=PadDetector.gother.transform.position.x-gameObject.transform.position.x;
            float y=PadDetector.gother.transform.position.y-gameObject.transform.position.y;
            float z=PadDetector.gother.transform.position.z-gameObject.transform.position.z;
            x+=X;
            y+=Y;
            z+=Z;
            
            gflyx+=x;
            gflyz+=z;
	        levelslider.value += y;
            xmove=1;
	        zmove=1;
            return 0;
        }
        return -1;
        }

}

/*
 * Times a run through an ordered list of trigger gates while the block toggle is on and the stop
 * button is visible. The first such frame records the start tick. Each later frame shows the
 * elapsed time, and once the current gate's trigger fires it copies that time as the split and
 * moves to the next gate. Any other frame resets the run to phase -1. The phase < Phases.Length
 * test stops the clock after the last gate and keeps the index in range.
 */
using UnityEngine;
using UnityEngine.UI;

public class checkchallenge : MonoBehaviour
{
public trig[] Phases;
public main main;
public Text time;
int tick;
public Text ngate;
public Text ngatetime;
int phase=-1; //starts at -1, 0: launched

     void Start()
    {
    }

    void bravo()
    {
    }

    void start()
    {

        ngate.text = phase.ToString() + "/" + Phases.Length.ToString();

    }
    
    // Update is called once per frame
    void Update()
    {

        if (main.mblocktoggle.isOn)
        {
            if (main.stopbutton.activeInHierarchy)
            {
                if (phase == -1)
                {
                    tick = System.Environment.TickCount;
                    phase = 0;
                }
                if (phase < Phases.Length)
                {
                    int ticks = System.Environment.TickCount - tick;
                    ticks /= 10;
                    // Ticks are hundredths of a second here, so 12345 shows as 02:03s 45.
                    time.text = (ticks / 6000).ToString("D2") + ":" + ((ticks / 100) % 60).ToString("D2") + "s " + (ticks % 100).ToString("D2");
                }
                if ((phase < Phases.Length) && Phases[phase].triggered)
                {
                    ngatetime.text = time.text;
                    phase++;
                    ngate.text = phase.ToString() + "/" + Phases.Length.ToString();
                }
            }
            else
            {
                phase = -1;
            }
        }
        else
        {
                phase = -1;
        }



    }

}

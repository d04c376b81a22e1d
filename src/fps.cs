/*
 * Shows frame time and frame rate, smoothed by an exponential moving average that moves a tenth of
 * the way toward each new frame delta.
 */
using UnityEngine;
using UnityEngine.UI;

     public class fps : MonoBehaviour
    {
        public Text fpstext;
        float deltaTime = 0.0f;
        // Update is called once per frame
        void Update()
        {
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            
        }

     void OnGUI()
        {
            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;
            string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
            fpstext.text = text;
        }
    }

/*
 * Turns off the animation system's automatic animation when this component is enabled, then loads
 * the Demo01 scene at start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Demo00 : MonoBehaviour
{
    void Awake()
    {
      if(enabled)
      {
        GUIAnimSystem.Instance.m_AutoAnimation = false;
      }
    }

    void Start()
    {
       SceneManager.LoadScene("GA UUI - Demo01 (960x600px)"); 
    }
    
    void Update()
    {
    }
}

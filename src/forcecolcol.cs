using UnityEngine;

/// <summary>
/// Holds a colour set in the Inspector; the class has no behaviour of its own.
/// </summary>
public class forcecolcol : MonoBehaviour
{
    public Color32 col;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}

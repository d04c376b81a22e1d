/*
 * An empty behaviour: with no methods, engine messages reach no code.
 */
using UnityEngine;

public class processsensor : MonoBehaviour
{
}

/*
 * An empty behaviour: it has no methods, so engine messages run nothing.
 */
using UnityEngine;

public class tuto : MonoBehaviour
{
}

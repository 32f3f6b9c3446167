/*
 * Declares no members, so it adds only its component type to a GameObject.
 */
using UnityEngine;

public class PathCircuit : MonoBehaviour
{
}

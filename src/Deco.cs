/*
 * Holds a numeric DecoID on a decoration object and has no behavior.
 */
using UnityEngine;

public class Deco : MonoBehaviour
{
    public int DecoID;
}

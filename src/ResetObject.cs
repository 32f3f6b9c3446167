/*
 * Base component whose virtual Reset does nothing until a subclass overrides it.
 */
using UnityEngine;


public class ResetObject : MonoBehaviour {
	public virtual void Reset() {}
}

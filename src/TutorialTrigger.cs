/*
 * Shows a tutorial the first time any car enters, and _used blocks repeats for this object's
 * lifetime.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour {

    public int TutorialId;
	private bool _used;

  
#region Unity Built-in methods

    void OnTriggerEnter(Collider other)
    {
        if (_used || UIController.Instance == null || UIController.Instance.Rewind)
        {
            return;
        }

        // Any Car-tagged collider counts here, not only player one.
        if ( other.CompareTag( "Car") )
        {
            _used = true;
            UIController.Instance.ShowTutorial(TutorialId);
        }
    }
#endregion //UNITY_BUILTIN_METHODS
}

/*
 * Reports player one's car passing a checkpoint to TrackController, then disables this collider so
 * the checkpoint fires once per lap.
 */
using UnityEngine;

public class TrackTrigger : MonoBehaviour
{
    public int Id;
    public bool IsGoal;

    private void OnTriggerEnter(Collider other)
    {
        // Passes are ignored while rewinding.
        if (UIController.Instance == null || UIController.Instance.Rewind)
        {
            return;
        }

        if (other.CompareTag("Car") && other.GetComponent<CarController>().playerNumber == 1)
        {
            TrackController.Instance.ApproveTrigger(Id, IsGoal);
            GetComponent<BoxCollider>().enabled = false;
        }
    } 
}

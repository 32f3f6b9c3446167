/// <summary>
/// Ensures the object has a Ghost component, adding one in Awake if none is attached.
/// </summary>
public class SceneRoot : UnityEngine.MonoBehaviour
{
    private void Awake()
    {
        if (GetComponent<Ghost>() == null)
        {
            gameObject.AddComponent<Ghost>();
        }
    }
}

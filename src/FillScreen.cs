/*
 * Stretches this object over the main camera's whole view just beyond the near plane and matches
 * the camera's rotation, or disables the object when IOSPostEffects turns the effects off.
 */
using UnityEngine;

public class FillScreen : MonoBehaviour {
    private Camera _cam;

    public readonly bool RunInUpdate = false;

    void Start() {
        if (!FindObjectOfType<IOSPostEffects>().UseIOSPostEffects) {
            gameObject.SetActive(false);
            return;
        }

        _cam = Camera.main;

        // Sitting 0.1 past the near plane keeps the quad from being clipped; height is
        // 2·tan(fov/2)·distance, so near 0.3 and FOV 60 give about 0.46, and width is that times
        // aspect.
        float DIST = _cam.nearClipPlane + 0.1f;
        transform.position = _cam.transform.position + _cam.transform.forward * DIST;
        float frustumHeight = Mathf.Tan(_cam.fieldOfView * Mathf.Deg2Rad * 0.5f) * DIST * 2.0f;
        transform.localScale = new Vector3(frustumHeight * _cam.aspect, frustumHeight, 1.0f);
        transform.rotation = _cam.transform.rotation;
    }

    void Update() {
        if (!RunInUpdate)
            return;

        float DIST = _cam.nearClipPlane + 0.1f;
        transform.position = _cam.transform.position + _cam.transform.forward * DIST;
        float frustumHeight = Mathf.Tan(_cam.fieldOfView * Mathf.Deg2Rad * 0.5f) * DIST * 2.0f;
        transform.localScale = new Vector3(frustumHeight * _cam.aspect, frustumHeight, 1.0f);
        transform.rotation = _cam.transform.rotation;
    }
}

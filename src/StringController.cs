/*
 * Works as an on-screen stick. Dragging inside bgImage turns the pointer's offset into an input
 * vector on x and z, and moves innerImage to follow. Releasing zeros the vector, and Update eases
 * the knob back to center. Horizontal and Vertical fall back to the keyboard axes while the stick
 * reports zero on that axis.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;
using System;

public class StringController : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    public AnimationCurve ReleaseCurve;

    public Image bgImage;
    public Image innerImage;

    private Vector3 _inputVector;

    public virtual void OnDrag(PointerEventData eventData)
    {
        Vector2 pos;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            bgImage.rectTransform,
            eventData.position,
            eventData.enterEventCamera,
            out pos))
        {
            // The offset is measured from the rect's pivot; dividing by size and doubling maps it
            // so that, with a centered pivot, a point 50 units right in a 100-wide rect gives x =
            // 1.
            pos.x = (pos.x / bgImage.rectTransform.sizeDelta.x);
            pos.y = (pos.y / bgImage.rectTransform.sizeDelta.y);

            _inputVector = new Vector3(pos.x * 2, 0, pos.y * 2);

            // Only the drawn knob is clamped to length 1, and it sits at most 0.4 of the rect size
            // from center. _inputVector itself stays unclamped, so (2,0,0) draws at 0.4 of the
            // width.
            var clamped = _inputVector.magnitude > 1 ? _inputVector.normalized : _inputVector;

            innerImage.rectTransform.anchoredPosition = new Vector3(clamped.x * (bgImage.rectTransform.sizeDelta.x) * 0.4f,
                clamped.z * (bgImage.rectTransform.sizeDelta.y) * 0.4f);
        }
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        _inputVector = Vector3.zero;
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        // A press is handled as a drag, so the knob jumps to the touch point at once.
        OnDrag(eventData);
    }

    void Update()
    {
        // Easing runs only while there is no input; the curve turns each frame's delta time into a
        // lerp fraction toward zero.
        if (_inputVector == Vector3.zero)
            innerImage.rectTransform.anchoredPosition = Vector3.Lerp(innerImage.rectTransform.anchoredPosition,
                Vector2.zero, ReleaseCurve.Evaluate(Time.deltaTime * 8f));
    }

    public float Horizontal()
    {
        // Every call also turns bgImage to face this object's position.
        bgImage.transform.LookAt(transform.position);
        return System.Math.Abs(_inputVector.x) > 0 ? _inputVector.x : Input.GetAxis("Horizontal");
    }

    public float Vertical()
    {
        return System.Math.Abs(_inputVector.z) > 0 ? _inputVector.z : Input.GetAxis("Vertical");
    }

    public float Speed()
    {
        var scaled = _inputVector*0.75f;
        // Speed is 0.75 times the input length, capped at 1: length 1 gives 0.75, and length 2
        // gives 1.5, capped to 1.
        return (scaled.magnitude > 1) ? _inputVector.normalized.magnitude : scaled.magnitude;
    }
    
    public Vector3 InputVector()
    {
        return _inputVector;
    }

    public float Angle()
    {
        // Returns the yaw in degrees of the input direction, with the rect's world position as the
        // up hint; no input gives 0.
        if (_inputVector.magnitude > 0)
            return Quaternion.LookRotation(_inputVector, bgImage.rectTransform.position).eulerAngles.y;

        return 0f;
    }
}

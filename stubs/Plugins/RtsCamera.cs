// Stand-in for the RTS camera plug-in (ISRTSCamera): follows a target on the map's x/z plane,
// moves by script, keeps a scroll (zoom) value in 0..1, and keeps its position inside bound
// (x in xMin..xMax, z in yMin..yMax).
using System;
using UnityEngine;

public class ISRTSCamera : MonoBehaviour
{
    public bool followingTarget;
    public float scrollValue;
    public Rect bound = new Rect(-100000f, -100000f, 200000f, 200000f);
    public Transform target;

    public void Follow(Transform t) { target = t; followingTarget = t != null; }

    public void CancelFollow() { followingTarget = false; target = null; }

    public void InstantMove(Vector3 position, Vector3 eulerRotation, float scroll)
    {
        transform.rotation = Quaternion.Euler(eulerRotation);
        scrollValue = Math.Clamp(scroll, 0f, 1f);
        transform.position = Clamp(position);
    }

    /// <summary>Moves by delta and changes the scroll value by scroll.</summary>
    public void Move(Vector3 delta, float scroll)
    {
        scrollValue = Math.Clamp(scrollValue + scroll, 0f, 1f);
        transform.position = Clamp(transform.position + delta);
    }

    void Update()
    {
        Vector3 p = transform.position;
        if (followingTarget && target != null) { var t = target.position; p = new Vector3(t.x, p.y, t.z); }
        transform.position = Clamp(p);
    }

    Vector3 Clamp(Vector3 p)
    {
        float x = Math.Max(bound.xMin, Math.Min(bound.xMax, p.x));
        float z = Math.Max(bound.yMin, Math.Min(bound.yMax, p.z));
        return new Vector3(x, p.y, z);
    }
}

/*
 * Rotates the object 51 degrees about its forward axis, rescheduling itself every half second.
 */
using UnityEngine;

public class LoadingRotator : MonoBehaviour
{
    void Start()
    {
        rotateOnce();
    }

    void rotateOnce()
    {
        transform.Rotate(Vector3.forward, -51);
        Invoke("rotateOnce", 0.5f);
    }
}

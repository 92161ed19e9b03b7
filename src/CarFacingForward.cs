/*
 * Turns an object to face along its own movement. It takes the position change since the last
 * frame, rotates it by a fixed offset, and looks along the result.
 */
using UnityEngine;

public class CarFacingForward : MonoBehaviour
{
    public Vector3 InitialRotationOffset = new Vector3(0, -90, 0);
    Vector3 previousPosition;
    Vector3 directionVector;

    void Start()
    {
        previousPosition = transform.position;
    }

    void Update()
    {
        directionVector = transform.position - previousPosition; 
        directionVector = Quaternion.Euler(InitialRotationOffset) * directionVector;
        // A car that did not move this frame keeps its rotation.
        if (directionVector.sqrMagnitude > 0f)
            transform.rotation = Quaternion.LookRotation(directionVector);

        // Stored at the end so the next delta covers exactly one frame of movement.
        previousPosition = transform.position;
    }
}

/*
 * Handles a tap on a map pin. Inside beacon range it opens a quiz for the parent Hotspot;
 * otherwise it plays the show animation on the countdown timer.
 */
using UnityEngine;

public class OnMapPinButton : MonoBehaviour {


    private Hotspot hotspot;
    private Animator countdownAnimator;
    private Pin p;

    // Use this for initialization
    private void Awake()
    {
        hotspot = GetComponentInParent<Hotspot>();
        // Requires a direct child named DigitalTimer that has an Animator.
        countdownAnimator = transform.Find("DigitalTimer").GetComponent<Animator>();
        p = GetComponentInParent<Pin>();
    }

    public void OnTap()
    {
        hotspot = GetComponentInParent<Hotspot>();
        if (hotspot.IsInRange)
        {
            QuizManager.Instance.PopQuestion(hotspot);
        }
        else
        {
            countdownAnimator.Play("DigitalTimer_Show");
        }
    }
}

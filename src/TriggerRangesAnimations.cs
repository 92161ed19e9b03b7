/*
 * Keeps an Animator's InRange and OutOfRange triggers in step with the parent Hotspot's range
 * state. OnEnable subscribes to the hotspot's range events and applies the current state at once;
 * Update also compares IsInRange with prevIsInRange and fires the matching handler once per
 * change.
 */
using UnityEngine;

public class TriggerRangesAnimations : MonoBehaviour {
    Hotspot hotspot;
    Animator animator;

    bool prevIsInRange;

    public bool Rotate;
    
    void Awake()
    {
        animator = GetComponent<Animator>();
        hotspot = GetComponentInParent<Hotspot>();
    }

    void OnEnable(){
        hotspot.IsInRangeEvent += Hotspot_IsInRangeEvent;
        hotspot.IsOutOfRangeEvent += Hotspot_IsOutOfRangeEvent;
        if(hotspot.IsInRange){
            Hotspot_IsInRangeEvent();
            prevIsInRange = hotspot.IsInRange;
        }
        else if(!hotspot.IsInRange){
            Hotspot_IsOutOfRangeEvent();
            prevIsInRange = hotspot.IsInRange;
        }
    }

    /// <summary>
    /// Both triggers are reset first, so a trigger left pending from an earlier change cannot fire
    /// after the new one.
    /// </summary>
    void Hotspot_IsInRangeEvent()
    {
        animator.ResetTrigger("InRange");
        animator.ResetTrigger("OutOfRange");
        animator.SetTrigger("InRange");
    }

    void Hotspot_IsOutOfRangeEvent()
    {
        animator.ResetTrigger("InRange");
        animator.ResetTrigger("OutOfRange");
        animator.SetTrigger("OutOfRange");
    }

    void Update(){
        if(Rotate){
            // The object turns 0.8° per frame, so the spin speed follows the frame rate.
            transform.Rotate(0,0,0.8f); 
        }
        if(hotspot.IsInRange && !prevIsInRange){
            Hotspot_IsInRangeEvent();
            prevIsInRange = hotspot.IsInRange;
        }
        else if(!hotspot.IsInRange && prevIsInRange){
            Hotspot_IsOutOfRangeEvent();
            prevIsInRange = hotspot.IsInRange;
        }
    }
}

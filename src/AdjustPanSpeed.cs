/*
 * Exposes a pan-speed curve through a static Instance that each Awake overwrites.
 */
using UnityEngine;

public class AdjustPanSpeed : MonoBehaviour
{
    public static AdjustPanSpeed Instance;
    public AnimationCurve PanSpeedModifier = AnimationCurve.Linear(0, 0, 1, 1);

    private void Awake()
    {
        Instance = this;
    }
}

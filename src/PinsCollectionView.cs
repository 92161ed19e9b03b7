/*
 * Gathers the active PinButton children on each enable and logs a message once per button found.
 */
using UnityEngine;
using UnityEngine.UI;

public class PinsCollectionView : MonoBehaviour
{

    public ScrollRect scrollRect;

    void OnEnable()
    {
        PinButton[] list = GetComponentsInChildren<PinButton>();

        for (int i = 0; i < list.Length; i++)
        {
            print("TODO");
        }
    }
}

/*
 * Rebuilds the layout group's RectTransform immediately, first after 1/60 s and then once every
 * second.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForceVerticalLayoutUpgrade : MonoBehaviour {
    public VerticalLayoutGroup layoutGroup;
    bool initialUpdate = false;

    void Start() {
        InvokeRepeating("forceUpdateLayout", 1f / 60f, 1);
    }

    void forceUpdateLayout(){
        LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.transform as RectTransform);
    }
}

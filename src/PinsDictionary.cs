/*
 * Gives access, through a singleton, to pins grouped by rarity by returning the Commons, Rares or
 * Legendaries list set on the instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class PinsDictionary : GenericSingletonClass<PinsDictionary>
{
    private static List<Pin> pins;
    private static List<Pin> commonPins;
    private static List<Pin> rarePins;
    private static List<Pin> legendaryPins;

    public List<Pin> Commons;
    public List<Pin> Rares;
    public List<Pin> Legendaries;

    void Start()
    {
        // The static list outlives this instance, so it is filled from the child Pin components
        // only on the first Start. Later Starts untag the pins already in that list.
        if (pins == null)
        {
            pins = new List<Pin>(GetComponentsInChildren<Pin>());
        }

        foreach (Pin item in pins)
        {
            item.tag = "Untagged";
        }
    }

    public static List<Pin> GetPins(PinRarity _rarity)
    {
        // Returns the instance's own list, not a copy, so callers that change it change the shared
        // list; an unknown rarity returns null.
        switch (_rarity)
        {
            case PinRarity.Common:
                return PinsDictionary.Instance.Commons;
            case PinRarity.Rare:
                return PinsDictionary.Instance.Rares;
            case PinRarity.Legendary:
                return PinsDictionary.Instance.Legendaries;
            default:
                Debug.LogWarning("This can be optimized");
                return null;
        }

    }
}

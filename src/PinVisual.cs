/*
 * Shows the pin a hotspot currently offers as a child model. Hotspot.ChangePin broadcasts
 * ChangePinVisual with the new pin, which replaces any model already shown with the prefab
 * matching the pin's name. The parent Lifecycle's DeactivateEvent removes the model. A Lifecycle
 * must be on this object or a parent when Awake runs.
 */
using UnityEngine;

public class PinVisual : MonoBehaviour {

    private Lifecycle lifeCycle;
    public GameObject PinOnMap;

    public GameObject Jersey;
    public GameObject Rings;
    public GameObject Snowflake;
    public GameObject Snowglobe;
    public GameObject Snowman;
    public GameObject Excellence;
    public GameObject Friendship;
    public GameObject Respect;
    public GameObject Olympian;
    public GameObject Pavilion;

    private void Awake()
    {
        lifeCycle = GetComponentInParent<Lifecycle>();
    }

    /// <summary>
    /// Subscribed only while enabled, so a disabled visual keeps its model through a deactivation.
    /// </summary>
    void OnEnable()
    {
        lifeCycle.DeactivateEvent += visualOff;
    }

    void OnDisable()
    {
        lifeCycle.DeactivateEvent -= visualOff;
    }

    public void ChangePinVisual(Pin _pin)
    {
        // The old model is removed first so that only one pin model remains under this object.
        if(PinOnMap != null)
        {
            Destroy(PinOnMap);
        }

        switch (_pin.PinData.Name)
        {
            case Names.Jersey:
                this.PinOnMap = GameObject.Instantiate(Jersey, this.gameObject.transform);
                break;
            case Names.Rings:
                this.PinOnMap = GameObject.Instantiate(Rings, this.gameObject.transform);
                break;
            case Names.Snowflake:
                this.PinOnMap = GameObject.Instantiate(Snowflake, this.gameObject.transform);
                break;
            case Names.Snowglobe:
                this.PinOnMap = GameObject.Instantiate(Snowglobe, this.gameObject.transform);
                break;
            case Names.Snowman:
                this.PinOnMap = GameObject.Instantiate(Snowman, this.gameObject.transform);
                break;
            case Names.Excellence:
                this.PinOnMap = GameObject.Instantiate(Excellence, this.gameObject.transform);
                break;
            case Names.Friendship:
                this.PinOnMap = GameObject.Instantiate(Friendship, this.gameObject.transform);
                break;
            case Names.Respect:
                this.PinOnMap = GameObject.Instantiate(Respect, this.gameObject.transform);
                break;
            case Names.Olympian:
                this.PinOnMap = GameObject.Instantiate(Olympian, this.gameObject.transform);
                break;
            case Names.Pavilion:
                this.PinOnMap = GameObject.Instantiate(Pavilion, this.gameObject.transform);
                break;
        }

        // Gives the on-map model the offered pin's data in place of the prefab's own, so its piece
        // states match the offer.
        this.PinOnMap.GetComponent<Pin>().PinData = _pin.PinData;
    }

    /// <summary>
    /// Handler for DeactivateEvent; does nothing when no model is shown.
    /// </summary>
    private void visualOff()
    {
        if(PinOnMap != null)
        {
            Destroy(PinOnMap);
        }
    }
}

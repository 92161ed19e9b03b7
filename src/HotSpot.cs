/*
 * Tracks whether one iBeacon, identified by Major and Minor, is close enough to use, and whether
 * its current offer has been consumed. Ranging callbacks from iBeaconReceiver put it in range.
 * Update takes it out of range once it has gone unseen for longer than SecondsBeforOutOfRange, and
 * each change raises IsInRangeEvent or IsOutOfRangeEvent. The Lifecycle on the same GameObject
 * clears Consumed on activation and hands over the new pin through ChangePin. Consuming records
 * the spawn iteration in PlayerPrefs, which Lifecycle then reads to avoid offering again in that
 * period.
 */
using UnityEngine;

public class Hotspot : MonoBehaviour {
	[Tooltip("Unique ID. Has to be manually set for each beacons. If two beacons have the same ID an error is logged.")]
	public int ID;
	public bool SimulateInRange;

    public Pin OfferedPin { get; private set; }

	private Lifecycle lifecycle;
    private Beacon beacon;
    private double secondsSinceLastSeen;
    private const double SecondsBeforOutOfRange = 7;

    public ushort Major = 25228;
	public ushort Minor = 10316;
	
	public event System.Action IsInRangeEvent;
    public event System.Action IsOutOfRangeEvent;
    public event System.Action ConsumeEvent;

    private bool consumed;
    /// <summary>
    /// Setting true records the consumption and raises ConsumeEvent; setting false only clears the
    /// flag.
    /// </summary>
    public bool Consumed
    {
        get { return consumed; }
        set
        {
            consumed = value;
            if (consumed)
            {
                onConsume();
            }
        }
    }
    
    private bool isInRange;
    /// <summary>
    /// Every assignment raises the matching event, even when the value does not change, so callers
    /// test the current value first.
    /// </summary>
    public bool IsInRange
    {
        get { return isInRange; }
        set
        {
            isInRange = value;
            switch (isInRange)
            {
                case false:
                    isOutOfRangeMethod();
                    break;
                case true:
                    isInRangeMethod();
                    break;
            }
        }
    }

    private void Awake()
    {
        lifecycle = gameObject.GetComponent<Lifecycle>();
    }

    private void OnEnable()
    {
        lifecycle.ActivateEvent += OnHotspotActivate;
    }
    private void OnDisable()
    {
        lifecycle.ActivateEvent -= OnHotspotActivate;
    }

    private void Start()
    {
        iBeaconReceiver.BeaconRangeChangedEvent += HandleDidRangeBeacons;
    }

    private void OnDestroy()
    {
        iBeaconReceiver.BeaconRangeChangedEvent -= HandleDidRangeBeacons;
    }
    
    private void Update()
    {
        if (beacon != null)
        {
            // Seconds since this beacon was last ranged. Above 7 the hotspot leaves range; for
            // example, 8.2 s triggers the change.
            secondsSinceLastSeen = (System.DateTime.Now - beacon.lastSeen).TotalSeconds;
            if (secondsSinceLastSeen > SecondsBeforOutOfRange)
            {
                if (IsInRange)
                {
                    print("BYEBYE " + beacon.major + ":" + beacon.minor);
                    IsInRange = false;
                }
            }
        }
        else if (IsInRange)
        {
            // An in-range state set without any ranged beacon is reverted on the next frame.
            IsInRange = false;
        }
    }

    private void HandleDidRangeBeacons(Beacon[] beacons)
    {
        foreach(Beacon b in beacons)
        {
            // Correspondance
            if(Major == b.major && Minor == b.minor)
            {
                // Unknown proximity counts as out of range. Any other proximity stores the beacon
                // so Update can time its last sighting.
                if(b.range == Proximity.Unknown)
                {
                    if (IsInRange)
                    {
                            IsInRange = false;
                    }
                }
                else
                {
                    beacon = b;
                    if (!IsInRange)
                    {
                            IsInRange = true;
                    }
                }
                // Stops at the first matching beacon.
                break;
            }
        }
    }


    private void OnHotspotActivate()
    {
        Consumed = false;
    }

    private void isInRangeMethod()
    {
        if (IsInRangeEvent != null)
            IsInRangeEvent();
    }


    private void isOutOfRangeMethod()
    {
        if (IsOutOfRangeEvent != null)
            IsOutOfRangeEvent();
    }

    /// <summary>
    /// Reached by name through Lifecycle's SendMessage. It forwards the pin to child objects, such
    /// as PinVisual, and then records it as the current offer.
    /// </summary>
    private void ChangePin(Pin _pin)
    {
        BroadcastMessage("ChangePinVisual", _pin);
        OfferedPin = _pin;
    }

    private void onConsume()
    {
        if (ConsumeEvent != null)
        {
            print(name + " is consumed.");
            // The key is the GameObject name and the value is the spawn iteration cast to int;
            // Lifecycle.activate compares against it. Nothing is stored while ConsumeEvent has no
            // subscriber.
            PlayerPrefs.SetInt(gameObject.name,(int)lifecycle.GetSpawnIteration());
            PlayerPrefs.Save();
            ConsumeEvent();
        }
    }
}

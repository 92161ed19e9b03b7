/*
 * At start, collects the objects tagged Beacon, logs one error if two of their Hotspot IDs match,
 * and listens for Bluetooth state changes. When Bluetooth reports unknown, unauthorized or powered
 * off, it asks to enable Bluetooth and reinitializes BluetoothState; other states are left alone.
 * Each Beacon-tagged object needs a Hotspot component.
 */
using System.Collections.Generic;
using UnityEngine;

public class HotspotsManager : MonoBehaviour {

    private GameObject[] HotSpots;

    // Use this for initialization
    void Start () {
        HotSpots = GameObject.FindGameObjectsWithTag("Beacon");

        CheckIfDuplicateHotspotIDs();

        BluetoothState.BluetoothStateChangedEvent += BluetoothState_BluetoothStateChangedEvent;
    }

    /// <summary>
    /// Removes the handler from the static event so it is not called on a destroyed manager.
    /// </summary>
    void OnDestroy () {
        BluetoothState.BluetoothStateChangedEvent -= BluetoothState_BluetoothStateChangedEvent;
    }

    private void BluetoothState_BluetoothStateChangedEvent(BluetoothLowEnergyState state)
    {
        switch(state)
        {
            case BluetoothLowEnergyState.UNKNOWN:
                BluetoothState.EnableBluetooth();
                BluetoothState.Init();
                break;
            case BluetoothLowEnergyState.RESETTING:
                break;
            case BluetoothLowEnergyState.UNSUPPORTED:
                break;
            case BluetoothLowEnergyState.UNAUTHORIZED:
                BluetoothState.EnableBluetooth();
                BluetoothState.Init();
                break;
            case BluetoothLowEnergyState.POWERED_OFF:
                BluetoothState.EnableBluetooth();
                BluetoothState.Init();
                break;
            case BluetoothLowEnergyState.POWERED_ON:
                break;
            case BluetoothLowEnergyState.TURNING_OFF:
                break;
            case BluetoothLowEnergyState.TURNING_ON:
                break;
            default:
                break;
        }
    }

    private void CheckIfDuplicateHotspotIDs()
    {
        // For example, IDs 3, 5, 3 fail at the second 3. The loop stops after the first error, so
        // at most one error is logged.
        var unique = new HashSet<double>();

        List<int> ids = new List<int>();
        for (int i = 0; i < HotSpots.Length; i++)
        {
            ids.Add(HotSpots[i].GetComponent<Hotspot>().ID);
        }
        
        foreach (var id in ids)
        {
            // add returns true if item wasn't already added
            if (!unique.Add(id))
            {
                Debug.LogError("Two hotspots have the same ID! Please Correct.");
                break;
            }
        }
    }
}

// Stand-in for the iBeacon / Bluetooth LE plug-in (iBeaconReceiver, Beacon, BluetoothState):
// the host reports which beacons are in reach and sets the adapter's state; a hidden object
// ranges the beacons in reach about once a second, as the phone's ranging would.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum Proximity { Unknown, Immediate, Near, Far }

public class Beacon
{
    public int major;
    public int minor;
    public Proximity range;
    public DateTime lastSeen;

    public Beacon(int major, int minor, Proximity range, DateTime lastSeen)
    { this.major = major; this.minor = minor; this.range = range; this.lastSeen = lastSeen; }
}

public static class iBeaconReceiver
{
    public delegate void BeaconRangeChanged(Beacon[] beacons);
    public static event BeaconRangeChanged BeaconRangeChangedEvent;

    static readonly List<(int major, int minor, Proximity range)> inReach = new List<(int, int, Proximity)>();
    static BeaconRanging runner;

    public static void Restart()
    {
        Debug.Log("iBeaconReceiver: Restart (ranging " + inReach.Count + " beacon(s) in reach)");
        Ensure();
    }

    /// <summary>Host-facing: the beacon (major, minor) is in reach at that proximity (Unknown is
    /// delivered as Unknown); ranges at once, then about once a second.</summary>
    public static void Report(ushort major, ushort minor, Proximity range)
    {
        inReach.RemoveAll(b => b.major == major && b.minor == minor);
        inReach.Add((major, minor, range));
        Ensure();
        Range();
    }

    /// <summary>Host-facing: the beacon (major, minor) is out of reach: ranging stops
    /// delivering it.</summary>
    public static void Gone(ushort major, ushort minor)
    {
        inReach.RemoveAll(b => b.major == major && b.minor == minor);
        Ensure();
        Range();
    }

    /// <summary>Host-facing: no beacon in reach, no subscriber (fresh start).</summary>
    public static void Reset() { inReach.Clear(); BeaconRangeChangedEvent = null; runner = null; }

    internal static void Range()
    {
        if (runner != null) runner.elapsed = 0;
        var now = DateTime.Now;
        var beacons = new Beacon[inReach.Count];
        for (int i = 0; i < beacons.Length; i++)
            beacons[i] = new Beacon(inReach[i].major, inReach[i].minor, inReach[i].range, now);
        BeaconRangeChangedEvent?.Invoke(beacons);
    }

    static void Ensure()
    {
        if (runner != null) return;
        var go = new GameObject("iBeaconReceiver");
        UnityEngine.Object.DontDestroyOnLoad(go);
        runner = go.AddComponent<BeaconRanging>();
    }
}

/// <summary>The hidden object that ranges the beacons in reach every second.</summary>
internal class BeaconRanging : MonoBehaviour
{
    internal float elapsed;

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed >= 1f) iBeaconReceiver.Range();
    }
}

public enum BluetoothLowEnergyState { UNKNOWN, RESETTING, UNSUPPORTED, UNAUTHORIZED, POWERED_OFF, POWERED_ON, TURNING_OFF, TURNING_ON }

public static class BluetoothState
{
    public delegate void BluetoothStateChanged(BluetoothLowEnergyState state);
    public static event BluetoothStateChanged BluetoothStateChangedEvent;

    static BluetoothLowEnergyState state = BluetoothLowEnergyState.POWERED_ON;

    public static BluetoothLowEnergyState GetBluetoothLEStatus() => state;

    /// <summary>Asks the phone to turn Bluetooth on: a powered-off, unknown or unauthorized
    /// adapter turns on (raising the event); other states stay.</summary>
    public static void EnableBluetooth()
    {
        Debug.Log("BluetoothState: EnableBluetooth requested (adapter " + state + ")");
        if (state == BluetoothLowEnergyState.POWERED_OFF || state == BluetoothLowEnergyState.UNKNOWN || state == BluetoothLowEnergyState.UNAUTHORIZED)
            SetState(BluetoothLowEnergyState.POWERED_ON);
    }

    public static void Init()
    {
        Debug.Log("BluetoothState: Init (adapter " + state + ")");
        BluetoothStateChangedEvent?.Invoke(state);
    }

    /// <summary>Host-facing: the adapter's state changes; raises the event.</summary>
    public static void SetState(BluetoothLowEnergyState newState)
    {
        state = newState;
        Debug.Log("BluetoothState: adapter " + state);
        BluetoothStateChangedEvent?.Invoke(state);
    }

    /// <summary>Host-facing: adapter on, no subscriber (fresh start).</summary>
    public static void Reset() { state = BluetoothLowEnergyState.POWERED_ON; BluetoothStateChangedEvent = null; }
}

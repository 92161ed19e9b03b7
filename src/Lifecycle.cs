/*
 * Schedules a hotspot's spawns. The time since a phase-shifted start of the current UTC year is
 * divided into periods of SpawnEvery() milliseconds. Each time the period index changes, a roll
 * from RandomManager decides whether to activate or deactivate. Activation picks a pin by rarity,
 * copies it, chooses a piece that has not reached its collect limit, hands it to the Hotspot
 * through ChangePin and raises ActivateEvent. Consuming the Hotspot also deactivates, and
 * assigning JSON to OnlineDataJson replaces Data at run time.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LifecycleData
{
    [Header("Spawn every:")]
    public int Days;
    public int Hours;
    public int Minutes;
    public int Seconds = 1;
    public int Milliseconds;
    /// <summary>
    /// Scales the start offset: Lifecycle.Start shifts each unit of the start point by this
    /// fraction of the matching period field.
    /// </summary>
    [Tooltip("Change the phase of the spawns (0f-1f).")]
    public float Phase;

    [Header("Spawn probability settings:")]
    [Tooltip("Expressed in percent. 100 = Spawn everytime.")]
    [Range(0f,100f)]
    public int ChanceOfSpawn = 50;

    /// <summary>
    /// Only Common and Rare are passed to RandomManager. Start logs an error unless all three add
    /// up to 100.
    /// </summary>
    [Header("Rarity probability settings. ! The total has to make 100% !")]
    [Tooltip("Expressed in percent. 100 = Legendary everytime. Used at spawn time.")]
    [Range(0f, 100f)]
    public int LegendaryChances = 5;
    [Tooltip("Expressed in percent. 100 = Rare everytime. Used at spawn time.")]
    [Range(0f, 100f)]
    public int RareChances = 30;
    [Tooltip("Expressed in percent. 100 = Common everytime. Used at spawn time.")]
    [Range(0f, 100f)]
    public int CommonChances = 65;

    public long SpawnEvery()
    {
        // The total is in milliseconds, e.g. 1 minute 30 seconds gives 90000. The sum is taken in
        // long, so periods of 25 days or more do not overflow.
        return this.Days * 86400000L + this.Hours * 3600000L + this.Minutes * 60000L + this.Seconds * 1000L + this.Milliseconds;
    }
}

public class Lifecycle : MonoBehaviour
{
    public LifecycleData Data;
    private System.DateTime startOfTheYear;
    private System.TimeSpan msSinceStartOfTheYear;

    private Hotspot hotspot;
    private RandomManager randomManager;

    /// <summary>
    /// Index of the current period since startOfTheYear. It is saved to PlayerPrefs on consumption
    /// and compared in activate.
    /// </summary>
    private long spawnIteration;
    /// <summary>
    /// Starts at 0, so no decision is made in period 0. The first frame that sees any other index
    /// makes one.
    /// </summary>
    private long previousSpawnIteration;

    private bool frozen;

    public event System.Action ActivateEvent;
    public event System.Action DeactivateEvent;

    private LifecycleData onlineData;
    /// <summary>
    /// Assigning LifecycleData JSON here replaces Data; Update parses it whenever it differs from
    /// the last text parsed.
    /// </summary>
    public string OnlineDataJson;
    private string currentDataJson;

    /// <summary>
    /// Milliseconds elapsed in the current period, taken as the remainder of the division in
    /// updateStatus.
    /// </summary>
    public float SpawnedSince;

    // Use this for initialization
    void Awake ()
    {
        hotspot = gameObject.GetComponent<Hotspot>();
        randomManager = gameObject.GetComponent<RandomManager>();
    }

    private void OnEnable()
    {
        hotspot.ConsumeEvent += deactivate;
    }
    private void OnDisable()
    {
        hotspot.ConsumeEvent -= deactivate;
    }

    private void Start()
    {
        if (Data.LegendaryChances + Data.RareChances + Data.CommonChances != 100)
        {
            Debug.LogError(name + "'s Lifecycle script probablility != 100%.");
        }

        // The start point is January 1 of the current UTC year, shifted by Phase times each field;
        // for example, Hours 2 with Phase 0.5 gives 01:00. It is rebuilt only here and in
        // OnApplicationPause, so a new Phase takes effect only at those points.
        startOfTheYear = new System.DateTime((System.DateTime.UtcNow.Year), 1, 1 + (int)(Data.Days * Data.Phase), (int)(Data.Hours * Data.Phase), (int)(Data.Minutes * Data.Phase), (int)(Data.Seconds * Data.Phase), (int)(Data.Milliseconds * Data.Phase));

        currentDataJson = JsonUtility.ToJson(Data);
        // With both texts equal, Update does no parsing until OnlineDataJson is changed.
        OnlineDataJson = currentDataJson;
    }

    private void OnApplicationPause(bool pause)
    {
        startOfTheYear = new System.DateTime((System.DateTime.UtcNow.Year), 1, 1 + (int)(Data.Days * Data.Phase), (int)(Data.Hours * Data.Phase), (int)(Data.Minutes * Data.Phase), (int)(Data.Seconds * Data.Phase), (int)(Data.Milliseconds * Data.Phase));
    }

    // Update is called once per frame
    void Update () {
        if (!frozen)
        {
            updateStatus();
        }

        // A parse failure clears OnlineDataJson and skips the rest of this frame, so the current
        // Data stays in place.
        if (currentDataJson != OnlineDataJson && !string.IsNullOrEmpty(OnlineDataJson))
        {
            if (onlineData == null)
            {
                onlineData = new LifecycleData();
            }

            try
            {
                onlineData = JsonUtility.FromJson<LifecycleData>(OnlineDataJson);
            }
            catch(System.Exception e)
            {
                Debug.LogError(e.Message);
                OnlineDataJson = string.Empty;
                return;
            }

            currentDataJson = OnlineDataJson;
        }

        // Data becomes the parsed object itself, so afterwards Data and onlineData refer to the
        // same instance.
        if(onlineData != null && Data != onlineData)
        {
            Data = onlineData;
        }
    }

    /// <summary>
    /// For each piece index, counts pins with the same Name, in the user collection or the scene,
    /// whose piece is offered or obtained. It returns the first index below NbreMaxCollect. For
    /// example, counts 2, 1, 0 with a limit of 2 return piece 1; if every piece is at the limit, it
    /// returns false with -1.
    /// </summary>
    private bool pinPartCanBeActivated(PinData _pinData, out int _pieceID)
    {
        Pin[] offeredPins = FindObjectsOfType<Pin>();

        List<Pin> tmpList = UserPinsCollection.GetPins();
        
        tmpList.AddRange(offeredPins);
        List<Pin> pinsOfType = tmpList.FindAll(n => n.PinData.Name == _pinData.Name);

        List<int> result = new List<int>();

        foreach (PinPieceData p in _pinData.Pieces)
        {
            result.Add(0);
        }

        for (int i=0; i<pinsOfType.Count; i++)
        {
            for (int j=0; j< pinsOfType[i].PinData.Pieces.Count; j++)
            {
                if (pinsOfType[i].PinData.Pieces[j].Offered || pinsOfType[i].PinData.Pieces[j].Obtained)
                    result[j]++;
            }
        }

        for(int k=0; k<result.Count; k++)
        {
            if (result[k] < _pinData.NbreMaxCollect)
            {
                _pieceID = k;
                return true;
            }
        }
        
        _pieceID = -1;
        return false;
    }
    

    private void activate()
    {
        if (ActivateEvent != null)
        {            
            // GetInt returns 0 for a missing key. A stored value equal to this iteration means the
            // hotspot was consumed in this period, so it stays deactivated.
            if (spawnIteration != PlayerPrefs.GetInt(gameObject.name))
            {
                Pin p = randomManager.GetRandomPin(spawnIteration, Data.CommonChances, Data.RareChances);
                if (p == null)
                {
                    return;
                }

                // The JSON round trip gives a separate PinData, so clearing Offered and marking
                // the chosen piece leave the pin returned by RandomManager unchanged.
                string serializedPin = JsonUtility.ToJson(p.PinData);

                // Pin is a component, so a temporary GameObject hosts it. Unity defers the Destroy
                // until the end of the frame.
                GameObject tmpGo = new GameObject();
                tmpGo.AddComponent<Pin>();
                Pin tmpPin = tmpGo.GetComponent<Pin>();
                Destroy(tmpGo);
                tmpPin.PinData = JsonUtility.FromJson<PinData>(serializedPin);


                foreach (PinPieceData ppd in tmpPin.PinData.Pieces)
                {
                    ppd.Offered = false;
                }

                int pieceIndex=0;
                if(!pinPartCanBeActivated(tmpPin.PinData, out pieceIndex))
                {
                    return;
                }

                tmpPin.PinData.Pieces[pieceIndex].Offered = true;
                // UniqueID joins the hotspot ID, spawn iteration, pin name and UTC time
                // (yyyyMMddHHmmss) with underscores.
                tmpPin.PinData.UniqueID = hotspot.ID.ToString() + "_" + spawnIteration.ToString() + "_" + tmpPin.PinData.Name + "_" + System.DateTime.UtcNow.ToString("yyyyMMddHHmmss");
                
                // RequireReceiver logs an error if no component on this GameObject has a ChangePin
                // method; the Hotspot provides one.
                SendMessage("ChangePin", tmpPin, SendMessageOptions.RequireReceiver);
                ActivateEvent();
            }
            else
            {
                deactivate();
            }
        }
    }

    private void deactivate()
    {
        if (DeactivateEvent != null)
        {
            DeactivateEvent();
        }
    }

    /// <summary>
    /// While frozen, no periods are evaluated, so nothing spawns or despawns; online data is still
    /// applied.
    /// </summary>
    public void Freeze()
    {
        frozen = true;
    }

    public void Unfreeze()
    {
        frozen = false;
    }

    /// <summary>
    /// Fraction of the period that has elapsed; for example, 5,400,000 of 7,200,000 ms gives 0.75.
    /// </summary>
    public float GetAge()
    {
        return SpawnedSince / Data.SpawnEvery();
    }

    public float GetRemainingTime()
    {
        return (Data.SpawnEvery() - SpawnedSince);
    }

    #region Quest Management

    private void updateStatus()
    {
        msSinceStartOfTheYear = System.DateTime.UtcNow - startOfTheYear;
        long remainingTime = -1;
        // For example, a 2-hour period (7,200,000 ms) and 5.5 hours since the start give iteration
        // 2, with 5,400,000 ms left over in SpawnedSince.
        spawnIteration = System.Math.DivRem((long)msSinceStartOfTheYear.TotalMilliseconds, Data.SpawnEvery(), out remainingTime);

        SpawnedSince = remainingTime;

        if (spawnIteration != previousSpawnIteration)
        {
            previousSpawnIteration = spawnIteration;
            // Runs once per period change rather than every frame, so each period gets a single
            // decision.
            int spawnDice = randomManager.GetSpawnDice(spawnIteration);

            if (spawnDice < Data.ChanceOfSpawn)
                activate();
            else
                deactivate();
        }
    }
    #endregion
    public long GetSpawnIteration()
    {
        return spawnIteration;
    }
}

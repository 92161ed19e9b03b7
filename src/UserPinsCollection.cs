/*
 * Holds the user's collected pins as Pin objects instantiated under PinsButtonsParent, one per
 * collected copy, and keeps the collection buttons in step with them. Awake clears placeholder
 * children, loads the saved collection and adds a button for each Pin found under this object.
 * AddToCollection either merges incoming PinData into an incomplete copy of the same name or
 * instantiates the matching prefab as a new copy. It then saves and reports the number of
 * completed pins to analytics. GetPins is the shared query that other components, such as the
 * empty-collection text, use to read the collection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using Random = System.Random;

/*
Every time a new pin is instantiated, this script is called
*/
public class UserPinsCollection : GenericSingletonClass<UserPinsCollection>
{
    public GameObject PinsButtonsParent;
    public GameObject PinButtonTemplate;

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

    List<GameObject> pinButtonsRef = new List<GameObject>();

    public override void Awake()
    {
        base.Awake();

        // delete button dummies in the collection
        foreach (Transform child in PinsButtonsParent.transform)
        {
            // Destroys whatever placeholder children the parent holds in the scene before the
            // loaded collection is built.
            Destroy(child.gameObject);
        }

        // Loading runs before buttons are built from the Pin components found below.
        DataSaver.LoadUserPinsCollection();

        Pin[] list = GetComponentsInChildren<Pin>();

        foreach (var t in list)
        {
            // Each Pin either gets its own button or refreshes the one already bound to the same
            // PinData.
            addPinButtonVisual(t, 0);
        }
    }


    /**
     * Returns ALL the pins in the user's collection
     */
    public static List<Pin> GetPins()
    {
        // Rebuilt from the scene hierarchy on each call, so the list reflects instantiations made
        // since the last call; GetComponentsInChildren without arguments skips inactive objects.
        GameObject collection = UserPinsCollection.Instance.PinsButtonsParent.gameObject;
        Pin[] list = collection.GetComponentsInChildren<Pin>();
        return new List<Pin>(list);
    }


    /**
     * This creates a new pin button in the pins collection.
     */
    void addPinButtonVisual(Pin _pin, int pieceSlot)
    {
        if (pinButtonsRef.Count == 0) // if there are no pins yet
        {
            // An empty button list goes straight to instantiation, the same as the no-match path
            // below.
            var pinButton = Instantiate(PinButtonTemplate, PinsButtonsParent.transform);
            pinButtonsRef.Add(pinButton);
            pinButton.GetComponentInChildren<PinButton>().Setup(_pin.PinData);
        }
        else // if there is at least one pin already
        {
            for (int i = 0; i < pinButtonsRef.Count; i++) // check from all pins
            {
                PinButton pin = pinButtonsRef[i].GetComponent<PinButton>();
                PinData data = pin.pinDataRef;

                if (data == _pin.PinData) // we want that same ref only
                {
                    // A match is re-run through Setup so its new-icon follows the current New
                    // flag, and no second button is made.
                    pin.Setup(_pin.PinData);
                    return;
                }
            }
            // otherwise, instantiate a new pin
            var pinButton = Instantiate(PinButtonTemplate, PinsButtonsParent.transform);
            pinButtonsRef.Add(pinButton);
            pinButton.GetComponentInChildren<PinButton>().Setup(_pin.PinData);
        }
    }


    private void activatePiece(GameObject _pinInstance)
    {
        Pin p = _pinInstance.GetComponent<Pin>();
        // PinButton.OnEnable picks this flag up, plays the grow-in animation and clears it.
        p.PinData.FreshlyArrivedInCollection = true;
        // Each activation appends one entry, so a pin activated three times carries three
        // timestamps.
        p.PinData.FoundAtTimestamps.Add(DateTime.UtcNow.ToString());

        // Every piece the incoming data offers becomes obtained; for example, Offered
        // [true,false,true] sets pieces 0 and 2.
        for (int j = 0; j < p.PinData.Pieces.Count; j++)
        {
            if (p.PinData.Pieces[j].Offered) // is a piece offered
            {
                p.PinData.Pieces[j].Obtained = true;
            }
        }
    }


    public void AddToCollection(Pin _pin)
    {
        // The PinData overload decides where the data goes. The save follows it, so every addition
        // is persisted, including a piece merged into an existing copy.
        AddToCollection(_pin.PinData);
        DataSaver.SaveUserPinsCollection();

        // count completed pins
        int completedPins = 0;

        // Counts across all copies, so pin_index is the total completed count, not the added pin's
        // position: with three completed pins, every later addition reports 3.
        List<Pin> pins = GetPins();
        for (int i = 0; i < pins.Count; i++)
        {
            if (pins[i].PinData.HasAllPieces())
            {
                completedPins++;
            }
        }

        // count the first one instantly, just because it is the first one
        if (completedPins > 0)
        {
            // Track the custom event
            Analytics.CustomEvent("got_pin", new Dictionary<string, object>
            {
                {"pin_index", completedPins}
            });
        }
    }


    public void AddToCollection(PinData _pin)
    {
        // Copies are grouped by Name; which branch runs below depends on how many copies already
        // exist and whether they are complete.
        List<Pin> currentUserPinsOfThatKind = GetPins().FindAll(n => n.PinData.Name == _pin.Name);

        if (currentUserPinsOfThatKind.Count == 0)
        {
            GameObject tempInstance = null;

            // _pin.Name must match one of the ten prefab cases, since tempInstance is dereferenced
            // right after the switch.
            switch (_pin.Name)
            {
                case Names.Jersey:
                    tempInstance = Instantiate(Jersey, PinsButtonsParent.transform);
                    break;
                case Names.Rings:
                    tempInstance = Instantiate(Rings, PinsButtonsParent.transform);
                    break;
                case Names.Snowflake:
                    tempInstance = Instantiate(Snowflake, PinsButtonsParent.transform);
                    break;
                case Names.Snowglobe:
                    tempInstance = Instantiate(Snowglobe, PinsButtonsParent.transform);
                    break;
                case Names.Snowman:
                    tempInstance = Instantiate(Snowman, PinsButtonsParent.transform);
                    break;
                case Names.Excellence:
                    tempInstance = Instantiate(Excellence, PinsButtonsParent.transform);
                    break;
                case Names.Friendship: 
                    tempInstance = Instantiate(Friendship, PinsButtonsParent.transform);
                    break;
                case Names.Respect:
                    tempInstance = Instantiate(Respect, PinsButtonsParent.transform);
                    break;
                case Names.Olympian:
                    tempInstance = Instantiate(Olympian, PinsButtonsParent.transform);
                    break;
                case Names.Pavilion:
                    tempInstance = Instantiate(Pavilion, PinsButtonsParent.transform);
                    break;
            }

            // The instance holds the same PinData object that was passed in, so activatePiece's
            // changes show on the caller's data too.
            tempInstance.GetComponent<Pin>().PinData = _pin;
            activatePiece(tempInstance);
        }
        else // if this pin has a few instances of itself already
        {
            // Stays true only if every existing copy of this name has all its pieces.
            bool allPiecesForThisPinHaveAlreadyBeenCollected = true;

            // for each of the type of pin that we have already
            foreach (var thisType in currentUserPinsOfThatKind)
            {
                // if at least one type does not have all proper pieces...
                if ( !thisType.PinData.HasAllPieces() )
                {
                    // For each incomplete copy, the lowest index that the incoming data offers
                    // ends the call. If the data offers no index within this copy's piece count,
                    // the next copy is tried; if none remains, the flag stays false and the error
                    // branch below runs.
                    allPiecesForThisPinHaveAlreadyBeenCollected = false;

                    // for each piece offered by the give pin data new instance, check if some match
                    for (int i = 0; i < thisType.PinData.Pieces.Count; i++)
                    {
                        // _pin.Pieces needs at least as many entries as the copy's. Example: the
                        // copy holds [true,false] and the incoming data offers [false,true]; index
                        // 0 is skipped and index 1 fills the gap, merging timestamps without
                        // creating an instance or setting FreshlyArrivedInCollection.
                        if ( !thisType.PinData.Pieces[i].Obtained && _pin.Pieces[i].Offered)
                        {
                            thisType.PinData.FoundAtTimestamps.AddRange(_pin.FoundAtTimestamps);
                            thisType.PinData.Pieces[i].Obtained = true;
                            return;
                        }
                        else if(thisType.PinData.Pieces[i].Obtained && _pin.Pieces[i].Offered)
                        {
                            // The offered piece is already held by this copy, so the incoming data
                            // becomes a separate new copy instead; with copy [true,false] and
                            // offer [true,false], index 0 lands here.
                            GameObject tempInstance = null;

                            switch (_pin.Name)
                            {
                                case Names.Jersey:
                                    tempInstance = Instantiate(Jersey, PinsButtonsParent.transform);
                                    break;
                                case Names.Rings:
                                    tempInstance = Instantiate(Rings, PinsButtonsParent.transform);
                                    break;
                                case Names.Snowflake:
                                    tempInstance = Instantiate(Snowflake, PinsButtonsParent.transform);
                                    break;
                                case Names.Snowglobe:
                                    tempInstance = Instantiate(Snowglobe, PinsButtonsParent.transform);
                                    break;
                                case Names.Snowman:
                                    tempInstance = Instantiate(Snowman, PinsButtonsParent.transform);
                                    break;
                                case Names.Excellence:
                                    tempInstance = Instantiate(Excellence, PinsButtonsParent.transform);
                                    break;
                                case Names.Friendship:
                                    tempInstance = Instantiate(Friendship, PinsButtonsParent.transform);
                                    break;
                                case Names.Respect:
                                    tempInstance = Instantiate(Respect, PinsButtonsParent.transform);
                                    break;
                                case Names.Olympian:
                                    tempInstance = Instantiate(Olympian, PinsButtonsParent.transform);
                                    break;
                                case Names.Pavilion:
                                    tempInstance = Instantiate(Pavilion, PinsButtonsParent.transform);
                                    break;
                            }

                            tempInstance.GetComponent<Pin>().PinData = _pin;
                            activatePiece(tempInstance);
                            return;
                        }
                    }
                }
            }

            // means that we already have all possible pieces for this pin if this is true
            if (allPiecesForThisPinHaveAlreadyBeenCollected && currentUserPinsOfThatKind.Count < _pin.NbreMaxCollect)
            {
                // Reached only when every copy is complete and there are fewer copies than
                // NbreMaxCollect: with a limit of 3 and two complete copies a third is made, while
                // with three copies it goes to the error branch.
                GameObject tempInstance = null;

                switch (_pin.Name)
                {
                    case Names.Jersey:
                        tempInstance = Instantiate(Jersey, PinsButtonsParent.transform);
                        break;
                    case Names.Rings:
                        tempInstance = Instantiate(Rings, PinsButtonsParent.transform);
                        break;
                    case Names.Snowflake:
                        tempInstance = Instantiate(Snowflake, PinsButtonsParent.transform);
                        break;
                    case Names.Snowglobe:
                        tempInstance = Instantiate(Snowglobe, PinsButtonsParent.transform);
                        break;
                    case Names.Snowman:
                        tempInstance = Instantiate(Snowman, PinsButtonsParent.transform);
                        break;
                    case Names.Excellence:
                        tempInstance = Instantiate(Excellence, PinsButtonsParent.transform);
                        break;
                    case Names.Friendship:
                        tempInstance = Instantiate(Friendship, PinsButtonsParent.transform);
                        break;
                    case Names.Respect:
                        tempInstance = Instantiate(Respect, PinsButtonsParent.transform);
                        break;
                    case Names.Olympian:
                        tempInstance = Instantiate(Olympian, PinsButtonsParent.transform);
                        break;
                    case Names.Pavilion:
                        tempInstance = Instantiate(Pavilion, PinsButtonsParent.transform);
                        break;
                }

                tempInstance.GetComponent<Pin>().PinData = _pin;
                activatePiece(tempInstance);
            }
            else
            {
                // Reached when all copies are complete and already at the NbreMaxCollect limit, or
                // when the incoming data offers no piece that any incomplete copy can use;
                // Debug.Break pauses the editor player.
                Debug.LogError("You shouldn't see this");
                Debug.Break();
            }
        }
    }
}

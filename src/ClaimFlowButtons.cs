/*
 * Drives the detail panel for one pin. Init spawns the visual prefab matching the pin's Name and
 * sets the claim button's label, an obtained/total pieces counter and a status message based on
 * the pieces. Update watches PindataRef.Claimed and, when it flips, relabels the button and closes
 * the panel if the QR panel is showing. ClaimButtonClick passes a complete pin to the PinChecker
 * on this object when the user infos report success, and opens a login canvas otherwise. It closes
 * the panel for an incomplete pin, and closing always destroys this whole GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using QRCode;
using I2.Loc;
using Telbereldata;

public class ClaimFlowButtons : MonoBehaviour {

    public PinData PindataRef;
    public Transform PinVisualInstanceParent;
    public Image PinDetailImage;
    public Button PinDetailClaimButton;
    public Text PiecesPellet;
    public Text DetailText;
    PinButton pinButton;

    /// <summary>
    /// Holds the Claimed value seen on the previous frame; Update compares against it so it reacts
    /// only to changes.
    /// </summary>
    bool prevClaimed;

    public GameObject QRPanel;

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

    // Use this for initialization
    public void Init(PinData _pindataRef, PinButton _pinButton) {
        // Call this before the first Update, which reads PindataRef.Claimed with no null check.
        pinButton = _pinButton;
        PindataRef = _pindataRef;
        setupImage(PindataRef);
        setupClaimButton(PindataRef, PinDetailClaimButton);
        setupCountPellet(PindataRef, PiecesPellet);
        setupDetailText(PindataRef, DetailText);
    }

	void Update () {
		// prevClaimed starts as false, so a pin that is already claimed at Init enters this branch
		// on the first frame. That relabels the button and closes the panel if the QR panel is up.
		if (prevClaimed != PindataRef.Claimed)
        {
            setupClaimButton(PindataRef, PinDetailClaimButton);

            if (QRPanel.activeInHierarchy)
            {
                HardClose();
            }
        }

        prevClaimed = PindataRef.Claimed;
	}

    void setupImage(PinData _pindataRef) 
    {
        PindataRef = _pindataRef;

        GameObject _pinInstance = null;

        // Each Names value maps to one prefab field assigned in the inspector; the copy is spawned
        // as a child of PinVisualInstanceParent.
        switch (PindataRef.Name)
        {
            case Names.Jersey:
                _pinInstance = Instantiate(Jersey, PinVisualInstanceParent);
                break;
            case Names.Rings:
                _pinInstance = Instantiate(Rings, PinVisualInstanceParent);
                break;
            case Names.Snowflake:
                _pinInstance = Instantiate(Snowflake, PinVisualInstanceParent);
                break;
            case Names.Snowglobe:
                _pinInstance = Instantiate(Snowglobe, PinVisualInstanceParent);
                break;
            case Names.Snowman:
                _pinInstance = Instantiate(Snowman, PinVisualInstanceParent);
                break;
            case Names.Excellence:
                _pinInstance = Instantiate(Excellence, PinVisualInstanceParent);
                break;
            case Names.Friendship:
                _pinInstance = Instantiate(Friendship, PinVisualInstanceParent);
                break;
            case Names.Respect:
                _pinInstance = Instantiate(Respect, PinVisualInstanceParent);
                break;
            case Names.Olympian:
                _pinInstance = Instantiate(Olympian, PinVisualInstanceParent);
                break;
            case Names.Pavilion:
                _pinInstance = Instantiate(Pavilion, PinVisualInstanceParent);
                break;
            default:
                break;
        }

        // Hands the spawned visual the same PinData instance this panel uses.
        _pinInstance.GetComponent<AdjustPinsPartsAlpha>().pindata = _pindataRef;

    }

    private void setupClaimButton(PinData _pindataRef, Button _claimButton)
    {
        // Both checks can apply: for a claimed pin that still has missing pieces, the second label
        // overwrites the first, and both branches add a HardClose listener.
        if (_pindataRef.Claimed)
        {
            _claimButton.GetComponentInChildren<Text>().text = ScriptLocalization.Close;

            _claimButton.onClick.AddListener(() => { 
                HardClose();
            });
        }

        if (getMissingPiecesCount(_pindataRef) > 0)
        {
            _claimButton.GetComponentInChildren<Text>().text = ScriptLocalization.Continue_the_quest;
            _claimButton.onClick.AddListener(() => {
                HardClose();
            });
        }

    }

    private void setupCountPellet(PinData _pindataRef, Text _pelletText)
    {
        // The counter reads obtained over total; for example, 2 of 3 pieces obtained shows "2/3".
        int _totalCount = _pindataRef.Pieces.Count;        
        _pelletText.text = getGottenPiecesCount(_pindataRef) + "/" + _totalCount;
    }

    private void setupDetailText(PinData _pindataRef, Text _text)
    {
        int missingPieces = getMissingPiecesCount(_pindataRef);

        // A complete pin with a single piece gets a different congratulation from one that needed
        // several.
        if (missingPieces == 0) {
            if (getGottenPiecesCount(_pindataRef) == 1)
            {
                _text.text = ScriptLocalization.Congratulation__you_can_claim_your_pin;
            }
            else
            {
                _text.text = ScriptLocalization.Congratulation__you_got_all_the_pieces_you_can_now;
            }
        }
        else if (missingPieces == 1)
        {
            _text.text = ScriptLocalization.Only_one_last_missing_piece_for_a_complete_pin_tha;
        }
        else if (missingPieces > 1)
        {
            _text.text = ScriptLocalization.Collect_the_remaining_pieces_to_claim_your_pin;
        }
        else {
            Debug.LogError("// Error -> Impossible to have < -1 missing pieces");

        }

        // This check runs last, so a claimed pin shows this message whatever its piece count.
        if (_pindataRef.Claimed)
        {
            _text.text = ScriptLocalization.This_gift_has_alreadybeen_claimed_;
        }

    }


    int getGottenPiecesCount(PinData _pindataRef)
    {
        int _gottenCount = 0;

        for (int k = 0; k < _pindataRef.Pieces.Count; k++)
        {
            if (_pindataRef.Pieces[k].Obtained)
            {
                _gottenCount++;
            }
        }

        return _gottenCount;
    }
    int getMissingPiecesCount(PinData _pindataRef)
    {
        int _gottenCount = getGottenPiecesCount(_pindataRef);
        int _totalCount = _pindataRef.Pieces.Count;
        // This can't go negative, since obtained pieces are counted from the same list; for
        // example, 5 pieces with 3 obtained gives 2.
        int _missingCount = _totalCount - _gottenCount;

        return _missingCount;
    }

    public void ClaimButtonClick()
    {
        // Only a pin with every piece obtained goes on to the login or claim step; any other pin
        // just closes the panel.
        if (PindataRef.HasAllPieces())
        {
            if (UserSettingsManager.Instance.UserInfos().success)
            {

                // The claim itself is handled by the PinChecker component on this same GameObject,
                // which is given the pin and its button.
                GetComponent<PinChecker>().StartChecks(PindataRef, pinButton);

            }
            else 
            {
                // Without successful user infos, a login canvas prefab is loaded from Resources
                // and instantiated with no parent, and no claim is attempted.
                GameObject loginCanvas = Instantiate(Resources.Load("LoginCanvas", typeof(GameObject))) as GameObject;
            }
        }
        else {
            HardClose();
        }

    }


    public void HardClose()
    {
        // Destroys the entire GameObject this component sits on, not just the component.
        Destroy(gameObject);
    }
}

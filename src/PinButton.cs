/*
 * One button in the pin collection. OnEnable takes its PinData from Setup or, failing that, from
 * the Pin on the same object. For pins flagged as freshly arrived it plays a one-time grow-in
 * animation. Update keeps the new-icon in step with the pin's completion and claim state, and
 * ShowDetailPanel opens a claim panel for the pin.
 */
using UnityEngine;
using UnityEngine.UI;

public class PinButton : MonoBehaviour
{
    public PinData pinDataRef { get; private set; }
    public Image PinIcon;
    public Text Label;
    public GameObject NewIcon;
    public Animator anim;
    public GameObject PinPartImageGameobject;

    //pinsdetailpaneltemplate
    public GameObject PinclaimPanelTemplate;
    private GameObject pinClaimerPanel;
    private ScrollRect scrollRect;

    private Vector3 scale;
    private float interpolator = 1f;

    private void OnEnable()
    {
        if (pinDataRef == null)
        {
            pinDataRef = GetComponent<Pin>().PinData;
        }

        if (pinDataRef.FreshlyArrivedInCollection)
        {
            scale = transform.localScale;
            // Grows from zero to the stored scale over about half a second, as interpolator rises
            // by twice the frame time.
            interpolator = 0f;

            // Clearing the flag and saving makes the animation play only once per arrival.
            pinDataRef.FreshlyArrivedInCollection = false;

            if (!pinDataRef.HasAllPieces()) // not complete
            {
                pinDataRef.New = false;
                NewIcon.SetActive(false);
            }
            DataSaver.SaveUserPinsCollection();
        }
    }

    private void Update()
    {
        if (interpolator < 1f)
        {
            transform.localScale = Vector3.Lerp(Vector3.zero, scale, interpolator);
            interpolator += Time.deltaTime * 2f;
        }
        else
        {
            interpolator = 1f;
        }

        // The icon is shown exactly while the pin is complete and unclaimed, so on the next frame
        // this overrides whatever Setup or MarkAsRead set.
        if (pinDataRef.HasAllPieces() && !pinDataRef.Claimed)
        {
            if (!NewIcon.activeInHierarchy) { NewIcon.SetActive(true); }
        }
        else
        {
            if (NewIcon.activeInHierarchy) { NewIcon.SetActive(false); }
        }
    }

    public void ShowDetailPanel()
    {
        // instantiate the template panel, from there this class will get a reference to the pinData
        pinClaimerPanel = Instantiate(PinclaimPanelTemplate);
        pinDataRef = GetComponent<Pin>().PinData;
        pinClaimerPanel.GetComponent<ClaimFlowButtons>().Init(pinDataRef, this);
    }

    public void Setup(PinData _pinDataRef)
    {
        pinDataRef = _pinDataRef;
        NewIcon.SetActive(pinDataRef.New);
    }

    public void MarkAsRead()
    {
        pinDataRef.New = false;
        DataSaver.SaveUserPinsCollection();
        NewIcon.SetActive(false);
    }
}

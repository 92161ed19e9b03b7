/*
 * A warning popup. On start it adds the coach prefab chosen in user settings under coachParent,
 * and it removes itself when OK is pressed.
 */
using UnityEngine;

public class TooFarAwayWarning : MonoBehaviour {
    public GameObject coachParent;
    public GameObject CoachF;
    public GameObject CoachM;

    // Use this for initialization
    void Start () {
        switch (UserSettingsManager.Instance.Settings().Coach)
        {
            case Coach.F:
                GameObject.Instantiate(CoachF, coachParent.transform);
                break;
            case Coach.M:
                GameObject.Instantiate(CoachM, coachParent.transform);
                break;
        }
    }

    public void OkButtonAction()
    {
        // Destroys the whole popup, including the coach.
        Destroy(gameObject);
    }
}

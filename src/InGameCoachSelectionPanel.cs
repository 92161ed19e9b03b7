/*
 * Shows the saved coach choice in two toggles on Start and writes the user's pick back to the
 * settings object when a toggle turns on. Both buttons just destroy the panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InGameCoachSelectionPanel : MonoBehaviour
{
    public Toggle CoachM_Toggle;
    public Toggle CoachF_Toggle;

    // Use this for initialization
    void Start()
    {
        // A coach value other than F or M leaves both toggles as they were set in the scene.
        switch (UserSettingsManager.Instance.Settings().Coach)
        {
            case Coach.F:
                CoachF_Toggle.isOn = true;
                CoachM_Toggle.isOn = false;
                break;

            case Coach.M:
                CoachF_Toggle.isOn = false;
                CoachM_Toggle.isOn = true;
                break;
        }
    }

    /// <summary>
    /// Only a toggle turning on writes the setting; the callback for a toggle turning off changes
    /// nothing.
    /// </summary>
    public void Coach_M_ToggleAction()
    {
        if (CoachM_Toggle.isOn)
        {
            UserSettingsManager.Instance.Settings().Coach = Coach.M;
        }
    }

    public void Coach_F_ToggleAction()
    {
        if (CoachF_Toggle.isOn)
        {
            UserSettingsManager.Instance.Settings().Coach = Coach.F;
        }
    }

    public void BackButtonAction()
    {
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Behaves like Back; the choice was already written by the toggle handlers, and nothing here
    /// saves it.
    /// </summary>
    public void ConfirmCoachSelectionButtonAction()
    {
        GameObject.Destroy(gameObject);
    }
}

/*
 * Runs the first-launch flow: a terms screen, a language choice, a coach choice, then ten tutorial
 * pages shown one at a time, with every panel switch going through activatePanel. Start loads the
 * saved UserSettings, creating defaults when none come back. It opens the terms screen unless the
 * terms were already accepted, in which case it goes straight to page one. The terms toggle
 * becomes usable only after the text is scrolled to the bottom, and the validate button follows
 * the toggle only near the bottom. Confirming a coach saves the acceptance; finishing or skipping
 * the tutorial saves the seen flag and loads scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OnboardingNavigation : MonoBehaviour
{

    /// <summary>
    /// Exactly one of these thirteen panels is active after each activatePanel call.
    /// </summary>
    public GameObject TandCs_Panel;
    public GameObject Language_Panel;
    public GameObject CoachSelection_Panel;
    public GameObject Page1_Panel;
    public GameObject Page2_Panel;
    public GameObject Page3_Panel;
    public GameObject Page4_Panel;
    public GameObject Page5_Panel;
    public GameObject Page6_Panel;
    public GameObject Page7_Panel;
    public GameObject Page8_Panel;
    public GameObject Page9_Panel;
    public GameObject Page10_Panel;


    public GameObject CoachParent_Page1;
    public GameObject CoachParent_Page2;
    public GameObject CoachParent_Page3;
    public GameObject CoachParent_Page4;
    public GameObject CoachParent_Page5;
    public GameObject CoachParent_Page6;
    public GameObject CoachParent_Page7;
    public GameObject CoachParent_Page8;
    public GameObject CoachParent_Page9;
    public GameObject CoachParent_Page10;
    

    /// <summary>
    /// TandCs_ValidateButtonAction ticks the toggle for the current language, so the language
    /// screen opens with a choice already made.
    /// </summary>
    public Toggle Lang_English;
    public Toggle Lang_French;
    public Toggle Lang_German;
    public Toggle Lang_Japanese;
    public Toggle Lang_Italian;
    public Toggle Lang_Chinese;
    public Toggle Lang_Russian;
    public Toggle Lang_Korean;

    /// <summary>
    /// Low values of this scrollbar are treated below as being at or near the end of the terms
    /// text.
    /// </summary>
    public Scrollbar TandCs_Scrollbar;
    public Toggle TandCs_Toggle;
    public Button TandCs_Button;

    public Toggle CoachM_Toggle;
    public Toggle CoachF_Toggle;
    public Button CoachSelectionButton;

    /// <summary>
    /// A single settings object is shared by all handlers: it is loaded in Start, changed by the
    /// coach toggles and the confirm and skip actions, and written back through DataSaver.
    /// </summary>
    UserSettings settings;

    // Use this for initialization
    void Start()
    {
        // When loading leaves settings null, defaults are created so the later handlers can write
        // to it without a null check.
        DataSaver.LoadUserSettings(ref settings);
        if (settings == null)
        {
            settings = new UserSettings();                      // Initializes default settings
        }

        // Users who already accepted the terms skip the terms, language and coach screens and land
        // on page one.
        if (settings.TermsAndConditionsAccepted)
        {
            activatePanel(Page1_Panel);
        }
        else 
        {
            activatePanel(TandCs_Panel);
        }


    }

    void activatePanel(GameObject _panel)
    {
        // Panels are compared by reference with the fields above; an object that is none of them
        // matches no branch and leaves every panel as it was.
        if (_panel == TandCs_Panel)
        {
            // Every branch sets all thirteen panels explicitly, so the result never depends on
            // which panel was active before.
            TandCs_Panel.SetActive(true);
            Language_Panel.SetActive(false);
            CoachSelection_Panel.SetActive(false);
            Page1_Panel.SetActive(false);
            Page2_Panel.SetActive(false);
            Page3_Panel.SetActive(false);
            Page4_Panel.SetActive(false);
            Page5_Panel.SetActive(false);
            Page6_Panel.SetActive(false);
            Page7_Panel.SetActive(false);
            Page8_Panel.SetActive(false);
            Page9_Panel.SetActive(false);
            Page10_Panel.SetActive(false);
        }
        else if (_panel == Language_Panel)
        {
            TandCs_Panel.SetActive(false);
            Language_Panel.SetActive(true);
            CoachSelection_Panel.SetActive(false);
            Page1_Panel.SetActive(false);
            Page2_Panel.SetActive(false);
            Page3_Panel.SetActive(false);
            Page4_Panel.SetActive(false);
            Page5_Panel.SetActive(false);
            Page6_Panel.SetActive(false);
            Page7_Panel.SetActive(false);
            Page8_Panel.SetActive(false);
            Page9_Panel.SetActive(false);
            Page10_Panel.SetActive(false);
        }
        else if (_panel == CoachSelection_Panel)
        {
            TandCs_Panel.SetActive(false);
            Language_Panel.SetActive(false);
            CoachSelection_Panel.SetActive(true);
            Page1_Panel.SetActive(false);
            Page2_Panel.SetActive(false);
            Page3_Panel.SetActive(false);
            Page4_Panel.SetActive(false);
            Page5_Panel.SetActive(false);
            Page6_Panel.SetActive(false);
            Page7_Panel.SetActive(false);
            Page8_Panel.SetActive(false);
            Page9_Panel.SetActive(false);
            Page10_Panel.SetActive(false);
        }
        else if (_panel == Page1_Panel)
        {
            TandCs_Panel.SetActive(false);
            Language_Panel.SetActive(false);
            CoachSelection_Panel.SetActive(false);
            Page1_Panel.SetActive(true);
            Page2_Panel.SetActive(false);
            Page3_Panel.SetActive(false);
            Page4_Panel.SetActive(false);
            Page5_Panel.SetActive(false);
            Page6_Panel.SetActive(false);
            Page7_Panel.SetActive(false);
            Page8_Panel.SetActive(false);
            Page9_Panel.SetActive(false);
            Page10_Panel.SetActive(false);
        }
        else if (_panel == Page2_Panel)
        {
            TandCs_Panel.SetActive(false);
            Language_Panel.SetActive(false);
            CoachSelection_Panel.SetActive(false);
            Page1_Panel.SetActive(false);
            Page2_Panel.SetActive(true);
            Page3_Panel.SetActive(false);
            Page4_Panel.SetActive(false);
            Page5_Panel.SetActive(false);
            Page6_Panel.SetActive(false);
            Page7_Panel.SetActive(false);
            Page8_Panel.SetActive(false);
            Page9_Panel.SetActive(false);
            Page10_Panel.SetActive(false);
        }
        else if (_panel == Page3_Panel)
        {
            TandCs_Panel.SetActive(false);
            Language_Panel.SetActive(false);
            CoachSelection_Panel.SetActive(false);
            Page1_Panel.SetActive(false);
            Page2_Panel.SetActive(false);
            Page3_Panel.SetActive(true);
            Page4_Panel.SetActive(false);
            Page5_Panel.SetActive(false);
            Page6_Panel.SetActive(false);
            Page7_Panel.SetActive(false);
            Page8_Panel.SetActive(false);
            Page9_Panel.SetActive(false);
            Page10_Panel.SetActive(false);
        }
        else if (_panel == Page4_Panel)
        {
            TandCs_Panel.SetActive(false);
            Language_Panel.SetActive(false);
            CoachSelection_Panel.SetActive(false);
            Page1_Panel.SetActive(false);
            Page2_Panel.SetActive(false);
            Page3_Panel.SetActive(false);
            Page4_Panel.SetActive(true);
            Page5_Panel.SetActive(false);
            Page6_Panel.SetActive(false);
            Page7_Panel.SetActive(false);
            Page8_Panel.SetActive(false);
            Page9_Panel.SetActive(false);
            Page10_Panel.SetActive(false);
        }
        else if (_panel == Page5_Panel)
        {
            TandCs_Panel.SetActive(false);
            Language_Panel.SetActive(false);
            CoachSelection_Panel.SetActive(false);
            Page1_Panel.SetActive(false);
            Page2_Panel.SetActive(false);
            Page3_Panel.SetActive(false);
            Page4_Panel.SetActive(false);
            Page5_Panel.SetActive(true);
            Page6_Panel.SetActive(false);
            Page7_Panel.SetActive(false);
            Page8_Panel.SetActive(false);
            Page9_Panel.SetActive(false);
            Page10_Panel.SetActive(false);
        }
        else if (_panel == Page6_Panel)
        {
            TandCs_Panel.SetActive(false);
            Language_Panel.SetActive(false);
            CoachSelection_Panel.SetActive(false);
            Page1_Panel.SetActive(false);
            Page2_Panel.SetActive(false);
            Page3_Panel.SetActive(false);
            Page4_Panel.SetActive(false);
            Page5_Panel.SetActive(false);
            Page6_Panel.SetActive(true);
            Page7_Panel.SetActive(false);
            Page8_Panel.SetActive(false);
            Page9_Panel.SetActive(false);
            Page10_Panel.SetActive(false);
        }
        else if (_panel == Page7_Panel)
        {
            TandCs_Panel.SetActive(false);
            Language_Panel.SetActive(false);
            CoachSelection_Panel.SetActive(false);
            Page1_Panel.SetActive(false);
            Page2_Panel.SetActive(false);
            Page3_Panel.SetActive(false);
            Page4_Panel.SetActive(false);
            Page5_Panel.SetActive(false);
            Page6_Panel.SetActive(false);
            Page7_Panel.SetActive(true);
            Page8_Panel.SetActive(false);
            Page9_Panel.SetActive(false);
            Page10_Panel.SetActive(false);
        }
        else if (_panel == Page8_Panel)
        {
            TandCs_Panel.SetActive(false);
            Language_Panel.SetActive(false);
            CoachSelection_Panel.SetActive(false);
            Page1_Panel.SetActive(false);
            Page2_Panel.SetActive(false);
            Page3_Panel.SetActive(false);
            Page4_Panel.SetActive(false);
            Page5_Panel.SetActive(false);
            Page6_Panel.SetActive(false);
            Page7_Panel.SetActive(false);
            Page8_Panel.SetActive(true);
            Page9_Panel.SetActive(false);
            Page10_Panel.SetActive(false);
        }
        else if (_panel == Page9_Panel)
        {
            TandCs_Panel.SetActive(false);
            Language_Panel.SetActive(false);
            CoachSelection_Panel.SetActive(false);
            Page1_Panel.SetActive(false);
            Page2_Panel.SetActive(false);
            Page3_Panel.SetActive(false);
            Page4_Panel.SetActive(false);
            Page5_Panel.SetActive(false);
            Page6_Panel.SetActive(false);
            Page7_Panel.SetActive(false);
            Page8_Panel.SetActive(false);
            Page9_Panel.SetActive(true);
            Page10_Panel.SetActive(false);
        }
        else if (_panel == Page10_Panel)
        {
            TandCs_Panel.SetActive(false);
            Language_Panel.SetActive(false);
            CoachSelection_Panel.SetActive(false);
            Page1_Panel.SetActive(false);
            Page2_Panel.SetActive(false);
            Page3_Panel.SetActive(false);
            Page4_Panel.SetActive(false);
            Page5_Panel.SetActive(false);
            Page6_Panel.SetActive(false);
            Page7_Panel.SetActive(false);
            Page8_Panel.SetActive(false);
            Page9_Panel.SetActive(false);
            Page10_Panel.SetActive(true);
        }
    }

    /// <summary>
    /// The y component at or below 0.01 counts as the bottom; for example, 0.005 enables the
    /// toggle. Nothing here turns the toggle off again, so it stays usable after the user scrolls
    /// back up.
    /// </summary>
    public void OnTandCsScrollChange(Vector2 _newValue)
    {
        if (_newValue.y <= 0.01f)
        {
            TandCs_Toggle.interactable = true;
        }
    }

    public void OnTandCsCheckboxChange(bool _newValue)
    {

        // Ticking the box while the scrollbar is still above 0.1 undoes the tick and eases the
        // view 0.1 further over 0.4 seconds; for example, from 0.5 it moves toward 0.4.
        if (TandCs_Scrollbar.value > 0.1f)
        {
            StartCoroutine(lerpScrollbar(TandCs_Scrollbar.value, TandCs_Scrollbar.value - 0.1f, 0.4f));
            TandCs_Toggle.isOn = false;
        }
        else 
        {
            // Near the bottom, the validate button simply follows the toggle: it is enabled when
            // the box is ticked and disabled when it is cleared.
            TandCs_Button.interactable = _newValue;
        }
    }

    IEnumerator lerpScrollbar(float start, float finish, float time)
    {
        // The scrollbar is first snapped to start, so the motion always begins from the value
        // passed in.
        float elapsedTime = 0f;         // Resets elapsed time to 0
        TandCs_Scrollbar.value = start;


        while (elapsedTime < time)
        {

            // Each step lerps from the current value rather than from start, so the motion eases
            // out and may stop just short of finish when time runs out.
            TandCs_Scrollbar.value = Mathf.Lerp(TandCs_Scrollbar.value, finish, (elapsedTime / time));     // Lerps the scrollbar value
            elapsedTime += Time.deltaTime;                                                                  // Increments elapsed time
            // One step runs per frame, so the loop takes roughly time divided by the frame time
            // steps.
            yield return new WaitForEndOfFrame();
        }
    }

    public void TandCs_SetFrench()
    {
        // The language can be switched while the terms are still showing; the language name and
        // its code are passed together.
        I2.Loc.LocalizationManager.SetLanguageAndCode("French", "fr", false, true);
    }

    public void TandCs_SetEnglish()
    {
        I2.Loc.LocalizationManager.SetLanguageAndCode("English", "en", false, true);
    }

    public void TandCs_SetKorean()
    {
        I2.Loc.LocalizationManager.SetLanguageAndCode("Korean", "ko", false, true);
    }

    public void TandCs_ValidateButtonAction()
    {
        // Opens the language screen, then preselects the toggle for the current language.
        activatePanel(Language_Panel);
        
        if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
        {
            Lang_French.isOn = true;
            
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "English")
        {
            Lang_English.isOn = true;
           
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Korean")
        {
            Lang_Korean.isOn = true;
           
        }
        else 
        {
            // Any other current language is reset to English; for example, with German current,
            // English becomes the language and Lang_English is ticked.
            I2.Loc.LocalizationManager.CurrentLanguage = "English";
            Lang_English.isOn = true;
        }
    }

    public void Lang_EN_ToggleAction()
    {
        // Each toggle handler applies its language immediately, before the choice is confirmed.
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
    }

    public void Lang_FR_ToggleAction()
    {
        I2.Loc.LocalizationManager.CurrentLanguage = "French";
    }

    public void Lang_DE_ToggleAction()
    {
        I2.Loc.LocalizationManager.CurrentLanguage = "German";
    }

    public void Lang_JA_ToggleAction()
    {
        I2.Loc.LocalizationManager.CurrentLanguage = "Japanese";
    }

    public void Lang_IT_ToggleAction()
    {
        I2.Loc.LocalizationManager.CurrentLanguage = "Italian";
    }

    public void Lang_CN_ToggleAction()
    {
        I2.Loc.LocalizationManager.CurrentLanguage = "Chinese";
    }

    public void Lang_RU_ToggleAction()
    {
        I2.Loc.LocalizationManager.CurrentLanguage = "Russian";
    }

    public void Lang_KO_ToggleAction()
    {
        I2.Loc.LocalizationManager.CurrentLanguage = "Korean";
    }

    public void ConfirmLanguageButtonAction()
    {
        // Confirming only moves on to the coach screen, since the language was already applied by
        // the toggle handlers.
        activatePanel(CoachSelection_Panel);
    }

    public void Coach_M_ToggleAction()
    {
        // Acts only when this toggle turns on. The confirm button stays enabled once either coach
        // has been picked, because nothing here disables it.
        if (CoachM_Toggle.isOn)
        {
            settings.Coach = Coach.M;
            CoachSelectionButton.interactable = true;
        }
    }

    public void Coach_F_ToggleAction()
    {
        if (CoachF_Toggle.isOn)
        {
            settings.Coach = Coach.F;
            CoachSelectionButton.interactable = true;
        }
    }

    public void ConfirmCoachSelectionButtonAction()
    {
        // Acceptance is saved only here, after a coach is chosen, so leaving before this point
        // brings the terms screen back on the next Start.
        settings.TermsAndConditionsAccepted = true;
        DataSaver.SaveUserSettings(settings);


        activatePanel(Page1_Panel);
    }

    public void SkipTutorialButtonAction()
    {
        // The seen flag is saved before the scene load, so it is already stored when scene 0
        // starts.
        settings.OnboardingSeenOnce = true;
        DataSaver.SaveUserSettings(settings);
        SceneManager.LoadScene(0);
    }

    // Page 1 actions

    public void Page1_NextButtonAction()
    {
        // Next and previous handlers step one page at a time through activatePanel; page 1 has no
        // previous action and page 10's next ends the tutorial.
        activatePanel(Page2_Panel);
    }

    // Page 2 actions

    public void Page2_PreviousButtonAction()
    {
        activatePanel(Page1_Panel);
    }

    public void Page2_NextButtonAction()
    {
        activatePanel(Page3_Panel);
    }

    // Page 3 actions

    public void Page3_PreviousButtonAction()
    {
        activatePanel(Page2_Panel);
    }

    public void Page3_NextButtonAction()
    {
        activatePanel(Page4_Panel);
    }

    // Page 4 actions

    public void Page4_PreviousButtonAction()
    {
        activatePanel(Page3_Panel);
    }

    public void Page4_NextButtonAction()
    {
        activatePanel(Page5_Panel);
    }

    // Page 5 actions

    public void Page5_PreviousButtonAction()
    {
        activatePanel(Page4_Panel);
    }

    public void Page5_NextButtonAction()
    {
        activatePanel(Page6_Panel);
    }

    // Page 6 actions
    public void Page6_PreviousButtonAction()
    {
        activatePanel(Page5_Panel);
    }

    public void Page6_NextButtonAction()
    {
        activatePanel(Page7_Panel);
    }

    // Page 7 actions
    public void Page7_PreviousButtonAction()
    {
        activatePanel(Page6_Panel);
    }

    public void Page7_NextButtonAction()
    {
        activatePanel(Page8_Panel);
    }

    // Page 8 actions
    public void Page8_PreviousButtonAction()
    {
        activatePanel(Page7_Panel);
    }

    public void Page8_NextButtonAction()
    {
        activatePanel(Page9_Panel);
    }

    // Page 9 actions
    public void Page9_PreviousButtonAction()
    {
        activatePanel(Page8_Panel);
    }

    public void Page9_NextButtonAction()
    {
        activatePanel(Page10_Panel);
    }

    // Page 10 actions
    public void Page10_PreviousButtonAction()
    {
        activatePanel(Page9_Panel);
    }

    public void Page10_NextButtonAction()
    {
        // The last page's next button ends the tutorial exactly as skipping does, saving the seen
        // flag and loading scene 0.
        SkipTutorialButtonAction();
    }




}

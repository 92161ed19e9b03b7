using UnityEngine;
using UnityEngine.UI;

public class InGameOnboardingNavigation : MonoBehaviour
{
    //Panel references
    public GameObject Page1_Panel, Page2_Panel, Page3_Panel, Page4_Panel, Page5_Panel, Page6_Panel, Page7_Panel, Page8_Panel, Page9_Panel, Page10_Panel;
    public GameObject CoachParent_Page1, CoachParent_Page2, CoachParent_Page3, CoachParent_Page4, CoachParent_Page5, CoachParent_Page6, CoachParent_Page7, CoachParent_Page8, CoachParent_Page9, CoachParent_Page10;

    // Start is called before the first frame update
    void Start()
    {
        activatePanel(Page1_Panel);
    }

    private void activatePanel(GameObject _panel)
    {
        if(_panel == Page1_Panel)
        {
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
        else if(_panel == Page2_Panel)
        {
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
        else if(_panel == Page3_Panel)
        {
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

    public void SkipTutorialButtonAction()
    {
        Destroy(gameObject);
    }

    public void Page1_NextButtonAction()
    {
        activatePanel(Page2_Panel);
    }

    public void Page2_PreviousButtonAction()
    {
        activatePanel(Page1_Panel);
    }

    public void Page2_NextButtonAction()
    {
        activatePanel(Page3_Panel);
    }

    public void Page3_PreviousButtonAction()
    {
        activatePanel(Page2_Panel);
    }

    public void Page3_NextButtonAction()
    {
        activatePanel(Page4_Panel);
    }

    public void Page4_PreviousButtonAction()
    {
        activatePanel(Page3_Panel);
    }

    public void Page4_NextButtonAction()
    {
        activatePanel(Page5_Panel);
    }

    public void Page5_PreviousButtonAction()
    {
        activatePanel(Page4_Panel);
    }

    public void Page5_NextButtonAction()
    {
        activatePanel(Page6_Panel);
    }

    public void Page6_PreviousButtonAction()
    {
        activatePanel(Page5_Panel);
    }

    public void Page6_NextButtonAction()
    {
        activatePanel(Page7_Panel);
    }

    public void Page7_PreviousButtonAction()
    {
        activatePanel(Page6_Panel);
    }

    public void Page7_NextButtonAction()
    {
        activatePanel(Page8_Panel);
    }

    public void Page8_PreviousButtonAction()
    {
        activatePanel(Page7_Panel);
    }

    public void Page8_NextButtonAction()
    {
        activatePanel(Page9_Panel);
    }

    public void Page9_PreviousButtonAction()
    {
        activatePanel(Page8_Panel);
    }

    public void Page9_NextButtonAction()
    {
        activatePanel(Page10_Panel);
    }

    public void Page10_PreviousButtonAction()
    {
        activatePanel(Page9_Panel);
    }

    public void Page10_NextButtonAction()
    {
        //done
        SkipTutorialButtonAction();
    }
}

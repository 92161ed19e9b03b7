/*
 * Runs the popup's presentation around QuizCard, which sits on the same GameObject. Start wires
 * both close controls to UnpopQuestion and spawns the coach chosen in user settings. Win and Lose,
 * reached by the same SendMessageUpwards call as QuizCard's, remove those listeners, fire the
 * animator trigger and swap the coach video clip. The close methods unfreeze the hotspot Lifecycle
 * that QuizManager froze and destroy the card after 0.33 s.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class QuizFlow : MonoBehaviour
{
    public Animator Anim;

    public GameObject Frame;
    public GameObject QA;
    public GameObject WrongAnswer;

    public Button CloseButton;
    public Button ClosePanel;

    public GameObject Coach_M_Quiz;
    public GameObject Coach_F_Quiz;
    public GameObject CoachParent;

    public VideoClip Coach_F_Loose;
    public VideoClip Coach_F_Win;
    public VideoClip Coach_M_Loose;
    public VideoClip Coach_M_Win;

    GameObject spawnedCoach;

    void Start()
    {
        CloseButton.onClick.AddListener(()=> UnpopQuestion());
        ClosePanel.onClick.AddListener(()=> UnpopQuestion());

        var coach = UserSettingsManager.Instance.Settings().Coach;
        switch(coach){
            case Coach.F:
            spawnedCoach = Instantiate(Coach_F_Quiz, CoachParent.transform);
            break;
            case Coach.M:
            spawnedCoach = Instantiate(Coach_M_Quiz, CoachParent.transform);
            break;
        }
    }

    void Win()
    {
        // Clearing the close listeners after an answer keeps UnpopQuestion from running; the card
        // must then be closed through WinCloseButton or LoseCloseButton.
        CloseButton.onClick.RemoveAllListeners();
        CloseButton.gameObject.SetActive(false);
        ClosePanel.onClick.RemoveAllListeners();

        Anim.SetTrigger("Win");

        var coach = UserSettingsManager.Instance.Settings().Coach;
        switch(coach){
            case Coach.F:
            // The clip is swapped on the existing coach's VideoPlayer rather than spawning another
            // coach.
            spawnedCoach.GetComponentInChildren<VideoPlayer>().clip = Coach_F_Win;
            break;
            case Coach.M:
            spawnedCoach.GetComponentInChildren<VideoPlayer>().clip = Coach_M_Win;
            break;
        }
    }

    void Lose()
    {
        CloseButton.onClick.RemoveAllListeners();
        CloseButton.gameObject.SetActive(false);
        ClosePanel.onClick.RemoveAllListeners();

        Anim.SetTrigger("Lose");

        var coach = UserSettingsManager.Instance.Settings().Coach;
        switch(coach){
            case Coach.F:
            spawnedCoach.GetComponentInChildren<VideoPlayer>().clip = Coach_F_Loose;
            break;
            case Coach.M:
            spawnedCoach.GetComponentInChildren<VideoPlayer>().clip = Coach_M_Loose;
            break;
        }
    }

    public void LoseCloseButton()
    {
        Anim.SetTrigger("LoseClose");
        // The scene-load delay must stay below the 0.33 s Destroy delay, because a pending Invoke
        // does not run once this component is destroyed.
        Invoke("loadMapScene", 0.1f);
        gameObject.GetComponent<QuizCard>().InvokedBy.GetComponent<Lifecycle>().Unfreeze();
        Destroy(gameObject, 0.33f);
    }

    /// <summary>
    /// Closes without an answer: the hotspot is not consumed, and its lifecycle resumes.
    /// </summary>
    public void UnpopQuestion()
    {
        gameObject.GetComponent<QuizCard>().InvokedBy.GetComponent<Lifecycle>().Unfreeze();
        Anim.SetTrigger("Unpop");
        Destroy(gameObject, 0.33f);
    }

    public void WinCloseButton()
    {
        Anim.SetTrigger("WinClose");
        Invoke("loadCollectionScene", 0.3f);
        gameObject.GetComponent<QuizCard>().InvokedBy.GetComponent<Lifecycle>().Unfreeze();
        Destroy(gameObject, 0.33f);
    }

    void loadCollectionScene()
    {
        MenuNavigation.Instance.GoToPinsCollectionScene();   
    }

    void loadMapScene()
    {
        MenuNavigation.Instance.GoToMapScene();   
    }
}

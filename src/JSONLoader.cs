/*
 * Loads the quiz questions from a Resources TextAsset whose path is the localized QuestionsFile
 * term, overwriting QuizData in place, and reloads on every language change. Saved view counts are
 * reapplied after each load because the overwrite replaces them.
 */
using I2.Loc;
using UnityEngine;

public class JSONLoader : MonoBehaviour 
{
    public QuizData Questions;

    void Start()
    {
        LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;
        setupQuestions();
    }

    void OnDestroy()
    {
        LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
    }

    void setupQuestions()
    {
        var asset = (Resources.Load(ScriptLocalization.QuestionsFile) as TextAsset);
        JsonUtility.FromJsonOverwrite(asset.text, Questions); 
        Questions.LoadQuestionViews();
    }

    void LocalizationManager_OnLocalizeEvent()
    {
        setupQuestions();
    }
}

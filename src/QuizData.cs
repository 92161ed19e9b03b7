/*
 * Holds the question list that JSONLoader overwrites; LoadQuestionViews then replaces each
 * DisplayCounter with the count DataSaver saved under that question's ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class QuizData :  MonoBehaviour 
{
    public List<QuestionData> Questions;

    public void LoadQuestionViews()
    {
        for (int i = 0; i < Questions.Count; i++)
        {
            int countedViews = DataSaver.LoadQuestionViewCount(Questions[i].ID);
            Questions[i].DisplayCounter = countedViews;
        }
    }
}

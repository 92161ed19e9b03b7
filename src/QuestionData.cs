/*
 * Serializable question entry; DisplayCounter holds the saved view count, and QuizManager serves
 * lower Priority values first.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class QuestionData
{
    public int ID = 0;
    public int DisplayCounter = 0;
    public int Priority = 0;

    public string questionText;
    public List<AnswerData> answers;

    public string Addendum;
    
    public bool ShuffleAnswers = true;
}

/*
 * Serializable answer entry inside a question; isCorrect marks right answers.
 */
using System;

[Serializable]
public class AnswerData {

    public string answerText;
    public bool isCorrect;
}

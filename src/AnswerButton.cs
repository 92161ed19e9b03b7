/*
 * Setup caches the child Button, adds a click listener that sends Win or Lose up the hierarchy,
 * where QuizCard and QuizFlow handle it, and writes the answer text into the child Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnswerButton : MonoBehaviour
{
    bool isACorrectAnswer = false;
    Button thisButton;

    public void Setup(string _text, bool _isACorrectAnswer)
    {
        if (thisButton == null)
        {
            thisButton = GetComponentInChildren<Button>();
        }
        isACorrectAnswer = _isACorrectAnswer;
        if (isACorrectAnswer)
        {
            thisButton.onClick.AddListener(()=> correctAnswer());
        }
        else
        {
            thisButton.onClick.AddListener(()=> wrongAnswer());
        }
        GetComponentInChildren<Text>().text = _text;
    }

    void correctAnswer()
    {
        SendMessageUpwards("Win");
    }

    void wrongAnswer()
    {
        SendMessageUpwards("Lose");
    }
}

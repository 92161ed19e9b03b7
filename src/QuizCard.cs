/*
 * Fills a quiz popup for a hotspot and settles the result. SetInvoker stores the hotspot object,
 * derives a seed from it, asks QuizManager for a question and then writes the question text, up to
 * four answer buttons, the correct-answer label and the addendum. The AnswerButton children send
 * Win or Lose up the hierarchy into the private methods here; both log analytics, raise and save
 * the question's view count and mark the hotspot consumed, and Win also adds the offered pin to
 * the collection and spawns its visual.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuizCard : MonoBehaviour {
    public GameObject QuestionText;

    public GameObject Answer1;
    public GameObject Answer2;
    public GameObject Answer3;
    public GameObject Answer4;

    public GameObject CorrectAnswerWasGameobject;

    public GameObject AddendumGameobject;

    public GameObject Jersey;
    public GameObject Rings;
    public GameObject Snowflake;
    public GameObject Snowglobe;
    public GameObject Snowman;
    public GameObject Excellence;
    public GameObject Friendship;
    public GameObject Respect;
    public GameObject Olympian;
    public GameObject Pavilion;

    public Transform PinVisualParent;

    /// <summary>
    /// Set by GetRandomQuestion or GetQuestion; every setup step reads it and Win and Lose change
    /// its DisplayCounter, so it must be set before any of them run.
    /// </summary>
    QuestionData question;

    /// <summary>
    /// The hotspot GameObject this card was opened for; Win, Lose and QuizFlow read its Hotspot and
    /// Lifecycle components through it. Only SetInvoker sets it, so DebugSetupQuestion leaves it
    /// unset.
    /// </summary>
    public GameObject InvokedBy{get; private set;}

    void Awake()
    {
    }

    void setupQuestion()
    {
        QuestionText.GetComponent<Text>().text = question.questionText;
    }

    /// <summary>
    /// Binds question.answers in list order to Answer1 through Answer4, activating as many buttons
    /// as there are answers and hiding the rest, e.g. three answers fill Answer1 to Answer3 and
    /// hide Answer4. A count outside 1 to 4 only logs an error and reaches the default case,
    /// leaving every button as it was. When ShuffleAnswers is set, the seed then reorders the
    /// buttons on screen without changing which answer each button holds.
    /// </summary>
    void setupAnswers(int seed)
    {
        int howManyAnswers = question.answers.Count;

        if(howManyAnswers < 1 || howManyAnswers > 4){
            Debug.LogError("howManyAnswers < 1 || howManyAnswers > 4");
        }

        // Each answer index is checked by setupCorrectAnswerWas.
        int answerIndex = 0;

        switch (howManyAnswers)
        {
            case 1:
                answerIndex = 0;

                Answer1.SetActive(true);
                Answer1.GetComponent<AnswerButton>().Setup(question.answers[answerIndex].answerText, question.answers[answerIndex].isCorrect);
                setupCorrectAnswerWas(answerIndex);

                Answer2.SetActive(false);
                Answer3.SetActive(false);
                Answer4.SetActive(false);
                break;

            case 2:
                answerIndex = 0;
                Answer1.SetActive(true);
                Answer1.GetComponent<AnswerButton>().Setup(question.answers[answerIndex].answerText, question.answers[answerIndex].isCorrect);
                setupCorrectAnswerWas(answerIndex);

                answerIndex++;
                Answer2.SetActive(true);
                Answer2.GetComponent<AnswerButton>().Setup(question.answers[answerIndex].answerText, question.answers[answerIndex].isCorrect);
                setupCorrectAnswerWas(answerIndex);

                Answer3.SetActive(false);
                Answer4.SetActive(false);
                break;

            case 3:
                answerIndex = 0;
                Answer1.SetActive(true);
                Answer1.GetComponent<AnswerButton>().Setup(question.answers[answerIndex].answerText, question.answers[answerIndex].isCorrect);
                setupCorrectAnswerWas(answerIndex);

                answerIndex++;
                Answer2.SetActive(true);
                Answer2.GetComponent<AnswerButton>().Setup(question.answers[answerIndex].answerText, question.answers[answerIndex].isCorrect);
                setupCorrectAnswerWas(answerIndex);

                answerIndex++;
                Answer3.SetActive(true);
                Answer3.GetComponent<AnswerButton>().Setup(question.answers[answerIndex].answerText, question.answers[answerIndex].isCorrect);
                setupCorrectAnswerWas(answerIndex);

                Answer4.SetActive(false);
                break;

            case 4:
                answerIndex = 0;
                Answer1.SetActive(true);
                Answer1.GetComponent<AnswerButton>().Setup(question.answers[answerIndex].answerText, question.answers[answerIndex].isCorrect);
                setupCorrectAnswerWas(answerIndex);

                answerIndex++;
                Answer2.SetActive(true);
                Answer2.GetComponent<AnswerButton>().Setup(question.answers[answerIndex].answerText, question.answers[answerIndex].isCorrect);
                setupCorrectAnswerWas(answerIndex);

                answerIndex++;
                Answer3.SetActive(true);
                Answer3.GetComponent<AnswerButton>().Setup(question.answers[answerIndex].answerText, question.answers[answerIndex].isCorrect);
                setupCorrectAnswerWas(answerIndex);

                answerIndex++;
                Answer4.SetActive(true);
                Answer4.GetComponent<AnswerButton>().Setup(question.answers[answerIndex].answerText, question.answers[answerIndex].isCorrect);
                setupCorrectAnswerWas(answerIndex);
                break;

            default:
                break;
        }
        

        // Returning here keeps the buttons at their current sibling positions, so the answers
        // appear in data order.
        if (!question.ShuffleAnswers)
        {
            return;
        }

        // All four buttons are reordered, hidden ones included; after the seeded shuffle, list
        // position i becomes the button's sibling index, e.g. a shuffled list [Answer3, Answer1,
        // Answer4, Answer2] moves Answer3 to index 0.
        var listOfObjects = new System.Collections.Generic.List<GameObject>();
        listOfObjects.Add(Answer1.gameObject);
        listOfObjects.Add(Answer2.gameObject);
        listOfObjects.Add(Answer3.gameObject);
        listOfObjects.Add(Answer4.gameObject);
        listOfObjects.Shuffle(seed);
        for (int i = 0; i < listOfObjects.Count; i++){
            listOfObjects[i].transform.SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// Writes the answer text wrapped in « » into the correct-answer label only when answer i is
    /// marked correct. Wrong answers leave the label alone, so with several correct answers the
    /// last one bound wins, and with none the label keeps its previous text.
    /// </summary>
    void setupCorrectAnswerWas(int i)
    {
        if (question.answers[i].isCorrect)
        {
            var text = question.answers[i].answerText;
            CorrectAnswerWasGameobject.GetComponent<Text>().text = "«" + text + "»";
        }
    }

    void setupAddendum()
    {
        AddendumGameobject.GetComponent<Text>().text = question.Addendum;
    }

    void GetRandomQuestion(int _seed)
    {
        question = QuizManager.Instance.GetRandomQuestion(_seed);
    }

    void GetQuestion(int i)
    {
        question = QuizManager.Instance.GetQuestion(i);
    }

    /// <summary>
    /// The seed is the hotspot ID times the spawn iteration, e.g. ID 7 on iteration 3 gives 21, and
    /// an ID or iteration of 0 gives 0. The same seed feeds both the question choice and the answer
    /// shuffle. The question is fetched first because the three setup calls all read it.
    /// </summary>
    public void SetInvoker(GameObject _gameObject)
    {
        InvokedBy = _gameObject;
        
        var hotspotID = _gameObject.GetComponent<Hotspot>().ID;
        var spawnIteration = (int)_gameObject.GetComponent<Lifecycle>().GetSpawnIteration();
        var quizCardSeed = hotspotID * spawnIteration;

        GetRandomQuestion(quizCardSeed);
        setupQuestion();
        setupAnswers(quizCardSeed);
        setupAddendum();
    }

    /// <summary>
    /// Shows question i directly and also uses i as the shuffle seed; InvokedBy is not set, so this
    /// path only fills the card.
    /// </summary>
    public void DebugSetupQuestion(int i)
    {
        GetQuestion(i);
        setupQuestion();
        setupAnswers(i);
        setupAddendum();
    }

    /// <summary>
    /// Reached through SendMessageUpwards from a correct AnswerButton. Analytics are sent before
    /// the counter changes; the incremented DisplayCounter is saved, so QuizManager, which prefers
    /// questions with a count below 1, treats this question as seen.
    /// </summary>
    void Win()
    {
        triggerAnalytics(true);

        question.DisplayCounter += 1;
        DataSaver.SaveQuestionViewCount(question);

        // The pin is added to the collection before its visual is spawned; the switch then picks
        // the prefab whose case matches the pin's name.
        UserPinsCollection.Instance.AddToCollection(InvokedBy.GetComponent<Hotspot>().OfferedPin);
        var hotspot = InvokedBy.GetComponent<Hotspot>();

        GameObject spawnedPinPart;
        // Each case gives the new visual the offered PinData right after Instantiate, before that
        // component's Start runs; Start replaces it only if a Pin is found among its parents. A
        // name that matches no case spawns nothing, but the hotspot is still consumed below.
        switch (hotspot.OfferedPin.PinData.Name)
        {
            case Names.Jersey:
                spawnedPinPart = Instantiate(Jersey, PinVisualParent);
                spawnedPinPart.GetComponent<AdjustPinsPartsAlpha>().pindata = hotspot.OfferedPin.PinData;
                break;
            case Names.Rings:
                spawnedPinPart = Instantiate(Rings, PinVisualParent);
                spawnedPinPart.GetComponent<AdjustPinsPartsAlpha>().pindata = hotspot.OfferedPin.PinData;
                break;
            case Names.Snowflake:
                spawnedPinPart = Instantiate(Snowflake, PinVisualParent);
                spawnedPinPart.GetComponent<AdjustPinsPartsAlpha>().pindata = hotspot.OfferedPin.PinData;
                break;
            case Names.Snowglobe:
                spawnedPinPart = Instantiate(Snowglobe, PinVisualParent);
                spawnedPinPart.GetComponent<AdjustPinsPartsAlpha>().pindata = hotspot.OfferedPin.PinData;
                break;
            case Names.Snowman:
                spawnedPinPart = Instantiate(Snowman, PinVisualParent);
                spawnedPinPart.GetComponent<AdjustPinsPartsAlpha>().pindata = hotspot.OfferedPin.PinData;
                break;
            case Names.Excellence:
                spawnedPinPart = Instantiate(Excellence, PinVisualParent);
                spawnedPinPart.GetComponent<AdjustPinsPartsAlpha>().pindata = hotspot.OfferedPin.PinData;
                break;
            case Names.Friendship:
                spawnedPinPart = Instantiate(Friendship, PinVisualParent);
                spawnedPinPart.GetComponent<AdjustPinsPartsAlpha>().pindata = hotspot.OfferedPin.PinData;
                break;
            case Names.Respect:
                spawnedPinPart = Instantiate(Respect, PinVisualParent);
                spawnedPinPart.GetComponent<AdjustPinsPartsAlpha>().pindata = hotspot.OfferedPin.PinData;
                break;
            case Names.Olympian:
                spawnedPinPart = Instantiate(Olympian, PinVisualParent);
                spawnedPinPart.GetComponent<AdjustPinsPartsAlpha>().pindata = hotspot.OfferedPin.PinData;
                break;
            case Names.Pavilion:
                spawnedPinPart = Instantiate(Pavilion, PinVisualParent);
                spawnedPinPart.GetComponent<AdjustPinsPartsAlpha>().pindata = hotspot.OfferedPin.PinData;
                break;
            default:
                break;
        }

        // A consumed hotspot fails the check in QuizManager.PopQuestion, so no further card opens
        // for it.
        hotspot.Consumed = true;
    }

    /// <summary>
    /// Logs QuestionAnswered on every call; a correct answer also logs PinAddedToCollection with
    /// the offered pin's display name and rarity.
    /// </summary>
    void triggerAnalytics(bool _answeredCorrectly){
        var hotspot = InvokedBy.GetComponent<Hotspot>();
        triggerAnalyticsQuestionAnswered(hotspot.ID, question.ID, _answeredCorrectly);
        if(_answeredCorrectly){
            var pin = hotspot.OfferedPin.PinData;
            triggerAnalyticsPinAddedToCollection(pin.DisplayName, pin.Rarity);
        }
    }

    /// <summary>
    /// Sends a Unity Analytics custom event whose parameters are the hotspot ID, the question ID
    /// and whether the answer was correct.
    /// </summary>
    void triggerAnalyticsQuestionAnswered(int _hotspotID, int _questionID, bool _answeredCorrectly)
    {
        string eventName = "QuestionAnswered";
        var dict = new System.Collections.Generic.Dictionary<string, object>();
        dict.Add("HotspotID", _hotspotID);
        dict.Add("QuestionID", _questionID);
        dict.Add("AnsweredCorrectly", _answeredCorrectly);
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, dict);
    }

    void triggerAnalyticsPinAddedToCollection(string _name, PinRarity _rarity)
    {
        string eventName = "PinAddedToCollection";
        var dict = new System.Collections.Generic.Dictionary<string, object>();
        dict.Add("Name", _name);
        dict.Add("Rarity", _rarity);
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, dict);
    }

    /// <summary>
    /// Does the same bookkeeping as Win without the pin reward: the question still counts as seen
    /// and the hotspot is consumed, so a wrong answer also ends that hotspot's quiz.
    /// </summary>
    void Lose()
    {
        triggerAnalytics(false);
        question.DisplayCounter += 1;
        DataSaver.SaveQuestionViewCount(question);
        InvokedBy.GetComponent<Hotspot>().Consumed = true;
    }
}

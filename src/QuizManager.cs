/*
 * Singleton that chooses questions and opens quiz cards. PopQuestion spawns a QuizCard for an
 * in-range, unconsumed hotspot and freezes its Lifecycle until QuizFlow unfreezes it on close.
 */
using UnityEngine;

public class QuizManager : GenericSingletonClass<QuizManager>{
    public QuizData QuizData;

    public GameObject QuizCardPrefab;

    Transform canvas;

    public int DebugQuestionIndex;

    /// <summary>
    /// Prefers unseen questions, those with DisplayCounter below 1: they are shuffled with the
    /// seed, then sorted ascending by Priority, and the first one is returned. Once every question
    /// has been seen, it picks an index over all questions from System.Random(seed), so the same
    /// seed yields the same fallback while the list is unchanged.
    /// </summary>
    public QuestionData GetRandomQuestion(int _seed){
        QuizData = FindObjectOfType<QuizData>();
        if(QuizData == null){
            Debug.LogError("Questions == null. make sure a QuestionsCollectionData is in the scene.");
        }

        var allUnseenQuestions = QuizData.Questions.FindAll((t) => t.DisplayCounter < 1);
        allUnseenQuestions.Shuffle(_seed);
        allUnseenQuestions.Sort((x, y) => x.Priority.CompareTo(y.Priority));
        if(allUnseenQuestions == null || allUnseenQuestions.Count < 1){
            var r = new System.Random(_seed);
            var randomIndex = r.Next(0, QuizData.Questions.Count);
            return QuizData.Questions[randomIndex];
        }
        return allUnseenQuestions[0];
    }

    public QuestionData GetQuestion(int i){
        return QuizData.Questions[i];
    }

    public void PopQuestion(Hotspot _hotspot){
        if(_hotspot.IsInRange && !_hotspot.Consumed ){
            var spawned = Instantiate(QuizCardPrefab, null, false);
            spawned.GetComponent<QuizCard>().SetInvoker(_hotspot.gameObject);
            _hotspot.gameObject.GetComponent<Lifecycle>().Freeze();
        }
    }

    public void DebugPopQuestion()
    {
        var spawned = Instantiate(QuizCardPrefab, null, false);
        spawned.GetComponent<QuizCard>().DebugSetupQuestion(DebugQuestionIndex);
        DebugQuestionIndex += 1;
    }
}

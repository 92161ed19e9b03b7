/*
 * Xunit tests of the terms screen and language switching, driven by TestGame commands and the
 * "show" dump. A fresh game without saved settings opens on the terms screen, where scrolling,
 * ticking and accepting gate the way on. They check that visible texts and question texts follow
 * the chosen language and that saved view counts survive reloads. They also check that a language
 * picked on the language screen, not on the terms screen, starts the next run.
 */
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Terms and languages, and questions by language, and the rules they rest on.</summary>
    public class LanguageTests
    {
        /// <summary>
        /// QuizData is looked up on each use, so callers always read the live question list, which
        /// a language change replaces.
        /// </summary>
        static QuizData Quiz => Object.FindObjectOfType<QuizData>();

        /// <summary>
        /// Single throws if the ID is missing or appears twice.
        /// </summary>
        static QuestionData Question(int id) => Quiz.Questions.Single(q => q.ID == id);

        static string ToLanguages(TestGame game)
        {
            // Scrolling to 0, the bottom of a vertical scroll view, marks the terms as read to the
            // end, so the tick and accept go through and lead to the language screen.
            return game.Do("scroll TandCs_ScrollView 0", "tap TandCs_Toggle", "tap TandCs_ValidateButtonAction", "show");
        }

        [Fact]
        public void TermsReadToTheEndAreAcceptedAndEachLanguageSwitchesTextsAndQuestions()
        {
            using (var game = new TestGame())
            {
                // Before the terms are scrolled to the end, the toggle is disabled and a tap does
                // not tick it.
                Assert.Contains("[ ] TandCs_Toggle (disabled)", game.Do("tap TandCs_Toggle", "show"));
                // The French button switches the terms text and the accept label before anything
                // is accepted.
                string show = game.Do("scroll TandCs_ScrollView 0", "tap TandCs_Toggle", "tap TandCs_SetFrench", "show");
                Assert.DoesNotContain("(disabled)", show);
                Assert.Contains("Terms: Conditions d'utilisation", show);
                Assert.Contains("[TandCs_ValidateButtonAction \"Accepter\"]", show);

                show = game.Do("tap TandCs_ValidateButtonAction", "show");
                // Accepting in French carries French over to the language screen.
                Assert.Contains("[x] Lang_French", show);
                Assert.Contains("Settings: Réglages", show);

                foreach (var (toggle, settings, ok, question) in new[]
                {
                    ("Lang_English", "Settings", "OK", "Which winter"), ("Lang_German", "Einstellungen", "OK", "Bei welcher"),
                    ("Lang_Japanese", "設定", "OK", "選手が"), ("Lang_Italian", "Impostazioni", "OK", "In quale"),
                    ("Lang_Chinese", "设置", "确定", "在哪项"), ("Lang_Russian", "Настройки", "ОК", "В каком"),
                    ("Lang_Korean", "설정", "확인", "선수들이"),
                })
                {
                    show = game.Do("tap " + toggle, "show");
                    // Exactly one language toggle is ticked after each tap.
                    Assert.Equal(new[] { "[x] " + toggle }, show.Split('\n').Where(l => l.StartsWith("[x]")));
                    // The trailing newline makes the Settings label match in full, not just as a
                    // prefix.
                    Assert.Contains("Settings: " + settings + "\n", show);
                    Assert.Contains("[ConfirmLanguageButtonAction \"" + ok + "\"]", show);
                    // Question 101 is reloaded in each language.
                    Assert.StartsWith(question, Question(101).questionText);
                }
            }
        }

        [Fact]
        public void QuestionsLoadAtStartAndOnEachLanguageChangeWithSavedViewCounts()
        {
            var first = new TestGame();
            // A view count saved before the restart is applied to the questions loaded at start.
            DataSaver.SaveQuestionViewCount(new QuestionData { ID = 103, DisplayCounter = 2 });
            using (var game = first.Restart())
            {
                Assert.StartsWith("True or false", Question(103).questionText);
                Assert.Equal(2, Question(103).DisplayCounter);
                ToLanguages(game);
                game.Do("tap Lang_Russian");
                Assert.StartsWith("Верно или неверно", Question(103).questionText);
                Assert.Equal(2, Question(103).DisplayCounter);
                // A language change reloads the question texts but keeps each saved count;
                // question 101 was never viewed, so it stays at 0.
                Assert.Equal(0, Question(101).DisplayCounter);
            }
        }

        [Fact]
        public void TickingBeforeTheEndScrollsBackAndUnticksAndUntickingDisablesAccept()
        {
            using (var game = new TestGame())
            {
                var bar = Player.Host.Find("TandCs_Scrollbar").GetComponent<Scrollbar>();
                // Scrolling to 0.02 without ever reaching 0 leaves the toggle disabled.
                Assert.Contains("[ ] TandCs_Toggle (disabled)", game.Do("scroll TandCs_ScrollView 0.02", "show"));

                // Once read to the end the toggle stays usable; ticked higher up it unticks, the bar lerps 0.1 on.
                string show = game.Do("scroll TandCs_ScrollView 0", "scroll TandCs_ScrollView 0.6", "tap TandCs_Toggle", "show");
                Assert.Contains("[ ] TandCs_Toggle\n", show);
                Assert.Contains("[TandCs_ValidateButtonAction \"Accept\"] (disabled)", show);
                Assert.True(bar.value > 0.55f);
                game.Until(() => bar.value < 0.51f, 2);
                game.Do("wait 0.3");
                // The bar first sits above 0.55, eases to 0.5, and stays there after a further
                // wait.
                Assert.InRange(bar.value, 0.49f, 0.51f);

                // Near enough the end (0.1) a tick enables accept; unticking disables it again.
                Assert.DoesNotContain("(disabled)", game.Do("scroll TandCs_ScrollView 0.08", "tap TandCs_Toggle", "show"));
                Assert.Contains("[TandCs_ValidateButtonAction \"Accept\"] (disabled)", game.Do("tap TandCs_Toggle", "show"));
            }
        }

        [Fact]
        public void ToggledLanguagesAreRememberedAndOthersAcceptInEnglish()
        {
            var game = new TestGame();
            game.Do("tap TandCs_SetKorean");
            // The Korean terms button changes the questions at once, before accepting.
            Assert.StartsWith("선수들이", Question(101).questionText);

            // The terms screen's buttons are not remembered; a toggled language is, and starts the next run.
            game = game.Restart();
            // A language set only on the terms screen is not remembered, so the restart shows
            // English terms.
            Assert.Contains("Terms: Terms and conditions:", game.Do("show"));
            ToLanguages(game);
            game.Do("tap Lang_German");
            using (game = game.Restart())
            {
                Assert.Contains("Terms: Nutzungsbedingungen", game.Do("show"));
                Assert.StartsWith("Bei welcher", Question(101).questionText);

                // German is none of the terms screen's three: accepting switches to English.
                string show = ToLanguages(game);
                Assert.Contains("[x] Lang_English", show);
                Assert.Contains("Settings: Settings\n", show);
                Assert.StartsWith("Which winter", Question(101).questionText);

                // A language the table lacks changes nothing and reloads nothing.
                var questions = Quiz.Questions;
                LocalizationManager.CurrentLanguage = "Spanish";
                Assert.Equal(show, game.Do("show"));
                // Same compares list identity, so any reload, even with identical contents, would
                // fail here.
                Assert.Same(questions, Quiz.Questions);
            }
        }
    }
}

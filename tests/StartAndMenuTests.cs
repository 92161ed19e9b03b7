/*
 * Checks the start-up flow from terms to coach choice, tutorial and map, and the menu's screen
 * switching, by starting a TestGame and restarting it to read what was saved. Scenes are told
 * apart by build index: 1 holds the terms, coach choice and tutorial, 0 is passed through on the
 * way, and 2 holds the menu. Screen state is read from the text dump, where each button is a line
 * starting with its bracketed name and ending in (disabled) when it cannot be pressed. OnMap saves
 * settings before a restart so the game starts from them.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>Start-up routing, coach choice and tutorial, and the menu, and their rules.</summary>
    public class StartAndMenuTests
    {
        static int Scene => SceneManager.GetActiveScene().buildIndex;

        static UserSettings Saved() => DataSaver.loadData<UserSettings>("UserSettings");

        /// <summary>
        /// Takes the first dump line for the button; First throws when the button is absent, so a
        /// missing button fails the test.
        /// </summary>
        static bool Disabled(string show, string button) => show.Split('\n').First(l => l.StartsWith("[" + button + " ")).TrimEnd().EndsWith("(disabled)");

        /// <summary>
        /// Scrolls the terms, ticks and validates them, then confirms the language, leaving the
        /// game on the coach choice.
        /// </summary>
        static void ToCoachSelection(TestGame game) => game.Do("scroll TandCs_ScrollView 0", "tap TandCs_Toggle", "tap TandCs_ValidateButtonAction", "tap ConfirmLanguageButtonAction");

        // Starts again on these saved settings, onboarding done.
        static TestGame OnMap(UserSettings settings)
        {
            var game = new TestGame();
            // Sets the flag on the caller's object and saves it, so the restart goes straight to
            // the menu.
            settings.OnboardingSeenOnce = true;
            DataSaver.SaveUserSettings(settings);
            return game.Restart();
        }

        // The camera's bounds, then its position's x and z and its scroll value.
        static void AssertView(ISRTSCamera cam, params float[] view)
        {
            // Compares floats exactly, so the expected numbers must match to the last bit.
            Assert.Equal(view, new[] { cam.bound.xMin, cam.bound.xMax, cam.bound.yMin, cam.bound.yMax, cam.transform.position.x, cam.transform.position.z, cam.scrollValue });
        }

        [Fact]
        public void FirstRunShowsTheTermsAndOnceOnboardingIsDoneTheMap()
        {
            var game = new TestGame();
            // A first run lands in scene 1 with the terms' validate button disabled.
            Assert.True(Scene == 1 && Disabled(game.Do("show"), "TandCs_ValidateButtonAction"));
            ToCoachSelection(game);
            game.Do("tap CoachM_Toggle", "tap ConfirmCoachSelectionButtonAction");

            // Quit in the tutorial: the terms are accepted, so onboarding starts at page 1.
            game = game.Restart();
            string show = game.Do("show");
            Assert.True(Scene == 1 && show.Contains("Tutorial 1/10") && !show.Contains("TandCs"));
            game.Do("tap SkipTutorialButtonAction");
            // Skipping the tutorial goes to scene 2.
            game.Until(() => Scene == 2);

            using (game = game.Restart())
            {
                // Once onboarding is done, a restart goes straight to scene 2, already on the map,
                // so the map button is disabled.
                Assert.True(Scene == 2 && Disabled(game.Do("show"), "GoToMapScene"));
            }
        }

        [Fact]
        public void CoachChoiceSavesTheSettingsAndTheTutorialWalksToTheMap()
        {
            using (var game = new TestGame())
            {
                ToCoachSelection(game);
                // Confirm stays disabled until a coach is picked.
                Assert.True(Disabled(game.Do("show"), "ConfirmCoachSelectionButtonAction"));
                Assert.False(Disabled(game.Do("tap CoachM_Toggle", "tap CoachF_Toggle", "show"), "ConfirmCoachSelectionButtonAction"));
                string show = game.Do("tap ConfirmCoachSelectionButtonAction", "show");
                // Confirming saves the terms and coach F, but not yet the onboarding flag.
                Assert.True(Saved().TermsAndConditionsAccepted && !Saved().OnboardingSeenOnce && Saved().Coach == Coach.F && !show.Contains("Coach_M"));

                // Pages 1 to 10 and back, each with the chosen coach.
                for (int step = 1; step < 19; step++)
                {
                    // Steps 1 to 9 press Next on pages 1 to 9, step 10 presses Previous on page
                    // 10, and steps 11 to 18 press Previous on pages 9 down to 2; step 18, for
                    // example, gives page 2 and leaves page 1 showing.
                    int page = step <= 10 ? step : 20 - step;
                    Assert.True(show.Contains("Tutorial " + page + "/10") && show.Contains("Video Coach_F"));
                    show = game.Do("tap Page" + page + (step < 10 ? "_Next" : "_Previous") + "ButtonAction", "show");
                }
                Assert.Contains("Tutorial 1/10", show);

                // Ten Next presses finish the tutorial, save the flag and pass through scene 0
                // before the menu.
                game.Do(Enumerable.Range(1, 10).Select(page => "tap Page" + page + "_NextButtonAction").ToArray());
                Assert.True(Scene == 0 && Saved().OnboardingSeenOnce);
                game.Until(() => Scene == 2 && Disabled(Host.Show(), "GoToMapScene"));
            }
        }

        [Fact]
        public void MenuButtonsSwitchScreensWithThePageTurnAndBackQuits()
        {
            using (var game = OnMap(new UserSettings()))
            {
                var menu = MenuNavigation.Instance;
                var sfx = AudioManager.Instance.SFXAudioSource;
                // By default, the GLV map and its hotspots are active while the PLV and its
                // hotspots are hidden.
                Assert.True(menu.GLV.activeInHierarchy && !menu.PLV.activeSelf && menu.GLV_Hotspots.All(h => h.gameObject.activeInHierarchy) && menu.PLV_Hotspots.All(h => !h.gameObject.activeSelf));
                // The GLV view has bounds -190..190 by -380..330, the camera at -170, -300, and
                // scroll 0.327.
                AssertView(menu.cam, -190, 190, -380, 330, -170, -300, 0.327f);

                string show = game.Do("tap GoToLinksScene", "show");
                Assert.True(show.Contains("[NorritroOrg") && !show.Contains("[StartFollowingPlayer") && Disabled(show, "GoToLinksScene"));
                // Each screen change plays the PageTurn clip, so four taps give four one-shots.
                Assert.Same(AudioManager.Instance.PageTurn, sfx.lastOneShotClip);

                show = game.Do("tap GoToSettingsScene", "show");
                Assert.True(show.Contains("[LoadMap") && !show.Contains("[NorritroOrg") && Disabled(show, "GoToSettingsScene"));

                // GoToPrevScene from settings returns to the map, where the map button is
                // disabled.
                show = game.Do("tap GoToPrevScene", "show");
                Assert.True(show.Contains("[StartFollowingPlayer") && !show.Contains("[LoadMap") && Disabled(show, "GoToMapScene"));

                show = game.Do("tap GoToPinsCollectionScene", "show");
                Assert.True(show.Contains("NoPinsHint") && !show.Contains("[StartFollowingPlayer") && Disabled(show, "GoToPinsCollectionScene"));
                Assert.Equal(4, sfx.oneShotCount);

                // Back on the collection screen requests a quit.
                game.Do("back");
                Assert.True(Engine.QuitRequested);
            }
        }

        [Fact]
        public void PlvMapShowsWithItsHotspotsBoundsAndFirstView()
        {
            using (var game = OnMap(new UserSettings { Map = Maps.PLV }))
            {
                var menu = MenuNavigation.Instance;
                Assert.True(menu.PLV.activeInHierarchy && !menu.GLV.activeSelf && menu.PLV_Hotspots.All(h => h.gameObject.activeInHierarchy) && menu.GLV_Hotspots.All(h => !h.gameObject.activeSelf));
                var plv = menu.PLV.transform.position;
                // The PLV bounds are offsets from the PLV object's position, while the camera
                // start and the scroll value are fixed.
                AssertView(menu.cam, plv.x - 220, plv.x + 500, plv.z - 320, plv.z + 250, 85, -25, 0.377f);
            }
        }

        [Fact]
        public void PrevSceneIsTheLastOfMapOrCollectionAndSoundOffTurnsPagesSilently()
        {
            using (var game = OnMap(new UserSettings { SoundOn = false }))
            {
                string show = game.Do("tap GoToPinsCollectionScene", "tap GoToLinksScene", "show");
                Assert.True(show.Contains("[NorritroOrg") && !show.Contains("NoPinsHint") && !show.Contains("[StartFollowingPlayer"));

                show = game.Do("tap GoToSettingsScene", "show");
                Assert.True(show.Contains("[LoadMap") && !show.Contains("NoPinsHint"));
                show = game.Do("tap GoToPrevScene", "show");
                // Prev from settings returns to the collection, the last of map or collection, and
                // skips the links screen.
                Assert.True(show.Contains("NoPinsHint") && !show.Contains("[LoadMap") && !show.Contains("[StartFollowingPlayer") && Disabled(show, "GoToPinsCollectionScene"));

                // From the map through links, Prev returns to the map.
                show = game.Do("tap GoToMapScene", "tap GoToLinksScene", "tap GoToPrevScene", "show");
                Assert.True(show.Contains("[StartFollowingPlayer") && !show.Contains("[NorritroOrg"));
                // With sound off, no page turn plays at all.
                Assert.Equal(0, AudioManager.Instance.SFXAudioSource.oneShotCount);
            }
        }
    }
}

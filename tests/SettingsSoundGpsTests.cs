using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Jobs 13 (settings), 14 (sound), 15 (GPS), 16 (version lock), 18 (map life), 19's scenes by name, and their rules.</summary>
    public class SettingsSoundGpsTests
    {
        const string Far = "gps on 10 37.66 128.6718";

        // Starts on the map with these saved settings (and saved pins, as JSON), onboarding done.
        static TestGame OnMap(bool soundOn = true, string pins = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "pinquest-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            File.WriteAllText(Path.Combine(dir, "data", "UserSettings.txt"), "{\"Coach\":1,\"SoundOn\":" + (soundOn ? "true" : "false") + ",\"TermsAndConditionsAccepted\":true,\"OnboardingSeenOnce\":true}");
            if (pins != null)
            {
                File.WriteAllText(Path.Combine(dir, "data", "UserPinsCollection.txt"), pins);
            }
            return new TestGame(null, dir);
        }

        static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        static int Count(string root) => Engine.Roots.Count(r => r.name == root);

        static string Sprite(FollowPlayer follow) => follow.FollowButtonImage.sprite?.name;

        // Game time passes in steps, faster than real time.
        static void Pass(double seconds)
        {
            for (double t = 0; t < seconds; t += 0.1)
            {
                Engine.Frame(0.1f);
            }
        }

        [Fact]
        public void CoachChangesAtOnceAndAfterARestartAndTheTutorialWalksAndCloses()
        {
            var game = OnMap();
            game.Do("tap GoToSettingsScene", "tap InGameCoachSelectionPanel/CoachF_Toggle", "tap ConfirmCoachSelectionButtonAction", "tap GoToMapScene");
            Assert.Contains("Video Coach_F(Clone)", game.Do("tap DebugPopQuestion", "show"));
            game.Do("tap CloseButton", "tap GoToSettingsScene");
            for (int i = 1; i < 10; i++)
            {
                Assert.Contains("Tutorial " + i + "/10", game.Do("tap Page" + i + "_NextButtonAction", "tap Page" + (i + 1) + "_PreviousButtonAction", "show"));
                game.Do("tap Page" + i + "_NextButtonAction");
            }
            Assert.Contains("Tutorial 10/10", game.Do("show"));
            Assert.DoesNotContain("Tutorial", game.Do("tap Page10_NextButtonAction", "show"));

            using (game = game.Restart())
            {
                Assert.Contains("[x] CoachF_Toggle", game.Do("tap GoToSettingsScene", "show"));
                Assert.Contains("Video Coach_F(Clone)", game.Do("tap DebugPopQuestion", "show"));
            }
        }

        [Fact]
        public void SoundOnFadesTheMusicInAndPlaysSoundOffStaysSilent()
        {
            using (var game = OnMap())
            {
                var audio = Find<AudioManager>();
                Assert.True(audio.MusicAudioSource.isPlaying && audio.MusicAudioSource.volume < 0.01f);
                game.Until(() => audio.MusicAudioSource.volume == 1);
                Assert.True(audio.BirdsAudioSource.isPlaying && audio.BirdsAudioSource.volume == 0.15f);
                game.Do("tap GoToSettingsScene");
                Assert.Equal(new[] { "PageTurn" }, new[] { audio.SFXAudioSource.lastOneShotClip.name });
                Assert.True(Find<CarAudio>().AudioSource.isPlaying);

                var filter = Find<LowPassCameraHeight>();
                filter.RTSCamera.Move(Vector3.zero, 1);
                game.Frames(1);
                Assert.Equal(1500, filter.highPassFilter.cutoffFrequency);
                filter.RTSCamera.Move(Vector3.zero, -0.5f);
                game.Frames(1);
                Assert.Equal(755, filter.highPassFilter.cutoffFrequency);
            }
            using (var game = OnMap(soundOn: false))
            {
                var audio = Find<AudioManager>();
                game.Do("wait 0.5", "tap GoToSettingsScene", "tap GoToMapScene");
                Assert.Equal(0, audio.MusicAudioSource.volume + audio.BirdsAudioSource.volume + audio.SFXAudioSource.oneShotCount);
                Assert.False(Find<CarAudio>().AudioSource.isPlaying);
            }
        }

        [Fact]
        public void GpsDrivesStatusAccuracyFollowButtonCircleTooFarWarningAndLocationPopup()
        {
            using (var game = OnMap())
            {
                var status = Find<GPSStatusText>().text;
                var follow = Find<FollowPlayer>();
                var anim = Find<ActivateOnGPSFix>().Anim;
                Assert.Equal(I2.Loc.ScriptLocalization.GPS_Unavailable, status.text);

                game.Do("gps on 30");
                game.Until(() => status.text == "GPS Accuracy: 30m." && follow.ScaledCircle.transform.localScale.x > 18.2f);
                Assert.True(anim.GetFloat("error") > 1 && Sprite(follow) == "Unfollow");
                game.Do("tap StartFollowingPlayer");
                Assert.True(follow.cam.followingTarget && Sprite(follow) == "Follow");

                game.Do("gps off");
                game.Until(() => status.text == I2.Loc.ScriptLocalization.GPS_Unavailable && follow.ScaledCircle.transform.localScale.x < 0.01f);
                Assert.True(!follow.cam.followingTarget && Sprite(follow) == "Unavailable");
                game.Until(() => MNPopup.Current != null);
                game.Do("popup " + I2.Loc.ScriptLocalization.Settings);
                Assert.True(game.Logged("startActivity(android.content.Intent(android.settings.LOCATION_SOURCE_SETTINGS))"));

                game.Do(Far);
                game.Until(() => Count("TooFarWarning(Clone)") == 1, 7);
                Assert.Contains("Video Coach_M(Clone)", game.Do("show"));
            }
        }

        [Fact]
        public void NewerRemoteVersionLocksTheAppOnce()
        {
            using (var game = OnMap())
            {
                Assert.Contains("This version is out of date", game.Do("remote AppVersion 2", "wait 0.2", "show"));
                Assert.Equal(1, Count("AppLocked(Clone)"));
            }
        }

        [Fact]
        public void CarsHeatmapSpinnerAspectAndLayoutLiveOnTheMap()
        {
            using (var game = OnMap(pins: "{\"Items\":[{\"Name\":1,\"Pieces\":[{\"Obtained\":true}]},{\"Name\":0,\"Pieces\":[{}]}]}"))
            {
                var spawner = Find<CarSpawner>();
                var first = Find<CarPath>();
                game.Frames(3);
                Assert.True(Vector3.Distance(first.transform.right, first.Velocity.normalized) < 0.01f);
                spawner.CarsLifespan = 0.3f;
                spawner.timer = spawner.randomTime;
                game.Frames(1);
                var car = spawner.transform.GetChild(1).gameObject;
                game.Until(() => car == null, 1);
                Assert.True(first != null);

                Find<PlayerHeatmap>().UpdateEvery = 0.5f;
                game.Do("gps on 10 37.6590 128.6718", "gps on 10 37.6592 128.6718", "wait 0.6", "gps on 10 37.6594 128.6718");
                Assert.Equal(2, game.Log.Count(l => l.Contains("Heatmap: PlayerPosition")));

                var image = Find<AutoAspectRatioRawImage>().RawImage;
                Assert.Equal(1920 / 1080f, image.uvRect.height, 3);
                Screen.width = 1920;
                Screen.height = 1080;
                game.Frames(1);
                Assert.Equal(1080 / 1920f, image.uvRect.height, 3);

                game.Do("tap GoToPinsCollectionScene", "wait 0.1");
                var pins = Find<ForceVerticalLayoutUpgrade>().transform.Cast<RectTransform>().ToList();
                Assert.Equal(new[] { -50f, -150f }, pins.Select(p => p.anchoredPosition.y));
                pins[0].anchoredPosition = Vector2.zero;
                game.Until(() => pins[0].anchoredPosition.y == -50, 1.1);

                // The stand-in loads at once: the spinner is kept past the load to watch it turn.
                SceneManager.LoadScene(0);
                game.Until(() => Find<LoadingRotator>() != null);
                var spinner = Find<LoadingRotator>().gameObject;
                Object.DontDestroyOnLoad(spinner);
                game.Until(() => SceneManager.GetActiveScene().buildIndex == 2);
                game.Do("wait 1.1");
                Assert.Equal(360 - 3 * 51, spinner.transform.eulerAngles.z, 1);
            }
        }

        [Fact]
        public void PerfTestMenuLoadsTheMapAndCollectionScenes()
        {
            var game = OnMap();
            game.Do("tap GoToSettingsScene", "tap LoadMap", "wait 0.1");
            Assert.True(SceneManager.GetActiveScene().name == "Map" && game.Do("show").Contains("GPSStatus"));
            using (game = game.Restart())
            {
                game.Do("tap GoToSettingsScene", "tap LoadCollection", "wait 0.1");
                string show = game.Do("show");
                Assert.True(SceneManager.GetActiveScene().name == "Collection" && show.Contains("NoPinsHint") && !show.Contains("GPSStatus"));
            }
        }
    }
}

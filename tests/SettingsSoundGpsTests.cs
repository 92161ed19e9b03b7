/*
 * Checks settings, sound, GPS behaviour, the remote version lock and several map-scene components
 * by starting the game from files written into a fresh temp folder, with no server address. Tests
 * drive the game with the same command strings, then either step frames by hand with Pass or
 * Frames or wait with Until, and read component fields found through FindObjectOfType. Root
 * objects are counted by name to see whether a clone such as a warning or a lock screen was
 * spawned. Some tests set fields directly, such as timers, sound settings or screen size, to reach
 * a state quickly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using I2.Loc;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Settings, sound, GPS, the version lock, the map's life and the helper scenes; their rules.</summary>
    public class SettingsSoundGpsTests
    {
        /// <summary>
        /// A GPS reading with accuracy 10 at a position the game treats as too far; the first
        /// number is the accuracy in metres, as the status text for "gps on 30" shows.
        /// </summary>
        const string Far = "gps on 10 37.66 128.6718";

        // On the map from saved settings (coach M) and pins, the first car out.
        static TestGame OnMap(bool soundOn = true, string pins = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "pinquest-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            // SoundOn is written as lowercase true or false so the text stays valid JSON.
            File.WriteAllText(Path.Combine(dir, "data", "UserSettings.txt"), "{\"Coach\":1,\"SoundOn\":" + soundOn.ToString().ToLower() + ",\"OnboardingSeenOnce\":true}");
            if (pins != null)
            {
                File.WriteAllText(Path.Combine(dir, "data", "UserPinsCollection.txt"), pins);
            }
            // No server address is given, because these tests never talk to a server.
            var game = new TestGame(null, dir);
            // The first CarPath appearing marks the map as running.
            game.Until(() => Find<CarPath>() != null);
            return game;
        }

        static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        /// <summary>
        /// Counts root objects by exact name, so 1 means one spawned clone and a second clone would
        /// make it 2.
        /// </summary>
        static int Count(string root) => Engine.Roots.Count(r => r.name == root);

        /// <summary>
        /// Returns null when the button has no sprite.
        /// </summary>
        static string Sprite(FollowPlayer follow) => follow.FollowButtonImage.sprite?.name;

        // Game time passes in 0.1 s steps, faster than real.
        static void Pass(double seconds)
        {
            // Rounding in the repeated 0.1 sums can add one extra frame, so Pass(4) runs about 40
            // frames.
            for (double t = 0; t < seconds; t += 0.1)
            {
                Engine.Frame(0.1f);
            }
        }

        [Fact]
        public void CoachChangeShowsAtOnceAndAfterRestartTutorialWalks()
        {
            var game = OnMap();
            game.Do("tap GoToSettingsScene", "tap InGameCoachSelectionPanel/CoachF_Toggle", "tap ConfirmCoachSelectionButtonAction", "tap GoToMapScene");
            // DebugPopQuestion opens a question whose video shows the newly chosen coach without a
            // restart.
            Assert.Contains("Video Coach_F(Clone)", game.Do("tap DebugPopQuestion", "show"));
            game.Do("tap CloseButton", "tap GoToSettingsScene");
            // Next on page 1 then Previous on page 2 returns to page 1, so the tutorial opened
            // from settings walks both ways.
            Assert.Contains("Tutorial 1/10", game.Do("tap Page1_NextButtonAction", "tap Page2_PreviousButtonAction", "show"));
            for (int i = 1; i < 10; i++)
            {
                // Page i's Next button moves to page i+1; for example, Page9 leads to Tutorial
                // 10/10.
                Assert.Contains("Tutorial " + (i + 1) + "/10", game.Do("tap Page" + i + "_NextButtonAction", "show"));
            }
            // Next on the last page closes the tutorial.
            Assert.DoesNotContain("Tutorial", game.Do("tap Page10_NextButtonAction", "show"));

            using (game = game.Restart())
            {
                // After a restart, the coach choice is read back from saved settings.
                Assert.Contains("[x] CoachF_Toggle", game.Do("tap GoToSettingsScene", "show"));
                Assert.Contains("Video Coach_F(Clone)", game.Do("tap GoToMapScene", "tap DebugPopQuestion", "show"));
            }
        }

        [Fact]
        public void SoundOnFadesMusicInAndPlaysSoundOffStaysSilent()
        {
            using (var game = OnMap())
            {
                var audio = Find<AudioManager>();
                // Music starts playing silently and fades up to full volume, while the birds stay
                // at a fixed 0.15.
                Assert.True(audio.MusicAudioSource.isPlaying && audio.MusicAudioSource.volume < 0.01f);
                game.Until(() => audio.MusicAudioSource.volume == 1);
                Assert.True(audio.BirdsAudioSource.isPlaying && audio.BirdsAudioSource.volume == 0.15f);
                var car = Find<CarAudio>().AudioSource;
                game.Do("tap GoToSettingsScene");
                // Changing screen plays the PageTurn effect, and the car's own source is playing.
                Assert.True(audio.SFXAudioSource.lastOneShotClip.name == "PageTurn" && car.isPlaying);
                var filter = Find<LowPassCameraHeight>();
                filter.RTSCamera.scrollValue = 0.5f;
                game.Frames(1);
                // A scroll value of 0.5 sets the filter cutoff to 755 after one frame.
                Assert.Equal(755, filter.highPassFilter.cutoffFrequency);
            }
            using (var game = OnMap(soundOn: false))
            {
                var audio = Find<AudioManager>();
                var car = Find<CarAudio>().AudioSource;
                // With sound off, after half a second and two screen changes there is no music, no
                // birds, no effect and no car sound.
                game.Do("wait 0.5", "tap GoToSettingsScene", "tap GoToMapScene");
                Assert.True(audio.MusicAudioSource.volume + audio.BirdsAudioSource.volume + audio.SFXAudioSource.oneShotCount == 0 && !car.isPlaying);

                // Cars and effects read the setting as they go.
                UserSettingsManager.Instance.Settings().SoundOn = true;
                game.Do("tap GoToSettingsScene", "tap GoToMapScene");
                // Two screen changes give two one-shots; turning sound off again keeps the count
                // at 2 and stops the car.
                Assert.True(car.isPlaying && audio.SFXAudioSource.oneShotCount == 2);
                UserSettingsManager.Instance.Settings().SoundOn = false;
                game.Do("tap GoToSettingsScene", "tap GoToMapScene");
                Assert.True(!car.isPlaying && audio.SFXAudioSource.oneShotCount == 2);
            }
        }

        [Fact]
        public void GpsDrivesStatusFollowCircleTooFarWarningAndLocationPopup()
        {
            using var game = OnMap();
            var status = Find<GPSStatusText>().text;
            var follow = Find<FollowPlayer>();
            var anim = Find<ActivateOnGPSFix>().Anim;
            var circle = follow.ScaledCircle.transform;
            // There is no reading yet, so the status shows the localized unavailable text.
            Assert.Equal(ScriptLocalization.GPS_Unavailable, status.text);

            game.Do("gps on 30");
            // A 30 m reading scales the circle past 18.2 and raises the animator error, and the
            // button offers Unfollow until it is tapped.
            game.Until(() => status.text == "GPS Accuracy: 30m." && circle.localScale.x > 18.2f);
            Assert.True(anim.GetFloat("error") > 1 && Sprite(follow) == "Unfollow");
            game.Do("tap StartFollowingPlayer");
            Assert.True(follow.cam.followingTarget && Sprite(follow) == "Follow");

            game.Do("gps off");
            // Losing GPS shrinks the circle to near zero, stops following and shows the
            // Unavailable sprite; a location popup then appears.
            game.Until(() => status.text == ScriptLocalization.GPS_Unavailable && circle.localScale.x < 0.01f);
            Assert.True(!follow.cam.followingTarget && Sprite(follow) == "Unavailable");
            game.Until(() => MNPopup.Current != null);
            game.Do("popup " + ScriptLocalization.Settings);
            // The popup's Settings button asks Android to open the location source settings.
            Assert.True(game.Logged("startActivity(android.content.Intent(android.settings.LOCATION_SOURCE_SETTINGS))"));

            game.Do(Far);
            // Staying at the far position spawns one warning within a limit of 7, and the warning
            // plays a coach video.
            game.Until(() => Count("TooFarWarning(Clone)") == 1, 7);
            Assert.Contains("Video Coach_M(Clone)", game.Do("wait 0.1", "show"));

            // Simulated GPS keeps the error it was given and eases toward it.
            var fix = Find<ActivateOnGPSFix>();
            // With simGPS on, the error set by hand is kept rather than overwritten, and the
            // animator's value moves toward it: after 3 s it is above 15 of 20.
            Find<MapNav>().simGPS = true;
            fix.error = 20;
            Pass(3);
            Assert.True(fix.error == 20 && anim.GetFloat("error") > 15);
        }

        [Fact]
        public void NewerRemoteVersionLocksTheApp()
        {
            using var game = OnMap();
            // A remote AppVersion of 2 shows the out-of-date lock within 0.2 s.
            Assert.Contains("This version is out of date", game.Do("remote AppVersion 2", "wait 0.2", "show"));
            Assert.Equal(1, Count("AppLocked(Clone)"));
        }

        [Fact]
        public void CarsHeatmapSpinnerAspectAndLayoutLive()
        {
            // Two pins with one piece each give the collection two rows.
            using var game = OnMap(pins: "{\"Items\":[{\"Pieces\":[{}]},{\"Pieces\":[{}]}]}");
            var spawner = Find<CarSpawner>();
            var first = Find<CarPath>();
            game.Frames(3);
            // After three frames, the first car faces along its velocity.
            Assert.True(Vector3.Distance(first.transform.right, first.Velocity.normalized) < 0.01f);
            spawner.CarsLifespan = 0.3f;
            // Setting the timer to its random limit makes a car spawn on the next frame; with a
            // lifespan of 0.3 it is gone within 1, while the first car is still there.
            spawner.timer = spawner.randomTime;
            game.Frames(1);
            // Child 1 is the car spawned after the first one.
            var car = spawner.transform.GetChild(1).gameObject;
            game.Until(() => car == null, 1);
            Assert.True(first != null);

            Find<PlayerHeatmap>().UpdateEvery = 0.5f;
            // With UpdateEvery at 0.5, the first two readings fall in one period and log once;
            // after 0.6 s the third reading logs again, for a total of 2.
            game.Do("gps on 10 37.6590 128.6718", "gps on 10 37.6592 128.6718", "wait 0.6", "gps on 10 37.6594 128.6718");
            Assert.Equal(2, game.Log.Count(l => l.Contains("Heatmap: PlayerPosition")));

            var image = Find<AutoAspectRatioRawImage>().RawImage;
            // The raw image's uv height follows the screen's aspect: 1920/1080 at the starting
            // size, and 1080/1920 once the screen is 1920 by 1080.
            Assert.Equal(1920 / 1080f, image.uvRect.height, 3);
            Screen.width = 1920;
            Screen.height = 1080;
            game.Frames(1);
            Assert.Equal(1080 / 1920f, image.uvRect.height, 3);

            game.Do("tap GoToPinsCollectionScene", "wait 0.1");
            var pins = Find<ForceVerticalLayoutUpgrade>().transform.Cast<RectTransform>().ToList();
            // The two pins sit 100 apart starting at -50, and a pin moved to zero is put back
            // within 1.1.
            Assert.Equal(new[] { -50f, -150f }, pins.Select(p => p.anchoredPosition.y));
            pins[0].anchoredPosition = Vector2.zero;
            game.Until(() => pins[0].anchoredPosition.y == -50, 1.1);

            // The stand-in loads at once: the spinner is kept past the load to watch it turn.
            SceneManager.LoadScene(0);
            game.Until(() => Find<LoadingRotator>() != null);
            var spinner = Find<LoadingRotator>().gameObject;
            // Keeping the spinner through the load lets its rotation be read after scene 2 becomes
            // active.
            Object.DontDestroyOnLoad(spinner);
            game.Until(() => SceneManager.GetActiveScene().buildIndex == 2);
            game.Do("wait 1.1");
            // After another 1.1 s, the angle is 360 - 3*51 = 207 degrees, within 1.
            Assert.Equal(360 - 3 * 51, spinner.transform.eulerAngles.z, 1);
        }

        [Fact]
        public void PerfTestMenuLoadsMapAndCollectionScenes()
        {
            var game = OnMap();
            // LoadMap in the perf test menu replaces the scene with Map, which shows the GPS
            // status.
            game.Do("tap GoToSettingsScene", "tap LoadMap", "wait 0.1");
            Assert.True(SceneManager.GetActiveScene().name == "Map" && game.Do("show").Contains("GPSStatus"));
            // The replaced scene's hotspots, manager and question loader listen no more.
            Func<Type, string, bool> alive = (type, name) => ((Delegate)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                .GetInvocationList().All(d => d.Target is not Object o || o != null);
            // alive reads a private static event field by reflection and checks each subscriber:
            // targets that are Unity objects must not be destroyed, and other targets pass. An
            // event with no subscribers reads as null, and the call then throws.
            Assert.True(alive(typeof(iBeaconReceiver), "BeaconRangeChangedEvent") && alive(typeof(BluetoothState), "BluetoothStateChangedEvent")
                && alive(typeof(LocalizationManager), "OnLocalizeEvent"));
            using (game = game.Restart())
            {
                // LoadCollection opens Collection, which shows the no-pins hint and no GPS status.
                var show = game.Do("tap GoToSettingsScene", "tap LoadCollection", "wait 0.1", "show");
                Assert.True(SceneManager.GetActiveScene().name == "Collection" && show.Contains("NoPinsHint") && !show.Contains("GPSStatus"));
            }
        }

        [Fact]
        public void FollowButtonHasThreeStatesAndFollowsTheCamera()
        {
            using var game = OnMap();
            var follow = Find<FollowPlayer>();
            var sfx = Find<AudioManager>().SFXAudioSource;
            game.Do("tap StartFollowingPlayer");
            // Without GPS, the tap only shows Unavailable: no following and no sound.
            Assert.True(Sprite(follow) == "Unavailable" && !follow.cam.followingTarget && sfx.oneShotCount == 0);
            // With GPS, the two taps start and then stop following, with a single Target one-shot,
            // and the button ends on Unfollow.
            game.Do("gps on 30", "tap StartFollowingPlayer", "tap StartFollowingPlayer");
            Assert.True(Sprite(follow) == "Unfollow" && !follow.cam.followingTarget && sfx.oneShotCount == 1 && sfx.lastOneShotClip.name == "Target");

            // The camera starting or stopping by itself turns the button too.
            follow.cam.Follow(follow.transform);
            // The sprite updates one frame after the camera changes on its own.
            game.Frames(1);
            string followed = Sprite(follow);
            follow.cam.CancelFollow();
            game.Frames(1);
            Assert.True(followed == "Follow" && Sprite(follow) == "Unfollow");
        }

        [Fact]
        public void TooFarTimerResetsWithin40AndWarnsOnceUntilResumed()
        {
            using var game = OnMap();
            game.Do(Far);
            // Four seconds far, then 0.2 s close by, resets the timer: four more far seconds give
            // no warning, but 1.5 s more do, so the limit lies between 4 and 5.5 s.
            Pass(4);
            game.Do("gps on 10 37.6584 128.6718");
            Pass(0.2);
            game.Do(Far);
            Pass(4);
            Assert.Equal(0, Count("TooFarWarning(Clone)"));
            Pass(1.5);
            Assert.Equal(1, Count("TooFarWarning(Clone)"));
            // After OK, no new warning comes even 12 s later; pause and resume re-arm it, and it
            // shows again within 5.5 s.
            game.Do("tap OkButtonAction");
            Pass(12);
            Assert.Equal(0, Count("TooFarWarning(Clone)"));
            game.Do("pause", "resume");
            Pass(5.5);
            Assert.Equal(1, Count("TooFarWarning(Clone)"));
        }

        [Fact]
        public void LocationPopupComesOnceWhileOpenAndOkChecksAgain3sLater()
        {
            using var game = OnMap();
            // With no GPS for 13 s, the location popup is logged exactly once, since it stays
            // open.
            Pass(13);
            Assert.Equal(1, game.Log.Count(l => l.StartsWith("Log: Popup: " + ScriptLocalization.Location_is_disabled_alert_box_title)));

            // Turning GPS on and pressing OK schedules a recheck: the iBeaconReceiver restart is
            // not yet logged at 2.8 s but is by 3.2 s, and no popup follows.
            game.Do("gps on 30", "popup " + ScriptLocalization.OK_button);
            Func<int> restarts = () => game.Log.Count(l => l.Contains("iBeaconReceiver: Restart"));
            int before = restarts();
            Pass(2.8);
            Assert.Equal(before, restarts());
            Pass(0.4);
            Assert.True(restarts() == before + 1 && MNPopup.Current == null);
        }

        [Fact]
        public void VersionLocksOnlyAboveLocalAndStaysLatched()
        {
            using var game = OnMap();
            // An unknown key only logs that it was not found, and AppVersion 1 does not lock.
            game.Do("remote Other 5", "remote AppVersion 1", "wait 0.1");
            Assert.True(game.Logged("Remote setting key was not found.") && Count("AppLocked(Clone)") == 0);
            // Version 3 locks; the later values 1 and 4 neither unlock the app nor add a second
            // lock screen.
            game.Do("remote AppVersion 3", "wait 0.2", "remote AppVersion 1", "remote AppVersion 4", "wait 0.2");
            Assert.Equal(1, Count("AppLocked(Clone)"));
        }
    }
}

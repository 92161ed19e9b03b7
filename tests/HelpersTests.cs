/*
 * Xunit tests of the helpers the game rests on: URL checks, array JSON, data files, scene
 * singletons and seeded shuffles. Tests that touch files or scenes open a TestGame, which supplies
 * DataPath and scene loading. The others call the helpers directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The helpers the game rests on.</summary>
    public class HelpersTests
    {
        [Fact]
        public void UrlCheckTakesAddressesAndRefusesBlankText()
        {
            Assert.True(Utility.CheckIsUrlFormat("http://pinquest.example/api/"));
            Assert.True(Utility.CheckIsUrlFormat("hub.example"));
            // Blank or null text is refused.
            Assert.False(Utility.CheckIsUrlFormat("   "));
            Assert.False(Utility.CheckIsUrlFormat(null));
            Assert.False(Utility.CheckIsUrlFormat("no-dot"));
            // A dot alone is not enough: text with spaces is refused even when it contains one.
            Assert.False(Utility.CheckIsUrlFormat("See readme.txt for details"));
        }

        [Fact]
        public void ArraysGoThroughJsonWrappedInItems()
        {
            var pins = new[] { new PinData { Name = Names.Rings, Pieces = new List<PinPieceData> { new PinPieceData { Obtained = true } } } };
            string json = JsonHelper.ToJson(pins);
            Assert.Contains("\"Items\"", json);
            var back = JsonHelper.FromJson<PinData>(json);
            // The round trip keeps the enum name and the nested piece list.
            Assert.Equal(Names.Rings, back[0].Name);
            Assert.True(back[0].Pieces[0].Obtained);
        }

        [Fact]
        public void DataFilesAreSavedLoadedAndDeleted()
        {
            using (var game = new TestGame())
            {
                Assert.Null(DataSaver.loadData<UserSettings>("Nothing"));
                // A missing file loads as null and cannot be deleted.
                Assert.False(DataSaver.deleteData("Nothing"));
                DataSaver.saveData(new UserSettings { Coach = Coach.M, OnboardingSeenOnce = true }, "Saved");
                // Files go under the game's DataPath, in a data folder, named by key with a .txt
                // extension.
                Assert.True(File.Exists(Path.Combine(game.DataPath, "data", "Saved.txt")));
                var loaded = DataSaver.loadData<UserSettings>("Saved");
                Assert.Equal(Coach.M, loaded.Coach);
                Assert.True(loaded.OnboardingSeenOnce);
                // Saving under an existing name overwrites the file, even with another type.
                // Non-ASCII text survives the round trip.
                DataSaver.saveData(new ServerData { message = "Zoé, 환영합니다" }, "Saved");
                Assert.Equal("Zoé, 환영합니다", DataSaver.loadData<ServerData>("Saved").message);
                Assert.True(DataSaver.deleteData("Saved"));
                Assert.Null(DataSaver.loadData<UserSettings>("Saved"));
            }
        }

        /// <summary>Reads the network check in its Awake, as a script placed before it in a scene would.</summary>
        class ReadsNetworkCheck : MonoBehaviour
        {
            /// <summary>
            /// This field is static so the test can read, after the frame, what Awake saw.
            /// </summary>
            public static NetworkCheck Read;

            void Awake() { Read = NetworkCheck.Instance; }
        }

        [Fact]
        public void ASceneSingletonReadBeforeItsAwakeStays()
        {
            using (var game = new TestGame())
            {
                Engine.RegisterScene("Probe", () =>
                {
                    // The reader is added before NetworkCheck, so its Awake runs first and reaches
                    // Instance before NetworkCheck's own Awake. The test then checks that this
                    // early instance is the one kept.
                    new GameObject("Reader").AddComponent<ReadsNetworkCheck>();
                    new GameObject("NetworkCheck").AddComponent<NetworkCheck>();
                });
                SceneManager.LoadScene("Probe");
                game.Until(() => SceneManager.GetActiveScene().name == "Probe");
                game.Frames(1);
                Assert.True(ReadsNetworkCheck.Read != null && NetworkCheck.Instance == ReadsNetworkCheck.Read);
            }
        }

        [Fact]
        public void SeededShuffleRepeatsForTheSameSeed()
        {
            var first = Enumerable.Range(0, 10).ToList();
            var second = Enumerable.Range(0, 10).ToList();
            var other = Enumerable.Range(0, 10).ToList();
            first.Shuffle(21);
            second.Shuffle(21);
            other.Shuffle(22);
            Assert.Equal(first, second);
            Assert.NotEqual(first, other);
            // The same seed gives the same order and another seed a different one. The result is
            // still a permutation of the input.
            Assert.Equal(Enumerable.Range(0, 10), first.OrderBy(i => i));
        }
    }
}

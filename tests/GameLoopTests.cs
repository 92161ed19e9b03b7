/*
 * Xunit tests of the spawn-and-quiz loop, each run on a fresh game from OnMap. Each test steers
 * the game through text commands to game.Do (taps, beacon reports, remote settings, waits). It
 * then checks component fields, log lines and the "show" screen dump. The helpers find hotspot
 * components by the object names GLV_Hotspot_1 to 3. Remote and RemoteAll turn single-quoted
 * settings into JSON. Spawned waits for a pin whose period will not end mid-test. Answer and Offer
 * build the inputs for the quiz and for the collection rules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests;

/// <summary>Hotspot spawns, beacon range, the quiz and the collection, and their rules.</summary>
public class GameLoopTests
{
    /// <summary>
    /// Beacon 25228 10316 is hotspot 1's, as the range test shows. Certain asks for a 10-minute
    /// period with a sure spawn. The single quotes become double quotes in Remote and RemoteAll.
    /// </summary>
    const string Near = "beacon 25228 10316 near", TapPin = "tap GLV_Hotspot_1/OnTap", Certain = "'Minutes':10,'Seconds':0,'ChanceOfSpawn':100";
    /// <summary>
    /// Commons starts with a comma, so it is appended to another settings string, and it makes
    /// every spawn common.
    /// </summary>
    const string Commons = ",'CommonChances':100,'RareChances':0";

    // A returning player, on the map.
    static TestGame OnMap()
    {
        // Each call gets its own temporary folder, so saved pins and view counts do not carry over
        // between tests. The data subfolder must exist before the settings file is written into
        // it.
        string dir = Directory.CreateTempSubdirectory("pinquest").FullName;
        Directory.CreateDirectory(dir + "/data");
        File.WriteAllText(dir + "/data/UserSettings.txt", "{\"OnboardingSeenOnce\":true}");
        return Ready(new TestGame(null, dir));
    }

    static TestGame Ready(TestGame game)
    {
        // Ready waits until MenuNavigation exists, then lets two more frames run before handing
        // the game back. Restarted games go through it too.
        game.Until(() => Find<MenuNavigation>() != null);
        game.Frames(2);
        return game;
    }

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    static T Spot<T>(int i) => Host.Find("GLV_Hotspot_" + i).GetComponent<T>();

    /// <summary>
    /// This is null while hotspot i shows no pin; otherwise it is the PinData of the Pin on the
    /// shown pin object.
    /// </summary>
    static PinData OnMapPin(int i) => Spot<PinVisual>(i).PinOnMap == null ? null : Spot<PinVisual>(i).PinOnMap.GetComponent<Pin>().PinData;

    // Remote settings; the hotspot rolls on them two frames later.
    static Lifecycle Remote(TestGame game, int i, string settings)
    {
        var life = Spot<Lifecycle>(i);
        // The settings are written straight onto the hotspot's Lifecycle, bypassing the
        // remote-settings service that RemoteAll goes through.
        life.OnlineDataJson = "{" + settings.Replace('\'', '"') + "}";
        game.Frames(2);
        return life;
    }

    // Remote settings for every hotspot, through the remote-settings service.
    static void RemoteAll(TestGame game, string settings) => game.Do("remote OnlineDataJson {" + settings.Replace('\'', '"') + "}", "wait 0.05");

    // A spawn on GLV_Hotspot_1 with 5 s of its period left.
    static Lifecycle Spawned(TestGame game, string settings = Certain)
    {
        var life = Remote(game, 1, settings);
        // Requiring more than 5000 ms of the period left keeps the spawn from expiring while the
        // test taps and answers. Up to 12 is allowed for a spawn to appear.
        game.Until(() => OnMapPin(1) != null && life.GetRemainingTime() > 5000, 12);
        return life;
    }

    /// <summary>
    /// The shown question is identified by its text, so First throws if no question in QuizData
    /// carries the card's text.
    /// </summary>
    static QuestionData Shown(QuizCard card) => Find<QuizData>().Questions.First(q => q.questionText == card.QuestionText.GetComponent<Text>().text);

    static string Answer(bool right)
    {
        var card = Find<QuizCard>();
        // The correct-answer text is wrapped in « », so each button label is wrapped the same way
        // before comparing. The comparison result is then matched against right. Example: with
        // «Oslo» correct and right true, the button reading Oslo is picked; with right false, the
        // first other button is.
        return "tap " + card.GetComponentsInChildren<AnswerButton>().First(a => card.CorrectAnswerWasGameobject.GetComponent<Text>().text == "«" + a.GetComponentInChildren<Text>().text + "»" == right).name;
    }

    static PinData Offer(Names name, int piece)
    {
        // Jersey pins get one piece and every other name two; only the piece at index piece is
        // marked offered. The PinData is returned so a test can read its Obtained flags after a
        // merge.
        var pin = new PinData { Name = name, Pieces = Enumerable.Range(0, name == Names.Jersey ? 1 : 2).Select(i => new PinPieceData { Offered = i == piece }).ToList() };
        UserPinsCollection.Instance.AddToCollection(pin);
        return pin;
    }

    /// <summary>
    /// Dropping every other name from the commons list means any common spawn must be that name.
    /// </summary>
    static void Only(Names name) => PinsDictionary.Instance.Commons.RemoveAll(p => p.PinData.Name != name);

    [Fact]
    public void AHotspotSpawnsAPinOnItsPeriod()
    {
        using var game = OnMap();
        var stats = Spot<Stats>(1);
        // The counters are read first because the assertions compare the increases, not absolute
        // values.
        int spawns = stats.ActivationCount, commons = stats.CommonCount, rares = stats.RareCount;
        var life = Spot<Lifecycle>(1);
        RemoteAll(game, "'Seconds':1,'ChanceOfSpawn':100" + Commons);
        // SpawnEvery is in milliseconds, so a 1 s period gives 1000 on all three hotspots.
        Assert.All(Enumerable.Range(1, 3), i => Assert.Equal(1000, Spot<Lifecycle>(i).Data.SpawnEvery()));
        game.Until(() => stats.ActivationCount == spawns + 2, 3);
        var pin = OnMapPin(1);
        // The unique ID is "1_", then the spawn iteration, the pin name and 14 digits. Example:
        // iteration 7 of Rings gives 1_7_Rings_ followed by 14 digits.
        Assert.Matches("^1_" + life.GetSpawnIteration() + "_" + pin.Name + @"_\d{14}$", pin.UniqueID);
        // Exactly one piece is offered, the pin's tap target appears in the dump, and both new
        // spawns counted as common.
        Assert.True(pin.Pieces.Count(p => p.Offered) == 1 && game.Do("show").Contains("OnTap \"" + pin.Name) && stats.CommonCount == commons + 2 && stats.RareCount == rares);

        RemoteAll(game, "'Seconds':1,'ChanceOfSpawn':0");
        game.Until(() => OnMapPin(1) == null, 2);

        // Countdown and radial fill on a 90 s period.
        RemoteAll(game, "'Minutes':1,'Seconds':30");
        var spot = Spot<Transform>(1);
        // The countdown shows whole mm:ss and is read between frames, so it only has to land
        // within 1.6 s of the remaining time.
        game.Until(() => TimeSpan.TryParseExact(spot.Find("Countdown").GetComponent<Text>().text, @"mm\:ss", null, out var t) && Math.Abs(t.TotalMilliseconds - life.GetRemainingTime()) < 1600, 3);
        // The radial fill must exceed seven ninths of GetAge by 0.1 to 0.12.
        Assert.InRange(spot.Find("RadialTimer").GetComponent<Image>().fillAmount - life.GetAge() * 7 / 9, 0.1f, 0.12f);
    }

    [Fact]
    public void ABeaconPutsItsHotspotInRangeTillUnknownOr7SecondsUnseen()
    {
        using var game = OnMap();
        var first = Spot<Hotspot>(1);
        var range = Spot<Transform>(1).Find("Range").GetComponent<Animator>();
        // The far report on minor 10317 puts hotspot 2 in range and leaves hotspot 1 out, with its
        // Range animator last triggered OutOfRange.
        game.Do("beacon 25228 10317 far");
        Assert.True(Spot<Hotspot>(2).IsInRange && !first.IsInRange && range.lastTrigger == "OutOfRange");
        game.Do(Near);
        Assert.True(first.IsInRange && range.lastTrigger == "InRange");
        // An unknown proximity drops the hotspot out of range at once, without the unseen delay.
        game.Do("beacon 25228 10316 unknown");
        Assert.True(!first.IsInRange && range.lastTrigger == "OutOfRange");

        game.Do(Near, "wait 1.1", "beacon 25228 10316 gone");
        var gone = DateTime.UtcNow;
        game.Until(() => !first.IsInRange, 9);
        // Dropping out must take 5.8 to 7.2 s after the last report, and the leaving beacon is
        // logged as major:minor.
        Assert.InRange((DateTime.UtcNow - gone).TotalSeconds, 5.8, 7.2);
        Assert.True(range.lastTrigger == "OutOfRange" && game.Logged("BYEBYE 25228:10316"));
    }

    [Fact]
    public void ASpawnedPinOpensTheQuizAndARightAnswerWinsThePiece()
    {
        using var game = OnMap();
        // The offered pin is kept so its UniqueID can be compared with the won pin after the quiz.
        var offered = Spawned(game).GetComponent<Hotspot>().OfferedPin.PinData;
        game.Do(TapPin);
        // Tapping out of range plays the hotspot's DigitalTimer show state and opens no quiz.
        Assert.True(Host.Find("GLV_Hotspot_1/DigitalTimer").GetComponent<Animator>().playedState == "DigitalTimer_Show" && Find<QuizCard>() == null);

        game.Do(Near, TapPin);
        var question = Shown(Find<QuizCard>());
        Assert.True(question.Priority == 0 && game.Do("show").Contains("Addendum: " + question.Addendum));
        string show = game.Do(Answer(true), "show");
        var won = UserPinsCollection.GetPins().Single().PinData;
        // The won pin keeps the spawn's UniqueID and has obtained exactly the pieces that were
        // offered.
        Assert.True(won.UniqueID == offered.UniqueID && won.Pieces.All(p => p.Obtained == p.Offered));
        // Winning consumes the hotspot, removes its pin from the map and saves one view of the
        // question.
        Assert.True(Spot<Hotspot>(1).Consumed && OnMapPin(1) == null && DataSaver.LoadQuestionViewCount(question.ID) == 1 && show.Contains("Coach_F_Win"));

        game.Do("tap WinCloseButton");
        game.Until(() => Host.Find("Collection").activeSelf && Find<QuizCard>() == null, 1);
    }

    [Fact]
    public void AWrongAnswerOrAClosedCardGivesNoPiece()
    {
        using var game = OnMap();
        var life = Spawned(game);
        // Marking one-answer questions as seen keeps them from being picked. A card with a single
        // answer would leave Answer(false) no wrong button, and First would throw.
        Find<QuizData>().Questions.FindAll(q => q.answers.Count == 1).ForEach(q => q.DisplayCounter = 1);
        game.Do(Near, TapPin);
        float frozen = life.SpawnedSince;
        game.Frames(3);
        // SpawnedSince must not move while the quiz card is open.
        Assert.Equal(frozen, life.SpawnedSince);
        game.Do("tap CloseButton");
        // Closing the card lets SpawnedSince move again.
        game.Until(() => Find<QuizCard>() == null && frozen != life.SpawnedSince, 1);

        game.Do(TapPin);
        var question = Shown(Find<QuizCard>());
        Assert.Contains("Coach_F_Loose", game.Do(Answer(false), "show"));
        // A wrong answer still consumes the hotspot and counts the view, but adds no pin.
        Assert.True(UserPinsCollection.GetPins().Count == 0 && Spot<Hotspot>(1).Consumed && DataSaver.LoadQuestionViewCount(question.ID) == 1);
        game.Do("tap GoToLinksScene", "tap LoseCloseButton");
        game.Until(() => Host.Find("Map").activeSelf && !Host.Find("Links").activeSelf, 1);
    }

    [Fact]
    public void AWonPinGrowsInAndStaysAfterARestartItsSpawnConsumed()
    {
        // This game is not put under using; the restarted game below is.
        var game = OnMap();
        Assert.Contains("NoPinsHint", game.Do("tap GoToPinsCollectionScene", "show"));
        game.Do("tap GoToMapScene");
        // With Jersey as the only common and Commons set, the spawn can only be a Jersey.
        Only(Names.Jersey);
        Spawned(game, Certain + Commons);
        game.Do(Near, TapPin);
        game.Do(Answer(true), "tap WinCloseButton");
        game.Until(() => Host.Find("Collection").activeSelf, 1);
        game.Frames(1);
        var pin = Find<PinButton>().transform;
        // One frame after the collection opens, the new pin button is still under half size. It
        // then grows past 0.95 within 2.
        Assert.InRange(pin.localScale.x, 0f, 0.5f);
        game.Until(() => pin.localScale.x > 0.95f, 2);
        string show = game.Do("show");
        Assert.True(show.Contains("Label: Jersey") && show.Contains("NewIcon: New") && !show.Contains("NoPinsHint"));

        using var again = Ready(game.Restart());
        // Hotspot 2 gets the same settings as hotspot 1. After the restart only hotspot 2 shows a
        // pin, so hotspot 1's consumed spawn was remembered.
        Spot<Lifecycle>(2).OnlineDataJson = Remote(again, 1, Certain).OnlineDataJson;
        again.Frames(2);
        Assert.True(OnMapPin(1) == null && OnMapPin(2) != null);
        // The same screen; the sounds differ with the time since the start.
        Func<string, string> silent = s => string.Join("\n", s.Split('\n').Where(l => !l.Contains(" plays ") && !l.Contains(" played ")));
        Assert.Equal(silent(show), silent(again.Do("tap GoToPinsCollectionScene", "show")));
    }

    [Fact]
    public void AddToCollectionStartsMergesOrAddsCopiesUnderTheLimit()
    {
        using var game = OnMap();
        Func<Names, int> copies = name => UserPinsCollection.GetPins().Count(p => p.PinData.Name == name);
        var first = Offer(Names.Rings, 0);
        // The first offer starts a copy with piece 0 obtained and flags it as freshly arrived.
        Assert.True(copies(Names.Rings) == 1 && first.Pieces[0].Obtained && !first.Pieces[1].Obtained && first.FreshlyArrivedInCollection);
        Offer(Names.Rings, 1);
        // Offering the missing piece merges into the same copy instead of adding one.
        Assert.True(copies(Names.Rings) == 1 && first.HasAllPieces());
        Offer(Names.Rings, 0);
        Offer(Names.Rings, 0);
        // Once the copy is complete, each further piece-0 offer adds a copy. The second new copy
        // already holds piece 0, so the next offer does not merge into it either.
        Assert.Equal(3, copies(Names.Rings));

        Offer(Names.Jersey, 0);
        Offer(Names.Jersey, 0);
        Assert.False(game.Logged("You shouldn't see this"));
        Offer(Names.Jersey, 0);
        // Two Jersey copies are accepted; the third is refused, logs the message and leaves the
        // count at 2.
        Assert.True(copies(Names.Jersey) == 2 && game.Logged("You shouldn't see this"));
    }

    [Fact]
    public void APinImageShowsItsPieceOverOneFaintCopyOfEachOther()
    {
        using var game = OnMap();
        var image = new GameObject("PinImage").AddComponent<Image>();
        var pin = new PinData { Pieces = Enumerable.Range(0, 4).Select(i => new PinPieceData { Sprite = new Sprite { name = "Piece" + i } }).ToList() };
        image.gameObject.AddComponent<SetPinImage>().image = image;
        image.GetComponent<SetPinImage>().SetupImage(pin, 1);
        game.Frames(1);
        // For piece 1 of four, the image's own sprite is Piece1, and the other pieces follow in
        // index order: 0, 2, 3.
        Assert.Equal(new[] { "Piece1", "Piece0", "Piece2", "Piece3" }, image.GetComponentsInChildren<Image>().Select(i => i.sprite.name));
    }

    [Fact]
    public void AnOfferIsTheFirstPieceUnderNbreMaxCollect()
    {
        using var game = OnMap();
        // Only hotspot 1 stays active, so only its spawns count.
        Host.Find("GLV_Hotspot_2").SetActive(false);
        Host.Find("GLV_Hotspot_3").SetActive(false);
        Only(Names.Rings);
        var stats = Spot<Stats>(1);
        var life = Remote(game, 1, "'Seconds':0,'Milliseconds':100,'ChanceOfSpawn':100" + Commons);
        Action<int> offers = piece =>
        {
            int count = stats.ActivationCount;
            // Waiting for two more activations makes sure the checked spawn was rolled after the
            // collection changed.
            game.Until(() => stats.ActivationCount > count + 1, 2);
            Assert.Equal(piece, OnMapPin(1).Pieces.FindIndex(p => p.Offered));
        };
        offers(0);
        Offer(Names.Rings, 0);
        Offer(Names.Rings, 0);
        // With two copies holding piece 0, the offer moves on to piece 1.
        offers(1);

        UserPinsCollection.GetPins().ForEach(p => p.PinData.Pieces[1].Obtained = true);
        game.Frames(2);
        long iteration = life.GetSpawnIteration();
        int before = stats.ActivationCount;
        game.Until(() => life.GetSpawnIteration() > iteration + 2, 2);
        // Once every copy holds piece 1 as well, nothing is offered: more than two spawn
        // iterations pass with no new activation.
        Assert.Equal(before, stats.ActivationCount);
    }

    [Fact]
    public void SpawnAndRarityDiceAreSeededByHotspotIDsThatMustDiffer()
    {
        using var game = OnMap();
        var dice = Spot<RandomManager>(1);
        var twin = Object.Instantiate(dice.gameObject).GetComponent<RandomManager>();
        var draws = Enumerable.Range(0, 1000);
        // A clone draws the same dice. Both dice repeat every 1000 iterations, since iteration i
        // and i + 1000 give the same results.
        Assert.True(draws.All(i => dice.GetSpawnDice(i) == twin.GetSpawnDice(i) && dice.GetRarityDice(i) == twin.GetRarityDice(i + 1000) && dice.GetSpawnDice(i) == dice.GetSpawnDice(i + 1000)));
        Assert.Contains(draws, i => dice.GetSpawnDice(i) != Spot<RandomManager>(2).GetSpawnDice(i));
        Assert.False(game.Logged("same ID"));
        new GameObject().AddComponent<HotspotsManager>();
        game.Frames(1);
        // The clone shares hotspot 1's ID, and a HotspotsManager created afterwards logs this
        // after one frame.
        Assert.True(game.Logged("Two hotspots have the same ID"));

        // The settings are a 50 ms period, a 50 spawn chance, 40 common and 40 rare.
        var life = Remote(game, 1, "'Seconds':0,'Milliseconds':50,'ChanceOfSpawn':50,'CommonChances':40,'RareChances':40");
        var seen = new List<(long, PinRarity?)>();
        life.ActivateEvent += () => seen.Add((life.GetSpawnIteration(), Spot<Hotspot>(1).OfferedPin.PinData.Rarity));
        life.DeactivateEvent += () => seen.Add((life.GetSpawnIteration(), null));
        game.Until(() => seen.Count(s => s.Item2 != null) > 4 && seen.Any(s => s.Item2 == null), 5);
        foreach (var (iteration, rarity) in seen)
        {
            int r = dice.GetRarityDice(iteration);
            Assert.Equal(dice.GetSpawnDice(iteration) < 50, rarity != null);
            // A spawn happens only when the spawn dice is under 50. The rarity dice then splits at
            // 40 and 80: for example 63 gives Rare and 85 gives Legendary.
            Assert.True(rarity == null || rarity == (r < 40 ? PinRarity.Common : r < 80 ? PinRarity.Rare : PinRarity.Legendary));
        }
    }

    [Fact]
    public void QuestionsComeUnseenFirstByPrioritySeededAndShuffledIfAsked()
    {
        using var game = OnMap();
        var quiz = QuizManager.Instance;
        var questions = Find<QuizData>().Questions;
        Func<List<QuestionData>> picks = () => Enumerable.Range(1, 30).Select(quiz.GetRandomQuestion).ToList();
        var unseen = picks();
        // Unseen questions come first: all 30 picks have priority 0, they vary, and the same
        // argument returns the same question (7 matches the seventh pick).
        Assert.True(unseen.All(q => q.Priority == 0) && unseen.Distinct().Count() > 1 && quiz.GetRandomQuestion(7) == unseen[6]);
        questions.FindAll(q => q.Priority == 0).ForEach(q => q.DisplayCounter = 1);
        // Once every priority-0 question has been seen, picks come from priority 1.
        Assert.True(picks().All(q => q.Priority == 1));
        questions.ForEach(q => q.DisplayCounter = 1);
        var seen = picks();
        Assert.True(seen.Distinct().Count() > 2 && quiz.GetRandomQuestion(7) == seen[6]);

        // Debug cards, question after question, seeded by their index.
        for (int index = 0; index < 4; index++)
        {
            game.Do("tap DebugPopQuestion");
            var card = Object.FindObjectsOfType<QuizCard>().Single(c => Shown(c) == questions[index]);
            var order = card.Answer1.transform.parent.Cast<Transform>().Select(t => t.name).ToList();
            var seeded = order.OrderBy(n => n).ToList();
            seeded.Shuffle(index);
            // Each debug tap shows the next question by index. When ShuffleAnswers is set, its
            // answers appear in name order shuffled with the index as seed; otherwise they stay in
            // name order.
            Assert.Equal(questions[index].ShuffleAnswers, order.SequenceEqual(seeded));
            Assert.Equal(!questions[index].ShuffleAnswers, order.SequenceEqual(order.OrderBy(n => n)));
        }
    }

    [Fact]
    public void OnlineDataJsonTakesOverBadJsonIsDroppedAnd25DayPeriodsHold()
    {
        // 25 days plus 1 hour gives 2,163,600,000 ms, above int.MaxValue, so the period is a long.
        // The extra 1000 ms come from the defaults of the unset fields.
        Assert.Equal(25 * 86400000L + 3600000L + 1000L, new LifecycleData { Days = 25, Hours = 1 }.SpawnEvery());
        using var game = OnMap();
        var life = Remote(game, 1, "'Days':40,'Seconds':0,'ChanceOfSpawn':0");
        var online = life.Data;
        // The spawn iteration counts whole 40-day periods since 1 January of the current UTC year.
        // Example: on day 85 it is 2.
        Assert.True(online.ChanceOfSpawn == 0 && life.GetSpawnIteration() == (DateTime.UtcNow - new DateTime(DateTime.UtcNow.Year, 1, 1)).Days / 40 && life.GetRemainingTime() > 0);

        life.Data = new LifecycleData();
        life.OnlineDataJson = "{\"Seconds\":";
        game.Frames(2);
        // Bad JSON is logged, cleared from OnlineDataJson, and Data goes back to the last good
        // online settings.
        Assert.True(game.Logged("Unexpected end") && life.OnlineDataJson == "" && life.Data == online);
    }

    [Fact]
    public void BluetoothOffIsTurnedOnStatusChangesRestartRangingAndTheWatchdogTrips()
    {
        using var game = OnMap();
        game.Do("bluetooth POWERED_OFF");
        Assert.True(game.Logged("EnableBluetooth requested (adapter POWERED_OFF)"));
        // When the adapter is off, the game requests enabling it, and the status then reads
        // powered on.
        Assert.Equal(BluetoothLowEnergyState.POWERED_ON, BluetoothState.GetBluetoothLEStatus());
        game.Do("bluetooth RESETTING", "bluetooth POWERED_ON");
        Assert.False(game.Logged("EnableBluetooth requested (adapter RESETTING)"));

        // The check 3 s after a resume sees the location service now running.
        int restarts = game.Log.Count(l => l.Contains("iBeaconReceiver: Restart"));
        game.Do("gps on 10", "pause", "resume");
        Engine.Frame(3.5f);
        // One 3.5 s frame after resuming with location on gives exactly one beacon-receiver
        // restart.
        Assert.Equal(restarts + 1, game.Log.Count(l => l.Contains("iBeaconReceiver: Restart")));

        // The watchdog trips after Timeout seconds unread; each read restarts it.
        var watchdog = Find<BluetoothMitigator>();
        Engine.Frame(6);
        Assert.False(watchdog.CanRestart);
        Engine.Frame(6);
        Engine.Frame(6);
        // Two 6 s frames do not trip the watchdog, but after 18 s unread CanRestart is true. It is
        // false again after the next 0.1 s frame.
        Assert.True(watchdog.CanRestart);
        Engine.Frame(0.1f);
        Assert.False(watchdog.CanRestart);
    }
}

// The host's part: builds in code the game's scenes and prefabs that the engine would load from its
// scene files. Objects carry only the components and fields the scripts look up or read; art is blank.
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using QRCode;
using Telbereldata;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Player
{
    /// <summary>
    /// Register builds all prefabs first and then registers scene builders by name. The static
    /// fields carry those prefabs into the scene builders, so BuildPrefabs must run before any
    /// scene is built. Objects are looked up by name through Host.Find and Host.Show, which is why
    /// buttons are named after their methods.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The scripts' server addresses are pointed here when it is set (GAME_SERVER).</summary>
        public static string Server;

        /// <summary>
        /// One row per pin: its name, rarity and piece count. NewPinData, TenPrefabs and the
        /// dictionary in MainScene all read this table, so a row added here appears in every prefab
        /// set. It splits into four commons, three rares and three legendaries.
        /// </summary>
        static readonly (Names name, PinRarity rarity, int pieces)[] pinTable =
        {
            (Names.Jersey, PinRarity.Common, 1), (Names.Rings, PinRarity.Common, 2), (Names.Snowflake, PinRarity.Common, 2),
            (Names.Snowglobe, PinRarity.Common, 3), (Names.Snowman, PinRarity.Rare, 2), (Names.Excellence, PinRarity.Rare, 3),
            (Names.Friendship, PinRarity.Rare, 2), (Names.Respect, PinRarity.Legendary, 2), (Names.Olympian, PinRarity.Legendary, 3),
            (Names.Pavilion, PinRarity.Legendary, 1),
        };

        /// <summary>
        /// Set by BuildPrefabs, where the order matters: the coaches come before the prefabs that
        /// hold them, pinParts before the claim panel and quiz card, and the claim panel before the
        /// collection pins.
        /// </summary>
        static GameObject coachM, coachF, quizCard, claimPanel;
        /// <summary>
        /// Keyed by pin name, so SetPinFields can copy each prefab into the script field with that
        /// name.
        /// </summary>
        static Dictionary<Names, GameObject> mapPins, collectionPins, pinParts;

        /// <summary>Registers the scenes (0 Loading, 1 Onboarding, 2 Main, then Map and Collection) and the prefabs.</summary>
        public static void Register()
        {
            // The login address is overridden only when a server is given; otherwise Login keeps
            // its own URL.
            if (Server != null)
            {
                Login.URL = Server + "/api/";
            }
            // Rebuilt on every Register, so each Host.Start gets fresh prefabs built with the
            // current Server.
            BuildPrefabs();
            // Registration order sets the build indices Host.Start relies on. Map builds exactly
            // what Main builds; Collection differs only in showing the collection screen first.
            Engine.RegisterScene("Loading", LoadingScene);
            Engine.RegisterScene("Onboarding", OnboardingScene);
            Engine.RegisterScene("Main", () => MainScene(false));
            Engine.RegisterScene("Map", () => MainScene(false));
            Engine.RegisterScene("Collection", () => MainScene(true));
        }

        // ---- shapes ----

        static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            // SetParent with false keeps the new object's local transform instead of adjusting it
            // to the parent.
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            // Activity is set last. An object built inactive still holds its children, which
            // become visible once it is activated.
            go.SetActive(active);
            return go;
        }

        static T Add<T>(string name, Transform parent, bool active = true) where T : Component
        {
            return Go(name, parent, active).AddComponent<T>();
        }

        static Text Label(Transform parent, string name, string text, string term = null)
        {
            var label = Add<Text>(name, parent);
            label.text = text;
            if (term != null)
            {
                // The term goes on a Localize component beside the Text; the given text is what
                // shows before it is applied.
                label.gameObject.AddComponent<Localize>().Term = term;
            }
            return label;
        }

        /// <summary>A button named after the method it calls, wired to it as a scene would.</summary>
        static Button Btn(Transform parent, UnityEngine.Object target, string method, string label = null, string term = null)
        {
            // The object takes the method's name, so Host's "tap NAME" uses the method name.
            // Buttons that share a method within one scene need a "parent/child" path.
            var button = Add<Button>(method, parent);
            // A persistent listener naming the method, called on the target when the button is
            // clicked or tapped.
            button.onClick.AddPersistentListener(target, method);
            // The caption child must be named "Text" because Host.Show reads it by that name.
            // Without a label, the caption is the method name.
            Label(button.transform, "Text", label ?? method, term);
            return button;
        }

        static Toggle Tgl(Transform parent, string name, UnityEngine.Object target, string method, ToggleGroup group)
        {
            var toggle = Add<Toggle>(name, parent);
            // A null group leaves the toggle independent, as the terms checkbox is.
            toggle.group = group;
            toggle.onValueChanged.AddPersistentListener(target, method);
            return toggle;
        }

        /// <summary>Sets the fields named after the ten pins (Jersey ... Pavilion) of a script.</summary>
        static void SetPinFields(object script, Dictionary<Names, GameObject> prefabs)
        {
            foreach (var pair in prefabs)
            {
                // Reflection by pin name: the script needs a public field for each of the ten
                // names.
                script.GetType().GetField(pair.Key.ToString()).SetValue(script, pair.Value);
            }
        }

        static Dictionary<Names, GameObject> TenPrefabs(Func<Names, GameObject> build)
        {
            // One prefab per pinTable row, each built by Engine.MakePrefab from the given builder.
            return pinTable.ToDictionary(p => p.name, p => Engine.MakePrefab(() => build(p.name)));
        }

        static PinData NewPinData(Names name)
        {
            // First throws for a name missing from pinTable.
            var row = pinTable.First(p => p.name == name);
            return new PinData
            {
                DisplayName = name.ToString(), Name = name, Rarity = row.rarity, New = true,
                Pieces = Enumerable.Range(0, row.pieces).Select(i => new PinPieceData()).ToList(),
            };
        }

        /// <summary>The pin's piece images, faded by AdjustPinsPartsAlpha.</summary>
        static GameObject PinParts(Transform parent, Names name, bool inCollection)
        {
            var parts = Add<AdjustPinsPartsAlpha>("Parts", parent);
            parts.inCollection = inCollection;
            // Always three piece images, whatever the pin's piece count in pinTable.
            parts.images = Enumerable.Range(0, 3).Select(i => Add<Image>("Piece" + i, parts.transform)).ToList();
            return parts.gameObject;
        }

        static GameObject Coach(string name)
        {
            return Engine.MakePrefab(() =>
            {
                var coach = Go(name);
                Add<VideoPlayer>("Video", coach.transform);
                return coach;
            });
        }

        static string PinCheckerURL(string url)
        {
            // The script's default is passed in, read from its field before the field is
            // overwritten, so without a server nothing changes.
            return Server != null ? Server + "/pinchecker.php" : url;
        }

        // ---- prefabs ----

        static void BuildPrefabs()
        {
            coachM = Coach("Coach_M");
            coachF = Coach("Coach_F");

            // Map pins: an "OnTap" child whose Button calls OnMapPinButton.OnTap, carrying a
            // caption and a DigitalTimer Animator beneath it.
            mapPins = TenPrefabs(name =>
            {
                var pin = Go(name.ToString());
                pin.AddComponent<Pin>().PinData = NewPinData(name);
                PinParts(pin.transform, name, false);
                var tap = Add<OnMapPinButton>("OnTap", pin.transform);
                // The Button sits on the same object as the script, so "tap OnTap" reaches it
                // through Host.Find.
                tap.gameObject.AddComponent<Button>().onClick.AddPersistentListener(tap, "OnTap");
                Label(tap.transform, "Text", name.ToString());
                Add<Animator>("DigitalTimer", tap.transform);
                return pin;
            });
            pinParts = TenPrefabs(name =>
            {
                // Built as a prefab root with no parent, then renamed from "Parts" to the pin's
                // name.
                var part = PinParts(null, name, false);
                part.name = name.ToString();
                return part;
            });
            claimPanel = Engine.MakePrefab(BuildClaimPanel);
            collectionPins = TenPrefabs(BuildCollectionPin);
            quizCard = Engine.MakePrefab(BuildQuizCard);

            Engine.RegisterResource("LoginCanvas", Engine.MakePrefab(BuildLoginCanvas));
            // These resources are registered by name so that scripts can create them at run time.
            Engine.RegisterResource("AppLocked", Engine.MakePrefab(() =>
            {
                var locked = Go("AppLocked");
                Label(locked.transform, "Message", "This version is out of date. Please update the app.");
                return locked;
            }));
            Engine.RegisterResource("TooFarWarning", Engine.MakePrefab(() =>
            {
                var warning = Go("TooFarWarning");
                var script = warning.AddComponent<TooFarAwayWarning>();
                // The coaches are prefabs kept on the script; the CoachParent child is the only
                // object this warning builds for them.
                script.coachParent = Go("CoachParent", warning.transform);
                script.CoachF = coachF;
                script.CoachM = coachM;
                Label(warning.transform, "Message", "You are too far away from the venue.");
                Btn(warning.transform, script, "OkButtonAction", "OK");
                return warning;
            }));
        }

        static GameObject BuildClaimPanel()
        {
            var panel = Go("PinClaimPanel");
            var claim = panel.AddComponent<ClaimFlowButtons>();
            var checker = panel.AddComponent<PinChecker>();
            // The same server override as the collection pins' BackgroundPinChecker.
            checker.pinCheckerBaseURL = PinCheckerURL(checker.pinCheckerBaseURL);
            claim.PinVisualInstanceParent = Go("PinVisual", panel.transform).transform;
            claim.PinDetailImage = Add<Image>("PinDetailImage", panel.transform);
            claim.PiecesPellet = Label(panel.transform, "PiecesPellet", "");
            claim.DetailText = Label(panel.transform, "DetailText", "");
            claim.PinDetailClaimButton = Btn(panel.transform, claim, "ClaimButtonClick", "Claim");
            Btn(panel.transform, claim, "HardClose", "X");
            // The QR panel starts inactive, with its encoder and RawImage already attached.
            claim.QRPanel = Go("QRPanel", panel.transform, false);
            var qr = claim.QRPanel.AddComponent<SetQRCode>();
            qr.e_qrController = claim.QRPanel.AddComponent<QRCodeEncodeController>();
            qr.image = Add<RawImage>("QRCode", claim.QRPanel.transform);
            // The claim panel receives the pin-part prefabs, not the map or collection pins.
            SetPinFields(claim, pinParts);
            return panel;
        }

        static GameObject BuildCollectionPin(Names name)
        {
            var pin = Go(name.ToString());
            // A UI element: the collection's vertical layout places it (ForceVerticalLayoutUpgrade).
            pin.AddComponent<RectTransform>();
            pin.AddComponent<Pin>().PinData = NewPinData(name);
            var button = pin.AddComponent<PinButton>();
            button.PinIcon = Add<Image>("PinIcon", pin.transform);
            button.Label = Label(pin.transform, "Label", name.ToString());
            button.NewIcon = Label(pin.transform, "NewIcon", "New").gameObject;
            button.anim = pin.AddComponent<Animator>();
            // Every collection pin holds the same claim panel prefab.
            button.PinclaimPanelTemplate = claimPanel;
            var checker = pin.AddComponent<BackgroundPinChecker>();
            checker.pinCheckerBaseURL = PinCheckerURL(checker.pinCheckerBaseURL);
            PinParts(pin.transform, name, true);
            Btn(pin.transform, button, "ShowDetailPanel", "Open");
            return pin;
        }

        static GameObject BuildQuizCard()
        {
            var card = Go("QuizCard");
            var quiz = card.AddComponent<QuizCard>();
            var flow = card.AddComponent<QuizFlow>();
            flow.Anim = card.AddComponent<Animator>();
            flow.Frame = Go("Frame", card.transform);
            flow.QA = Go("QA", card.transform);
            quiz.QuestionText = Label(flow.QA.transform, "Question", "").gameObject;
            var answers = Go("Answers", flow.QA.transform).transform;
            // Four answers, each an AnswerButton with a Button and an empty caption. These Buttons
            // get no persistent listener here.
            var buttons = Enumerable.Range(1, 4).Select(i =>
            {
                var answer = Add<AnswerButton>("Answer" + i, answers);
                answer.gameObject.AddComponent<Button>();
                Label(answer.transform, "Text", "");
                return answer.gameObject;
            }).ToArray();
            // The array order fixes the mapping: Answer1 is buttons[0], and so on through Answer4.
            quiz.Answer1 = buttons[0];
            quiz.Answer2 = buttons[1];
            quiz.Answer3 = buttons[2];
            quiz.Answer4 = buttons[3];
            quiz.CorrectAnswerWasGameobject = Label(card.transform, "CorrectAnswerWas", "").gameObject;
            quiz.AddendumGameobject = Label(card.transform, "Addendum", "").gameObject;
            quiz.PinVisualParent = Go("PinVisualParent", card.transform).transform;
            SetPinFields(quiz, pinParts);
            flow.CloseButton = Btn(card.transform, null, "CloseButton", "X");
            flow.ClosePanel = Btn(card.transform, null, "ClosePanel", "Close");
            Btn(card.transform, flow, "WinCloseButton", "Go to my collection");
            Btn(card.transform, flow, "LoseCloseButton", "Back to the map");
            flow.WrongAnswer = Go("WrongAnswer", card.transform);
            // The WrongAnswer panel's button is named "Close" and calls
            // WrongAnswerCloseButton.Close.
            Btn(flow.WrongAnswer.transform, flow.WrongAnswer.AddComponent<WrongAnswerCloseButton>(), "Close");
            flow.CoachParent = Go("CoachParent", card.transform);
            flow.Coach_M_Quiz = coachM;
            flow.Coach_F_Quiz = coachF;
            // The clips carry only names, which is what appears when they are reported.
            flow.Coach_F_Win = new VideoClip { name = "Coach_F_Win" };
            flow.Coach_F_Loose = new VideoClip { name = "Coach_F_Loose" };
            flow.Coach_M_Win = new VideoClip { name = "Coach_M_Win" };
            flow.Coach_M_Loose = new VideoClip { name = "Coach_M_Loose" };
            return card;
        }

        static GameObject BuildLoginCanvas()
        {
            var canvas = Go("LoginCanvas");
            var login = canvas.AddComponent<LoginFlow>();
            login.PanelToDestroy = canvas;
            login.InitialScreen = Go("InitialScreen", canvas.transform);
            Btn(login.InitialScreen.transform, login, "InitialScreen_LoginButton", "Log in");
            Btn(login.InitialScreen.transform, login, "InitialScreen_RegisterButton", "Register");
            Btn(login.InitialScreen.transform, login, "InitialScreen_BackButton", "Back");
            login.LoginScreen = Go("LoginScreen", canvas.transform);
            login.loginScreenUsername = Add<InputField>("loginScreenUsername", login.LoginScreen.transform);
            login.loginScreenPassword = Add<InputField>("loginScreenPassword", login.LoginScreen.transform);
            Btn(login.LoginScreen.transform, login, "LoginScreen_LoginButton", "Log in");
            Btn(login.LoginScreen.transform, login, "LoginScreen_ForgotPasswordButton", "Forgot password");
            Btn(login.LoginScreen.transform, login, "LoginScreen_BackButton", "Back");
            login.RegisterScreen = Go("RegisterScreen", canvas.transform);
            login.RegisterScreenFirstname = Add<InputField>("RegisterScreenFirstname", login.RegisterScreen.transform);
            login.RegisterScreenLastname = Add<InputField>("RegisterScreenLastname", login.RegisterScreen.transform);
            login.RegisterScreenEmail = Add<InputField>("RegisterScreenEmail", login.RegisterScreen.transform);
            login.RegisterScreenPassword = Add<InputField>("RegisterScreenPassword", login.RegisterScreen.transform);
            Btn(login.RegisterScreen.transform, login, "RegisterScreen_RegisterButton", "Register");
            Btn(login.RegisterScreen.transform, login, "RegisterScreen_BackButton", "Back");
            login.LoadingScreen = Go("LoadingScreen", canvas.transform);
            Label(login.LoadingScreen.transform, "Text", "...");
            login.SuccessScreen = Go("SuccessScreen", canvas.transform);
            login.coachParent = Go("CoachParent", login.SuccessScreen.transform);
            Btn(login.SuccessScreen.transform, login, "SuccessScreen_DoneButton", "Done");
            login.CoachF = coachF;
            login.CoachM = coachM;
            login.Coach_F_Win = new VideoClip { name = "Coach_F_Win" };
            login.Coach_M_Win = new VideoClip { name = "Coach_M_Win" };
            return canvas;
        }

        // ---- scenes ----

        public static void LoadingScene()
        {
            // The Loading scene is just these two root objects with their scripts.
            Go("Loading").AddComponent<Loading>();
            Go("Spinner").AddComponent<LoadingRotator>();
        }

        /// <summary>Ten tutorial pages, built inactive; the Onboarding ones spawn the chosen coach when first shown.</summary>
        static void TutorialPages(Transform parent, object navigation, bool onboarding)
        {
            // Pages 1 to 10, each built inactive. Page 1 gets no Previous button, and every page
            // gets Next and Skip.
            for (int i = 1; i <= 10; i++)
            {
                var page = Go("Page" + i + "_Panel", parent, false);
                var coachParent = Go("CoachParent_Page" + i, page.transform);
                if (onboarding)
                {
                    var spawner = coachParent.AddComponent<OnboardingSpawnCorrectCoach>();
                    spawner.Coach_M_prefab = coachM;
                    spawner.Coach_F_prefab = coachF;
                }
                // The navigation script must have public fields "PageN_Panel" and
                // "CoachParent_PageN" for every N from 1 to 10.
                navigation.GetType().GetField("Page" + i + "_Panel").SetValue(navigation, page);
                navigation.GetType().GetField("CoachParent_Page" + i).SetValue(navigation, coachParent);
                Label(page.transform, "Title", "Tutorial " + i + "/10");
                // The cast requires the navigation script to be a UnityEngine.Object, since it
                // serves as the button target.
                var script = (UnityEngine.Object)navigation;
                if (i > 1)
                {
                    Btn(page.transform, script, "Page" + i + "_PreviousButtonAction", "Previous");
                }
                Btn(page.transform, script, "Page" + i + "_NextButtonAction", "Next");
                Btn(page.transform, script, "SkipTutorialButtonAction", "Skip");
            }
        }

        public static void OnboardingScene()
        {
            var root = Go("Onboarding");
            var nav = root.AddComponent<OnboardingNavigation>();

            // All the onboarding panels are built inactive; none is shown until the navigation
            // script activates it.
            nav.TandCs_Panel = Go("TandCs_Panel", root.transform, false);
            var terms = nav.TandCs_Panel.transform;
            Btn(terms, nav, "TandCs_SetFrench", "Français");
            Btn(terms, nav, "TandCs_SetEnglish", "English");
            Btn(terms, nav, "TandCs_SetKorean", "한국어");
            var scrollView = Add<ScrollRect>("TandCs_ScrollView", terms);
            Label(scrollView.transform, "Terms", "Terms and conditions of the game...", "Terms_and_conditions");
            nav.TandCs_Scrollbar = Add<Scrollbar>("TandCs_Scrollbar", terms);
            // The scrollbar starts at 1, so the terms start scrolled to one end.
            nav.TandCs_Scrollbar.value = 1;
            // Linking the scrollbar means a "scroll TandCs_ScrollView" command moves it too, and
            // scroll changes call OnTandCsScrollChange.
            scrollView.verticalScrollbar = nav.TandCs_Scrollbar;
            scrollView.onValueChanged.AddPersistentListener(nav, "OnTandCsScrollChange");
            nav.TandCs_Toggle = Tgl(terms, "TandCs_Toggle", nav, "OnTandCsCheckboxChange", null);
            // The checkbox and the Accept button both start disabled.
            nav.TandCs_Toggle.interactable = false;
            nav.TandCs_Button = Btn(terms, nav, "TandCs_ValidateButtonAction", "Accept", "Accept_button");
            nav.TandCs_Button.interactable = false;

            nav.Language_Panel = Go("Language_Panel", root.transform, false);
            var languages = nav.Language_Panel.AddComponent<ToggleGroup>();
            nav.Lang_English = Tgl(languages.transform, "Lang_English", nav, "Lang_EN_ToggleAction", languages);
            nav.Lang_French = Tgl(languages.transform, "Lang_French", nav, "Lang_FR_ToggleAction", languages);
            nav.Lang_German = Tgl(languages.transform, "Lang_German", nav, "Lang_DE_ToggleAction", languages);
            nav.Lang_Japanese = Tgl(languages.transform, "Lang_Japanese", nav, "Lang_JA_ToggleAction", languages);
            nav.Lang_Italian = Tgl(languages.transform, "Lang_Italian", nav, "Lang_IT_ToggleAction", languages);
            nav.Lang_Chinese = Tgl(languages.transform, "Lang_Chinese", nav, "Lang_CN_ToggleAction", languages);
            nav.Lang_Russian = Tgl(languages.transform, "Lang_Russian", nav, "Lang_RU_ToggleAction", languages);
            nav.Lang_Korean = Tgl(languages.transform, "Lang_Korean", nav, "Lang_KO_ToggleAction", languages);
            Label(languages.transform, "Settings", "Settings", "Settings");
            Btn(languages.transform, nav, "ConfirmLanguageButtonAction", "OK", "OK_button");
            // The questions, which the language toggles reload (JSONLoader on OnLocalizeEvent).
            var quizData = Go("QuizData").AddComponent<QuizData>();
            // The loader's Questions field points at the QuizData on the same object.
            quizData.gameObject.AddComponent<JSONLoader>().Questions = quizData;

            nav.CoachSelection_Panel = Go("CoachSelection_Panel", root.transform, false);
            var coaches = nav.CoachSelection_Panel.AddComponent<ToggleGroup>();
            nav.CoachM_Toggle = Tgl(coaches.transform, "CoachM_Toggle", nav, "Coach_M_ToggleAction", coaches);
            nav.CoachF_Toggle = Tgl(coaches.transform, "CoachF_Toggle", nav, "Coach_F_ToggleAction", coaches);
            nav.CoachSelectionButton = Btn(coaches.transform, nav, "ConfirmCoachSelectionButtonAction", "Confirm");
            // The Confirm button starts disabled.
            nav.CoachSelectionButton.interactable = false;

            TutorialPages(root.transform, nav, true);
        }

        static Hotspot Hotspot(Transform parent, string name, int id, ushort minor, Vector3 position)
        {
            var spot = Go(name, parent);
            // Tagged "Beacon" and given an ID and a Minor, which is the value the beacon command's
            // second number is given as.
            spot.tag = "Beacon";
            spot.transform.localPosition = position;
            var hotspot = spot.AddComponent<Hotspot>();
            hotspot.ID = id;
            hotspot.Minor = minor;
            // Every hotspot shares these lifecycle values: a 2-minute duration and a ChanceOfSpawn
            // of 60.
            spot.AddComponent<Lifecycle>().Data = new LifecycleData { Minutes = 2, Seconds = 0, ChanceOfSpawn = 60 };
            spot.AddComponent<RandomManager>();
            spot.AddComponent<Stats>();
            // Each hotspot's PinVisual receives the map-pin prefabs.
            SetPinFields(spot.AddComponent<PinVisual>(), mapPins);
            Add<CountdownTimer>("Countdown", spot.transform).gameObject.AddComponent<Text>();
            Add<RadialTimer>("RadialTimer", spot.transform).gameObject.AddComponent<Image>();
            Add<TriggerRangesAnimations>("Range", spot.transform).gameObject.AddComponent<Animator>();
            return hotspot;
        }

        public static void MainScene(bool collectionFirst)
        {
            var game = Go("GameController");
            game.tag = "GameController";
            var gps = game.AddComponent<MapNav>();

            var camera = Go("MapCamera");
            var cam = camera.AddComponent<ISRTSCamera>();
            camera.AddComponent<AdjustPanSpeed>();
            var lowPass = camera.AddComponent<LowPassCameraHeight>();
            lowPass.RTSCamera = cam;
            lowPass.lowPassFilter = camera.AddComponent<AudioLowPassFilter>();
            lowPass.highPassFilter = camera.AddComponent<AudioHighPassFilter>();
            lowPass.MinCutoffFreq = 10;
            lowPass.MaxCutoffFreq = 1500;

            var audio = Go("AudioManager").AddComponent<AudioManager>();
            audio.SFXAudioSource = Add<AudioSource>("SFX", audio.transform);
            audio.MusicAudioSource = Add<AudioSource>("Music", audio.transform);
            audio.BirdsAudioSource = Add<AudioSource>("Birds", audio.transform);
            audio.MapMusic = new AudioClip { name = "MapMusic" };
            audio.ShirpingBirds = new AudioClip { name = "ShirpingBirds" };
            audio.Target = new AudioClip { name = "Target" };
            audio.PageTurn = new AudioClip { name = "PageTurn" };
            audio.FlipSwitch = new AudioClip { name = "FlipSwitch" };

            var dictionary = Go("PinsDictionary").AddComponent<PinsDictionary>();
            var dictionaryPins = pinTable.Select(p =>
            {
                var pin = Add<Pin>(p.name.ToString(), dictionary.transform);
                pin.PinData = NewPinData(p.name);
                return pin;
            }).ToList();
            dictionary.Commons = dictionaryPins.FindAll(p => p.PinData.Rarity == PinRarity.Common);
            dictionary.Rares = dictionaryPins.FindAll(p => p.PinData.Rarity == PinRarity.Rare);
            dictionary.Legendaries = dictionaryPins.FindAll(p => p.PinData.Rarity == PinRarity.Legendary);

            var quizData = Go("QuizData").AddComponent<QuizData>();
            quizData.gameObject.AddComponent<JSONLoader>().Questions = quizData;
            var quizManager = Go("QuizManager").AddComponent<QuizManager>();
            quizManager.QuizData = quizData;
            quizManager.QuizCardPrefab = quizCard;

            Go("HotspotsManager").AddComponent<HotspotsManager>();
            Go("LocalisationAvailablilityChecker").AddComponent<LocalisationAvailablilityChecker>();
            Go("BluetoothMitigator").AddComponent<BluetoothMitigator>();
            var version = Go("AppVersionManager").AddComponent<AppVersionManager>();
            RemoteSettings.Updated += version.checkForNewVersion;
            var network = Go("NetworkCheck").AddComponent<NetworkCheck>();
            if (Server != null)
            {
                network.URLToCheck = Server + "/";
            }

            // Map screen: the maps, their hotspots, the player and the cars.
            var map = Go("Map", null, !collectionFirst).transform;
            var menu = Go("MenuNavigation").AddComponent<MenuNavigation>();
            menu.cam = cam;
            menu.GLV = Go("GLV", map);
            menu.PLV = Go("PLV", map);
            // Placed so that the game's PLV first view (85, -25) lies inside the PLV bounds.
            menu.PLV.transform.position = new Vector3(200, 0, 0);
            var hotspots = Go("Hotspots", map).transform;
            // For i = 1 to 3, GLV hotspots get IDs 1 to 3 and minors 10316 to 10318, at local
            // positions (-20,0,-40), (20,0,-80) and (60,0,-120). PLV hotspots below get IDs 11 to
            // 13 and minors 10326 to 10328, at (200,0,30), (240,0,60) and (280,0,90).
            menu.GLV_Hotspots = Enumerable.Range(1, 3).Select(i => Hotspot(hotspots, "GLV_Hotspot_" + i, i, (ushort)(10315 + i), new Vector3(-60 + 40 * i, 0, -40 * i))).ToList();
            menu.PLV_Hotspots = Enumerable.Range(1, 3).Select(i => Hotspot(hotspots, "PLV_Hotspot_" + i, 10 + i, (ushort)(10325 + i), new Vector3(160 + 40 * i, 0, 30 * i))).ToList();
            // As the scene's remote-settings component does: the remote hotspot settings go to every hotspot.
            var lifecycles = menu.GLV_Hotspots.Concat(menu.PLV_Hotspots).Select(h => h.GetComponent<Lifecycle>()).ToList();
            // Added to a static event each time a main scene is built. It copies OnlineDataJson
            // only when the key exists.
            RemoteSettings.Updated += () =>
            {
                if (RemoteSettings.HasKey("OnlineDataJson"))
                {
                    lifecycles.ForEach(life => life.OnlineDataJson = RemoteSettings.GetString("OnlineDataJson"));
                }
            };

            var venue = Go("Venue", map);
            var player = Go("Player", map);
            gps.player = player.transform;
            // This origin is what Host's gps command falls back to when no coordinates are given.
            gps.originLatitude = 37.6584f;
            gps.originLongitude = 128.6718f;
            var distance = player.AddComponent<GetDistance>();
            // The distance is measured from the player to the Venue object, which
            // TooFarAwayWarningManager reads through GetDist.
            distance.target = venue.transform;
            player.AddComponent<PlayerHeatmap>();
            var follow = player.AddComponent<FollowPlayer>();
            follow.cam = cam;
            follow.Visual = Go("Visual", player.transform);
            follow.ScaledCircle = Go("ScaledCircle", player.transform);
            follow.Follow = new Sprite { name = "Follow" };
            follow.Unfollow = new Sprite { name = "Unfollow" };
            follow.Unavailable = new Sprite { name = "Unavailable" };

            var cars = Go("CarSpawner", map).AddComponent<CarSpawner>();
            // A one-car list; each spawned car moves by CarPath and plays a clip named CarEngine.
            cars.CarsPrefabs = new List<GameObject> { Engine.MakePrefab(() =>
            {
                var car = Go("Car");
                car.AddComponent<CarPath>();
                car.AddComponent<CarFacingForward>();
                car.AddComponent<CarAudio>().AudioSource = car.AddComponent<AudioSource>();
                car.GetComponent<AudioSource>().clip = new AudioClip { name = "CarEngine" };
                return car;
            }) };

            var mapUI = Go("MapUI", null, !collectionFirst).transform;
            var status = Add<GPSStatusText>("GPSStatus", mapUI);
            status.text = status.gameObject.AddComponent<Text>();
            var gpsButton = Add<GPSButton>("GPSButton", mapUI);
            gpsButton.button = gpsButton.gameObject.AddComponent<Button>();
            follow.FollowButton = Btn(mapUI, follow, "StartFollowingPlayer", "Follow me");
            follow.FollowButtonImage = follow.FollowButton.gameObject.AddComponent<Image>();
            // GetComponentInChildren finds the "Text" caption that Btn created.
            follow.FollowButtonLabel = follow.FollowButton.GetComponentInChildren<Text>();
            var accuracy = Add<ActivateOnGPSFix>("GPSAccuracy", mapUI);
            accuracy.Anim = accuracy.gameObject.AddComponent<Animator>();
            accuracy.ObjectToActivate = Go("GPSFix", accuracy.transform);
            var background = Add<AutoAspectRatioRawImage>("MapBackground", mapUI);
            background.RawImage = background.gameObject.AddComponent<RawImage>();
            Btn(mapUI, quizManager, "DebugPopQuestion", "Debug question");
            var tooFar = Go("TooFarAwayWarningManager").AddComponent<TooFarAwayWarningManager>();
            tooFar.GetDist = distance;

            // Links screen.
            var links = Go("Links", null, false);
            var linksScript = links.AddComponent<Links>();
            linksScript.LinksList = Go("LinksList", links.transform);
            foreach (var method in new[] { "NorritroOrg", "Athlete365", "AthleteCommissionStrategy", "Twitter", "Facebook", "Pyeongchang2018GetReadySite", "OnlinecourseNorritroOrg", "Library", "LANRARELAthletesCommission", "QRCodeButtonAction" })
            {
                // Each link button is named after, and calls, the method of the same name on
                // Links.
                Btn(linksScript.LinksList.transform, linksScript, method);
            }
            linksScript.QRCode = Go("QRCode", links.transform, false);
            var photobooth = linksScript.QRCode.AddComponent<SetQRCode>();
            photobooth.e_qrController = linksScript.QRCode.AddComponent<QRCodeEncodeController>();
            photobooth.image = Add<RawImage>("Code", linksScript.QRCode.transform);
            var switcher = linksScript.QRCode.AddComponent<PhotoboothQRCode>();
            Btn(linksScript.QRCode.transform, switcher, "SwitchQRType", "QR / barcode");
            Btn(linksScript.QRCode.transform, linksScript, "QRBackButtonAction", "Back");

            // Settings screen: the coach panel, the tutorial and the performance test menu.
            var settings = Go("Settings", null, false);
            var coachPanel = Go("InGameCoachSelectionPanel", settings.transform).AddComponent<InGameCoachSelectionPanel>();
            var coaches = coachPanel.gameObject.AddComponent<ToggleGroup>();
            coachPanel.CoachM_Toggle = Tgl(coachPanel.transform, "CoachM_Toggle", coachPanel, "Coach_M_ToggleAction", coaches);
            coachPanel.CoachF_Toggle = Tgl(coachPanel.transform, "CoachF_Toggle", coachPanel, "Coach_F_ToggleAction", coaches);
            Btn(coachPanel.transform, coachPanel, "BackButtonAction", "Back");
            Btn(coachPanel.transform, coachPanel, "ConfirmCoachSelectionButtonAction", "Confirm");
            var tutorial = Go("InGameTutorial", settings.transform).AddComponent<InGameOnboardingNavigation>();
            TutorialPages(tutorial.transform, tutorial, false);
            var perf = Go("PerfTestMenu", settings.transform).AddComponent<PerfTestMenuNavigation>();
            Btn(perf.transform, perf, "LoadMap", "Map scene");
            Btn(perf.transform, perf, "LoadCollection", "Collection scene");

            // Collection screen, with the pins' parent inside it.
            var collection = Go("Collection", null, collectionFirst);
            // Created with a RectTransform from the start so the VerticalLayoutGroup can lay out
            // the pins added under it.
            var content = new GameObject("PinsButtonsParent", typeof(RectTransform));
            content.transform.SetParent(collection.transform, false);
            var layout = content.AddComponent<VerticalLayoutGroup>();
            content.AddComponent<ForceVerticalLayoutUpgrade>().layoutGroup = layout;
            var view = collection.AddComponent<PinsCollectionView>();
            view.scrollRect = collection.AddComponent<ScrollRect>();
            var hint = collection.AddComponent<ExplainIfNoPins>();
            hint.text = Label(collection.transform, "NoPinsHint", "Answer quizzes at the hotspots to collect pins.");
            var pins = Go("UserPinsCollection").AddComponent<UserPinsCollection>();
            pins.PinsButtonsParent = content;
            // Jersey's collection prefab serves as the generic button template, besides being set
            // in its own named field.
            pins.PinButtonTemplate = collectionPins[Names.Jersey];
            SetPinFields(pins, collectionPins);

            // Each screen's root objects, which MenuNavigation switches between. The map screen
            // spans two roots.
            menu.MapSceneObjects = new List<GameObject> { map.gameObject, mapUI.gameObject };
            menu.LinksSceneObjects = new List<GameObject> { links };
            menu.SettingsSceneObjects = new List<GameObject> { settings };
            menu.CollectionSceneObjects = new List<GameObject> { collection };
            // The menu bar is a separate root, so it stays visible on every screen.
            var menuBar = Go("Menu").transform;
            menu.MapButton = Btn(menuBar, menu, "GoToMapScene", "Map");
            menu.LinksButton = Btn(menuBar, menu, "GoToLinksScene", "Links");
            menu.SettingsButton = Btn(menuBar, menu, "GoToSettingsScene", "Settings");
            menu.CollectionButton = Btn(menuBar, menu, "GoToPinsCollectionScene", "Collection");
            Btn(menuBar, menu, "GoToPrevScene", "Back");
        }
    }

    /// <summary>
    /// The host's stand-in for a car's path animation: drives the car across the map at a steady speed.
    /// </summary>
    public class CarPath : MonoBehaviour
    {
        /// <summary>
        /// Units per second. At 60 frames a second, the car moves about (0.133, 0, 0.05) per frame.
        /// </summary>
        public Vector3 Velocity = new Vector3(8, 0, 3);

        void Update()
        {
            transform.position = transform.position + Velocity * Time.deltaTime;
        }
    }
}

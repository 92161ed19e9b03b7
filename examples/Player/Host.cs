// The host's part: runs the engine's frame loop in real time and turns the player's typed taps and the
// phone's device events into engine and plug-in calls.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Player
{
    /// <summary>
    /// Static driver for the running game: the shared clock ties Start, Frame and Wait together.
    /// Execute is the entry point for one typed command. It dispatches through Run to helpers that
    /// find objects with Find, act on them, and report the screen with Show.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Measures the time since the last engine frame. Start and every Frame restart it, so its
        /// elapsed value is always the delta time that Frame hands to Engine.Frame.
        /// </summary>
        static readonly Stopwatch clock = new Stopwatch();

        /// <summary>A fresh start: the engine emptied, the scenes registered and scene 0 loaded.</summary>
        public static void Start(string server)
        {
            // All static state is reset before the scenes are registered, so a second Start begins
            // with nothing left over from an earlier run.
            Engine.Reset();
            LocalizationManager.Reset();
            iBeaconReceiver.Reset();
            BluetoothState.Reset();
            MNPopup.Reset();
            // Trailing slashes are trimmed so that Scenes can append paths such as "/api/" without
            // doubling the slash. A null or empty argument leaves Server null, and then the
            // scripts keep their own addresses.
            Scenes.Server = string.IsNullOrEmpty(server) ? null : server.TrimEnd('/');
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            // Restarted after the scene load, so the first frame's delta does not include the
            // setup time.
            clock.Restart();
            // Loading routes to the first screen within a few frames.
            Wait(0.2);
        }

        /// <summary>One frame, about 60 a second in real time.</summary>
        public static void Frame()
        {
            // Pads short frames up to 1/60 s (about 16.7 ms). For example, if 5 ms have passed, it
            // sleeps about 11.7 ms. A frame that already took longer is neither shortened nor
            // skipped.
            double elapsed = clock.Elapsed.TotalSeconds;
            if (elapsed < 1 / 60.0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(1 / 60.0 - elapsed));
            }
            // The clock is read again after the sleep, so deltaTime is the real time since the
            // previous frame, sleep included.
            float deltaTime = (float)clock.Elapsed.TotalSeconds;
            clock.Restart();
            Engine.Frame(deltaTime);
        }

        public static void Wait(double seconds)
        {
            // The deadline is in wall-clock time, not in frames. Since each Frame lasts at least
            // 1/60 s, Wait(0.2) runs at most about 12 frames.
            var end = DateTime.UtcNow.AddSeconds(seconds);
            // Stops early once the engine has asked to quit, so a wait that follows a quit returns
            // at once.
            while (DateTime.UtcNow < end && !Engine.QuitRequested)
            {
                Frame();
            }
        }

        /// <summary>Runs one command, then one frame; `show` gives back what it prints.</summary>
        public static string Execute(string line)
        {
            // Empty entries are removed, so repeated spaces between words are ignored. A blank
            // line returns "" without running any frame.
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string output = "";
            if (words.Length == 0)
            {
                return output;
            }
            // Each case reads its arguments by index, so a command with too few words throws
            // IndexOutOfRangeException inside Run, and that exception is logged below.
            try
            {
                output = Run(words);
            }
            catch (Exception e)
            {
                // As the engine's input does, a failure in what a tap calls is logged and play goes on.
                UnityEngine.Debug.LogError(e.GetType().Name + ": " + e.Message);
            }
            // Runs even after a failure, so every non-blank command advances the game by exactly
            // one frame after its own effect. A wait command runs its own frames before this one.
            Frame();
            return output;
        }

        static string Run(string[] words)
        {
            string output = "";
            // Everything from the third word on, rejoined with single spaces. For "type Field
            // hello  world", rest is "hello world".
            string rest = words.Length > 2 ? string.Join(" ", words.Skip(2)) : "";
            switch (words[0])
            {
                case "tap":
                    Tap(words[1]);
                    break;
                case "type":
                    // With no third word, rest is empty, so "type NAME" alone clears the field.
                    Find(words[1]).GetComponent<InputField>().text = rest;
                    break;
                case "scroll":
                    // Expects a value between 0 and 1, parsed with the invariant culture by
                    // Number.
                    Scroll(Find(words[1]), Number(words[2]));
                    break;
                case "wait":
                    Wait(Number(words[1]));
                    break;
                case "beacon":
                    // Syntax is beacon MAJOR MINOR PROXIMITY, or beacon MAJOR MINOR gone. The two
                    // ids are parsed as ushort, so a negative value or one above 65535 throws and
                    // is logged.
                    if (words[3] == "gone")
                    {
                        iBeaconReceiver.Gone(ushort.Parse(words[1]), ushort.Parse(words[2]));
                    }
                    else
                    {
                        // The proximity name is parsed case-insensitively, so "near" and "Near"
                        // give the same value.
                        iBeaconReceiver.Report(ushort.Parse(words[1]), ushort.Parse(words[2]), (Proximity)Enum.Parse(typeof(Proximity), words[3], true));
                    }
                    break;
                case "gps":
                    Gps(words);
                    break;
                case "bluetooth":
                    // Parsed case-insensitively, like the beacon proximity; an unknown state name
                    // throws and is logged.
                    BluetoothState.SetState((BluetoothLowEnergyState)Enum.Parse(typeof(BluetoothLowEnergyState), words[1], true));
                    break;
                case "back":
                    // The back command is delivered as an Escape key press through Input.PressKey.
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "pause":
                case "resume":
                    // One case serves both words; the argument is true only for "pause".
                    Engine.Pause(words[0] == "pause");
                    break;
                case "popup":
                    // Takes every word after the command, so a button caption with spaces works:
                    // "popup Not now" presses "Not now".
                    MNPopup.Press(string.Join(" ", words.Skip(1)));
                    break;
                case "remote":
                    // Syntax is remote KEY VALUE, where the value may contain spaces.
                    RemoteSettings.Set(words[1], rest);
                    break;
                case "show":
                    // Only show produces output; every other command returns "".
                    output = words.Length > 1 ? Show(words[1]) : Show();
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    UnityEngine.Debug.LogWarning("Unknown command: " + string.Join(" ", words));
                    break;
            }
            return output;
        }

        /// <summary>
        /// Calls Engine.Quit directly, whereas the quit command goes through Application.Quit.
        /// </summary>
        public static void Quit()
        {
            Engine.Quit();
        }

        static float Number(string text)
        {
            // The invariant culture makes "0.5" parse the same whatever the machine's locale.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>`gps on ACCURACY [LATITUDE LONGITUDE]` or `gps off`.</summary>
        static void Gps(string[] words)
        {
            // Any word other than "on" turns location off, and then the position data is left
            // unchanged.
            bool on = words[1] == "on";
            Input.location.isEnabledByUser = on;
            Input.location.status = on ? LocationServiceStatus.Running : LocationServiceStatus.Stopped;
            if (on)
            {
                // The data is read, edited, and assigned back as a whole at the end of the block.
                var data = Input.location.lastData;
                // The accuracy word is required when turning location on: "gps on" alone throws
                // and is logged.
                data.horizontalAccuracy = Number(words[2]);
                // Both coordinates are needed. With only a latitude (four words in all), it is
                // ignored and the else branch applies.
                if (words.Length > 4)
                {
                    data.latitude = Number(words[3]);
                    data.longitude = Number(words[4]);
                }
                else if (data.latitude == 0 && data.longitude == 0)
                {
                    var map = UnityEngine.Object.FindObjectOfType<MapNav>();
                    data.latitude = map != null ? map.originLatitude : 0;
                    data.longitude = map != null ? map.originLongitude : 0;
                }
                Input.location.lastData = data;
            }
        }

        static void Tap(string name)
        {
            // Find throws for an unknown name; Execute logs the exception.
            var go = Find(name);
            var toggle = go.GetComponent<Toggle>();
            var button = go.GetComponent<Button>();
            // A hidden object is not on the screen: the player can't reach it.
            if (toggle != null && toggle.interactable && go.activeInHierarchy)
            {
                toggle.isOn = !toggle.isOn;
            }
            else if (button != null && button.interactable && go.activeInHierarchy)
            {
                // Calls the onClick listeners directly, as a click would.
                button.onClick.Invoke();
            }
            else
            {
                // This covers non-interactable or inactive objects and objects with neither
                // component. Only a warning is logged, and the command still returns normally.
                UnityEngine.Debug.LogWarning(name + " can't be tapped now.");
            }
        }

        static void Scroll(GameObject go, float value)
        {
            var scrollRect = go.GetComponent<ScrollRect>();
            if (scrollRect != null)
            {
                // Unlike the Scrollbar branch, this sets only the vertical position.
                scrollRect.verticalNormalizedPosition = value;
            }
            else
            {
                // Without a ScrollRect the object needs a Scrollbar. Otherwise GetComponent gives
                // null, the assignment throws, and Execute logs it.
                go.GetComponent<Scrollbar>().value = value;
            }
        }

        /// <summary>
        /// Finds an active object by its name, or by "parent/child" where names repeat (each part an
        /// ancestor of the next); an inactive one only when no active one has the name.
        /// </summary>
        public static GameObject Find(string path)
        {
            // A path like "a/b/c" gives parts [a, b, c]. The last part is the object's own name;
            // the earlier parts are ancestors, checked from the parent upward.
            var parts = path.Split('/');
            // Searches every root's whole subtree, hidden objects included. With a one-part path,
            // HasAncestors starts at index -1 and accepts any match.
            var matches = Engine.Roots.SelectMany(All).Where(go => go.name == parts[parts.Length - 1] && HasAncestors(go.transform.parent, parts, parts.Length - 2)).ToList();
            // An active match wins; otherwise the first inactive one is taken. Among several
            // active matches, the first in depth-first root order is returned.
            var found = matches.FirstOrDefault(go => go.activeInHierarchy) ?? matches.FirstOrDefault();
            if (found == null)
            {
                throw new ArgumentException("No object named " + path);
            }
            return found;
        }

        static bool HasAncestors(Transform t, string[] parts, int index)
        {
            // Walks up from the parent, and each ancestor whose name equals the current part
            // consumes that part. Non-matching ancestors are skipped, so the parts need not be
            // direct parents: "Panel/OK" matches OK under Panel/Row/OK.
            for (; index >= 0 && t != null; t = t.parent)
            {
                if (t.name == parts[index])
                {
                    index--;
                }
            }
            // True only once every part has been matched, in order, before the root was passed.
            return index < 0;
        }

        /// <summary>
        /// Yields in depth-first pre-order: each object before its children, and children in
        /// transform order. Hidden children are included.
        /// </summary>
        static System.Collections.Generic.IEnumerable<GameObject> All(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform)
            {
                foreach (var descendant in All(child.gameObject))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// The active screen: active objects' texts, inputs, buttons, toggles, videos, images (size, sprite, fill),
        /// playing sounds and the one-shots since the last show, animations, the high-pass cutoff, and the open popup.
        /// </summary>
        public static string Show()
        {
            var text = new StringBuilder();
            // Only roots that are active themselves are walked, and only objects active in the
            // hierarchy are kept. This is why every ancestor of a shown object is also shown.
            var shown = Engine.Roots.Where(r => r.activeSelf).SelectMany(All).Where(g => g.activeInHierarchy).ToList();
            // Counts names among shown objects only, so a name that repeats only among hidden
            // objects is not qualified.
            var counts = shown.GroupBy(g => g.name).ToDictionary(g => g.Key, g => g.Count());
            foreach (var go in shown)
            {
                // A repeated name is shown with its nearest ancestor whose name is not.
                string name = go.name;
                // Runs only for a repeated name. Every ancestor here is active, so it has a count.
                // If no ancestor has a unique name, the bare name is kept.
                for (var up = go.transform.parent; up != null && counts[go.name] > 1; up = up.parent)
                {
                    if (counts[up.name] == 1)
                    {
                        name = up.name + "/" + go.name;
                        break;
                    }
                }
                var video = go.GetComponent<VideoPlayer>();
                if (video != null)
                {
                    // A video is reported under its parent's name, not under its own qualified
                    // name.
                    text.AppendLine("Video " + go.transform.parent.name + (video.clip != null ? ": " + video.clip.name : ""));
                }
                var image = go.GetComponent<RawImage>();
                if (image != null && image.texture != null)
                {
                    text.AppendLine(name + ": image " + image.texture.width + "x" + image.texture.height);
                }
                var audio = go.GetComponent<AudioSource>();
                // The one-shots list is cleared once reported, so each show lists only the
                // one-shots since the previous show.
                if (audio != null && (audio.isPlaying || audio.oneShots.Count > 0))
                {
                    text.AppendLine(name + ":" + (audio.isPlaying ? " plays " + audio.clip?.name + " at volume " + Format(audio.volume) : "") + (audio.oneShots.Count > 0 ? " played " + string.Join(", ", audio.oneShots.Select(c => c.name)) : ""));
                    audio.oneShots.Clear();
                }
                var animator = go.GetComponent<Animator>();
                if (animator != null && (animator.lastTrigger != null || animator.playedState != null))
                {
                    text.AppendLine(name + ": animation " + string.Join(", ", new[] { animator.lastTrigger, animator.playedState }.Where(s => s != null)));
                }
                var picture = go.GetComponent<Image>();
                // Only a sprite or a partial fill is reported; a full fill of 1 is omitted.
                if (picture != null && (picture.sprite != null || picture.fillAmount < 1))
                {
                    text.AppendLine(name + ":" + (picture.sprite != null ? " sprite " + picture.sprite.name : "") + (picture.fillAmount < 1 ? " fill " + Format(picture.fillAmount) : ""));
                }
                var filter = go.GetComponent<AudioHighPassFilter>();
                if (filter != null)
                {
                    text.AppendLine(name + ": high-pass cutoff " + Format(filter.cutoffFrequency) + " Hz");
                }
                var toggle = go.GetComponent<Toggle>();
                var button = go.GetComponent<Button>();
                var input = go.GetComponent<InputField>();
                var label = go.GetComponent<Text>();
                var selectable = go.GetComponent<Selectable>();
                // Any Selectable counts here, so toggles, buttons and input fields can all be
                // marked disabled.
                string disabled = selectable != null && !selectable.interactable ? " (disabled)" : "";
                // At most one of these four lines per object, in the order toggle, button, input
                // field, text.
                if (toggle != null)
                {
                    text.AppendLine((toggle.isOn ? "[x] " : "[ ] ") + name + disabled);
                }
                else if (button != null)
                {
                    // The caption is read from a direct child named "Text", the shape that
                    // Scenes.Btn builds.
                    var caption = go.transform.Find("Text");
                    text.AppendLine("[" + name + (caption != null ? " \"" + caption.GetComponent<Text>().text + "\"" : "") + "]" + disabled);
                }
                else if (input != null)
                {
                    text.AppendLine(name + ": " + input.text);
                }
                else if (label != null && !string.IsNullOrEmpty(label.text) && go.transform.parent?.GetComponent<Selectable>() == null)
                {
                    text.AppendLine(name + ": " + label.text);
                }
            }
            // The popup is appended after all the objects, as the last line.
            var popup = MNPopup.Current;
            if (popup != null)
            {
                text.AppendLine("Popup: " + popup.title + " | " + popup.message + " | [" + string.Join("] [", popup.Buttons) + "]");
            }
            return text.ToString();
        }

        /// <summary>`show NAME`: each object of that name, its position, rotation and scale, and a raw image's uvRect.</summary>
        public static string Show(string name)
        {
            var text = new StringBuilder();
            // Includes hidden objects, marked "(hidden)". An unknown name gives "" rather than an
            // error, unlike Find.
            foreach (var go in Engine.Roots.SelectMany(All).Where(g => g.name == name))
            {
                var t = go.transform;
                var raw = go.GetComponent<RawImage>();
                var uv = raw != null ? raw.uvRect : default;
                text.AppendLine(name + (go.activeInHierarchy ? "" : " (hidden)") + ": position " + Format(t.position.x, t.position.y, t.position.z) + " rotation " + Format(t.eulerAngles.x, t.eulerAngles.y, t.eulerAngles.z)
                    + " scale " + Format(t.localScale.x, t.localScale.y, t.localScale.z) + (raw != null ? " uvRect " + Format(uv.x, uv.y, uv.width, uv.height) : ""));
            }
            return text.ToString();
        }

        static string Format(params float[] values)
        {
            // Up to three decimals with trailing zeros dropped: 0.5 gives "0.5", 1500 gives
            // "1500", 0.12345 gives "0.123". Several values are wrapped as "(1, 2, 3)"; a single
            // value is left bare.
            string list = string.Join(", ", values.Select(v => v.ToString("0.###", CultureInfo.InvariantCulture)));
            return values.Length > 1 ? "(" + list + ")" : list;
        }
    }
}

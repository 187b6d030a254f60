/*
 * Reads commands from standard input, one per line, and drives the game without a real player.
 * Main hooks the scene builder to scene loading, loads the map scene and steps one frame before
 * reading any input. Each line goes to Run, which turns it into PlayerLoop presses, drags, pauses
 * or waits and then always steps one more frame, so every command, even a bad one, moves time on
 * by FrameTime. Show prints paths and Find resolves the same paths, because both name children
 * through Segment. _lastPress is the only shared state, and Pace uses it to space out presses made
 * by separate commands.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Core.Character.FirstPersonHands;
using Core.Environments;
using Core.Interactions.Concrete;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Plays the engine's part: builds the scene, runs frames and passes the player's input, read
    /// one command a line: show, tap PATH, double PATH, drag FROM TO, wait SECONDS, pause, resume,
    /// quit.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Length of one simulated frame, about 0.0333 seconds; every command and every step of
        /// Wait advances time by this amount.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>
        /// Minimum real time between presses from separate commands; Pace sleeps until this much
        /// has passed since the last press.
        /// </summary>
        private const int DoubleTapMilliseconds = 350;

        /// <summary>
        /// Starts at load time, so even the first tap may wait for up to DoubleTapMilliseconds.
        /// </summary>
        private static DateTime _lastPress = DateTime.Now;

        public static void Main()
        {
            // Registered before LoadScene so that the sceneLoaded handler is already in place and
            // builds the map scene as it loads.
            Scene.RebuildOnSceneLoad();
            SceneManager.LoadScene(Scene.MapScene);
            // One frame so that the objects built on load wake and start before the first command
            // is run.
            PlayerLoop.Step(FrameTime);
            string line;
            // The loop ends at end of input, when ReadLine gives null, or when Run returns false
            // for quit.
            while ((line = Console.ReadLine()) != null && Run(line))
            {
            }
            Application.Quit();
        }

        /// <summary>
        /// Runs one command and then a frame; false once the player quits.
        /// </summary>
        public static bool Run(string line)
        {
            // Empty entries are removed, so "tap  A" gives two words and a line of only spaces
            // gives none.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                // A blank line does nothing and steps no frame.
                return true;
            }
            try
            {
                switch (words[0])
                {
                    case "quit":
                        // Returns before the frame step at the end, so quitting runs no further
                        // frame.
                        return false;
                    case "show":
                        Console.Write(Show());
                        break;
                    case "tap":
                        // Waiting before the press keeps this tap from joining the previous
                        // command's press into a double tap.
                        Pace();
                        PlayerLoop.Press(Find(words[1]));
                        break;
                    case "double":
                        Pace();
                        // The two presses come with no pacing between them and before the single
                        // frame step below, which is what makes them count as one double tap.
                        PlayerLoop.Press(Find(words[1]));
                        PlayerLoop.Press(Find(words[1]));
                        break;
                    case "drag":
                        Pace();
                        PlayerLoop.Drag(Find(words[1]), Find(words[2]));
                        break;
                    case "pause":
                        PlayerLoop.Pause(true);
                        break;
                    case "resume":
                        PlayerLoop.Pause(false);
                        break;
                    case "wait":
                        // Invariant culture, so "0.5" parses with a dot whatever the machine's
                        // locale is.
                        Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                        break;
                    default:
                        Console.WriteLine("unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
            {
                // A missing argument gives IndexOutOfRangeException, an unknown path gives
                // ArgumentException from Find, and a bad number gives FormatException; any other
                // exception leaves Run. After this message the frame is still stepped.
                Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
            }
            // Every command, including show, pause and unknown ones, costs exactly one frame.
            PlayerLoop.Step(FrameTime);
            return true;
        }

        /// <summary>
        /// Lets a finger's pace pass since the last press, so that two presses make a double tap
        /// only when the input asks for one.
        /// </summary>
        private static void Pace()
        {
            // Example: if the last press was 100 ms ago, left is 250 ms and the thread sleeps that
            // long; if it was 400 ms ago, left is negative and there is no sleep.
            var left = _lastPress.AddMilliseconds(DoubleTapMilliseconds) - DateTime.Now;
            if (left > TimeSpan.Zero)
            {
                Thread.Sleep(left);
            }
            // Stamped after any sleep, so the next press measures its gap from this press.
            _lastPress = DateTime.Now;
        }

        public static void Wait(float seconds)
        {
            // Steps frames until the accumulated time reaches seconds, so "wait 1" runs about 30
            // frames; zero or negative seconds run none here, though Run still adds its own frame.
            for (var time = 0f; time < seconds; time += FrameTime)
            {
                PlayerLoop.Step(FrameTime);
            }
        }

        /// <summary>
        /// An object by the path show prints; NAME[i] is the i-th of the siblings named NAME.
        /// </summary>
        public static GameObject Find(string path)
        {
            var names = path.Split('/');
            // The first segment matches a root only by its exact name, with no [i] index.
            // FindObjectsOfType skips inactive objects, so a root such as the inactive Prefabs
            // cannot be found.
            var found = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.parent == null && t.name == names[0]);
            foreach (var name in names.Skip(1))
            {
                // Each further segment looks only at active children. Once a segment misses, found
                // stays null for the rest of the path. Example: "UI/PopUp/Restart" goes from root
                // UI to its child PopUp and then to Restart.
                found = found?.Cast<Transform>().Where(c => c.gameObject.activeSelf).FirstOrDefault(c => Segment(c) == name);
            }
            if (found == null)
            {
                // Run catches this and reports it as a bad command.
                throw new ArgumentException("no object at " + path);
            }
            return found.gameObject;
        }

        private static string Segment(Transform transform)
        {
            // Counts only active siblings that share this name. A unique name stays bare;
            // otherwise its index among them is added, so two active "Star" children become
            // "Star[0]" and "Star[1]". Activating or hiding one of them shifts these indexes.
            var namesakes = transform.parent.Cast<Transform>().Where(c => c.name == transform.name && c.gameObject.activeSelf).ToList();
            return namesakes.Count == 1 ? transform.name : transform.name + "[" + namesakes.IndexOf(transform) + "]";
        }

        /// <summary>
        /// Every active object by path, with what the player sees on it.
        /// </summary>
        public static string Show()
        {
            var text = new StringBuilder();
            // Roots are sorted by name so that the listing always puts them in the same order.
            foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).OrderBy(t => t.name))
            {
                Show(root, root.name, text);
            }
            return text.ToString();
        }

        private static void Show(Transform transform, string path, StringBuilder text)
        {
            // An inactive object is left out together with its whole subtree; activeSelf is the
            // object's own flag.
            if (!transform.gameObject.activeSelf)
            {
                return;
            }
            text.Append(path);
            // Each component appends its description to the same line, after the path.
            foreach (var component in transform.GetComponents<Component>())
            {
                text.Append(Describe(component));
            }
            text.AppendLine();
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    // The child's path is built with Segment, so every printed path can be passed
                    // back to Find.
                    Show(child, path + "/" + Segment(child), text);
                }
            }
        }

        private static string Describe(Component component)
        {
            // Cases are tried in order. RectTransform comes before Transform so UI objects print
            // no position, and a world Transform at the origin falls through to the default case
            // and prints nothing.
            switch (component)
            {
                case TMP_Text tmp:
                    return " text=\"" + tmp.text + "\"" + (tmp.enabled ? "" : "(hidden)") + Alpha(tmp);
                case Text uiText:
                    return " text=\"" + uiText.text + "\"" + (uiText.enabled ? "" : "(hidden)") + Alpha(uiText);
                case Image image:
                    return " image=" + (image.sprite != null ? image.sprite.name : "none") +
                           (image.enabled ? "" : "(hidden)") +
                           (image.fillAmount < 1f ? " fill=" + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "") +
                           Alpha(image);
                case LineRenderer line:
                    return " route=" + line.positionCount;
                case RectTransform _:
                    return "";
                case Transform world when world.position != Vector3.zero:
                    // Vector3's own formatting, e.g. " pos=(0.00, 0.00, 2.00)" for the trader.
                    return " pos=" + world.position;
                case Toggle toggle:
                    return " toggle=" + (toggle.isOn ? "on" : "off");
                case Slider slider:
                    return " slider=" + slider.value.ToString("0.##", CultureInfo.InvariantCulture);
                case Button _:
                    return " [button]";
                case FPTargetFinder finder:
                    return " target=" + (finder.Target != null ? finder.Target.name : "none");
                case InteractableIslandObject resource:
                    return " chops=" + resource.GetRemainingChopCount();
                case AbstractMob mob:
                    return " health=" + mob.GetHealth();
                case BoxInteraction box:
                    return box.AlreadyInteracted ? " opened" : "";
                default:
                    return "";
            }
        }

        private static string Alpha(Graphic graphic)
        {
            // Only transparency is shown: alpha 0.5 prints " alpha=0.5", and a fully opaque
            // graphic adds nothing.
            return graphic.color.a < 1f ? " alpha=" + graphic.color.a.ToString("0.0", CultureInfo.InvariantCulture) : "";
        }
    }
}

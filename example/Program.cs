// The start: the engine's part of a Unity player (scenes, frames, input, device events) driven by typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // The first argument is the device's data folder, "data" by default. Boot creates it if it
        // is missing.
        string data = args.Length > 0 ? args[0] : "data";
        // The scene defaults to 0, the splash. The server folder defaults to a "server" sibling of
        // the data folder: data "run/data" resolves to ".../run/data", its directory ".../run"
        // gives ".../run/server". Boot's text is either the refusal message or empty, and it is
        // printed before the prompt.
        Console.Write(Runner.Boot(data, args.Length > 1 ? int.Parse(args[1]) : 0,
            args.Length > 2 ? args[2] : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(data)), "server")));
        Console.WriteLine("ready: type commands (list, press NAME, key UpArrow down, wait 1, show NAME, quit)");
        string line;
        // ReadLine returns null when piped input runs out, which ends the session the same way
        // quit does.
        while ((line = Console.ReadLine()) != null)
        {
            // A piped script is echoed, so the output reads as a session.
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            Console.Write(Runner.Command(line));
            // By this point Command has already run quit (ApplicationQuit, then "bye"), so the
            // loop only has to stop.
            if (line.Trim() == "quit") break;
        }
    }
}

/// <summary>
/// A scene's persistent listener: a target object and a call, kept by Instantiate (the target is remapped to the copy).
/// </summary>
public class Listener : MonoBehaviour
{
    /// <summary>
    /// Shared by every Listener. Call is an index into this list, so the list must only grow
    /// between Boot calls. Boot clears it before scenes are registered, and Btn appends one
    /// delegate per button as scenes are built.
    /// </summary>
    public static readonly List<Action<UnityEngine.Object>> Calls = new List<Action<UnityEngine.Object>>();
    public UnityEngine.Object Target;
    public int Call;

    private void Awake()
    {
        // The lambda reads Call and Target at click time, not now. That is why Btn can set both
        // after AddComponent has already run Awake. The object must already carry a Button, which
        // Btn adds first.
        GetComponent<Button>().onClick.AddListener(() => Calls[Call](Target));
    }
}

/// <summary>
/// Turns text commands into input, frames and reports. Each command changes some state, usually
/// runs one frame through Run, and then writes through Say into _out. Command returns that text
/// together with any log and new errors.
/// </summary>
public static class Runner
{
    /// <summary>
    /// Fixed frame step of 1/60 s, so one simulated second is 60 calls to Host.Frame. Run and the
    /// wait command both count frames with it.
    /// </summary>
    const float Dt = 1f / 60f;
    /// <summary>
    /// Holds the output of the command now running and is replaced at the start of each Command.
    /// Say appends to it, so Say must not run before the first Command.
    /// </summary>
    static StringBuilder _out;
    /// <summary>
    /// How many entries of Host.Errors have already been printed. Command prints only the entries
    /// past this count, so each error is reported once.
    /// </summary>
    static int _errors;
    /// <summary>
    /// Non-null while the stick is held. The first drag sets it and makes a press, and release
    /// clears it, so the next drag presses again.
    /// </summary>
    static PointerEventData _pointer;
    /// <summary>
    /// Per entry of Lists, how many items events has already printed. Boot fills it before the
    /// scene starts.
    /// </summary>
    static readonly Dictionary<string, int> Seen = new Dictionary<string, int>();

    /// <summary>
    /// Starts the player on a scene (0, the splash, as a build does; a track index as the editor's play button), with the
    /// device's data folder and the outside services' folder. A track behind the chapter 3 purchase is refused for the splash.
    /// </summary>
    public static string Boot(string dataFolder, int scene, string serverFolder)
    {
        // All shared state is reset first, because Boot may call itself to restart on the splash.
        Host.Reset();
        _errors = 0;
        Answered.Clear();
        Directory.CreateDirectory(dataFolder);
        Directory.CreateDirectory(serverFolder);
        Host.PersistentDataPath = Path.GetFullPath(dataFolder);
        Host.ServerPath = Path.GetFullPath(serverFolder);
        // Logging stays off until the log command turns it on. Command only swaps in a fresh
        // writer while it is non-null.
        Host.Log = null;
        _pointer = null;
        Listener.Calls.Clear();
        Scenes.Register();
        // Counts are taken before Host.Start, so the first events command also shows what startup
        // recorded.
        foreach (var l in Lists()) Seen[l.Key] = l.Value.Count;
        Host.Start(scene);
        // Scene numbers are 0 for the splash, 1 for the menu and 2 upwards for the tracks, hence
        // Tracks[scene - 2]. Group 2 is the third chapter. For example, scene 8 is Track07, which
        // is refused while Chap3 is 0.
        if (scene > 1 && Scenes.Tracks[scene - 2].Group == 2 && SaveGame.Instance.Chap3 == 0)
        {
            // The inner Boot resets everything again and runs its own 30 frames. Its empty result
            // is dropped in favour of the message.
            Boot(dataFolder, 0, serverFolder);
            return "scene " + scene + " is behind the chapter 3 purchase: starting on the splash\n";
        }
        // 30 frames at Dt is half a second of play before the prompt.
        Run(30);
        return "";
    }

    public static string Command(string line)
    {
        _out = new StringBuilder();
        var log = new StringWriter();
        // A fresh writer per command, but only while logging is on. That way the returned log text
        // covers only this command.
        if (Host.Log != null) Host.Log = log;
        // Empty parts are removed, so repeated spaces are ignored. An empty line runs nothing but
        // still reports new errors.
        string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (a.Length > 0) Do(a);
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            Say("bad command: " + e.Message);
        }
        catch (Exception e)
        {
            // Any other exception is treated like one raised by game code. It is reported below
            // with its source location.
            Host.Errors.Add(e);
        }
        string logged = log.ToString();
        // Only errors added since the last command are printed.
        foreach (var e in Host.Errors.Skip(_errors)) Say("error: " + e.GetType().Name + ": " + e.Message + " at " + Where(e));
        _errors = Host.Errors.Count;
        // Log text comes first, then this command's own lines.
        return logged + _out;
    }

    static void Do(string[] a)
    {
        // A missing second word reads as an empty name.
        string arg = a.Length > 1 ? a[1] : "";
        // With a third word, that word decides (down or on). Otherwise the second word must be on:
        // "key UpArrow down" gives true, "net on" gives true, and "key UpArrow" gives false.
        bool on = a.Length > 2 ? a[2] == "down" || a[2] == "on" : arg == "on";
        switch (a[0])
        {
            case "press": Press(arg, a.Length > 2 ? int.Parse(a[2]) : 1); break;
            // Each input change runs one frame afterwards, so game code sees the new state. The
            // same holds for button, axis and mouse below.
            case "key": Host.SetKey(Enum.Parse<KeyCode>(arg), on); Run(1); break;
            case "button": Host.SetButton(arg, on); Run(1); break;
            case "axis": Host.SetAxis(arg, F(a[2])); Run(1); break;
            case "mouse": Host.SetMouseButton(int.Parse(arg), on); Run(1); break;
            case "drag": Drag(new Vector2(F(arg), F(a[2]))); break;
            case "release": Stick()?.OnPointerUp(_pointer); _pointer = null; Run(1); break;
            // Converts seconds to frames: wait 1 runs 60 frames and wait 0.5 runs 30. Zero or a
            // negative value runs none.
            case "wait": Run((int)Math.Round(F(arg) / Dt)); break;
            case "show": Show(arg, a.Length > 2 ? int.Parse(a[2]) : 1); break;
            case "list": Say(string.Join(" ", Buttons().Select(b => b.label))); break;
            case "send": Send(arg, a[2], a.Length > 3 ? a[3] : ""); break;
            case "net": Host.InternetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; Run(1); break;
            case "pause": Host.ApplicationPause(on); Run(1); break;
            case "quit": Host.ApplicationQuit(); Say("bye"); break;
            // Drawn is cleared first so only this object's gizmos are listed. Find with true
            // accepts inactive objects.
            case "gizmos": Gizmos.Drawn.Clear(); Host.DrawGizmos(Find(arg, 1, true)); Say(string.Join("\n", Gizmos.Drawn)); break;
            case "editor": Editor(Find(arg, 1, true), a[2]); break;
            // Unlike gizmos and editor, hit only finds an active object.
            case "hit": Hit(Find(arg, 1, false), F(a[2])); break;
            case "log": Host.Log = on ? new StringWriter() : null; break;
            case "events": Events(); break;
            default: Say("commands: press NAME [N], key KEY down|up, button NAME down|up, axis NAME V, mouse N down|up, drag X Y (stick, pixels from its centre), release, wait S, show NAME [N], list, send OBJ METHOD ARG, net on|off, pause on|off, gizmos NAME, editor NAME METHOD, hit NAME SPEED, log on|off, events, quit"); break;
        }
    }

    static readonly Dictionary<string, int> Answered = new Dictionary<string, int>();

    /// <summary>
    /// The Android side's answers: a video's result once for each showVideo the game asked for, and an opened ghost link.
    /// </summary>
    static void Send(string obj, string method, string arg)
    {
        // Counts this object's showVideo requests among all recorded Android calls.
        int asked = AndroidJavaObject.Calls.Count(c => c.EndsWith(".showVideo(" + obj + ")"));
        // A reward is accepted only while requests outnumber answers, and one answer marks every
        // request so far as answered. Example: with 2 requests and none answered, the send goes
        // through and Answered becomes 2. A second send is then refused until a third showVideo
        // arrives.
        if (method == "RewardVideoCompleted" && asked > Answered.GetValueOrDefault(obj)) Answered[obj] = asked;
        else if (!(obj == "GhostNetwork" && method == "GhostLinkOpened"))
        {
            Say("the Android side sends no " + method + " to " + obj + " now");
            return;
        }
        Host.SendMessage(obj, method, arg);
        Run(1);
    }

    static void Say(string s) => _out.Append(s).Append('\n');

    /// <summary>
    /// Uses the invariant culture, so "0.5" parses the same on every machine locale.
    /// </summary>
    static float F(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) Host.Frame(Dt);
    }

    static string Where(Exception e)
    {
        var line = (e.StackTrace ?? "").Split('\n').FirstOrDefault(l => l.Contains(".cs:"));
        return line == null ? "?" : line.Substring(line.LastIndexOfAny(new[] { '/', '\\' }) + 1).Trim();
    }

    /// <summary>Every object of the loaded scenes, in hierarchy order.</summary>
    static IEnumerable<GameObject> All()
    {
        // Roots are pushed in reverse, and children below do the same, so the pops come out
        // depth-first in hierarchy order. Inactive objects are included.
        var stack = new Stack<Transform>(Host.Roots.Select(r => r.transform).Reverse());
        while (stack.Count > 0)
        {
            var t = stack.Pop();
            yield return t.gameObject;
            foreach (var c in t.Cast<Transform>().Reverse()) stack.Push(c);
        }
    }

    static GameObject Find(string name, int n, bool any)
    {
        // n counts from 1 among the matches. With any false, objects that are not active in the
        // hierarchy are skipped.
        var go = All().Where(g => g.name == name && (any || g.activeInHierarchy)).Skip(n - 1).FirstOrDefault();
        if (go == null) throw new ArgumentException("no " + (any ? "" : "active ") + "object " + name);
        return go;
    }

    static List<(string label, Button button)> Buttons()
    {
        var list = new List<(string, Button)>();
        var count = new Dictionary<string, int>();
        foreach (var go in All())
        {
            var b = go.GetComponent<Button>();
            // Only buttons that can be pressed right now are listed or counted.
            if (b == null || !go.activeInHierarchy || !b.interactable) continue;
            count[go.name] = count.TryGetValue(go.name, out int c) ? c + 1 : 1;
            // The second Back is labelled "Back 2" and the third "Back 3". Press filters this same
            // list by object name, so "press Back 2" hits the button labelled "Back 2".
            list.Add((count[go.name] > 1 ? go.name + " " + count[go.name] : go.name, b));
        }
        return list;
    }

    static void Press(string name, int n)
    {
        var b = Buttons().Where(x => x.button.name == name).Skip(n - 1).Select(x => x.button).FirstOrDefault();
        if (b == null)
        {
            // Tells a button that exists but is off or disabled apart from a name that exists
            // nowhere.
            Say(All().Any(g => g.name == name) ? name + " is not active or not interactable" : "no button " + name);
            return;
        }
        // The selection is set before the click, so code that reads the current selection during
        // onClick sees this button.
        if (EventSystem.current != null) EventSystem.current.currentSelectedGameObject = b.gameObject;
        b.onClick.Invoke();
        Run(1);
    }

    static StringController Stick() => UnityEngine.Object.FindObjectOfType<StringController>();

    static void Drag(Vector2 at)
    {
        var stick = Stick();
        if (stick == null)
        {
            Say("no stick on screen");
            return;
        }
        // The first drag after a release becomes OnPointerDown. Every later drag becomes OnDrag
        // with a new event at the new position.
        bool down = _pointer == null;
        _pointer = new PointerEventData(EventSystem.current) { position = at };
        if (down) stick.OnPointerDown(_pointer);
        else stick.OnDrag(_pointer);
        Run(1);
    }

    /// <summary>Active state, then the texts below the object and, in brackets, its active marker objects (stars, locks, ticks).</summary>
    static void Show(string name, int n)
    {
        var go = Find(name, n, true);
        // Text and TextMesh objects give name=text. Any other object appears as [name] only when
        // its whole subtree is one component, just its transform, like Star1. The object itself is
        // skipped. Without true, inactive children are left out, so hidden markers do not show.
        var parts = go.GetComponentsInChildren<Transform>().Select(t =>
            t.GetComponent<Text>() is Text x ? t.name + "=" + x.text : t.GetComponent<TextMesh>() is TextMesh m ? t.name + "=" + m.text
            : t == go.transform || t.GetComponentsInChildren<Component>(true).Length > 1 ? null : "[" + t.name + "]").Where(p => p != null);
        // "hidden by parent" means the object is active itself but an ancestor is off.
        Say($"{name}: {(go.activeInHierarchy ? "on" : go.activeSelf ? "hidden by parent" : "off")} at {go.transform.position} {string.Join(" | ", parts)}".TrimEnd());
    }

    static void Hit(GameObject other, float speed)
    {
        var car = UnityEngine.Object.FindObjectOfType<CarController>();
        if (car == null)
        {
            Say("no car");
            return;
        }
        // Reports a collision with relative velocity (speed, 0, 0) at a point 0.3 to the right of
        // the car's position.
        Host.Collide(car.gameObject, other.GetComponent<Collider>(), new Vector3(speed, 0, 0), car.transform.position + new Vector3(0.3f, 0, 0));
        Run(1);
        Say("car hit: " + car.GotHit);
    }

    /// <summary>An editor step: calls a public method on the object's component that has it, then shows its fields and the boxes it made.</summary>
    static void Editor(GameObject go, string method)
    {
        // Only components sitting on this exact object, inactive ones included, and only the two
        // editor tools.
        foreach (var c in go.GetComponentsInChildren<MonoBehaviour>(true).Where(x => x.gameObject == go && (x is ColliderCombiner || x is LevelRoot)))
        {
            // Only public methods without parameters match.
            var m = c.GetType().GetMethod(method, Type.EmptyTypes);
            if (m == null) continue;
            // A snapshot taken before the call, so new boxes and removed ones can be told apart
            // afterwards.
            var before = go.GetComponentsInChildren<BoxCollider>(true);
            m.Invoke(c, null);
            // Prints only public instance fields of primitive type that the component's own class
            // declares.
            Say(string.Join(" ", c.GetType().GetFields().Where(f => !f.IsStatic && f.DeclaringType == c.GetType() && f.FieldType.IsPrimitive).Select(f => f.Name + "=" + f.GetValue(c))));
            foreach (var box in go.GetComponentsInChildren<BoxCollider>(true).Except(before))
                Say($"{box.name}: new box center {box.center} size {box.size}");
            // Boxes destroyed by the call compare equal to null under Unity's object equality.
            if (before.Any(b => b == null)) Say($"{before.Count(b => b == null)} boxes removed");
            return;
        }
        Say("no " + method + " on " + go.name);
    }

    /// <summary>
    /// Built anew on each call, but every entry is the live list itself, so the counts in Seen stay
    /// comparable.
    /// </summary>
    static Dictionary<string, List<string>> Lists() => new Dictionary<string, List<string>>
    {
        { "analytics", Analytics.Events }, { "unity ads", Advertisement.Shown }, { "ironsource", IronSource.Calls },
        { "haptics", TapticPlugin.TapticManager.Calls }, { "android", AndroidJavaObject.Calls }, { "urls", Host.OpenedUrls },
        { "store", AppStore.Requests }, { "game services", SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.Shown },
        { "admob", AndroidAdMobController.Calls },
    };

    /// <summary>What the stand-ins recorded since the last call.</summary>
    static void Events()
    {
        foreach (var l in Lists())
        {
            // If a list became shorter than what was already printed, for example because it was
            // cleared, printing restarts from its first entry.
            int from = Seen.TryGetValue(l.Key, out int s) && s <= l.Value.Count ? s : 0;
            if (l.Value.Count > from) Say(l.Key + ": " + string.Join("; ", l.Value.Skip(from)));
            Seen[l.Key] = l.Value.Count;
        }
    }
}

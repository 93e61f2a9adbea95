// Stand-in for the Unity player: loads the first scene, runs frames, feeds the devices from commands and prints what the screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer;

/// <summary>
/// Drives the game from text commands instead of a player loop. Start resets the engine and loads
/// the splash scene. Each Run turns one command into input, a reflected method call or a button
/// press, then steps fixed frames. Report prints only the texts and message dialogs that changed
/// since the last report.
/// </summary>
public class Host {

    static Host current;

    static Host() {
        Engine.log += line => current?.Print("log: " + line);
    }

    readonly TextWriter output;
    int loads = -1;
    bool sceneChanged;
    Dictionary<Text, string> shownTexts = new Dictionary<Text, string>(ReferenceEqualityComparer.Instance);
    Dictionary<Message, string> shownMessages = new Dictionary<Message, string>(ReferenceEqualityComparer.Instance);

    // True after quit, end of input or Application.Quit.
    public bool finished { get; private set; }

    public Host(TextWriter output) {
        this.output = output;
    }

    public void Start() {
        current = this;
        string data = Environment.GetEnvironmentVariable("persistentDataPath") ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
        string assets = Environment.GetEnvironmentVariable("streamingAssetsPath") ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Directory.CreateDirectory(assets);
        if (!File.Exists(Path.Combine(assets, "intro.mp4"))) {
            File.WriteAllBytes(Path.Combine(assets, "intro.mp4"), new byte[0]);
        }
        // A previous run's Manager is gone with its objects.
        Manager.instance = null;
        Engine.Reset(Path.GetFullPath(data), Path.GetFullPath(assets));
        // gps=off in the environment: the phone's location is turned off before the launch.
        if (Environment.GetEnvironmentVariable("gps") == "off") {
            Input.location.isEnabledByUser = false;
        }
        Scenes.Reset();
        Engine.buildScene = Scenes.Build;
        loads = -1;
        shownTexts.Clear();
        shownMessages.Clear();
        finished = false;
        Engine.LoadFirstScene("splash");
        CheckScene();
        Advance(2f);
        Report(false);
    }

    public void Run(string commandLine) {
        current = this;
        string[] args = (commandLine ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (finished || args.Length == 0 || args[0].StartsWith("#")) {
            return;
        }
        Print("> " + string.Join(" ", args));
        float seconds = 0.5f;
        try {
            switch (args[0]) {
                case "quit": finished = true; return;
                case "screen": Report(true); return;
                case "wait": seconds = Number(args[1]); break;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), args[1], true)); break;
                case "touch": Touch(Number(args[1]), Number(args[2]), 0); break;
                case "hold": Touch(Number(args[1]), Number(args[2]), Number(args[3])); break;
                case "pinch": Pinch(Number(args[1])); break;
                case "compass": Input.compass.magneticHeading = Number(args[1]); break;
                case "offline": Application.internetReachability = NetworkReachability.NotReachable; break;
                case "online": Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
                case "gps":
                    if (args[1] == "on" || args[1] == "off") {
                        Input.location.isEnabledByUser = args[1] == "on";
                    } else {
                        Input.location.SetPosition(Number(args[1]), Number(args[2]));
                    }
                    break;
                case "click": Click(Rest(commandLine, 1)); break;
                case "type": TypeText(args[1], Rest(commandLine, 2)); break;
                default: Call(args[0], args.Length > 1 ? args[1] : "", args.Skip(2).ToArray()); break;
            }
        } catch (Exception e) {
            if (e is TargetInvocationException && e.InnerException != null) {
                e = e.InnerException;
            }
            Print("error: " + e.GetType().Name + ": " + e.Message);
        }
        Advance(seconds);
        Report(false);
    }

    void Print(string line) {
        output.WriteLine(line);
        output.Flush();
    }

    static float Number(string s) {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    // The command line after its first n words, spaces kept.
    static string Rest(string line, int n) {
        string rest = line.Trim();
        for (int i = 0; i < n; i++) {
            int space = rest.IndexOf(' ');
            rest = space < 0 ? "" : rest.Substring(space + 1).TrimStart();
        }
        return rest;
    }

    static IEnumerable<GameObject> Active() {
        return Engine.allObjects.Where(g => g.activeInHierarchy);
    }

    // Frames for the given simulated time, longer while a scene load is pending or just happened (at most 10 s more).
    void Advance(float seconds) {
        float t = 0, until = seconds;
        // Counts frames of Engine.frameTime, not real time. A scene change extends the wait to
        // half a second after it: a load at 0.4 s of a 0.5 s wait runs on to 0.9 s. Every wait,
        // including one held open by a pending load, is capped at 10 s beyond the request.
        while ((t < until - 1e-4f || Engine.sceneLoadPending) && t < seconds + 10 && !Engine.quitRequested) {
            Step();
            t += Engine.frameTime;
            if (sceneChanged) {
                sceneChanged = false;
                until = Math.Max(until, t + 0.5f);
            }
        }
        if (Engine.quitRequested && !finished) {
            Report(false);
            finished = true;
        }
    }

    void Step() {
        Engine.Frame();
        CheckScene();
        // What the screen shows while an async load is pending (a loading screen).
        if (Engine.sceneLoadPending) {
            Report(false);
        }
    }

    void CheckScene() {
        if (Scenes.loads != loads) {
            loads = Scenes.loads;
            sceneChanged = true;
            Print("scene: " + Engine.activeSceneName);
            // What the new scene shows once awake (it may leave again before the command ends).
            Report(false);
        }
    }

    void Touch(float x, float y, float seconds) {
        Vector2 p = new Vector2(x, y);
        Input.SetTouches(new Touch { position = p, phase = TouchPhase.Began });
        Step();
        for (float t = 0; t < seconds - 1e-4f; t += Engine.frameTime) {
            Input.SetTouches(new Touch { position = p, phase = TouchPhase.Stationary });
            Step();
        }
        Input.SetTouches(new Touch { position = p, phase = TouchPhase.Ended });
        Step();
    }

    // Two fingers around the screen centre, 400 px apart before, 400 + delta px after (delta > 0 spreads them: zoom in).
    void Pinch(float delta) {
        float after = 400 + delta;
        Vector2 center = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        Input.SetTouches(
            new Touch { fingerId = 0, phase = TouchPhase.Moved, position = center - new Vector2(after / 2, 0), deltaPosition = new Vector2(-delta / 2, 0) },
            new Touch { fingerId = 1, phase = TouchPhase.Moved, position = center + new Vector2(after / 2, 0), deltaPosition = new Vector2(delta / 2, 0) });
        Step();
    }

    // A public method of the top-most (last) active, enabled component of that type, as a button's wiring calls it.
    void Call(string typeName, string methodName, string[] args) {
        Component target = Active().SelectMany(g => g.GetComponents<Component>())
            .LastOrDefault(c => c.GetType().Name == typeName && (!(c is Behaviour) || ((Behaviour)c).enabled));
        if (target == null) {
            throw new ArgumentException("no active " + typeName);
        }
        // For 'Menu foo a b c', foo(string) qualifies and gets 'a b c', but a foo with exactly
        // three parameters is picked first by the ordering.
        MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == methodName && m.GetParameters().Length <= args.Length)
            .Where(m => m.GetParameters().Length == args.Length || (m.GetParameters().Length > 0 && m.GetParameters().Last().ParameterType == typeof(string)))
            .OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
        if (method == null) {
            throw new ArgumentException("no method " + typeName + "." + methodName + " taking " + args.Length + " arguments");
        }
        ParameterInfo[] ps = method.GetParameters();
        object[] values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++) {
            // Words left over go to the last (string) parameter.
            string arg = i == ps.Length - 1 ? string.Join(" ", args.Skip(i)) : args[i];
            values[i] = Convert.ChangeType(arg, ps[i].ParameterType, CultureInfo.InvariantCulture);
        }
        if (method.Invoke(target, values) is IEnumerator routine && target is MonoBehaviour mb) {
            mb.StartCoroutine(routine);
        }
    }

    void Click(string label) {
        // No raycast or EventSystem is involved. The last active, enabled Button whose first Text
        // below it matches the label exactly and is Visible gets onClick invoked directly, even if
        // other UI covers it.
        Button button = Active().SelectMany(g => g.GetComponents<Button>())
            .LastOrDefault(b => b.enabled && b.GetComponentInChildren<Text>() is Text t && t.text == label && Visible(t));
        if (button == null) {
            throw new ArgumentException("no visible button " + label);
        }
        button.onClick.Invoke();
    }

    // Typing ends with the field's end-of-edit event, as when the keyboard closes.
    void TypeText(string objectName, string text) {
        InputField field = Active().Where(g => g.name == objectName).Select(g => g.GetComponent<InputField>()).LastOrDefault(f => f != null);
        if (field == null) {
            throw new ArgumentException("no active input field " + objectName);
        }
        field.text = text;
        field.onEndEdit.Invoke(text);
    }

    static string PathOf(Transform t) {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    // Shown: active and enabled, not transparent, not faded by its own or its Button/Image parents' CanvasRenderer, every Canvas above enabled.
    static bool Visible(Text text) {
        if (!text.isActiveAndEnabled || text.color.a <= 0) {
            return false;
        }
        bool chain = true;
        for (Transform t = text.transform; t != null; t = t.parent) {
            chain = chain && (t == text.transform || t.GetComponent<Button>() != null || t.GetComponent<Image>() != null);
            CanvasRenderer renderer = t.GetComponent<CanvasRenderer>();
            if (chain && renderer != null && renderer.GetAlpha() <= 0) {
                return false;
            }
            Canvas canvas = t.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) {
                return false;
            }
        }
        return true;
    }

    // The open dialog of a Message: "message: <text> [<OK>/<cancel>]" (no cancel label when that button is hidden).
    static string Describe(Message message) {
        Canvas canvas = message.transform.Find("messageCanvas")?.GetComponent<Canvas>();
        if (canvas == null || !canvas.enabled) {
            return null;
        }
        // The second Image found is messageDialog, since BuildPrefabs adds messageBackground
        // first.
        Transform dialog = canvas.GetComponentsInChildren<Image>()[1].transform;
        Button ok = dialog.Find("messageOKButton").GetComponent<Button>(), cancel = dialog.Find("messageCancelButton").GetComponent<Button>();
        string buttons = ok.GetComponentInChildren<Text>().text;
        if (cancel.enabled && cancel.GetComponentInChildren<CanvasRenderer>().GetAlpha() > 0) {
            buttons += "/" + cancel.GetComponentInChildren<Text>().text;
        }
        return "message: " + dialog.Find("messageText").GetComponent<Text>().text + " [" + buttons + "]";
    }

    // Prints the visible texts (all, or the new and changed ones) and the open messages.
    void Report(bool all) {
        var texts = new Dictionary<Text, string>(ReferenceEqualityComparer.Instance);
        var messages = new Dictionary<Message, string>(ReferenceEqualityComparer.Instance);
        foreach (GameObject g in Active()) {
            Message message = g.GetComponent<Message>();
            string line = message != null && message.enabled ? Describe(message) : null;
            string old;
            if (line != null) {
                messages[message] = line;
                if (all || !shownMessages.TryGetValue(message, out old) || old != line) {
                    Print(line);
                }
            }
            Text text = g.GetComponent<Text>();
            if (text == null || !Visible(text) || g.GetComponentInParent<Message>() != null) {
                continue;
            }
            texts[text] = text.text;
            if (text.text.Length > 0 && (all || !shownTexts.TryGetValue(text, out old) || old != text.text)) {
                Print("text " + PathOf(g.transform) + ": " + text.text);
            }
        }
        shownTexts = texts;
        shownMessages = messages;
    }
}

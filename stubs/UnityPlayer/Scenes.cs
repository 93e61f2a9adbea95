// Stand-in for the game's scene and prefab files: the objects, components and serialized fields of each scene, and the prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace UnityPlayer;

/// <summary>
/// Builds each scene in code on the engine's request. Build creates the root objects and their
/// components. Fill then gives every unset public GameObject or Component field of the game's
/// scripts a prefab or a new UI element, nested per layouts, labelled per labels and wired to a
/// handler found by name, where a Unity scene would hold these serialized.
/// </summary>
public static class Scenes {

    // Screen points (pixels, origin bottom left) inside the menu's hidden debug zones.
    public static readonly Vector2 debugTouch1 = new Vector2(100, 1800), debugTouch2 = new Vector2(980, 1800);

    // Scenes built so far (a scene loaded again counts again).
    public static int loads { get; private set; }

    static Dictionary<string, GameObject> prefabs;
    static readonly List<GameObject> roots = new List<GameObject>();

    // Nesting of the *UI fields ("parent: child child; ...") and the labels the scene files give (field=label|...).
    static readonly Dictionary<string, string> layouts = new Dictionary<string, string> {
        { "MenuUI", "menuPanel: newGameButton continueButton profileButton saveButton trackButton introButton infoButton usersScoreProgressionButton usersScoreProgressionImage;"
            + " debugPasswordCanvas: debugPasswordInputField debugPasswordButton; poiControlCanvas: poiInputField switchDebugModeButton" },
        { "ProfileUI", "formCanvas: nicknameText nickNameInputField passwordText passwordInputField emailText emailInputField validatebuttonImage validatebutton resetPasswordButton" },
        { "TrackUI", "trackSelectionScrollView: trackSelectionContent" },
        { "IntroUI", "videoCameraCanvas: videoCameraSkipButton" },
        { "MapUI", "canvas: menuButton infoButton zoomInButton zoomOutButton gpsText gpsDistance gpsArrow helpText compassButton revealButton phoneButton;"
            + " infoCanvas: infoProgression infoNextPoi infoScore infoProgressionImage backButton; eventCanvas: eventText endMenuButton;"
            + " compassCanvas: compassGameObject directionNorthGameObject; playerControlCanvas: playerControlGpsButton playerControlPoiButton" },
        { "SceneUI", "sceneCanvas: menuButton sceneName; introductionCanvas: introductionPanel; introductionPanel: introductionName introductionDescription;"
            + " dialogCanvas: dialogPanel dialogBubblePanel dialogPreviousButton dialogNextButton dialogOkButton dialogScrollbar;"
            + " dialogBubblePanel: dialogBubbleImage dialogLeftBubbleImage dialogRightBubbleImage dialogCenterBubbleImage dialogLeftCharacterName dialogRightCharacterName dialogCenterCharacterName;"
            + " dialogScrollRect: dialogLeftCharacterText dialogRightCharacterText dialogCenterCharacterText;"
            + " questionCanvas: questionPanel; questionPanel: questionText questionAnswerField questionChoice1 questionChoice2 questionChoice3 questionSkipButton;"
            + " explanationCanvas: explanationPanel; explanationPanel: explanationTitle explanationTextObject explanationImageObject explanationVideoObject explanationScrollbar explanationPreviousButton explanationNextButton explanationOkButton explanationSound;"
            + " explanationTextImage: explanationText; explanationImageObject: explanationImage;"
            + " videoCameraCanvas: videoCameraPanel; videoCameraPanel: videoCameraOverlayImage videoCameraBottomImage videoCameraOkButton;"
            + " arVideoCameraCanvas: arVideoCameraPanel; arVideoCameraPanel: arVideoCameraBottomImage arVideoCameraOkButton;"
            + " puzzleCanvas: puzzlePanel; puzzlePanel: puzzleSkipButton; scoreCanvas: scorePanel; scorePanel: scoreText" },
    };
    static readonly Dictionary<string, string> labels = Pairs("introButton=Video intro|infoButton=Info|zoomInButton=+|zoomOutButton=-|compassButton=Boussole"
        + "|revealButton=Révéler|phoneButton=Téléphone|playerControlGpsButton=GPS|playerControlPoiButton=POI|dialogPreviousButton=<|dialogNextButton=>"
        + "|dialogOkButton=OK|explanationPreviousButton=<|explanationNextButton=>|explanationOkButton=OK|questionSkipButton=Passer|puzzleSkipButton=Passer"
        + "|videoCameraOkButton=OK|arVideoCameraOkButton=OK|debugPasswordButton=OK|switchDebugModeButton=debug");
    // Button (or InputField end of edit) -> handler where the name does not follow <field>Clicked / <field>Pressed (<name>EndEditing for <name>InputField).
    static readonly Dictionary<string, string> handlers = Pairs("introButton=showIntroButtonClicked|questionChoice1=choice1Clicked|questionChoice2=choice2Clicked"
        + "|questionChoice3=choice3Clicked|questionSkipButton=questionSkipClicked|puzzleSkipButton=puzzleSkipClicked|arVideoCameraOkButton=videoARCameraOkButtonClicked"
        + "|questionAnswerField=answerFieldFinished");

    static Dictionary<string, string> Pairs(string s) {
        return s.Split('|').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
    }

    // Prefabs are rebuilt after each Engine.Reset (which drops every object).
    public static void Reset() { prefabs = null; }

    public static void Build(string sceneName) {
        if (prefabs == null) {
            BuildPrefabs();
        }
        loads++;
        roots.Clear();
        switch (sceneName) {
            case "splash":
                Obj("SplashUI", null, typeof(Canvas), typeof(SplashUI));
                // The menu music: a looping clip (a minute of silence).
                AudioSource music = Obj("Manager", null, typeof(Manager), typeof(LocationService), typeof(AudioSource)).GetComponent<AudioSource>();
                music.clip = AudioClip.Create("music", 60 * 8000, 1, 8000, false);
                music.loop = true;
                break;
            case "menu":
                MainCamera(typeof(Menu), typeof(HttpConnection), typeof(LoadingScene));
                MenuUI menuUI = Obj("MenuUI", null, typeof(Canvas), typeof(MenuUI)).GetComponent<MenuUI>();
                menuUI.usersScoreProgressionImage = Bar("usersScoreProgressionImage", Ensure(menuUI, "menuPanel").transform);
                Obj("ScoreParticleSystem", null, typeof(ParticleSystem));
                // Taps are rays from the orthographic camera (size 5, 192 px per unit); the plane catches taps outside the zones.
                Box(Obj("Plane", null, typeof(MeshRenderer)), new Vector3(0, 0, 10), new Vector3(20, 20, 1));
                Box(Obj("DebugTouch1", null), ScreenToWorld(debugTouch1), Vector3.one);
                Box(Obj("DebugTouch2", null), ScreenToWorld(debugTouch2), Vector3.one);
                break;
            case "profile":
                MainCamera(typeof(Profile), typeof(HttpConnection));
                Obj("ProfileUI", null, typeof(Canvas), typeof(ProfileUI));
                break;
            case "track":
                MainCamera(typeof(Track), typeof(HttpConnection));
                TrackUI trackUI = Obj("TrackUI", null, typeof(Canvas), typeof(TrackUI)).GetComponent<TrackUI>();
                trackUI.downloadTrackCanvas = Obj("downloadTrackCanvas", trackUI.transform, typeof(Canvas)).GetComponent<Canvas>();
                Element(typeof(Text), "downloadTrackText", trackUI.downloadTrackCanvas.transform, "");
                break;
            case "info":
                MainCamera(typeof(Info));
                Obj("InfoUI", null, typeof(Canvas), typeof(InfoUI));
                break;
            case "intro":
                MainCamera(typeof(Intro), typeof(LoadingScene));
                Obj("IntroUI", null, typeof(Canvas), typeof(IntroUI));
                Obj("MovieVideoPlane", null, typeof(VideoPlayer), typeof(AudioSource), typeof(MeshRenderer));
                break;
            case "map":
                // The map is Unity's plane (mesh 10 x 0 x 10) in x,z, turned to face the camera, so its bounds' x,y are 10 times its scale's x,z.
                GameObject map = Obj("Map", null, typeof(MeshRenderer), typeof(GPSMap), typeof(Map));
                map.transform.rotation = Quaternion.Euler(-90, 0, 0);
                map.GetComponent<MeshRenderer>().meshSize = new Vector3(10, 0, 10);
                MapUI mapUI = Obj("MapUI", null, typeof(Canvas), typeof(MapUI)).GetComponent<MapUI>();
                mapUI.canvas = mapUI.GetComponent<Canvas>();
                mapUI.infoProgressionImage = Bar("infoProgressionImage", Ensure(mapUI, "infoCanvas").transform);
                Obj("positionDotSprite", null, typeof(SpriteRenderer));
                Obj("centerPositionDotSprite", null, typeof(SpriteRenderer));
                MainCamera().GetComponent<Camera>().orthographicSize = 500;
                break;
            case "scene":
                Scene scene = MainCamera(typeof(Scene), typeof(HttpConnection), typeof(LoadingScene)).GetComponent<Scene>();
                Obj("ScoreQuestionCorrectEffect", null, typeof(ParticleSystem));
                Obj("ScoreQuestionFailureEffect", null, typeof(ParticleSystem));
                Obj("Background", null, typeof(SpriteRenderer));
                Obj("CharacterDialog", null, typeof(AudioSource));
                SceneUI(Obj("SceneUI", null, typeof(SceneUI), typeof(Animator)).GetComponent<SceneUI>());
                Obj("CharacterBackgroundSprite", null, typeof(SpriteRenderer));
                foreach (string side in new[] { "Left", "Right", "Center" }) {
                    Obj(side + "CharacterSprite", null, typeof(SpriteRenderer), typeof(ParticleSystem));
                }
                scene.movieVideoPlane = Obj("MovieVideoPlane", null, typeof(MeshRenderer), typeof(VideoPlayer), typeof(AudioSource));
                Obj("VideoCameraPlane", null, typeof(MeshRenderer), typeof(VideoCamera));
                Obj("GreenVideoPlane", null, typeof(MeshRenderer), typeof(VideoPlayer));
                Obj("Sound", null, typeof(AudioSource));
                break;
            default:
                throw new ArgumentException("No scene named " + sceneName);
        }
        // The list is copied first because Fill adds children under the roots while it runs;
        // engine-assembly behaviours and Manager are left as built.
        foreach (MonoBehaviour mb in roots.ToList().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).ToList()) {
            if (mb.GetType().Assembly != typeof(MonoBehaviour).Assembly && !(mb is Manager)) {
                Fill(mb);
            }
        }
    }

    // SceneUI's extra pieces, and its Animator: each state shows its canvas (sceneCanvas stays on).
    static void SceneUI(SceneUI ui) {
        Element(typeof(ScrollRect), "dialogScrollRect", Ensure(ui, "dialogPanel").transform, null);
        Element(typeof(Text), "explanationTitleText", Ensure(ui, "explanationTitle").transform, "");
        Element(typeof(Image), "explanationTextImage", Ensure(ui, "explanationTextObject").transform, null);
        Fill(ui);
        Canvas[] canvases = { ui.introductionCanvas, ui.dialogCanvas, ui.questionCanvas, ui.explanationCanvas, ui.videoCameraCanvas, ui.arVideoCameraCanvas, ui.puzzleCanvas, ui.scoreCanvas };
        Animator animator = ui.GetComponent<Animator>();
        // Entering a listed state enables its canvases and disables the rest of the array. Any
        // other state, except SceneReady or a name ending in Finished, leaves them as they are.
        animator.stateEntered += state => {
            Canvas[] shown;
            switch (state) {
                case "SceneIntroduction": shown = new[] { ui.introductionCanvas }; break;
                case "SceneExplanation": shown = new[] { ui.explanationCanvas }; break;
                case "SceneQuestion": shown = new[] { ui.questionCanvas }; break;
                case "SceneVideoCamera": shown = new[] { ui.videoCameraCanvas }; break;
                case "SceneARVideoCamera": shown = new[] { ui.arVideoCameraCanvas }; break;
                case "ScenePuzzle": shown = new[] { ui.puzzleCanvas }; break;
                case "SceneQuestionSuccessFinished": case "SceneQuestionFailureFinished": shown = new[] { ui.dialogCanvas, ui.scoreCanvas }; break;
                default:
                    if (state != "SceneReady" && !state.EndsWith("Finished")) return;
                    shown = new[] { ui.dialogCanvas };
                    break;
            }
            foreach (Canvas c in canvases) {
                c.enabled = shown.Contains(c);
            }
        };
        animator.AddTimedTransition("SceneIntroduction", "SceneReady", 1f);
        animator.AddClip("SceneQuestionSuccessFinished", 1f);
        animator.AddClip("SceneQuestionFailureFinished", 1f);
        animator.Play("SceneIntroduction");
    }

    static void BuildPrefabs() {
        prefabs = new Dictionary<string, GameObject>();

        GameObject message = Prefab("message", typeof(Message));
        message.tag = "Message";
        Transform canvas = Obj("messageCanvas", message.transform, typeof(Canvas)).transform;
        Element(typeof(Image), "messageBackground", canvas, null);
        Transform dialog = Element(typeof(Image), "messageDialog", canvas, null).transform;
        Element(typeof(Text), "messageText", dialog, "");
        Message script = message.GetComponent<Message>();
        Element(typeof(Button), "messageOKButton", dialog, "OK").GetComponent<Button>().onClick.AddListener(script.OKButtonClicked);
        Element(typeof(Button), "messageCancelButton", dialog, "Annuler").GetComponent<Button>().onClick.AddListener(script.cancelButtonClicked);
        Obj("messageButtonAudioSource", message.transform, typeof(AudioSource));

        Element(typeof(Image), "loadingWheelImage", Prefab("loadingWheel", typeof(Canvas)).transform, null);

        GameObject loadingScreen = Prefab("loadingScreen", typeof(Canvas));
        Element(typeof(Image), "loadingScreenBackground", loadingScreen.transform, null);
        Element(typeof(Text), "loadingScreenText", loadingScreen.transform, "");

        GameObject poi = Prefab("POI", typeof(POI));
        Element(typeof(Image), "poiImage", poi.transform, null);
        Element(typeof(Text), "poiText", poi.transform, "");
        Obj("poiParticleSystem", poi.transform, typeof(ParticleSystem));

        Prefab("puzzle", typeof(ST_PuzzleDisplay));

        Element(typeof(Text), "Text", Prefab("trackButton", typeof(Image), typeof(CanvasRenderer), typeof(Button)).transform, "");
    }

    static GameObject Prefab(string name, params Type[] components) {
        GameObject prefab = Engine.Prefab(name);
        foreach (Type t in components) {
            prefab.AddComponent(t);
        }
        return prefabs[name] = prefab;
    }

    // A new object under parent (a scene root when null), with the components in order.
    static GameObject Obj(string name, Transform parent, params Type[] components) {
        GameObject go = new GameObject(name);
        if (parent != null) {
            go.transform.SetParent(parent, false);
        } else {
            roots.Add(go);
        }
        foreach (Type t in components) {
            go.AddComponent(t);
        }
        return go;
    }

    static GameObject MainCamera(params Type[] components) {
        GameObject camera = Obj("Main Camera", null, new[] { typeof(Camera) }.Concat(components).ToArray());
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        return camera;
    }

    static void Box(GameObject go, Vector3 position, Vector3 size) {
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = size;
    }

    static Vector3 ScreenToWorld(Vector2 p) {
        // Assumes 10 world units over the screen height, centred at the camera's x,y of 0, as an
        // orthographic camera of size 5 would show.
        float unit = 10f / Screen.height;
        return new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, 0);
    }

    // A progression bar: an Image whose first child (an Image) is the fill.
    static Image Bar(string name, Transform parent) {
        GameObject bar = Element(typeof(Image), name, parent, null);
        Element(typeof(Image), name + "Fill", bar.transform, null);
        return bar.GetComponent<Image>();
    }

    // A UI element as Unity's menu creates it: a Button with its Text, an InputField with Placeholder and Text, ...
    static GameObject Element(Type type, string name, Transform parent, string label) {
        if (type == typeof(GameObject)) {
            return Obj(name, parent, typeof(RectTransform));
        }
        if (type == typeof(Button) || type == typeof(InputField)) {
            GameObject go = Obj(name, parent, typeof(Image), typeof(CanvasRenderer), type);
            ((Selectable)go.GetComponent(type)).targetGraphic = go.GetComponent<Image>();
            if (type == typeof(InputField)) {
                InputField field = go.GetComponent<InputField>();
                field.placeholder = Element(typeof(Text), "Placeholder", go.transform, label ?? "").GetComponent<Text>();
                field.textComponent = Element(typeof(Text), "Text", go.transform, "").GetComponent<Text>();
            } else {
                Element(typeof(Text), "Text", go.transform, label ?? "");
            }
            return go;
        }
        if (typeof(Graphic).IsAssignableFrom(type)) {
            GameObject go = Obj(name, parent, type, typeof(CanvasRenderer));
            if (go.GetComponent<Text>() != null) {
                go.GetComponent<Text>().text = label ?? "";
            }
            return go;
        }
        return Obj(name, parent, type);
    }

    // The object of the named field (made when unset) or, for other names, the descendant of that name (made when missing).
    static GameObject Ensure(MonoBehaviour mb, string name) {
        FieldInfo f = mb.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
        if (f != null && Fillable(f)) {
            return Fill(mb, f);
        }
        Transform t = mb.GetComponentsInChildren<Transform>(true).FirstOrDefault(x => x.name == name);
        return t != null ? t.gameObject : Obj(name, Parent(mb, name), typeof(RectTransform));
    }

    static Transform Parent(MonoBehaviour mb, string name) {
        // MapUI's infoNextPoi is in the group 'infoCanvas: ...', so Ensure fills the infoCanvas
        // field first and its object becomes the parent; names in no group go under the script's
        // own object.
        string layout;
        if (layouts.TryGetValue(mb.GetType().Name, out layout)) {
            foreach (string group in layout.Split(';')) {
                string[] parts = group.Split(':');
                if (parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Contains(name)) {
                    return Ensure(mb, parts[0].Trim()).transform;
                }
            }
        }
        return mb.transform;
    }

    static bool Fillable(FieldInfo f) {
        return f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType);
    }

    // Every public GameObject/Component field left unset gets a prefab of its name (GameObject fields) or a new child named after it.
    static void Fill(MonoBehaviour mb) {
        foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(Fillable)) {
            Fill(mb, f);
        }
    }

    static GameObject Fill(MonoBehaviour mb, FieldInfo f) {
        object value = f.GetValue(mb);
        // A field already holding a live object is kept, and its GameObject is returned so Ensure
        // can parent to it.
        if (value is UnityEngine.Object o && o) {
            return value is Component c ? c.gameObject : (GameObject)value;
        }
        GameObject prefab;
        // A GameObject field named like a prefab, such as message, gets the prefab itself, as a
        // scene reference to a prefab asset would.
        if (f.FieldType == typeof(GameObject) && prefabs.TryGetValue(f.Name, out prefab)) {
            f.SetValue(mb, prefab);
            return prefab;
        }
        string label;
        labels.TryGetValue(f.Name, out label);
        GameObject go = Element(f.FieldType, f.Name, Parent(mb, f.Name), label);
        f.SetValue(mb, f.FieldType == typeof(GameObject) ? (object)go : go.GetComponent(f.FieldType));
        // What the OnClick / On End Edit wiring in the scene file does.
        string handler;
        handlers.TryGetValue(f.Name, out handler);
        // A parameterless method matching any of these names, ignoring case, is bound: backButton
        // to backButtonClicked or backButtonPressed, passwordInputField to passwordEndEditing. The
        // typed text of an end-of-edit is not passed on.
        string[] names = { handler, f.Name + "Clicked", f.Name + "Pressed", f.Name.Replace("InputField", "EndEditing") };
        MethodInfo m = mb.GetType().GetMethods().FirstOrDefault(x => x.GetParameters().Length == 0 && names.Any(n => string.Equals(n, x.Name, StringComparison.OrdinalIgnoreCase)));
        if (m != null && go.GetComponent<Button>() != null) {
            go.GetComponent<Button>().onClick.AddListener(() => m.Invoke(mb, null));
        } else if (m != null && go.GetComponent<InputField>() != null) {
            go.GetComponent<InputField>().onEndEdit.AddListener(text => m.Invoke(mb, null));
        }
        return go;
    }
}

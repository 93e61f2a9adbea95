using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The map of track 1 ("Vieille ville", area 46.200..46.210 / 6.140..6.150), played through
/// the host with GPS positions inside and outside its area.
/// </summary>
[Collection("game")]
public class MapTests {

    const string start = "46.202 6.142", cathedrale = "46.2035 6.1435", passage = "46.205 6.145", tour = "46.2065 6.1435";
    const string near = "46.2021 6.1421", outside = "46.19 6.13";

    // A new game on track 1 opens POI 0's scene at once; then, as if the POIs before poi had been
    // played, back to the menu and on to the map while GPS reads gps.
    static Game OnMap(int poi, string gps, out string shown, Action<Game> before = null) {
        Game game = new Game();
        game.DownloadTrack("Vieille ville");
        Assert.Contains("La fontaine", game.Run("gps " + start, "MenuUI newGameButtonClicked", "Message OKButtonClicked", "IntroUI videoCameraSkipButtonPressed"));
        Player.instance.setPoiCurrent(poi);
        game.Run("SceneUI menuButtonClicked");
        before?.Invoke(game);
        shown = Continue(game, gps);
        return game;
    }

    static string Continue(Game game, string gps) {
        string text = game.Run("gps " + gps, "MenuUI continueButtonClicked");
        return text.Contains("scene: map") ? text : game.Run("Message OKButtonClicked");
    }

    // The three taps on each hidden zone of the menu and the password: the next debug mode.
    static void NextDebugMode(Game game) {
        game.Run("touch 100 1800", "touch 100 1800", "touch 100 1800", "touch 980 1800", "touch 980 1800", "touch 980 1800",
            "type debugPasswordInputField DEBUG_PASSWORD_PLACEHOLDER", "MenuUI debugPasswordButtonClicked");
    }

    static string[] ShownPois() {
        return Engine.allObjects.Select(g => g.GetComponent<POI>()).Where(p => p != null && p.GetComponentInChildren<Image>().enabled)
            .Select(p => p.poiData.general.name).ToArray();
    }

    static float Angle(string objectName) {
        return Engine.allObjects.First(g => g.name == objectName).transform.rotation.eulerAngles.z;
    }

    // The last position the map showed.
    static float[] Position(string output) {
        string line = output.Split('\n').Last(l => l.StartsWith("text MapUI/gpsText: "));
        return line.Substring("text MapUI/gpsText: ".Length).Split(' ').Select(float.Parse).ToArray();
    }

    // The fog written on leaving, as alpha values (x, y from the bottom left, as the game indexes it).
    static int[,] Fog(Game game) {
        Texture2D texture = new Texture2D(2, 2);
        Assert.True(texture.LoadImage(File.ReadAllBytes(Path.Combine(game.dataPath, "alphaMap"))));
        int[,] alpha = new int[texture.width, texture.height];
        for (int x = 0; x < texture.width; x++) {
            for (int y = 0; y < texture.height; y++) {
                alpha[x, y] = Mathf.RoundToInt(texture.GetPixel(x, y).a * 255);
            }
        }
        return alpha;
    }

    [Fact]
    public void FogClearsAlongTheSampledTraceIsSavedOnLeavingAndReadBack() {
        int[,] fresh = null;
        Game game = OnMap(1, near, out string shown, g => fresh = Fog(g));

        Assert.Equal(new[] { "La cathédrale" }, ShownPois());
        string info = game.Run("MapUI infoButtonClicked");
        Assert.Contains("text MapUI/infoCanvas/infoProgression: Progression:\n1/7", info);
        Assert.Contains("text MapUI/infoCanvas/infoScore: Score: 0", info);
        Assert.Contains("text MapUI/infoCanvas/infoNextPoi: Prochain poste:\nLa cathédrale", info);
        game.Run("MapUI backButtonClicked");
        // About 5 px of the 256 px fog (not sampled), then 18 px north, then 18 px east, then the
        // bottom left corner (its stamp is clipped there, not wrapped to the right edge).
        game.Run("gps 46.2023 6.1421", "gps 46.2028 6.1421", "gps 46.2028 6.1428", "gps 46.2001 6.1401");
        Assert.Contains("scene: menu", game.Run("MapUI menuButtonClicked"));

        TraceData trace = Player.instance.getTraceData();
        Assert.Equal(4, trace.size);
        int[,] fog = Fog(game);
        // Within the fog-clearing ellipse (30 px across, 30 * 78/112 px up) of a sampled point the fog
        // is lowered, everywhere else it is as fresh.
        for (int x = 0; x < fog.GetLength(0); x++) {
            for (int y = 0; y < fog.GetLength(1); y++) {
                double d = Enumerable.Range(0, trace.size).Min(i => Math.Sqrt(Math.Pow((x - (int)trace.xList[i]) / 30.0, 2)
                    + Math.Pow((y - (int)trace.yList[i]) / (30.0 * 78 / 112), 2)));
                if (d <= 0.9) {
                    Assert.True(fog[x, y] < fresh[x, y], $"fog at {x},{y}");
                } else if (d > 1) {
                    Assert.Equal(fresh[x, y], fog[x, y]);
                }
            }
        }
        Assert.Equal(0, fog[(int)trace.xList[2], (int)trace.yList[2]]);

        // The next visit starts from the saved fog: standing on the last point clears nothing new.
        Continue(game, "46.2028 6.1428");
        game.Run("MapUI menuButtonClicked");
        Assert.Equal(fog, Fog(game));
        Assert.Equal("i:5", game.Saved("traceSize"));
    }

    [Fact]
    public void WalkingUpdatesGuidanceAndTheNextPointsRadiusOpensItsScene() {
        Game game = OnMap(1, near, out string shown);

        Assert.Contains("text MapUI/gpsText: 46.2021 6.1421", shown);
        Assert.Contains("text MapUI/gpsDistance: 182.2", shown);
        // The cathedral lies north-east (bearing about 35 degrees); the compass is the heading turned by 180.
        Assert.InRange(Angle("gpsArrow"), 320f, 330f);
        Assert.Equal(180f, Angle("compassGameObject"), 2);
        string walk = game.Run("compass 90", "gps 46.2028 6.1428");
        Assert.Contains("text MapUI/gpsDistance: 84.8", walk);
        Assert.Equal(270f, Angle("compassGameObject"), 2);
        Assert.InRange(Angle("directionNorthGameObject"), 320f, 330f);
        walk = game.Run("gps 46.2033 6.1433");
        Assert.Contains("text MapUI/gpsText: 46.2033 6.1433", walk);
        Assert.Contains("text MapUI/gpsDistance: 23.6", walk);
        Assert.DoesNotContain("scene:", walk);

        Assert.Contains("text SceneUI/sceneCanvas/sceneName: La cathédrale", game.Run("gps 46.2034 6.1434"));
        Assert.Equal("i:1", game.Saved("poiCurrent"));
    }

    [Fact, French]
    public void OutsideTheAreaTheFirstPointsCoordinatesAndMapsGuidanceAreOffered() {
        Game game = OnMap(1, outside, out string shown);

        // The screen shows the French decimal comma; the track file and the URL keep their dots.
        Assert.Contains("text MapUI/eventCanvas/eventText: Rendez-vous à ces coordonnées GPS pour commencer l'aventure:\n\nlatitude: 46,2020\nlongitude: 6,1420", shown);
        Assert.Contains("message: Pour commencer le jeu vous devez vous trouvez dans une zone géographique déterminée. Voulez-vous être guidé jusqu'au point de départ du parcours? [OK/Annuler]", shown);
        Assert.Contains("log: OpenURL http://maps.google.co.in/maps?q=@46.202,6.142", game.Run("Message OKButtonClicked"));
        // Blocked: coming inside later does not start the walk.
        Assert.DoesNotContain("gpsText", game.Run("gps " + near));

        game.Run("MapUI endMenuButtonClicked");
        Continue(game, near);
        string leaving = game.Run("gps " + outside);
        Assert.Contains("text MapUI/gpsText: outside area", leaving);
        Assert.Contains("message: Vous êtes en train de quitter la zone de jeu. Voulez-vous être guidé jusqu'au point de départ du parcours? [OK/Annuler]", leaving);
        Assert.DoesNotContain("message:", game.Run("gps 46.191 6.13"));
        Assert.DoesNotContain("OpenURL", game.Run("Message cancelButtonClicked"));
        // Back inside and out again: asked again.
        game.Run("gps " + near);
        Assert.Contains("message: Vous êtes en train de quitter", game.Run("gps " + outside));
    }

    [Fact]
    public void HelpsAskToPayTheTracksPenaltiesThenHelp() {
        Game game = OnMap(1, near, out _);

        Assert.Contains("message: Voulez-vous vraiment afficher temporairement la boussole pour vous guider au prochain point?\nVous allez perdre -5 points. [OK/Annuler]",
            game.Run("MapUI compassButtonClicked"));
        game.Run("Message OKButtonClicked");
        Canvas compass = Engine.allObjects.First(g => g.name == "compassCanvas").GetComponent<Canvas>();
        Assert.True(compass.enabled);
        // Closing and opening it again costs nothing more.
        Assert.DoesNotContain("message:", game.Run("MapUI compassButtonClicked", "MapUI compassButtonClicked"));
        Assert.True(compass.enabled);

        Assert.Contains("Vous allez perdre -10 points. [OK/Annuler]", game.Run("MapUI revealButtonClicked"));
        game.Run("Message OKButtonClicked");
        Assert.DoesNotContain("message:", game.Run("MapUI revealButtonClicked"));

        Assert.Contains("Vous allez perdre -20 points. [OK/Annuler]", game.Run("MapUI phoneButtonClicked"));
        Assert.Contains("log: OpenURL tel://+41 22 000 00 00", game.Run("Message OKButtonClicked"));
        string again = game.Run("MapUI phoneButtonClicked");
        Assert.Contains("log: OpenURL tel://+41 22 000 00 00", again);
        Assert.DoesNotContain("message:", again);

        Assert.Contains("text MapUI/infoCanvas/infoScore: Score: -35", game.Run("MapUI infoButtonClicked"));
        Assert.Equal("i:-35", game.Saved("score"));
        // The revealed route is cleared in the fog (saved on opening the info) from the fountain to
        // the cathedral.
        int[,] fog = Fog(game);
        Assert.InRange(fog[85, 87], 0, 50);
        Assert.InRange(fog[64, 68], 0, 50);
    }

    [Fact]
    public void ZoomButtonsAndPinchStayInsideTheirBoundsAndAreKept() {
        Game game = OnMap(1, near, out _);

        Assert.Equal(500f, Camera.main.orthographicSize);
        game.Run("MapUI zoomInButtonClicked", "MapUI zoomInButtonClicked");
        Assert.Equal(300f, Camera.main.orthographicSize);
        game.Run("MapUI zoomOutButtonClicked", "MapUI zoomOutButtonClicked", "MapUI zoomOutButtonClicked", "MapUI zoomOutButtonClicked");
        Assert.Equal(900f, Camera.main.orthographicSize);
        game.Run("pinch -150");
        Assert.Equal(900f, Camera.main.orthographicSize);
        game.Run("pinch 650");
        Assert.Equal(250f, Camera.main.orthographicSize);
        game.Run("pinch 200");
        Assert.Equal(250f, Camera.main.orthographicSize);
        Assert.Equal("f:250", game.Saved("zoom"));

        game.Run("MapUI menuButtonClicked");
        Continue(game, near);
        Assert.Equal(250f, Camera.main.orthographicSize);
    }

    [Fact]
    public void StartEndAndLinkedPointsSkipTheWalk() {
        Game game = new Game();
        game.DownloadTrack("Vieille ville");
        // A new game starts at POI 0: the map writes a fresh fog and opens its scene unseen.
        string text = game.Run("gps " + start, "MenuUI newGameButtonClicked", "Message OKButtonClicked", "IntroUI videoCameraSkipButtonPressed");
        Assert.Contains("scene: map\nscene: scene", text);
        Assert.DoesNotContain("text MapUI", text);
        Assert.Contains("text SceneUI/sceneCanvas/sceneName: La fontaine", text);
        Assert.Equal(256 * 256, Fog(game).Cast<int>().Count(a => a == 235));

        Player.instance.setPoiCurrent(7);
        Player.instance.setScore(42);
        game.Run("SceneUI menuButtonClicked");
        text = Continue(game, near);
        Assert.Contains("text MapUI/eventCanvas/eventText: Parcours terminé! Bravo!", text);
        Assert.Contains("message: Bravo! Vous avez terminé le parcours avec un score de 42 points.\nVous pouvez sauvegarder ce score en ligne", text);
        Assert.Empty(ShownPois());

        // POI 5 is linked to POI 4: reaching the map sends straight to its scene.
        Player.instance.setPoiCurrent(5);
        game.Run("Message OKButtonClicked", "MapUI endMenuButtonClicked");
        Assert.Contains("text SceneUI/sceneCanvas/sceneName: Le chemin de ronde", Continue(game, tour));
        Assert.Equal("i:5", game.Saved("poiCurrent"));
    }

    [Fact]
    public void HiddenPointIsNotShownNorNamedButItsRadiusStillOpensIt() {
        Game game = OnMap(2, "46.2058 6.1444", out string shown);

        Assert.Equal(new[] { "La tour" }, ShownPois());
        Assert.Contains("text MapUI/infoCanvas/infoNextPoi: Prochain poste:\nLa tour", game.Run("MapUI infoButtonClicked"));
        // Walking to the next shown point skips the hidden one.
        Assert.Contains("text SceneUI/sceneCanvas/sceneName: La tour", game.Run("gps " + tour));
        Assert.Equal("i:3", game.Saved("poiCurrent"));

        Player.instance.setPoiCurrent(2);
        game.Run("SceneUI menuButtonClicked");
        Continue(game, "46.2058 6.1444");
        Assert.Contains("text SceneUI/sceneCanvas/sceneName: Le passage secret", game.Run("gps " + passage));
    }

    [Fact]
    public void DebugPadMovesThePlayerGpsTogglesAndAdminJumpsToThePoint() {
        Game game = OnMap(1, near, out string shown, NextDebugMode);

        // Manual navigation: the player starts at the area's centre, the pad moves it, no jump button.
        Assert.Contains("text MapUI/gpsText: 46.205 6.145", shown);
        Assert.Contains("text MapUI/playerControlCanvas/playerControlGpsButton/Text: GPS", shown);
        float[] north = Position(game.Run("MapUI playerControlUpButtonPressed", "wait 1", "MapUI playerControlUpButtonReleased"));
        Assert.InRange(north[0], 46.2055f, 46.207f);
        Assert.Equal(6.145f, north[1]);
        float[] east = Position(game.Run("MapUI playerControlRightButtonPressed", "MapUI playerControlRightButtonReleased", "wait 1"));
        Assert.Equal(north[0], east[0]);
        Assert.InRange(east[1], 6.1451f, 6.146f);
        string gpsOn = game.Run("MapUI playerControlGpsButtonPressed");
        Assert.Contains("text MapUI/gpsText: 46.2021 6.1421", gpsOn);
        Assert.Contains("text MapUI/playerControlCanvas/playerControlGpsButton/Text: GPS on", gpsOn);
        Assert.Contains("text MapUI/gpsText: 46.2028 6.1428", game.Run("gps 46.2028 6.1428"));
        string gpsOff = game.Run("MapUI playerControlGpsButtonPressed");
        Assert.Contains("text MapUI/gpsText: 46.205 6.145", gpsOff);
        Assert.Contains("Text: GPS off", gpsOff);
        Assert.Contains("error: ArgumentException: no visible button POI", game.Run("click POI"));
        game.Run("MapUI menuButtonClicked");
        byte[] fog = File.ReadAllBytes(Path.Combine(game.dataPath, "alphaMap"));

        // Admin: every point named and shown, standing on one opens nothing, leaving keeps the real fog.
        NextDebugMode(game);
        shown = Continue(game, near);
        Assert.Contains("text Map/POI(Clone)/poiText: Le passage secret", shown);
        Assert.Equal(7, ShownPois().Length);
        Assert.DoesNotContain("scene:", game.Run("MapUI playerControlGpsButtonPressed", "gps " + cathedrale));
        game.Run("MapUI menuButtonClicked");
        Assert.Equal(fog, File.ReadAllBytes(Path.Combine(game.dataPath, "alphaMap")));
        Continue(game, near);
        Assert.Contains("text SceneUI/sceneCanvas/sceneName: La cathédrale", game.Run("click POI"));
    }
}

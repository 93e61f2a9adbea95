/*
 * Plays the POI scenes of track 1 through the Game host, asserting on Run output, on scene
 * components and on saved values. NewGame and AtPoi put a game at a POI's scene, Dialog reads a
 * dialog to its end, Part fetches a component by object name, and SolvePuzzle works out taps for
 * the sliding puzzle from the board in the output. The tests cover dialog typing and navigation,
 * explanation pages, questions and their scoring, the photo camera, the AR video, the puzzle,
 * linked POIs and a full play of the track. Each POI index i opens as scene POI=10(i+1), so index
 * 0 is POI=101.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>
/// The POI scene of track 1 ("Vieille ville"), played through the host as a player would.
/// </summary>
[Collection("game")]
public class SceneTests {

    // Where the POIs of track 1 are ("gps" arguments).
    static readonly string[] poiGps = { "46.202 6.142", "46.2035 6.1435", "46.205 6.145", "46.2065 6.1435", "46.208 6.145", "46.2075 6.1475", "46.2055 6.148" };

    // A new game on track 1, standing at its start: the map opens POI 0's scene at once.
    static Game NewGame(bool register = false) {
        Game game = new Game();
        if (register) {
            // Eight hex digits of a fresh Guid keep the nickname apart from earlier registrations.
            string name = "scene" + Guid.NewGuid().ToString("N").Substring(0, 8);
            game.Register(name, "secret1", name + "@example.com");
        }
        game.DownloadTrack("Vieille ville");
        // Standing at POI 0 when the new game starts lets the map open its scene at once.
        string text = game.Run("gps " + poiGps[0], "MenuUI newGameButtonClicked");
        // When a message comes up instead of the intro scene, OK closes it first.
        if (!text.Contains("scene: intro")) {
            game.Run("Message OKButtonClicked");
        }
        // Skipping the intro video must open the first POI's scene, 101.
        Assert.Contains("POI=101", game.Run("IntroUI videoCameraSkipButtonPressed"));
        return game;
    }

    // A game whose saved progress is at that POI (as after walking the ones before), continued from
    // the menu, and the player walking to it.
    static Game AtPoi(int poi, bool register = false) {
        Game game = NewGame(register);
        // Progress is written directly, standing for the POIs walked before.
        Player.instance.setPoiCurrent(poi);
        string text = game.Run("SceneUI menuButtonClicked", "MenuUI continueButtonClicked");
        // When continuing shows a message instead of the map, OK closes it and its output is kept.
        if (!text.Contains("scene: map")) {
            text += game.Run("Message OKButtonClicked");
        }
        // A POI linked to the one before opens without walking.
        Assert.Contains("POI=10" + (poi + 1), text + game.Run("gps " + poiGps[poi]));
        return game;
    }

    // Reads the dialog shown: each line typed to its end, ">" while it is shown, then OK.
    static string Dialog(Game game) {
        // "wait 1.5" lets the current line finish typing before it is read.
        string text = game.Run("wait 1.5"), next;
        // Clicks ">" until Run reports an error, which happens when no visible ">" button is left,
        // meaning the last line is reached. This needs a dialog on screen; while ">" keeps being
        // found, the loop goes on.
        while (!(next = game.Run("click >")).Contains("error:")) {
            text += next + game.Run("wait 1.5");
        }
        // Returns all the text shown along the way, including what OK leads to.
        return text + game.Run("click OK");
    }

    static T Part<T>(string name) where T : Component {
        // GameObject.Find returns null when no active object has that name, and GetComponent on it
        // then throws.
        return GameObject.Find(name).GetComponent<T>();
    }

    // The taps (tile index, row by row) that solve the last board the puzzle printed, breadth first.
    static List<int> SolvePuzzle(string output) {
        // "log: puzzle\n" is 12 characters, so the three lines after its last occurrence are the
        // board. With spaces removed, "1 2 3 / 4 5 6 / 7 . 8" becomes "1234567.8", where '.' is
        // the gap.
        string start = string.Concat(output.Substring(output.LastIndexOf("log: puzzle\n") + 12).Split('\n').Take(3).Select(l => l.Replace(" ", "")));
        // Maps each board reached to the board it came from and the tap that produced it; the
        // start has no previous board.
        var from = new Dictionary<string, (string board, int tap)> { [start] = (null, -1) };
        var queue = new Queue<string>(new[] { start });
        // Breadth-first search stops once the solved board "12345678." has been reached. If it can
        // never be reached, the queue runs empty and Dequeue throws.
        while (!from.ContainsKey("12345678.")) {
            string board = queue.Dequeue();
            int gap = board.IndexOf('.');
            // The tiles next to the gap: above and below it (±3), left unless the gap is in the
            // first column, right unless it is in the last. For a gap at 4 the taps are 1, 7, 3
            // and 5.
            foreach (int tap in new[] { gap - 3, gap + 3, gap % 3 > 0 ? gap - 1 : -1, gap % 3 < 2 ? gap + 1 : -1 }.Where(t => t >= 0 && t < 9)) {
                char[] cells = board.ToCharArray();
                // The tapped tile moves into the gap and the gap takes its place.
                cells[gap] = cells[tap];
                cells[tap] = '.';
                string next = new string(cells);
                // Only the first visit is recorded, so each board keeps its shortest path from the
                // start.
                if (!from.ContainsKey(next)) {
                    from[next] = (board, tap);
                    queue.Enqueue(next);
                }
            }
        }
        var taps = new List<int>();
        // Walks back from the solved board to the start, inserting at the front so the taps come
        // out in play order. An already solved start gives an empty list.
        for (string b = "12345678."; from[b].board != null; b = from[b].board) {
            taps.Insert(0, from[b].tap);
        }
        return taps;
    }

    [Fact]
    public void BeforeDialogIsTypedWithTheSpeakersSoundAndOkComesOnTheLastLine() {
        // POI index 4 opens scene 105, whose first dialog line is spoken by the guide.
        Game game = AtPoi(4);

        // After 0.7 seconds the first line is only partly typed.
        string typing = game.Run("wait 0.7");
        Assert.Contains("dialogLeftCharacterText: Un fant", typing);
        Assert.DoesNotContain("Un fantôme hante le rempart.", typing);
        Assert.Equal("voix_guide", Part<AudioSource>("CharacterDialog").clip.name);
        // The speaking voice plays with a pitch between 0.9 and 1.1.
        Assert.InRange(Part<AudioSource>("CharacterDialog").pitch, 0.9f, 1.1f);
        // A press during typing only completes the line.
        string completed = game.Run("click >");
        Assert.Contains("dialogLeftCharacterText: Un fantôme hante le rempart.", completed);
        Assert.DoesNotContain("Right", completed);
        // No "<" is shown on the first line, so clicking it fails.
        Assert.Contains("error: ArgumentException: no visible button <", game.Run("click <"));
        // Previous on the first line stays there.
        string first = game.Run("SceneUI dialogPreviousButtonClicked", "wait 1.5");
        Assert.Contains("dialogLeftCharacterText: Un fantôme hante le rempart.", first);
        Assert.DoesNotContain("Right", first);

        // The second line is spoken on the right and brings the "<" button.
        string second = game.Run("click >", "wait 1.5");
        Assert.Contains("dialogRightCharacterText: Un fantôme? J'ai peur!", second);
        Assert.Contains("dialogPreviousButton/Text: <", second);
        Assert.Equal("voix_chat", Part<AudioSource>("CharacterDialog").clip.name);
        // OK is not shown before the last line, so clicking it fails.
        Assert.Contains("error:", game.Run("click OK"));

        // Reaching the last line shows OK while its text is still typing.
        string last = game.Run("click >");
        Assert.Contains("dialogOkButton/Text: OK", last);
        Assert.DoesNotContain("Lève ton téléphone pour le voir.", last);
        // OK during typing only completes the line; next on the last line stays there.
        string ok = game.Run("click OK");
        Assert.Contains("dialogLeftCharacterText: Lève ton téléphone pour le voir.", ok);
        // No video has started yet.
        Assert.DoesNotContain("log: video", ok);
        string next = game.Run("SceneUI dialogNextButtonClicked", "wait 1.5");
        Assert.Contains("dialogLeftCharacterText: Lève ton téléphone pour le voir.", next);
        Assert.DoesNotContain("Exception", next);
        // The finished last line's OK opens the AR camera with its own OK button.
        Assert.Contains("arVideoCameraOkButton/Text: OK", game.Run("click OK"));
    }

    [Fact]
    public void ExplanationShowsTextsImageVideoAndSoundThenTheAfterDialog() {
        Game game = NewGame();
        // Dialog reads through the POI 0 dialog, and its final OK opens the first explanation
        // page.
        string first = Dialog(game);

        Assert.Contains("explanationText: La fontaine date de 1750.", first);
        // The first page has no "<" button.
        Assert.Contains("error:", game.Run("click <"));
        // "screen" prints the whole screen, so the missing title on this page can be checked.
        string untitled = game.Run("click >", "screen");
        Assert.Contains("explanationText: Les habitants venaient y chercher l'eau chaque matin.", untitled);
        Assert.DoesNotContain("explanationTitleText", untitled);
        Assert.Contains("explanationTitleText: Le plan", game.Run("click >"));
        Assert.NotNull(Part<Image>("explanationImage").sprite);
        // The video page plays a file under the game's data path and hides the background behind
        // the movie plane.
        Assert.Contains("log: video " + game.dataPath + "/Track/POI/data/video/fontaine.mp4", game.Run("click >"));
        Assert.False(Part<SpriteRenderer>("Background").enabled);
        Assert.True(Part<MeshRenderer>("MovieVideoPlane").enabled);
        // The last page carries the sound and the OK button.
        string sound = game.Run("click >");
        Assert.Contains("explanationTitleText: Écoutez", sound);
        Assert.Contains("explanationOkButton/Text: OK", sound);
        Assert.Equal("eau", Part<AudioSource>("explanationSound").clip.name);
        // Going back a page plays the video again.
        Assert.Contains("log: video", game.Run("click <"));

        // OK on the last page restores the background, hides the movie plane and starts the after
        // dialog.
        string after = game.Run("click >", "click OK");
        Assert.True(Part<SpriteRenderer>("Background").enabled);
        Assert.False(Part<MeshRenderer>("MovieVideoPlane").enabled);
        Assert.Contains("dialogLeftCharacterText: Tu connais", after);
    }

    [Fact]
    public void QuestionFailedThenRetriedWithTheRightChoiceScoresBoth() {
        Game game = AtPoi(1);
        string question = Dialog(game);
        Assert.Contains("questionText: En quel siècle la construction de la cathédrale a-t-elle commencé?", question);
        Assert.Contains("questionChoice3/Text: XIXe siècle", question);
        // A choice question shows no answer field.
        Assert.Null(GameObject.Find("questionAnswerField"));

        // A wrong choice costs 5 points, and a retry line follows.
        Assert.Contains("scoreText: -5", game.Run("click XVe siècle"));
        Assert.Contains("Ce n'est pas ça. Essaie encore!", game.Run("wait 1.5"));
        // Retrying shows the choices again.
        Assert.Contains("questionChoice1/Text: XIIe siècle", Dialog(game));
        Assert.Contains("scoreText: +20", game.Run("click XIIe siècle"));
        Assert.Contains("Exact, au XIIe siècle!", Dialog(game));
        // -5 for the wrong choice plus 20 for the right one gives 15.
        Assert.Equal("i:15", game.Saved("score"));
    }

    [Fact]
    public void RetryOnlyWhenAllowedAndTheNumericMarginIsInclusive() {
        Game game = AtPoi(1);
        Dialog(game);
        game.Run("click XVe siècle");
        Dialog(game);
        // A second wrong choice costs another 5, and no further retry is given.
        Assert.Contains("scoreText: -5", game.Run("click XIXe siècle"));
        Assert.Contains("Non, c'était au XIIe siècle.", Dialog(game));
        // Two failures give -5 - 5 = -10, and progress still moves on to index 2.
        Assert.Equal("i:-10", game.Saved("score"));
        Assert.Equal("i:2", game.Saved("poiCurrent"));

        // POI index 6 asks a number, typed in the answer field, with no choices.
        game = AtPoi(6);
        string question = Dialog(game);
        Assert.Contains("questionText: En quelle année l'horloge a-t-elle été posée?", question);
        Assert.DoesNotContain("questionChoice", question);
        // 1861 is 11 away from 1850 and is refused, while 1860 in the full-play test, 10 away,
        // scores +25; the margin therefore includes its bound.
        Assert.Contains("scoreText: -5", game.Run("type questionAnswerField 1861"));
        string after = Dialog(game);
        Assert.Contains("Non, elle a été posée en 1850.", after);
        Assert.Contains("eventText: Parcours terminé! Bravo!", after);
        Assert.DoesNotContain("questionText", after);
        // No retry here: the single failure gives -5 and the track ends.
        Assert.Equal("i:-5", game.Saved("score"));

        // A skip without retry plays the skip dialog, then ends the scene.
        game = AtPoi(6);
        Dialog(game);
        game.Run("click Passer");
        // Confirming the skip costs 10 points.
        Assert.Contains("scoreText: -10", game.Run("Message OKButtonClicked"));
        Assert.Contains("eventText: Parcours terminé! Bravo!", Dialog(game));
        Assert.Equal("i:-10", game.Saved("score"));
    }

    [Fact]
    public void PhotoIsTakenAndItsUploadOfferedToAValidatedProfile() {
        // A registered profile is needed for the upload offer.
        Game game = AtPoi(3, true);
        Assert.Contains("videoCameraOkButton/Text: OK", Dialog(game));
        // The last dialog line starts the webcam and shows an overlay image.
        Assert.True(Part<VideoCamera>("VideoCameraPlane").webcamTexture.isPlaying);
        Assert.NotNull(Part<Image>("videoCameraOverlayImage").sprite);

        string photo = game.Run("click OK");
        // OK captures the screen to photo.png under the data path and offers the upload.
        Assert.Contains("log: ScreenCapture photo.png", photo);
        Assert.True(File.Exists(Path.Combine(game.dataPath, "photo.png")));
        Assert.Contains("message: Voulez-vous uploader votre photo en ligne? [OK/Annuler]", photo);
        // Declining and waiting one second leads to the after dialog.
        Assert.Contains("Belle photo!", game.Run("Message cancelButtonClicked", "wait 1"));
        // The webcam is stopped once the photo step ends.
        Assert.False(Part<VideoCamera>("VideoCameraPlane").webcamTexture.isPlaying);
    }

    [Fact]
    public void ArCameraPlaysTheGreenMovieAndOkRestoresTheScene() {
        Game game = AtPoi(4);
        // The dialog's last line starts the AR video from the data path.
        Assert.Contains("log: video " + game.dataPath + "/Track/POI/data/video/fantome.mp4", Dialog(game));
        Transform plane = GameObject.Find("GreenVideoPlane").transform;
        Assert.True(plane.GetComponent<MeshRenderer>().enabled);
        // The plane is scaled to 2.5 and tinted pure green.
        Assert.Equal(2.5f, plane.localScale.x, 3);
        Assert.Equal(new Color(0, 1, 0, 1), plane.GetComponent<MeshRenderer>().materials[0].GetColor("_Color"));
        // Moved down by the distance factor, then turned around the camera.
        Assert.Equal(Mathf.Sqrt(2.5f * 2.5f + 100), Vector3.Distance(plane.position, Camera.main.transform.position), 3);
        // The distance checked above is √106.25 ≈ 10.308; an x that differs from 0 shows the turn
        // moved the plane sideways.
        Assert.NotEqual(0f, plane.position.x, 3);
        Assert.False(Part<SpriteRenderer>("Background").enabled);
        // Left and visited again: the plane is placed as on the first visit.
        Vector3 placed = plane.position;
        // Leaving for the menu and continuing reopens scene 105 once OK closes the message.
        Assert.Contains("POI=105", game.Run("SceneUI menuButtonClicked", "MenuUI continueButtonClicked", "Message OKButtonClicked"));
        Dialog(game);
        plane = GameObject.Find("GreenVideoPlane").transform;
        // The plane returns to exactly the position it had on the first visit.
        Assert.Equal(placed, plane.position);

        // OK ends the AR step and starts the after dialog.
        Assert.Contains("Tu as vu le fan", game.Run("click OK"));
        Assert.False(plane.GetComponent<MeshRenderer>().enabled);
        Assert.False(plane.GetComponent<VideoPlayer>().isPlaying);
        Assert.False(Part<VideoCamera>("VideoCameraPlane").webcamTexture.isPlaying);
        // The video plane, its player and the webcam are stopped, and the background is shown
        // again.
        Assert.True(Part<SpriteRenderer>("Background").enabled);
    }

    [Fact]
    public void PuzzleAsksBeforeSkippingAndSolvingItScores() {
        Game game = AtPoi(5);
        string puzzle = Dialog(game);
        Assert.Contains("puzzleSkipButton/Text: Passer", puzzle);
        // Skipping a puzzle asks first and would cost 5 points.
        Assert.Contains("message: Voulez-vous vraiment passer ce puzzle?\nVous allez perdre -5 points. [OK/Annuler]", game.Run("click Passer"));
        // Cancelling keeps the puzzle open.
        game.Run("Message cancelButtonClicked");

        string solved = "";
        foreach (int tap in SolvePuzzle(puzzle)) {
            // tapTile takes the column, then the row: tap 7 is column 1, row 2.
            solved += game.Run("ST_PuzzleDisplay tapTile " + tap % 3 + " " + tap / 3);
        }
        // The solved board is printed again once the last tap lands.
        Assert.Contains("log: puzzle\n1 2 3\n4 5 6\n7 8 .", solved);
        Assert.Contains("scoreText: +15", solved);
        // Two seconds later the after dialog says the map is whole.
        Assert.Contains("La carte est reconstituée.", game.Run("wait 2"));
        Assert.Equal("i:15", game.Saved("score"));
    }

    [Fact]
    public void FinishingGoesStraightToALinkedPoiAndTheMenuButtonLeaves() {
        Game game = AtPoi(4);
        Dialog(game);
        // OK ends the AR step of POI 105, and the dialog that follows leads straight into the
        // linked POI.
        game.Run("click OK");
        string linked = Dialog(game);
        // Scene 106 opens without the map in between.
        Assert.Contains("log: Analytics Scene Opened Track=1, POI=106", linked);
        Assert.DoesNotContain("scene: map", linked);
        // Progress is stored as index 5 once the linked POI opens.
        Assert.Equal("i:5", game.Saved("poiCurrent"));

        Assert.Contains("scene: menu", game.Run("SceneUI menuButtonClicked"));
        // Leaving through the menu button keeps that progress.
        Assert.Equal("i:5", game.Saved("poiCurrent"));
    }

    [Fact]
    public void TrackOnePlaysFromNewGameToTheEndWithTheScoreOfTheAnswers() {
        Game game = NewGame();
        Dialog(game);
        // Four forward clicks go through the explanation pages; OK on the last one starts the
        // after dialog.
        game.Run("click >", "click >", "click >", "click >", "click OK");
        // Finishing POI 0 returns to the map with progress at index 1.
        Assert.Contains("scene: map", Dialog(game));
        Assert.Equal("i:1", game.Saved("poiCurrent"));

        game.Run("gps " + poiGps[1]);
        Dialog(game);
        // Skipping a question costs 10 points, against 5 for a puzzle.
        Assert.Contains("message: Voulez-vous vraiment passer cette question?\nVous allez perdre -10 points. [OK/Annuler]", game.Run("click Passer"));
        Assert.Contains("scoreText: -10", game.Run("Message OKButtonClicked"));
        Assert.Contains("Non, c'était au XIIe siècle.", Dialog(game));

        // The hidden POI: no introduction, its dialog starts at once.
        Assert.Contains("dialogCenterCharacterText: Halte!", game.Run("gps " + poiGps[2]));
        Dialog(game);
        Assert.Contains("Gardez le secret!", game.Run("click OK") + Dialog(game));

        game.Run("gps " + poiGps[3]);
        Dialog(game);
        // Without a profile the photo upload is refused, and the scene continues after OK.
        Assert.Contains("message: Vous ne pouvez pas uploader votre photo car vous n'avez pas crée de profil. [OK]", game.Run("click OK"));
        game.Run("Message OKButtonClicked");
        Dialog(game);

        game.Run("gps " + poiGps[4]);
        Dialog(game);
        game.Run("click OK");
        // POI 105's after dialog leads into the linked POI 106.
        Assert.Contains("POI=106", Dialog(game));
        Dialog(game);
        // The puzzle is skipped and confirmed for -5.
        game.Run("click Passer");
        Assert.Contains("scoreText: -5", game.Run("Message OKButtonClicked"));
        Assert.Contains("La carte restera en morceaux.", Dialog(game));

        // Index 5 is skipped because POI 106 was already played through the link.
        game.Run("gps " + poiGps[6]);
        Dialog(game);
        // 1860 is within the margin of 1850 and scores 25.
        Assert.Contains("scoreText: +25", game.Run("type questionAnswerField 1860"));
        string end = Dialog(game);
        Assert.Contains("Oui, en 1850!", end);
        Assert.Contains("eventText: Parcours terminé! Bravo!", end);
        // -10 for the question skip, -5 for the puzzle skip and +25 for the last answer make 10.
        Assert.Contains("message: Bravo! Vous avez terminé le parcours avec un score de 10 points.", end);
    }
}

/*
 * Runs the game's helper code in xUnit facts, calling each helper as the game does: zip
 * extraction, string encoding and ciphers, comma lists, JSON requests and responses, reading a
 * sample track, camera feed rotation and the camera border gizmo. The class sits in the "game"
 * collection, and its paths come from GameFixture.root and GameFixture.repo(). Both camera facts
 * call Engine.Reset before they create any GameObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using UnityEngine;
using Xunit;

/// <summary>
/// The helpers the jobs rest on, called as the game calls them.
/// </summary>
[Collection("game")]
public class UtilityTests {

    [Fact]
    public void UnZipKeepsEveryEntryInsideTheFolder() {
        // The archive is built in memory. Passing leaveOpen true keeps the stream readable after
        // the archive is disposed, so ToArray returns the finished bytes.
        MemoryStream zip = new MemoryStream();
        using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true)) {
            // Two names climb with "..". "../outside.txt" would land in root/outside.txt and
            // "POI/../../escaped/file.txt" in root/escaped/file.txt, which are the two paths
            // asserted absent below.
            foreach (string name in new[] { "Map/minMaxCoordinate.txt", "../outside.txt", "POI/../../escaped/file.txt" }) {
                using (StreamWriter writer = new StreamWriter(archive.CreateEntry(name).Open())) {
                    writer.Write(name);
                }
            }
        }
        // A fresh GUID folder keeps runs apart. Track is one level down, so an escaped entry would
        // appear in root, where the assertions look.
        string root = Path.Combine(GameFixture.root, Guid.NewGuid().ToString("N"));
        string target = Path.Combine(root, "Track");

        ZipFile.UnZip(target, zip.ToArray());

        Assert.Equal("Map/minMaxCoordinate.txt", File.ReadAllText(Path.Combine(target, "Map", "minMaxCoordinate.txt")));
        Assert.False(File.Exists(Path.Combine(root, "outside.txt")));
        Assert.False(Directory.Exists(Path.Combine(root, "escaped")));
    }

    [Fact]
    public void StoredValuesAreEncodedAndDecodedBack() {
        string encoded = StringUtility.encode("secret");

        Assert.NotEqual("secret", encoded);
        // Encoding the same input twice gives the same output.
        Assert.Equal(encoded, StringUtility.encode("secret"));
        Assert.Equal("secret", StringUtility.decode(encoded));
        // The hash key and markers differ, so a hash does not decode as a stored value.
        Assert.NotEqual(StringUtility.encodeHash("secret"), encoded);
        // Text that is not base64 decodes to null rather than throwing.
        Assert.Null(StringUtility.decode("not base64!"));
        // Decrypting with a different key returns null.
        Assert.Null(CipherUtility.Decrypt<AesManaged>(CipherUtility.Encrypt<AesManaged>("text", "one key"), "another key"));
        // The expected value is 32 lowercase hex characters with no separators.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CipherUtility.GetMd5Hash(MD5.Create(), "abc"));
    }

    [Fact]
    public void TraceListsSurviveConcatenation() {
        string text = StringUtility.concat(new List<float> { 1.5f, 20f, -3.25f });

        // 20f is written as "20", with no trailing ".0".
        Assert.Equal("1.5,20,-3.25", text);
        Assert.Equal(new List<float> { 1.5f, 20f, -3.25f }, StringUtility.deConcatFloat(text, 3));
        // Only commas split values, so "Vieille ville" keeps its space.
        Assert.Equal(new List<string> { "1", "Vieille ville" }, StringUtility.deConcat("1,Vieille ville", 2));
    }

    [Fact]
    public void RequestsAndResponsesGoThroughJson() {
        Json json = new Json();
        // The embedded quotes check that the encoder escapes them, because the parsed value must
        // match exactly.
        string request = json.encodeRequest("loginPlayer", new Dictionary<string, string> { { "nickName", "alice \"a\"" } });

        JSONObject parsed = new JSONObject(request);
        Assert.Equal("loginPlayer", parsed.GetField("action").str);
        Assert.Equal("alice \"a\"", parsed.GetField("parameters").GetField("nickName").str);

        ResponseData response = json.decodeResponse(new JSONObject("{\"status\":\"NOK\",\"error\":\"Mot-de-passe incorrect.\",\"parameters\":{\"validated\":\"1\"}}"));
        Assert.Equal("NOK", response.status);
        Assert.Equal("Mot-de-passe incorrect.", response.error);
        Assert.Equal("1", response.parameters["validated"]);
    }

    [Fact]
    public void SampleTrackReadsIntoTourData() {
        Json json = new Json();
        JSONObject track = new JSONObject(File.ReadAllText(Path.Combine(GameFixture.repo(), "stubs", "server", "tracks", "1", "track.json")));

        POIData[] pois = json.getPOIDataArray(track);

        Assert.Equal("Vieille ville", json.getTrackData(track).name);
        Assert.Equal(50, json.getScoreEventData(track).score);
        // The route starts at the first POI's latitude.
        Assert.Equal(pois[0].gps.latitude, json.getRouteData(track).gpsPointList[0].latitude);
        Assert.Equal(3, pois[1].interactionData.questionData.answerList.Count);
        Assert.True(pois[2].general.hidden);
        // The sixth POI links to the fifth by its id.
        Assert.Equal(pois[4].general.id, pois[5].general.linkedId);
        Assert.Equal(10, pois[6].interactionData.questionData.solutionMargin);
    }

    [Fact]
    public void CameraFeedIsRotatedAQuarterTurn() {
        Engine.Reset(GameFixture.root, GameFixture.root);
        VideoCamera videoCamera = new GameObject("VideoCameraPlane").AddComponent<VideoCamera>();
        // Each pixel's red channel holds its own index, so the order after rotation can be read
        // back.
        Color32[] feed = new Color32[6];
        for (int i = 0; i < feed.Length; i++) {
            feed[i] = new Color32((byte)i, 0, 0, 255);
        }

        // The arguments are width 3 and height 2.
        Color32[] rotated = videoCamera.rotateTexture(feed, 3, 2);

        // 3x2 rows {0 1 2} {3 4 5} become 2x3 rows {2 5} {1 4} {0 3}.
        Assert.Equal(new byte[] { 2, 5, 1, 4, 0, 3 }, Array.ConvertAll(rotated, c => c.r));
    }

    [Fact]
    public void CameraBorderOutlinesTheMainCameraView() {
        Engine.Reset(GameFixture.root, GameFixture.root);
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>().orthographicSize = 5;
        CameraBorder border = cameraObject.AddComponent<CameraBorder>();

        // OnDrawGizmos is non-public, so it is invoked by reflection.
        typeof(CameraBorder).GetMethod("OnDrawGizmos", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(border, null);

        // Orthographic size 5 is half the view height, so the height is 10 and the width is 10
        // times the screen aspect ratio.
        Assert.Equal(new Vector3(10f * Screen.width / Screen.height, 10f, 0f), Gizmos.wireCubes[0].size);
        Assert.Equal(Color.cyan, Gizmos.wireCubes[0].color);
    }
}

// Stand-in for the server's track storage: the sample track folders, listed from their track.json
// and zipped on request with the track.key the game checks.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

internal class TrackStore {

    public class Track {
        public string id, name, version, folder;
    }

    private readonly string folder;

    public TrackStore(string folder) {
        this.folder = Path.GetFullPath(folder);
    }

    /// <summary>
    /// Every sub-folder holding a track.json, ordered by id (numerically for number ids).
    /// </summary>
    public List<Track> all() {
        List<Track> tracks = new List<Track>();
        if (Directory.Exists(folder)) {
            foreach (string trackFolder in Directory.GetDirectories(folder)) {
                string path = Path.Combine(trackFolder, "track.json");
                if (File.Exists(path)) {
                    using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path))) {
                        JsonElement track = document.RootElement.GetProperty("track");
                        tracks.Add(new Track { id = text(track, "id"), name = text(track, "name"), version = text(track, "version"), folder = trackFolder });
                    }
                }
            }
        }
        return tracks.OrderBy(t => t.id.Length).ThenBy(t => t.id, StringComparer.Ordinal).ToList();
    }

    public Track find(string id) {
        return all().FirstOrDefault(t => t.id == id);
    }

    /// <summary>
    /// Track.zip of the folder: a Map/ folder entry, track.json, track.key (encodeHash of the MD5 of track.json's text),
    /// then every other file by its path inside the folder; null for an unknown id.
    /// </summary>
    public byte[] zip(string id) {
        Track track = find(id);
        if (track == null) {
            return null;
        }
        string jsonPath = Path.Combine(track.folder, "track.json");
        string key = StringUtility.encodeHash(CipherUtility.GetMd5Hash(MD5.Create(), File.ReadAllText(jsonPath)));
        using (MemoryStream stream = new MemoryStream()) {
            // On a seekable stream every entry gets its sizes in its local header (no data descriptor).
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, true)) {
                // The game's unzip makes folders only for entries inside one, so a folder entry
                // comes first to make the track's own folder.
                archive.CreateEntry("Map/");
                add(archive, "track.json", File.ReadAllBytes(jsonPath));
                add(archive, "track.key", Encoding.UTF8.GetBytes(key));
                foreach (string file in Directory.GetFiles(track.folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)) {
                    string name = Path.GetRelativePath(track.folder, file).Replace('\\', '/');
                    if (name != "track.json" && name != "track.key") {
                        add(archive, name, File.ReadAllBytes(file));
                    }
                }
            }
            return stream.ToArray();
        }
    }

    private static void add(ZipArchive archive, string name, byte[] content) {
        using (Stream entry = archive.CreateEntry(name, CompressionLevel.Optimal).Open()) {
            entry.Write(content, 0, content.Length);
        }
    }

    private static string text(JsonElement element, string name) {
        JsonElement value;
        if (!element.TryGetProperty(name, out value)) {
            return string.Empty;
        }
        return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
    }
}

// Stand-in for the game's server (the web API behind HttpConnection): accounts, saves and track
// scores kept in memory, mails printed instead of sent, track zips built from the sample folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;

/// <summary>
/// Runs a local ASP.NET Core app whose /api/actions POST takes a form field "post" holding JSON
/// with an action and string-valued parameters, plus a "checksum" field that must match the MD5 of
/// the nickname and action prefixes, then dispatches the action under a lock on one shared
/// in-memory State. A Refusal thrown while parsing, checking or running becomes a JSON reply with
/// status "NOK", its message as error and the parameters emptied; otherwise the reply carries
/// status "OK" and whatever the handler wrote. Registering and resetPassword create tokens whose
/// links, GET /validate/{token} and /reset/{token}, set an account validated or clear
/// passwordReady, so login refuses unvalidated profiles, and after a reset the password given at
/// the next login becomes the new one. Track lists, versions and zip downloads come from a
/// TrackStore over the given folder, and a track's score is the sum of every saved score on it.
/// </summary>
public static class GameServer {

    /// <summary>
    /// Raised once per mail the server would send (validation or password reset), with its link.
    /// </summary>
    public static event Action<string> mail;

    private const string passwordKey = "ENCRYPTION_KEY_PLACEHOLDER";
    private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private class Account {
        public string nickName, email, password, validationToken, resetToken;
        public bool validated, passwordReady;
    }

    private class Save {
        public int score;
        public string poiCurrent, traceSize, traceX, traceY;
    }

    private class State {
        public string baseUrl;
        public TrackStore tracks;
        public Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.Ordinal);
        public Dictionary<(string nickName, string trackID), Save> saves = new Dictionary<(string, string), Save>();
    }

    /// <summary>
    /// A refused request: its message is the error the game shows.
    /// </summary>
    private class Refusal : Exception {
        public Refusal(string reason) : base(reason) { }
    }

    /// <summary>
    /// Starts the server on 127.0.0.1:port (0 picks a free port; app.Urls tells which) and returns
    /// it running; the caller stops it with StopAsync or DisposeAsync.
    /// </summary>
    public static WebApplication Start(int port, string tracksFolder) {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory, Args = new[] { "--hostBuilder:reloadConfigOnChange=false" } });
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        builder.Logging.ClearProviders();
        WebApplication app = builder.Build();
        State state = new State { tracks = new TrackStore(tracksFolder) };

        app.MapPost("/api/actions", (HttpRequest request) => answer(state, request));
        app.MapGet("/validate/{token}", (string token) => openLink(state, token, false));
        app.MapGet("/reset/{token}", (string token) => openLink(state, token, true));
        app.MapGet("/track/{id}/Track.zip", (string id) => {
            byte[] zip = state.tracks.zip(id);
            return zip == null ? Results.Text("Parcours inconnu.", "text/plain; charset=utf-8", null, 404) : Results.File(zip, "application/zip", "Track.zip");
        });

        app.StartAsync().GetAwaiter().GetResult();
        state.baseUrl = app.Urls.First().TrimEnd('/');
        return app;
    }

    private static async Task<IResult> answer(State state, HttpRequest request) {
        Dictionary<string, string> form = await readForm(request);
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        string status = "OK", error = string.Empty;
        try {
            string post, checksum, action;
            form.TryGetValue("post", out post);
            form.TryGetValue("checksum", out checksum);
            Dictionary<string, string> received = new Dictionary<string, string>();
            try {
                using (JsonDocument document = JsonDocument.Parse(post)) {
                    action = document.RootElement.GetProperty("action").GetString();
                    JsonElement values;
                    if (document.RootElement.TryGetProperty("parameters", out values)) {
                        foreach (JsonProperty property in values.EnumerateObject()) {
                            received[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
                        }
                    }
                }
            } catch (Exception) {
                throw new Refusal("Requête incorrecte.");
            }
            if (checksum == null || checksum != checksumOf(action, received)) {
                throw new Refusal("Checksum incorrect.");
            }
            lock (state) {
                run(state, action, received, parameters);
            }
        } catch (Refusal refusal) {
            status = "NOK";
            error = refusal.Message;
            parameters.Clear();
        }
        return Results.Text(JsonSerializer.Serialize(new { status, error, parameters }, jsonOptions), "application/json; charset=utf-8");
    }

    private static async Task<Dictionary<string, string>> readForm(HttpRequest request) {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        if (request.HasFormContentType) {
            foreach (var field in await request.ReadFormAsync()) {
                fields[field.Key] = field.Value.ToString();
            }
        } else {
            string body = await new StreamReader(request.Body).ReadToEndAsync();
            foreach (var field in QueryHelpers.ParseQuery(body)) {
                fields[field.Key] = field.Value.ToString();
            }
        }
        return fields;
    }

    /// <summary>
    /// As HttpConnection.createChecksum: MD5 of "0" + nickName[0..2] + "1" + action[0..2] + "2".
    /// </summary>
    private static string checksumOf(string action, Dictionary<string, string> parameters) {
        string nickName;
        parameters.TryGetValue("nickName", out nickName);
        if (action == null || nickName == null || action.Length < 2 || nickName.Length < 2) {
            return null;
        }
        return CipherUtility.GetMd5Hash(MD5.Create(), "0" + nickName.Substring(0, 2) + "1" + action.Substring(0, 2) + "2");
    }

    private static void run(State state, string action, Dictionary<string, string> received, Dictionary<string, string> parameters) {
        Func<string, string> get = key => {
            string value;
            if (!received.TryGetValue(key, out value) || value == null) {
                throw new Refusal("Paramètre manquant: " + key + ".");
            }
            return value;
        };
        Account account;
        switch (action) {
            case "registerPlayer":
                string nickName = get("nickName"), clearPassword = decrypt(get("clearPassword")), email = get("email");
                if (state.accounts.ContainsKey(nickName)) {
                    throw new Refusal("Pseudo déjà utilisé.");
                }
                account = new Account { nickName = nickName, email = email, password = clearPassword, passwordReady = true, validationToken = Guid.NewGuid().ToString("N") };
                state.accounts[nickName] = account;
                send(email, string.Format("Bienvenue {0}! Validez votre profil en ouvrant ce lien: {1}/validate/{2}", nickName, state.baseUrl, account.validationToken));
                writeState(account, parameters);
                break;
            case "loginPlayer":
                account = find(state, get("nickName"), get("email"));
                clearPassword = decrypt(get("clearPassword"));
                if (!account.validated) {
                    throw new Refusal("Profil non validé.");
                }
                if (!account.passwordReady) {
                    // The reset link was opened: the password given now becomes the new one.
                    account.password = clearPassword;
                    account.passwordReady = true;
                } else if (account.password != clearPassword) {
                    throw new Refusal("Mot-de-passe incorrect.");
                }
                writeState(account, parameters);
                break;
            case "resetPassword":
                account = find(state, get("nickName"), get("email"));
                account.resetToken = Guid.NewGuid().ToString("N");
                send(account.email, string.Format("{0}, pour réinitialiser votre mot-de-passe, ouvrez ce lien: {1}/reset/{2}", account.nickName, state.baseUrl, account.resetToken));
                break;
            case "getPlayerValidationState":
                writeState(find(state, get("nickName"), get("email")), parameters);
                break;
            case "savePlayer":
                account = authenticate(state, get("nickName"), get("password"));
                string trackID = track(state, get("trackID"));
                int score, traceSize;
                if (!int.TryParse(get("score"), out score) || !int.TryParse(get("traceSize"), out traceSize)) {
                    throw new Refusal("Sauvegarde incorrecte.");
                }
                state.saves[(account.nickName, trackID)] = new Save { score = score, poiCurrent = get("poiCurrent"), traceSize = traceSize.ToString(), traceX = get("traceX"), traceY = get("traceY") };
                parameters["trackScores"] = trackScores(state, trackID).ToString();
                break;
            case "getPlayerSave":
                account = authenticate(state, get("nickName"), get("password"));
                Save save;
                if (!state.saves.TryGetValue((account.nickName, track(state, get("trackID"))), out save)) {
                    throw new Refusal("Aucune sauvegarde pour ce parcours.");
                }
                parameters["score"] = save.score.ToString();
                parameters["poiCurrent"] = save.poiCurrent;
                parameters["traceSize"] = save.traceSize;
                parameters["traceX"] = save.traceX;
                parameters["traceY"] = save.traceY;
                break;
            case "getTracks":
                List<TrackStore.Track> tracks = state.tracks.all();
                parameters["tracksSize"] = tracks.Count.ToString();
                parameters["tracksID"] = string.Join(",", tracks.Select(t => t.id));
                parameters["tracksName"] = string.Join(",", tracks.Select(t => t.name));
                parameters["tracksVersion"] = string.Join(",", tracks.Select(t => t.version));
                break;
            case "getTrackVersion":
                parameters["trackVersion"] = state.tracks.find(track(state, get("trackID"))).version;
                break;
            case "getTrackScores":
                parameters["trackScores"] = trackScores(state, track(state, get("trackID"))).ToString();
                break;
            default:
                throw new Refusal("Action inconnue.");
        }
    }

    private static string decrypt(string cipherText) {
        string clear = CipherUtility.Decrypt<System.Security.Cryptography.AesManaged>(cipherText, passwordKey);
        if (clear == null) {
            throw new Refusal("Mot-de-passe illisible.");
        }
        return clear;
    }

    private static Account find(State state, string nickName, string email) {
        Account account;
        if (!state.accounts.TryGetValue(nickName, out account)) {
            throw new Refusal("Joueur inconnu.");
        }
        if (!string.Equals(account.email, email, StringComparison.OrdinalIgnoreCase)) {
            throw new Refusal("Email incorrect.");
        }
        return account;
    }

    /// <summary>
    /// For saves: the game sends the password in clear under "password".
    /// </summary>
    private static Account authenticate(State state, string nickName, string password) {
        Account account;
        if (!state.accounts.TryGetValue(nickName, out account)) {
            throw new Refusal("Joueur inconnu.");
        }
        if (!account.validated) {
            throw new Refusal("Profil non validé.");
        }
        if (!account.passwordReady) {
            throw new Refusal("Mot-de-passe non validé.");
        }
        if (account.password != password) {
            throw new Refusal("Mot-de-passe incorrect.");
        }
        return account;
    }

    private static string track(State state, string trackID) {
        if (state.tracks.find(trackID) == null) {
            throw new Refusal("Parcours inconnu.");
        }
        return trackID;
    }

    private static int trackScores(State state, string trackID) {
        return state.saves.Where(save => save.Key.trackID == trackID).Sum(save => save.Value.score);
    }

    private static void writeState(Account account, Dictionary<string, string> parameters) {
        parameters["validated"] = account.validated ? "1" : "0";
        parameters["passwordReady"] = account.passwordReady ? "1" : "0";
    }

    private static void send(string email, string text) {
        string printed = "Mail à " + email + ": " + text;
        Console.WriteLine(printed);
        Action<string> listeners = mail;
        if (listeners != null) {
            listeners(printed);
        }
    }

    private static IResult openLink(State state, string token, bool reset) {
        lock (state) {
            Account account = state.accounts.Values.FirstOrDefault(a => token == (reset ? a.resetToken : a.validationToken));
            if (account == null) {
                return Results.Text("Lien inconnu ou déjà utilisé.", "text/plain; charset=utf-8", null, 404);
            }
            if (reset) {
                account.passwordReady = false;
                account.resetToken = null;
                return Results.Text(string.Format("Mot-de-passe de {0} réinitialisé. Entrez le nouveau dans le jeu (Profil, Login).", account.nickName), "text/plain; charset=utf-8");
            }
            account.validated = true;
            return Results.Text(string.Format("Profil {0} validé. Vous pouvez vous connecter dans le jeu.", account.nickName), "text/plain; charset=utf-8");
        }
    }
}

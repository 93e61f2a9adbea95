/*
 * Runs the game's server requests as coroutines. Each named action method hands its action string
 * to DoConnection. DoConnection posts a form, holding the JSON-encoded request and a checksum, to
 * Constants.serverUrl, and passes the decoded ResponseData to the callback. uploadPicture sends a
 * file over FTP instead. downloadZip fetches an archive and unpacks it into persistent data. All
 * of them share one loadingWheelClone, created when first needed and destroyed when a request
 * ends. Failures reach the callback as a "NOK" ResponseData carrying a message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public class HttpConnection : MonoBehaviour
{

    public GameObject loadingWheel;

    /// <summary>
    /// downloadZip takes its own url parameter, which hides this field inside that method.
    /// </summary>
    private string url = Constants.serverUrl;
    private GameObject loadingWheelClone;

    /// <summary>
    /// The hash input is "0", the first two characters of nickName, "1", the first two of action,
    /// then "2". If nickName is absent, TryGetValue leaves it null and Substring throws. It also
    /// throws when nickName is shorter than two characters.
    /// </summary>
    private string createChecksum(string action, Dictionary<string, string> parameters)
    {
        string nickName = string.Empty;
        parameters.TryGetValue("nickName", out nickName);
        string clearPassword = "0" + nickName.Substring(0, 2) + "1" + action.Substring(0, 2) + "2";
        return CipherUtility.GetMd5Hash(MD5.Create(), clearPassword);
    }

    private WWWForm createForm(string action, Dictionary<string, string> parameters)
    {
        // The check keeps overlapping requests from creating a second wheel.
        if(loadingWheelClone == null)
        {
            loadingWheelClone = Instantiate(loadingWheel);
        }
        string clearPassword;
        // The caller's dictionary is changed in place, so the plain password is replaced by its
        // AES-encrypted form.
        if (parameters.TryGetValue("clearPassword", out clearPassword))
        {
            parameters["clearPassword"] = CipherUtility.Encrypt<AesManaged>(clearPassword, "ENCRYPTION_KEY_PLACEHOLDER");
        }
        WWWForm form = new WWWForm();
        form.AddField("post", Manager.instance.json.encodeRequest(action, parameters));
        // The checksum is built from the dictionary after the password step. It uses only the
        // nickName and action, so the encryption does not change it.
        form.AddField("checksum", this.createChecksum(action, parameters));
        return form;
    }

    public IEnumerator registerPlayer(Dictionary<string, string> parameters, Action<ResponseData> callback)
    {
        yield return DoConnection("registerPlayer", parameters, callback);
    }

    public IEnumerator resetPassword(Dictionary<string, string> parameters, Action<ResponseData> callback)
    {
        yield return DoConnection("resetPassword", parameters, callback);
    }

    public IEnumerator loginPlayer(Dictionary<string, string> parameters, Action<ResponseData> callback)
    {
        yield return DoConnection("loginPlayer", parameters, callback);
    }

    public IEnumerator savePlayer(Dictionary<string, string> parameters, Action<ResponseData> callback)
    {
        yield return DoConnection("savePlayer", parameters, callback);
    }

    public IEnumerator getPlayerValidationState(Dictionary<string, string> parameters, Action<ResponseData> callback)
    {
        yield return DoConnection("getPlayerValidationState", parameters, callback);
    }

    public IEnumerator getPlayerSave(Dictionary<string, string> parameters, Action<ResponseData> callback)
    {
        yield return DoConnection("getPlayerSave", parameters, callback);
    }
    
    public IEnumerator getTracks(Dictionary<string, string> parameters, Action<ResponseData> callback)
    {
        yield return DoConnection("getTracks", parameters, callback);
    }

    public IEnumerator getTrackVersion(Dictionary<string, string> parameters, Action<ResponseData> callback)
    {
        yield return DoConnection("getTrackVersion", parameters, callback);
    }

    public IEnumerator getTrackScores(Dictionary<string, string> parameters, Action<ResponseData> callback)
    {
        yield return DoConnection("getTrackScores", parameters, callback);
    }

    public IEnumerator uploadPicture(string uploadPictureName, string uploadPicturePath, Action<ResponseData> callback)
    {
        if (loadingWheelClone == null)
        {
            loadingWheelClone = Instantiate(loadingWheel);
        }

        string errorMessage;
        FTP ftpClient = new FTP(Constants.ftpServer, "FTP_USER_PLACEHOLDER", "FTP_PASSWORD_PLACEHOLDER");

        // upload returns its error string directly, so the transfer has finished before the
        // coroutine first yields. A null or empty string means success.
        errorMessage = ftpClient.upload(uploadPictureName, uploadPicturePath);


        ftpClient = null;

        if (!string.IsNullOrEmpty(errorMessage))
        {
            // Waiting one frame means the callback never runs in the same frame as the call that
            // started the coroutine.
            yield return null;
            callback(new ResponseData("NOK", errorMessage));
        }
        else
        {
            yield return null;
            callback(new ResponseData("OK", string.Empty));
        }

        Destroy(loadingWheelClone);
    }

    public IEnumerator downloadZip(string url, Action<ResponseData> callback)
    {
        if (loadingWheelClone == null)
        {
            loadingWheelClone = Instantiate(loadingWheel);
        }

        if (Manager.instance.checkInternetStatus())
        {
            WWW download = new WWW(url);

            yield return download;

            if (!string.IsNullOrEmpty(download.error))
            {
                yield return null;
                callback(new ResponseData("NOK", download.error));
            }
            else
            {
                // On success the wheel is removed before unzipping, so it is gone while the
                // archive is written to disk.
                Destroy(loadingWheelClone);
                yield return null;

                byte[] data = download.bytes;

                // The folder name is the URL path's file name without its extension, so
                // ".../Track.zip" unpacks into persistentDataPath/Track.
                string fileName = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath);

                string path = Application.persistentDataPath + "/" + fileName;
                if (Directory.Exists(path))
                {
                    // Any earlier copy of the folder is removed recursively, so files left over
                    // from an earlier download do not mix with the new ones.
                    Directory.Delete(path, true);
                }

                ZipFile.UnZip(path, data);

                callback(new ResponseData("OK", string.Empty));
            }
            
        }
        else
        {
            yield return null;
            callback(new ResponseData("NOK", "Pas de connexion internet!"));
        }

        // A destroyed Unity object compares equal to null, so this skips the wheel already removed
        // in the success branch.
        if (loadingWheelClone != null)
        {
            Destroy(loadingWheelClone);
        }
    }

    private IEnumerator DoConnection(string action, Dictionary<string, string> parameters, Action<ResponseData> callback)
    {
        if (Manager.instance.checkInternetStatus())
        {


            // createForm also creates the wheel, so it exists only after the internet check has
            // passed.
            WWW download = new WWW(url, createForm(action, parameters));

            yield return download;

            if (!string.IsNullOrEmpty(download.error))
            {
                yield return null;
                callback(new ResponseData("NOK", download.error));
            }
            else
            {
                yield return null;
                // The callback gets whatever decodeResponse builds from the body text. Only
                // transport errors are turned into "NOK" here.
                callback(Manager.instance.json.decodeResponse(new JSONObject(download.text)));
            }
        }
        else
        {
            yield return null;
            callback(new ResponseData("NOK", "Pas de connexion internet!"));
        }

        Destroy(loadingWheelClone);
    }
}

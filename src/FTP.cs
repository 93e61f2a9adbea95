using System;
using System.IO;
using System.Net;

/// <summary>
/// Minimal FTP client: uploads one local file to a path on the server.
/// </summary>
public class FTP {

    private string host;
    private string user;
    private string password;

    public FTP(string hostIP, string userName, string password) {
        this.host = hostIP;
        this.user = userName;
        this.password = password;
    }

    /// <summary>
    /// Returns an empty string on success, else the error message.
    /// </summary>
    public string upload(string remoteFile, string localFile) {
        try {
            FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(host + "/" + remoteFile);
            ftpRequest.Credentials = new NetworkCredential(user, password);
            ftpRequest.UseBinary = true;
            ftpRequest.UsePassive = true;
            ftpRequest.KeepAlive = false;
            ftpRequest.Method = WebRequestMethods.Ftp.UploadFile;

            using (Stream ftpStream = ftpRequest.GetRequestStream())
            using (FileStream localFileStream = File.OpenRead(localFile)) {
                localFileStream.CopyTo(ftpStream);
            }
            using (FtpWebResponse response = (FtpWebResponse)ftpRequest.GetResponse()) {
            }
            return string.Empty;
        } catch (Exception ex) {
            return ex.Message;
        }
    }
}

using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Symmetric encryption of short texts. Key and IV are derived from the password alone, so the
/// same text and password always give the same cipher text (base64).
/// </summary>
public static class CipherUtility {

    public static string Encrypt<T>(string value, string password) where T : SymmetricAlgorithm, new() {
        using (T algorithm = createAlgorithm<T>(password)) {
            byte[] clearBytes = Encoding.UTF8.GetBytes(value);
            using (ICryptoTransform encryptor = algorithm.CreateEncryptor()) {
                return Convert.ToBase64String(encryptor.TransformFinalBlock(clearBytes, 0, clearBytes.Length));
            }
        }
    }

    /// <summary>
    /// Returns null when the text is not base64 or was not encrypted with this password.
    /// </summary>
    public static string Decrypt<T>(string text, string password) where T : SymmetricAlgorithm, new() {
        try {
            using (T algorithm = createAlgorithm<T>(password)) {
                byte[] cipherBytes = Convert.FromBase64String(text);
                using (ICryptoTransform decryptor = algorithm.CreateDecryptor()) {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
                }
            }
        } catch (Exception) {
            return null;
        }
    }

    /// <summary>
    /// MD5 of the UTF-8 text as lowercase hexadecimal.
    /// </summary>
    public static string GetMd5Hash(MD5 md5Hash, string input) {
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < data.Length; i++) {
            builder.Append(data[i].ToString("x2"));
        }
        return builder.ToString();
    }

    private static T createAlgorithm<T>(string password) where T : SymmetricAlgorithm, new() {
        T algorithm = new T();
        byte[] salt = Encoding.UTF8.GetBytes(password);
        byte[] bytes = Rfc2898DeriveBytes.Pbkdf2(password, salt, 1000, HashAlgorithmName.SHA256, (algorithm.KeySize + algorithm.BlockSize) / 8);
        algorithm.Key = bytes[..(algorithm.KeySize / 8)];
        algorithm.IV = bytes[(algorithm.KeySize / 8)..];
        return algorithm;
    }
}

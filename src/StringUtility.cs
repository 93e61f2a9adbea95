/*
 * String helpers for AES encryption through CipherUtility and for comma-separated lists. encode
 * wraps the text in an a prefix and b suffix before encrypting; decode removes that pair after
 * decrypting and returns the text unchanged if the pair is absent or the result is null.
 * encodeHash uses its own marker pair and key. The float methods use invariant culture, so a dot
 * is always the decimal separator.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Globalization;

public static class StringUtility {
    public static string encode(string plainText){
        return CipherUtility.Encrypt<AesManaged>("a" + plainText + "b", "ENCRYPTION_KEY");
    }

    public static string decode(string encyptedText){
        string decrypedText = CipherUtility.Decrypt<AesManaged>(encyptedText, "ENCRYPTION_KEY");

        if (decrypedText != null && decrypedText.Length >= 2 && decrypedText.StartsWith ("a") && decrypedText.EndsWith ("b")) {
            decrypedText = decrypedText.Substring (1, decrypedText.Length - 2);
        }
        return decrypedText;
    }

    public static string encodeHash(string plainText){
        return CipherUtility.Encrypt<AesManaged>("c" + plainText + "d", "HASH_KEY");
    }

    /// <summary>
    /// For example, 1.5, 2 and 3 give 1.5,2,3 once the trailing comma is cut; an empty list gives
    /// an empty string.
    /// </summary>
    public static string concat(List<float> list){
		string result = string.Empty;
		if (list.Count > 0) {
			for (int i = 0; i < list.Count; i++) {
				result += list [i].ToString(CultureInfo.InvariantCulture) + ",";
			}
			result = result.Substring (0, result.Length - 1);
		}
		return result;
	}

    /// <summary>
    /// Reads exactly size values, cutting one comma-separated item per pass. Once no comma remains
    /// the last item repeats, so size 3 on 1.5,2 gives 1.5, 2, 2. float.Parse throws on an empty or
    /// non-numeric item.
    /// </summary>
    public static List<float> deConcatFloat(string concatedString, int size){
		List<float> result = new List<float> ();
		string floatString;
		int commaIndex;

		for (int i = 0; i < size; i++) {
			commaIndex = concatedString.IndexOf (",");
			if (commaIndex != -1) {
				floatString = concatedString.Substring (0, commaIndex);
				concatedString = concatedString.Substring (commaIndex+1, concatedString.Length - commaIndex - 1);
			} else {
				floatString = concatedString;
			}
			result.Add(float.Parse(floatString, CultureInfo.InvariantCulture));
		}
		return result;
	}

    public static List<string> deConcat(string concatedString, int size) {
        List<string> result = new List<string>();
        string currentString;
        int commaIndex;

        for (int i = 0; i < size; i++) {
            commaIndex = concatedString.IndexOf(",");
            if (commaIndex != -1) {
                currentString = concatedString.Substring(0, commaIndex);
                concatedString = concatedString.Substring(commaIndex + 1, concatedString.Length - commaIndex - 1);
            } else {
                currentString = concatedString;
            }
            result.Add(currentString);
        }
        return result;
    }
}

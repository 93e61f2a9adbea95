// Stand-in for the WavUtility plugin script: reads a 16-bit PCM WAV file into an AudioClip.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class WavUtility {

    public static AudioClip ToAudioClip(string filePath) {
        byte[] bytes = File.ReadAllBytes(filePath);
        int channels = 1, frequency = 44100, offset = 12;
        while (offset + 8 <= bytes.Length) {
            string chunk = Encoding.ASCII.GetString(bytes, offset, 4);
            int size = BitConverter.ToInt32(bytes, offset + 4);
            if (chunk == "fmt ") {
                channels = BitConverter.ToInt16(bytes, offset + 10);
                frequency = BitConverter.ToInt32(bytes, offset + 12);
            } else if (chunk == "data") {
                size = Math.Min(size, bytes.Length - offset - 8);
                // Samples are always read as 16-bit here, while the plugin also decodes 8, 24 and
                // 32-bit files.
                float[] data = new float[size / 2];
                for (int i = 0; i < data.Length; i++) {
                    data[i] = BitConverter.ToInt16(bytes, offset + 8 + i * 2) / 32768f;
                }
                AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(filePath), data.Length / channels, channels, frequency, false);
                clip.SetData(data, 0);
                return clip;
            }
            offset += 8 + size + (size % 2);
        }
        throw new InvalidDataException("No data chunk in " + filePath);
    }
}

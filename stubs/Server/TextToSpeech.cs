// Stand-in for the text-to-speech web service: reads the SSML that the game posts (prosody and text), has Debian's
// espeak-ng speak the text in Japanese with the prosody's pitch, rate and volume, and answers 16 kHz 16-bit
// big-endian mono PCM (audio/L16).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

public sealed partial class StandinServer
{
    const int PcmRate = 16000;

    /// <summary>Every SSML text spoken, in order, with its prosody and the samples answered.</summary>
    public readonly System.Collections.Generic.List<string> Spoken = new System.Collections.Generic.List<string>();

    byte[] TextToSpeech(string ssml)
    {
        var prosody = Regex.Match(ssml, "<prosody pitch=\"([^\"]*)\" range=\"([^\"]*)\" rate=\"([^\"]*)\" volume=\"([^\"]*)\">(.*)</prosody>", RegexOptions.Singleline);
        if (!prosody.Success) throw new InvalidOperationException("no prosody in the SSML");
        float Value(int group) => float.Parse(prosody.Groups[group].Value.Replace(',', '.'), CultureInfo.InvariantCulture);
        float pitch = Value(1), rate = Value(3), volume = Value(4);
        string text = System.Net.WebUtility.HtmlDecode(prosody.Groups[5].Value);
        Spoken.Add(string.Format(CultureInfo.InvariantCulture, "pitch={0:F1} range={1:F1} rate={2:F1} volume={3:F1} {4}", pitch, Value(2), rate, volume, text));
        var start = new ProcessStartInfo("espeak-ng") { RedirectStandardOutput = true, RedirectStandardError = true };
        // "--" ends the options: a text that starts with '-' is still read as text.
        foreach (var arg in new[] { "-v", "ja", "--stdout",
            "-p", ((int)Math.Clamp(50 * pitch, 0, 99)).ToString(),
            "-s", ((int)Math.Clamp(175 * rate, 80, 450)).ToString(),
            "-a", ((int)Math.Clamp(100 * volume, 0, 200)).ToString(), "--", text })
            start.ArgumentList.Add(arg);
        using var process = Process.Start(start);
        var wav = new MemoryStream();
        process.StandardOutput.BaseStream.CopyTo(wav);
        process.WaitForExit();
        var pcm = Pcm16kBigEndian(wav.ToArray());
        Spoken[Spoken.Count - 1] += " samples=" + pcm.Length / 2;
        return pcm;
    }

    /// <summary>espeak-ng's WAV (16-bit mono at its own rate) resampled to 16 kHz, each sample big-endian.</summary>
    static byte[] Pcm16kBigEndian(byte[] wav)
    {
        int rate = BitConverter.ToInt32(wav, 24);
        int data = 12;
        while (System.Text.Encoding.ASCII.GetString(wav, data, 4) != "data") data += 8 + BitConverter.ToInt32(wav, data + 4);
        data += 8;
        int count = (wav.Length - data) / 2;
        int outCount = (int)((long)count * PcmRate / rate);
        var pcm = new byte[outCount * 2];
        for (int i = 0; i < outCount; i++)
        {
            double at = (double)i * rate / PcmRate;
            int k = Math.Min((int)at, count - 1), next = Math.Min(k + 1, count - 1);
            double s = BitConverter.ToInt16(wav, data + k * 2) * (1 - (at - k)) + BitConverter.ToInt16(wav, data + next * 2) * (at - k);
            short sample = (short)Math.Round(s);
            pcm[i * 2] = (byte)(sample >> 8);
            pcm[i * 2 + 1] = (byte)sample;
        }
        return pcm;
    }
}

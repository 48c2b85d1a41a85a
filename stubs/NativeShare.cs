// Stand-in for the NativeShare plugin (the device's share sheet): no device; Share logs the file and
// text it would hand over, warning when the file is missing.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NativeShare
{
    readonly List<string> files = new List<string>();
    string text = "";

    public NativeShare AddFile(string filePath) { files.Add(filePath); return this; }

    public NativeShare SetText(string value) { text = value ?? ""; return this; }

    public void Share()
    {
        foreach (string f in files)
            if (!File.Exists(f)) Debug.LogWarning("NativeShare: file not found: " + f);
        Debug.Log("NativeShare: files [" + string.Join(", ", files) + "] text \"" + text + "\"");
    }
}

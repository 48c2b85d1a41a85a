/*
 * Renders its camera into a small off-screen texture at a fixed interval while recording is on,
 * keeps a rolling window of those snapshots, and on Save converts them one per frame into flipped
 * RGBA buffers that are encoded into one animated GIF. Record starts or stops sampling, and Clear
 * destroys the kept textures. Save writes to LM's gifSavePath, reports progress to the share
 * prompt, and clears LM.processingGifSave when it finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Sdcb.SimdCodecs.Gif;
using UnityEngine;

/// <summary>
/// Records small snapshots of its camera while a hole is played and saves them as an animated GIF.
/// </summary>
public class GifRecorder : MonoBehaviour
{
    public Camera recordCamera;
    public int width = 128;
    public int height = 128;
    /// <summary>Seconds between snapshots; also each GIF frame's duration.</summary>
    public float frameInterval = 0.1f;
    /// <summary>The oldest snapshots are dropped past this many.</summary>
    public int maxFrames = 150;

    public List<Texture2D> snapshots = new List<Texture2D>();

    bool recording;
    float nextSnapshot;
    /// <summary>
    /// Made on the first snapshot at width by height with a 24-bit depth buffer, then reused for
    /// every later snapshot.
    /// </summary>
    RenderTexture target;

    public void Record(bool state)
    {
        recording = state;
        // Due at once, so the first snapshot comes on the next Update after recording starts.
        nextSnapshot = Time.time;
    }

    public void Clear()
    {
        // Destroying frees each texture; entries already destroyed compare equal to null and are
        // skipped.
        foreach (Texture2D t in snapshots)
            if (t != null) Destroy(t);
        snapshots.Clear();
    }

    void Update()
    {
        if (!recording || Time.time < nextSnapshot)
            return;
        // Counted from now rather than from the previous due time, so a slow frame delays later
        // snapshots instead of causing a burst of them.
        nextSnapshot = Time.time + frameInterval;
        TakeSnapshot();
    }

    void TakeSnapshot()
    {
        if (target == null)
            target = new RenderTexture(width, height, 24);
        // The camera's own target is kept and put back, so recording doesn't change what the
        // camera renders to afterwards.
        RenderTexture before = recordCamera.targetTexture;
        recordCamera.targetTexture = target;
        recordCamera.Render();
        RenderTexture.active = target;
        Texture2D shot = new Texture2D(width, height);
        // ReadPixels copies from RenderTexture.active, which is why target was made active above;
        // Apply uploads the copied pixels to the texture.
        shot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        shot.Apply();
        RenderTexture.active = null;
        recordCamera.targetTexture = before;

        snapshots.Add(shot);
        // With the defaults, 150 snapshots at 0.1 s keep roughly the last 15 seconds of play.
        if (snapshots.Count > maxFrames)
        {
            Destroy(snapshots[0]);
            snapshots.RemoveAt(0);
        }
    }

    public void Save()
    {
        StartCoroutine(SaveNow(LM.inst.gifSavePath));
    }

    /// <summary>Converts one snapshot a frame (reporting progress), then encodes and writes the file.</summary>
    IEnumerator SaveNow(string path)
    {
        // A copy, so a Clear during the save doesn't shift the list under the loop; textures
        // destroyed meanwhile then read as null.
        List<Texture2D> shots = new List<Texture2D>(snapshots);
        List<GifAnimationFrame> frames = new List<GifAnimationFrame>();
        TimeSpan duration = TimeSpan.FromSeconds(frameInterval);
        int w = 0, h = 0;
        for (int i = 0; i < shots.Count; i++)
        {
            if (shots[i] == null)
                continue; // cleared meanwhile
            // The GIF's size is taken from the last snapshot converted.
            w = shots[i].width;
            h = shots[i].height;
            frames.Add(new GifAnimationFrame(ToRgba(shots[i]), duration));
            // Progress is (i+1)/(n+1), so it stays short of 1 until the file is written: with 150
            // snapshots the last step reports 150/151.
            Panel_SharePrompt.inst.SetSaveProgress((i + 1f) / (shots.Count + 1f));
            yield return null;
        }

        if (frames.Count == 0)
        {
            Debug.LogWarning("No snapshots to save");
        }
        else
        {
            try
            {
                byte[] gif = GifEncoder.EncodeAnimation(frames, w, h, 4, new GifEncodeOptions { LoopCount = 0 });
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllBytes(path, gif);
                Debug.Log("GIF saved: " + path + " (" + frames.Count + " frames)");
            }
            catch (Exception e)
            {
                Debug.LogError("GIF not saved: " + e.Message);
            }
        }
        // Also reached after an empty save or a caught write error, so the flag and the progress
        // bar are released in those cases too.
        LM.inst.processingGifSave = false;
        Panel_SharePrompt.inst.SetSaveProgress(1f);
    }

    /// <summary>Texture rows run bottom-up, GIF rows top-down.</summary>
    static byte[] ToRgba(Texture2D tex)
    {
        Color32[] px = tex.GetPixels32();
        int w = tex.width, h = tex.height;
        byte[] rgba = new byte[w * h * 4];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                // Output row y reads texture row h-1-y: with h = 128, GIF row 0 comes from texture
                // row 127. Alpha is set to 255 for every pixel.
                Color32 c = px[(h - 1 - y) * w + x];
                int i = (y * w + x) * 4;
                rgba[i] = c.r;
                rgba[i + 1] = c.g;
                rgba[i + 2] = c.b;
                rgba[i + 3] = 255;
            }
        return rgba;
    }
}

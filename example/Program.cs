// The example program: starts the game and reads the player's commands from standard input, one a
// line (see the README), printing after each what the player would see.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Builds and idles the game through Host.Start, then prints the first report before reading
    /// any input. The loop ends at end of input or on a quit command. It returns 0 in both cases,
    /// since any other exception is not caught here.
    /// </summary>
    public static int Main()
    {
        Host.Start();
        Report();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Repeated spaces give no empty words, so "drag  40 0" still splits into the three
            // words drag, 40 and 0.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#"))
                continue;
            Console.WriteLine("> " + line.Trim());
            // A missing word (w[1] on a bare "drag") raises IndexOutOfRangeException, a bad number
            // raises FormatException and an unknown key name raises ArgumentException from
            // Enum.Parse. Each is caught, printed after "? ", and the report is skipped.
            try
            {
                if (!Run(w))
                    break;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + e.Message);
                continue;
            }
            Report();
        }
        return 0;
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse as one half whatever the machine's locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static bool Run(string[] w)
    {
        // Rejoins the words after the command with single spaces, so an object name like "Theme 0"
        // survives the split.
        string arg = w.Length > 1 ? string.Join(" ", w, 1, w.Length - 1) : "";
        switch (w[0])
        {
            case "quit":
                return false;
            case "key":
                Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                break;
            case "drag":
                Host.Drag(F(w[1]), F(w[2]));
                break;
            case "wait":
                Host.Wait(F(w[1]));
                break;
            case "tap":
            case "click":
            case "hold":
                // For hold, the last word is the time and the words between are the name: "hold
                // Undo 1.5" gives name "Undo" and hold 1.5.
                float hold = w[0] == "hold" ? F(w[w.Length - 1]) : 0f;
                string name = w[0] == "hold" ? string.Join(" ", w, 1, w.Length - 2) : arg;
                GameObject go = Host.Find(name);
                // A bare "tap" taps the screen centre; the Find result for the empty name is not
                // used then.
                if (w[0] == "tap" && w.Length == 1)
                    Host.TapScreen(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
                else if (go == null)
                    throw new ArgumentException("no object named " + name);
                else if (w[0] == "tap")
                    Host.Tap(go);
                else
                    Host.Click(go, hold);
                break;
            case "buttons":
                Console.WriteLine(string.Join(", ", Scene.Clickables.Keys));
                break;
            default:
                throw new ArgumentException("unknown command " + w[0]);
        }
        return true;
    }

    static void Report()
    {
        foreach (string l in Host.ChangedTexts())
            Console.WriteLine(l);
        Console.WriteLine(Host.Board());
    }
}

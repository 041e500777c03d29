// The example host: does Unity's part (see README.md). It builds each scene's root,
// runs frames, presses buttons named on standard input and prints the Texts that changed (the screen).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Keyed by object reference, this holds the text last printed for each Text so that only
    /// changes are printed; entries for destroyed Texts are dropped at the end of PrintScreen.
    /// </summary>
    static readonly Dictionary<Text, string> shown = new Dictionary<Text, string>(ReferenceEqualityComparer.Instance);

    static void Main()
    {
        // Each scene load gets a fresh Canvas: the town (index 1) gets TownScript, and index 2
        // gets PrimaryData.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            var canvas = new GameObject("Canvas");
            if (scene.buildIndex == 1) canvas.AddComponent<TownScript>();
            // The town's building animation carries the skip button's script (the scene is not written; this is its one object).
            if (scene.buildIndex == 1) canvas.transform.Find("BuildingAnimation").gameObject.AddComponent<BuildingSkipScript>();
            if (scene.buildIndex == 2) canvas.AddComponent<PrimaryData>();
        };
        // Startup loads the town and runs one 0.1 s frame; a failure here is reported like a
        // failed command, and the first screen is printed either way.
        Run(() => { SceneManager.LoadScene(1); EngineHost.Frame(0.1f); });
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // A null separator splits on whitespace, and RemoveEmptyEntries drops repeated spaces,
            // so "TownScript.ClickHero 2" gives two words.
            Run(() => Command(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)));
        }
    }

    static void Run(Action action)
    {
        // MethodInfo.Invoke wraps a thrown exception in TargetInvocationException, so its inner
        // message is printed instead; the screen is printed even after a failure.
        try { action(); }
        catch (Exception e) { Console.WriteLine("! " + (e is TargetInvocationException t ? t.InnerException : e).Message); }
        PrintScreen();
    }

    static void Command(string[] words)
    {
        // Invariant culture makes "1.5" read as one and a half seconds in any locale.
        if (words[0] == "wait") { EngineHost.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); return; }
        if (words[0] == "pause") { EngineHost.Pause(true); return; }
        if (words[0] == "resume") { EngineHost.Pause(false); EngineHost.Frame(0.1f); return; }
        // The last dot splits the type from the method: "AdConfirmScript.ClickYes" gives type
        // AdConfirmScript and method ClickYes.
        int dot = words[0].LastIndexOf('.');
        if (dot < 0) throw new Exception("unknown command " + words[0]);
        string typeName = words[0].Substring(0, dot), methodName = words[0].Substring(dot + 1);
        Type type = typeof(TownScript).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName)
            ?? throw new Exception("unknown type " + typeName);
        var found = (Array)typeof(UnityEngine.Object).GetMethod("FindObjectsOfType").MakeGenericMethod(type).Invoke(null, null);
        if (found.Length == 0) throw new Exception("no active " + typeName + " on the screen");
        // The first public method with this name and exactly one parameter per remaining word is
        // chosen.
        MethodInfo method = type.GetMethods().FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == words.Length - 1)
            ?? throw new Exception("unknown method " + words[0] + " with " + (words.Length - 1) + " argument(s)");
        var parameters = method.GetParameters();
        // Each word is parsed by Parse, then converted to the parameter's type: "2" becomes int 2,
        // and "1" for a float parameter becomes 1f.
        object[] args = words.Skip(1).Select((w, i) => Convert.ChangeType(Parse(w), parameters[i].ParameterType, CultureInfo.InvariantCulture)).ToArray();
        // Only the first object found receives the call.
        method.Invoke(found.GetValue(0), args);
        EngineHost.Frame(0.1f);
    }

    static object Parse(string word)
    {
        // Integers are tried first, then booleans; anything else stays a string.
        if (int.TryParse(word, out int i)) return i;
        if (bool.TryParse(word, out bool b)) return b;
        return word;
    }

    // Each active Text whose content changed since it was last printed: "Object/Path: text".
    static void PrintScreen()
    {
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            // A null text counts as empty, and a Text never printed before compares against "", so
            // a new empty Text prints nothing.
            string text = t.text ?? "";
            if ((shown.TryGetValue(t, out string last) ? last : "") == text) continue;
            shown[t] = text;
            // Line breaks are escaped so that each Text stays on one output line.
            Console.WriteLine(EngineHost.Path(t.gameObject) + ": " + text.Replace("\r", "").Replace("\n", "\\n"));
        }
        // Unity's == reports destroyed objects as null; ToList lets their entries be removed while
        // the keys are being walked.
        foreach (var gone in shown.Keys.Where(t => t == null).ToList()) shown.Remove(gone);
    }
}

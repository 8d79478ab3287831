// The console program that plays the Unity player's part: it registers the scenes, loads GameScene,
// runs the frame loop and reads commands from standard input, one a line:
//   frames N | wait SECONDS | click PATH | drag PATH x,y x,y ... | type PATH TEXT | key K | show | quit
// PATH names an active object by its path below a root ("Canvas/HomePanel/btn_start") or by the
// end of that path ("btn_start"). Drag points are screen pixels (1080x1920, origin bottom left);
// each point is held for 0.1 s. Input commands run one frame after them. Frames keep the clock's
// pace (one each 1/60 s), as in the Unity player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main()
    {
        Engine.RealTime = true;
        Scenes.Register();
        SceneManager.LoadScene("GameScene");
        Engine.Step(1);
        string line;
        while ((line = Console.ReadLine()) != null && Run(line.Trim(), Console.Out))
        {
        }
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>Runs one command; false on quit.</summary>
    public static bool Run(string line, System.IO.TextWriter output)
    {
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || line.StartsWith("#"))
        {
            return true;
        }
        GameObject target = words.Length > 1 && words[0] != "frames" && words[0] != "wait" && words[0] != "key" ? Find(words[1]) : null;
        switch (words[0])
        {
            case "frames":
                Engine.Step(int.Parse(words[1]));
                return true;
            case "wait":
                Engine.StepSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
                return true;
            case "quit":
                return false;
            case "show":
                Show(output);
                return true;
            case "key":
                Input.PressKey(words[1]);
                break;
            case "click" when target != null:
                PointerInput.Click(target);
                break;
            case "type" when target != null:
                target.GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                break;
            case "drag" when target != null:
                PointerInput.Press(target);
                foreach (string point in (words.Length > 2 ? words[2] : "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    float[] xy = point.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    PointerInput.Move(new Vector2(xy[0], xy[1]));
                    Engine.StepSeconds(0.1f);
                }
                PointerInput.Release();
                break;
            default:
                output.WriteLine(target == null && words.Length > 1 ? "no active object " + words[1] : "unknown command: " + line);
                return true;
        }
        Engine.Step(1);
        return true;
    }

    /// <summary>The active object at this path below a root, or else the last whose path ends with it.</summary>
    public static GameObject Find(string path)
    {
        GameObject found = GameObject.Find(path);
        if (found != null)
        {
            return found;
        }
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => ("/" + PathOf(t)).EndsWith("/" + path.Trim('/')))
            .Select(t => t.gameObject).LastOrDefault();
    }

    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    /// <summary>Prints the active objects under Canvas with their texts, sprites and slider values.</summary>
    public static void Show(System.IO.TextWriter output)
    {
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            Print(canvas.transform, 0, output);
        }
    }

    static void Print(Transform t, int depth, System.IO.TextWriter output)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        var parts = new List<string> { new string(' ', depth * 2) + t.name };
        Text text = t.GetComponent<Text>();
        InputField input = t.GetComponent<InputField>();
        Image image = t.GetComponent<Image>();
        UGUISlider slider = t.GetComponent<UGUISlider>();
        Button button = t.GetComponent<Button>();
        if (text != null && text.text != "")
        {
            parts.Add("\"" + text.text + "\"");
        }
        if (input != null)
        {
            parts.Add("{" + input.text + "}");
        }
        if (image != null && image.sprite != null)
        {
            parts.Add("[" + image.sprite.name + "]");
        }
        if (slider != null)
        {
            parts.Add("<" + slider.Value.ToString("0.##", CultureInfo.InvariantCulture) + ">");
        }
        if (button != null && !button.interactable)
        {
            parts.Add("(disabled)");
        }
        output.WriteLine(string.Join(" ", parts));
        foreach (Transform child in t)
        {
            Print(child, depth + 1, output);
        }
    }
}

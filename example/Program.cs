// The start: plays the engine's part. Builds the scene, then reads an input script from standard
// input, one line "FRAMES token..." at a time: holds those inputs for that many frames and prints
// a status line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Invariant culture makes float.Parse read "0.5" with a dot and keeps the status line's decimals
// as dots whatever the machine's locale.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
string[] namedKeys = { "space", "return", "backspace", "tab", "escape", "left shift", "right shift", "left ctrl", "right ctrl" };
Scene scene = Scene.Build();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] tokens = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Blank lines and lines starting with # are comments in the script.
    if (tokens.Length == 0 || tokens[0].StartsWith("#")) { continue; }
    HashSet<string> keys = new HashSet<string>();
    Dictionary<string, float> axes = new Dictionary<string, float>();
    // A first token that is not an integer becomes the unknown token, so the whole line is skipped
    // below.
    string typed = "", unknown = int.TryParse(tokens[0], out int frames) ? null : tokens[0];
    GameObject pointer = null;
    bool konami = false;
    foreach (string token in tokens.Skip(1))
    {
        string[] pair = token.Split('=', 2);
        // Underscores stand for spaces, since tokens are split on spaces: "over=Main_Camera" finds
        // "Main Camera" and "left_shift" becomes "left shift".
        string value = pair.Length > 1 ? pair[1].Replace('_', ' ') : null;
        switch (pair[0])
        {
            case "mx": axes["Mouse X"] = float.Parse(value); break;
            case "my": axes["Mouse Y"] = float.Parse(value); break;
            case "scroll": axes["Mouse ScrollWheel"] = float.Parse(value); break;
            case "type": typed = value; break;
            // A name that matches no active object marks this token unknown.
            case "over": pointer = GameObject.Find(value); unknown = pointer == null ? token : unknown; break;
            case "konami": konami = true; break;
            // token[5] is the button digit, so "mouse1" adds "mouse 1".
            case "mouse0": case "mouse1": keys.Add("mouse " + token[5]); break;
            default:
                string key = token.Replace('_', ' ');
                // && binds tighter than ||, so a single letter or digit, or one of the named keys,
                // is accepted.
                if (key.Length == 1 && char.IsLetterOrDigit(key[0]) || namedKeys.Contains(key)) { keys.Add(key); }
                else { unknown = token; }
                break;
        }
    }
    if (unknown != null)
    {
        Console.Error.WriteLine("Unknown token, line skipped: " + unknown);
        continue;
    }

    // Each line replaces the held keys and axes, so anything not listed is released; the Konami
    // flag is only ever set here, never cleared.
    Input.keys = keys;
    Input.axes = axes;
    Engine.pointerOver = pointer;
    scene.character.activateKonamiCode |= konami;
    Input.inputString = typed;
    Engine.Frame(frames);

    TimeController time = scene.time;
    Animator animator = scene.player.GetComponent<Animator>();
    // Chat appears only while its text is enabled, with line breaks shown as " / " to keep one
    // status line per script line.
    string chat = scene.chatText.enabled ? " | chat: " + scene.chatText.text.Replace("\n", " / ") : "";
    Console.WriteLine($"t={time.ticks} {(time.isDay ? "day" : "night")} dn={time.dayNightValue:F3} | sun={scene.sun.intensity:F3} fogEnd={RenderSettings.fogEndDistance:F1}"
        + $" | wind={scene.weather.windDirection:F2} | player={scene.player.transform.position} speed={scene.character.currentSpeed:F2}"
        + $" | cam yaw={scene.cameraScript.cameraRotation:F1} pitch={scene.cameraScript.cameraPitch:F1} dist={scene.cameraScript.cameraDistance:F1}"
        + $" | jump={animator.GetBool("ShouldJump")} grounded={animator.GetBool("IsGrounded")} | music={(scene.audio.isPlaying ? scene.audio.clip.name : "-")}"
        + $" | crate={scene.crate.transform.parent?.gameObject.name ?? "-"} | outline={(scene.compound.GetComponent<Outline>().enabled ? "on" : "off")}{chat}");
}

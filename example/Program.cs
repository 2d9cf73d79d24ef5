/*
 * Drives the game from typed commands. Main loads the first built scene, prints the full state,
 * then passes each input line to run until the engine quits or input ends. run swaps Console.Out
 * for a capture while a command executes, so whatever the game prints becomes part of the answer.
 * It then diffs the short state from before and after, listing lines that appeared (+) and
 * vanished (-). find resolves object names for both click targets and object-typed arguments,
 * preferring active objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads the build's scenes, runs the frames and turns typed commands into the
/// player's input.
/// </summary>
public static class Host
{
    /// <summary>
    /// Seconds per simulated frame; wait divides by it, so "wait 1" runs 50 frames.
    /// </summary>
    public const float frame = 0.02f;

    public static void Main()
    {
        start(0);
        Console.Write(run("show"));
        string _line;
        while (!Engine.quit && (_line = Console.ReadLine()) != null) {
            // Echoes piped commands so a transcript shows each command above its answer.
            if (Console.IsInputRedirected) Console.WriteLine("> " + _line);
            Console.Write(run(_line));
        }
    }

    /// <summary>
    /// Loads scene <paramref name="index"/> with no key, button or axis held, and runs its first
    /// frame.
    /// </summary>
    public static void start(int index)
    {
        // Fills the scene list only while it is empty, so a second start does not add the scenes
        // twice.
        if (Engine.scenes.Count == 0) Engine.scenes.AddRange(Scenes.build);
        // Clears inputs so a restart doesn't inherit keys or axes left set by an earlier hold or
        // axis command.
        Input.held.Clear();
        Input.axes.Clear();
        Engine.quit = false;
        Engine.Load(index);
        Engine.Frame(frame);
    }

    /// <summary>
    /// Runs one typed command; answers with what was printed meanwhile and what it changed.
    /// </summary>
    public static string run(string line)
    {
        // At most four pieces: the fourth keeps the rest of the line, spaces included, so a click
        // argument may contain spaces; runs of spaces give no empty pieces.
        string[] _words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (_words.Length == 0) return "";
        // show answers with the full state, positions included, and runs no frame.
        if (_words[0] == "show") return string.Join("\n", state(true)) + "\n";
        TextWriter _console = Console.Out;
        StringWriter _printed = new StringWriter();
        Console.SetOut(_printed);
        // The diff uses the short state without positions, so objects that merely move don't show
        // up as changes.
        List<string> _before = state(false);
        try {
            switch (_words[0]) {
                // Seconds become whole frames: 0.5 / 0.02 gives 25 frames; MathF.Round sends exact
                // halves to the even neighbour.
                case "wait": frames((int)MathF.Round(float.Parse(_words[1], CultureInfo.InvariantCulture) / frame)); break;
                case "click": click(_words[1], _words[2], _words.Length > 3 ? _words[3] : null); break;
                // key holds for exactly one frame, then releases.
                case "key":
                    Input.held.Add(_words[1]);
                    frames(1);
                    Input.held.Remove(_words[1]);
                    break;
                case "hold": Input.held.Add(_words[1]); break;
                case "release": Input.held.Remove(_words[1]); break;
                // The words between the command and the value form the name: "axis Mouse X 3" sets
                // "Mouse X" to 3. Because the line is split into at most four pieces, a three-word
                // name leaves its last word inside the value, which then fails to parse.
                case "axis": Input.axes[string.Join(" ", _words[1..^1])] = float.Parse(_words[^1], CultureInfo.InvariantCulture); break;
                default: Console.WriteLine("Commands: wait SECONDS, click OBJECT METHOD [ARG], key NAME, hold NAME, release NAME, axis NAME VALUE, show"); break;
            }
        } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
            Console.WriteLine("Not understood: " + line + " (" + e.Message + ")");
        } finally {
            // Restored in finally so a failing command doesn't leave the host writing into the
            // capture.
            Console.SetOut(_console);
        }
        List<string> _after = state(false);
        // Except compares distinct lines, so a repeated line counts once. For example, with two
        // active objects of the same name and text, one of them disappearing is not reported.
        IEnumerable<string> _changes = _after.Except(_before).Select(l => "+ " + l).Concat(_before.Except(_after).Select(l => "- " + l));
        return _printed + string.Concat(_changes.Select(l => l + "\n"));
    }

    /// <summary>
    /// The active object of that name, or else any object of that name.
    /// </summary>
    public static GameObject find(string name)
    {
        // false sorts before true, so active objects come first; OrderBy is stable, so ties keep
        // Engine.objects order. Returns null when no object has the name.
        return Engine.objects.Where(o => o.name == name).OrderBy(o => !o.activeInHierarchy).FirstOrDefault();
    }

    /// <summary>
    /// Stops early on quit and reports each frame in which Engine.loads changed as a scene load.
    /// </summary>
    static void frames(int count)
    {
        for (int i = 0; i < count && !Engine.quit; i++) {
            int _loads = Engine.loads;
            Engine.Frame(frame);
            if (Engine.loads != _loads) Console.WriteLine("Loaded scene " + Engine.loadedScene);
        }
    }

    /// <summary>
    /// What a UI button's click does: a public method of one of the object's scripts, or SetActive.
    /// </summary>
    static void click(string objectName, string method, string argument)
    {
        GameObject _target = find(objectName);
        // find prefers active objects, so an inactive result means none of that name is active.
        if (_target == null || !_target.activeInHierarchy) {
            Console.WriteLine("No active object named " + objectName);
            return;
        }
        int _count = argument == null ? 0 : 1;
        // SetActive with an argument is handled directly through bool.Parse; without one it falls
        // through to the script search below.
        if (method == "SetActive" && _count == 1) {
            _target.SetActive(bool.Parse(argument));
            return;
        }
        // Scripts are tried in component order. Within a script, the first public method with this
        // name and parameter count wins, so overloads with the same count are not told apart.
        foreach (MonoBehaviour _script in _target.GetComponents<MonoBehaviour>()) {
            MethodInfo _method = _script.GetType().GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length == _count);
            if (_method == null) continue;
            // The single argument is converted to the found method's first parameter type.
            object[] _arguments = _count == 0 ? new object[0] : new[] { convert(argument, _method.GetParameters()[0].ParameterType) };
            Engine.call(() => _method.Invoke(_script, _arguments));
            return;
        }
        Console.WriteLine(objectName + " has no public method " + method + " taking " + _count + " argument(s)");
    }

    static object convert(string argument, Type type)
    {
        // An object argument names a scene object, resolved like a click target; a Transform
        // parameter gets that object's transform.
        if (type == typeof(GameObject) || type == typeof(Transform)) {
            GameObject _object = find(argument) ?? throw new ArgumentException("no object named " + argument);
            return type == typeof(Transform) ? _object.transform : _object;
        }
        // Enum.Parse matches member names, case sensitive.
        if (type.IsEnum) return Enum.Parse(type, argument);
        // Other types go through Convert.ChangeType with invariant culture, so decimals use a
        // point: "0.5" for a float.
        return Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The loaded scene, the time scale and sound, each active object (with its position when
    /// <paramref name="full"/>), its text and button, and the saved PlayerPrefs.
    /// </summary>
    static List<string> state(bool full)
    {
        List<string> _lines = new List<string>();
        if (full) _lines.Add("scene " + Engine.loadedScene);
        _lines.Add("time scale " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
        _lines.Add("sound volume " + AudioListener.volume.ToString(CultureInfo.InvariantCulture) + ", snapshot " + AudioMixerSnapshot.current);
        // Only active objects are listed, so activating or deactivating one shows as + or - in a
        // command's answer.
        foreach (GameObject _object in Engine.objects.Where(o => o.activeInHierarchy)) {
            string _line = _object.name + (full ? " at " + _object.transform.position : "");
            if (_object.GetComponent<Text>() != null) _line += " \"" + _object.GetComponent<Text>().text + "\"";
            if (_object.GetComponent<Image>() != null) _line += " showing " + _object.GetComponent<Image>().sprite;
            if (_object.GetComponent<Button>() != null) _line += _object.GetComponent<Button>().interactable ? " [unlocked]" : " [locked]";
            _lines.Add(_line);
        }
        // Saved preferences come last, one line each, formatted with invariant culture.
        _lines.AddRange(PlayerPrefs.saved.Select(p => "saved " + p.Key + " = " + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
        return _lines;
    }
}

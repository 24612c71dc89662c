// The typed commands of the start, doing what a player's finger, the editor's button wiring and
// the passing of time would do. The tests drive the game through the same commands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Commands
{
    public const string Help = "commands: press <Component>.<Method> [argument], click <Button or Toggle>, slide <Slider> <value>, touch <x> <y>, " +
        "drag <x1> <y1> <x2> <y2> [seconds], wait <seconds>, show, quit";

    /// <summary>
    /// Builds the main scene and runs its first frame; the setting RANDOM_SEED makes a run repeatable.
    /// </summary>
    public static Commands Start()
    {
        string seed = Environment.GetEnvironmentVariable("RANDOM_SEED");
        if (seed != null)
            UnityEngine.Random.InitState(int.Parse(seed));
        UnityEngine.SceneManagement.SceneManager.Builder = Scene.Build;
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scene.Main);
        PlayerLoop.Frame();
        return new Commands();
    }

    /// <summary>
    /// Runs one command line; false once the program should stop.
    /// </summary>
    public bool Run(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return true;
        try
        {
            switch (words[0])
            {
                case "press": Press(words[1], words.Length > 2 ? words[2] : null); break;
                case "click": Click(words[1]); break;
                case "slide": Slide(words[1], Number(words[2])); break;
                case "touch": Touch(Number(words[1]), Number(words[2])); break;
                case "drag": Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]), words.Length > 5 ? Number(words[5]) : 0.5f); break;
                case "wait": Wait(Number(words[1])); break;
                case "show": Console.WriteLine(Show()); break;
                case "quit": Application.Quit(); return false;
                default: Console.WriteLine(Help); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
        }
        catch (Exception e)
        {
            PlayerLoop.Report(e is TargetInvocationException ? e.InnerException : e);
        }
        return true;
    }

    /// <summary>
    /// Game time passes as fast as it can be computed, or, with the setting EXAMPLE_REALTIME (for
    /// two networked runs), as fast as a clock.
    /// </summary>
    static void Wait(float seconds)
    {
        if (Environment.GetEnvironmentVariable("EXAMPLE_REALTIME") == null)
        {
            PlayerLoop.Run(seconds);
            return;
        }
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        for (float done = 0f; done < seconds && !Application.isQuitting; done += Time.fixedDeltaTime)
        {
            PlayerLoop.Frame();
            int ahead = (int)((done + Time.fixedDeltaTime) * 1000f - clock.ElapsedMilliseconds);
            if (ahead > 0)
                System.Threading.Thread.Sleep(ahead);
        }
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Calls a public method on the active scene object that has the component, as a button wired
    /// in the editor does.
    /// </summary>
    public static void Press(string target, string argument)
    {
        string[] parts = target.Split('.');
        Component component = Object.FindObjectsOfType<Component>().FirstOrDefault(c => c.GetType().Name == parts[0]);
        if (component == null)
            throw new ArgumentException("no active " + parts[0]);
        MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == parts[1] && m.GetParameters().Length >= (argument == null ? 0 : 1))
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
        if (method == null)
            throw new ArgumentException("no method " + target);
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = parameters.Select(p => p.HasDefaultValue ? p.DefaultValue : null).ToArray();
        if (parameters.Length > 0 && argument != null)
            values[0] = Argument(parameters[0].ParameterType, argument);
        method.Invoke(method.IsStatic ? null : component, values);
    }

    static object Argument(Type type, string word)
    {
        if (type == typeof(string)) return word;
        if (type == typeof(bool)) return word == "true" || word == "1";
        if (type.IsEnum) return Enum.Parse(type, word);
        if (type.IsPrimitive) return Convert.ChangeType(Number(word), type, CultureInfo.InvariantCulture);
        GameObject named = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == word);
        if (named == null)
            throw new ArgumentException("no object " + word);
        return named.GetComponent(type);
    }

    /// <summary>
    /// A tap on the active button of that name, or on a toggle, which flips it.
    /// </summary>
    public static void Click(string name)
    {
        Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
        Toggle toggle = Object.FindObjectsOfType<Toggle>().FirstOrDefault(t => t.name == name);
        if (button != null)
            button.Click();
        else if (toggle != null && toggle.interactable)
            toggle.isOn = !toggle.isOn;
        else
            throw new ArgumentException("no active button or toggle " + name);
    }

    /// <summary>
    /// Moves the active slider of that name to the value.
    /// </summary>
    public static void Slide(string name, float value)
    {
        Slider slider = Object.FindObjectsOfType<Slider>().FirstOrDefault(s => s.name == name);
        if (slider == null)
            throw new ArgumentException("no active slider " + name);
        slider.value = value;
    }

    public static void Touch(float x, float y)
    {
        Vector2 at = new Vector2(x, y);
        Finger(at, Vector2.zero, TouchPhase.Began);
        Finger(at, Vector2.zero, TouchPhase.Ended);
        Input.SetTouches();
    }

    public static void Drag(float x1, float y1, float x2, float y2, float seconds)
    {
        int frames = Math.Max(2, (int)(seconds / Time.fixedDeltaTime));
        Vector2 from = new Vector2(x1, y1);
        Vector2 step = (new Vector2(x2, y2) - from) / frames;
        Finger(from, Vector2.zero, TouchPhase.Began);
        for (int i = 1; i <= frames; i++)
            Finger(from + step * i, step, TouchPhase.Moved);
        Finger(from + step * frames, Vector2.zero, TouchPhase.Ended);
        Input.SetTouches();
    }

    /// <summary>
    /// One frame of a finger on the screen; the mouse follows it, as Unity simulates it.
    /// </summary>
    public static void Finger(Vector2 position, Vector2 delta, TouchPhase phase)
    {
        Input.SetTouches(new Touch { position = position, deltaPosition = delta, phase = phase });
        Input.mousePosition = position;
        Input.SetMouseButton(0, phase != TouchPhase.Ended);
        PlayerLoop.Frame();
    }

    /// <summary>
    /// What the screen would show: the active texts, then each active object that is drawn.
    /// </summary>
    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (Text text in Object.FindObjectsOfType<Text>().Where(t => t.text.Length > 0))
            screen.AppendLine("[" + text.name + "] " + text.text);
        foreach (Renderer renderer in Object.FindObjectsOfType<Renderer>().Where(r => r.enabled))
            screen.AppendLine(renderer.name + " at " + renderer.transform.position);
        return screen.ToString().TrimEnd();
    }
}

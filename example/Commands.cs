/*
 * Runs one text command at a time against the live scene, reaching components and their members by
 * reflection. Run trims and splits the line, then dispatches on the first word to Call, Set, the
 * stick axes, Host.Run or PrintScreen. Any exception the command throws is passed to
 * Debug.LogException, and every Host.Errors entry added since the previous Run is then printed.
 * Call and Set both resolve a "Type#n" target through Target and turn text into typed values
 * through Convert. PrintScreen walks each scene root and writes one line per visible text, field,
 * bar, icon, picture, skin slot or turning model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CnControls;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The touches and the inspector: runs one command against the live scene (call, set, stick, wait,
/// screen) and prints any error that the run logged.
/// </summary>
public class Commands
{
    /// <summary>
    /// Receives the echoed command, the error lines and the screen dump.
    /// </summary>
    private readonly TextWriter _out;
    /// <summary>
    /// Count of Host.Errors entries already printed; it persists across Run calls, so each error is
    /// printed once.
    /// </summary>
    private int _errorsSeen;

    public Commands(TextWriter output)
    {
        _out = output;
    }

    /// <summary>
    /// Blank lines and lines starting with # are dropped without an echo. For example, "set
    /// Playground.Radius 40" splits into ["set", "Playground.Radius", "40"] and is dispatched to
    /// Set.
    /// </summary>
    public void Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return;
        }

        // The echo comes before the command runs, so everything the command prints appears under
        // it.
        _out.WriteLine("> " + line);
        List<string> words = Split(line);
        try
        {
            // Too few words, for example a bare "set", throw inside this try, so they are logged
            // like any other failure instead of stopping the caller's loop.
            switch (words[0])
            {
                case "call": Call(words[1], words.Skip(2).ToList()); break;
                case "set": Set(words[1], words[2]); break;
                case "stick":
                    // Both axes are always set together, so "stick 1 0" also resets Vertical to 0.
                    // Values are parsed with the invariant culture, so decimals take a point.
                    CnInputManager.SetAxis("Horizontal", (float)Convert(words[1], typeof(float)));
                    CnInputManager.SetAxis("Vertical", (float)Convert(words[2], typeof(float)));
                    break;
                case "wait": Host.Run((float)Convert(words[1], typeof(float))); break;
                case "screen": PrintScreen(); break;
                default: throw new ArgumentException("unknown command " + words[0]);
            }
        }
        catch (Exception e)
        {
            // Reflection wraps an exception thrown inside the invoked method in a
            // TargetInvocationException; unwrapping it logs the game's own exception.
            Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
        }

        // Prints only the entries added since the last Run and leaves _errorsSeen equal to
        // Host.Errors.Count.
        for (; _errorsSeen < Host.Errors.Count; _errorsSeen++)
        {
            _out.WriteLine("error: " + Host.Errors[_errorsSeen]);
        }
    }

    /// <summary>
    /// "Type.Method args": a touch on a button or field of the n-th live Type ("Type#n.Method").
    /// </summary>
    private void Call(string spec, List<string> args)
    {
        // Splitting at the last dot lets the target part carry "#n". For example, "Type#2.Method"
        // gives the target "Type#2" and the method "Method".
        int dot = spec.LastIndexOf('.');
        object target = Target(spec.Substring(0, dot), out Type type);
        // Takes the first public method with that name whose required parameter count is at most
        // the number of arguments and whose total count is at least that number. A method (int a,
        // int b = 0) accepts one or two arguments. If nothing matches, First throws.
        MethodInfo method = type.GetMethods().First(m => m.Name == spec.Substring(dot + 1)
            && m.GetParameters().Count(p => !p.IsOptional) <= args.Count && m.GetParameters().Length >= args.Count);
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            // Trailing parameters that were not given take their declared default values.
            values[i] = i < args.Count ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
        }
        // Static methods are invoked with a null target, so they run even when no instance is
        // live. An instance method with no live target fails here, and Run logs the failure.
        method.Invoke(method.IsStatic ? null : target, values);
    }

    /// <summary>
    /// "Type.Field value": a setting of the scene, as the inspector would set it.
    /// </summary>
    private void Set(string spec, string value)
    {
        // A field is looked up first and a property second. A name that is neither leaves property
        // null, and the resulting exception is logged by Run.
        int dot = spec.LastIndexOf('.');
        object target = Target(spec.Substring(0, dot), out Type type);
        string name = spec.Substring(dot + 1);
        FieldInfo field = type.GetField(name);
        if (field != null)
        {
            field.SetValue(target, Convert(value, field.FieldType));
        }
        else
        {
            PropertyInfo property = type.GetProperty(name);
            property.SetValue(target, Convert(value, property.PropertyType));
        }
    }

    /// <summary>
    /// Resolves "Type" or "Type#n" (n counts from 1) to the n-th live Component of that type, in
    /// Host.All order, or null if fewer exist. The type is found by simple name in the game's
    /// assembly and then the engine's; the first match wins.
    /// </summary>
    private static object Target(string spec, out Type type)
    {
        string[] parts = spec.Split('#');
        string typeName = parts[0];
        type = new[] { typeof(GameManager).Assembly, typeof(GameObject).Assembly }
            .SelectMany(a => a.GetTypes()).First(t => t.Name == typeName);
        // Copied to a local because a lambda cannot capture an out parameter.
        Type wanted = type;
        // "#3" skips two matches; without "#" the first match is taken.
        int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
        return Host.All<Component>().Where(c => wanted.IsInstanceOfType(c)).Skip(n - 1).FirstOrDefault();
    }

    /// <summary>
    /// A skin is looked up by its id through InventoryManager and an enum by its member name.
    /// Anything else goes through ChangeType with the invariant culture, so "0.5" parses the same
    /// on every machine.
    /// </summary>
    private static object Convert(string value, Type type)
    {
        if (type == typeof(SkinParameter.Skin))
        {
            return InventoryManager.instance.GetSkin(value);
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, value);
        }
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Splits on single spaces. A word that starts with a quote runs to the next quote, which keeps
    /// spaces: call Type.Method "two words" 3 gives four words. Quotes are dropped, and tabs are
    /// not separators.
    /// </summary>
    private static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        int i = 0;
        while (i < line.Length)
        {
            if (line[i] == ' ')
            {
                i++;
            }
            else if (line[i] == '"')
            {
                // The search starts after the opening quote, and i moves past the closing one.
                int end = line.IndexOf('"', i + 1);
                words.Add(line.Substring(i + 1, end - i - 1));
                i = end + 1;
            }
            else
            {
                // An unquoted word ends at the next space or at the end of the line.
                int end = line.IndexOf(' ', i);
                if (end < 0)
                {
                    end = line.Length;
                }
                words.Add(line.Substring(i, end - i));
                i = end;
            }
        }
        return words;
    }

    /// <summary>
    /// Prints what the active screens show: each active text with its object's name, the fill of each
    /// active bar, the active icons, the wardrobe's slots and the models turning on display.
    /// </summary>
    private void PrintScreen()
    {
        foreach (GameObject root in Host.Roots())
        {
            // The world (players' names and bars) is seen only through the game camera.
            if (root.GetComponent<Canvas>() || root.GetComponent<Camera>() || Camera.main)
            {
                Print(root.transform);
            }
        }
    }

    /// <summary>
    /// Returns at an inactive object before reaching its children, so a hidden panel hides its
    /// whole subtree.
    /// </summary>
    private void Print(Transform transform)
    {
        GameObject go = transform.gameObject;
        if (!go.activeSelf)
        {
            return;
        }

        Text text = go.GetComponent<Text>();
        InputField field = go.GetComponent<InputField>();
        Image image = go.GetComponent<Image>();
        // Checks are independent, so one object can print several lines, for example a text and
        // then an image.
        if (text)
        {
            _out.WriteLine("  " + go.name + ": " + text.text);
        }
        if (field)
        {
            _out.WriteLine("  " + go.name + ": [" + field.text + "]");
        }
        // The image checks are exclusive. A name containing "Bar" prints the fill with two
        // decimals (0.5 becomes "0.50"), a name containing "Icon" prints the sprite's name, and
        // any other sprite prints its texture size. An image without a sprite and without "Bar" in
        // its name prints nothing.
        if (image && go.name.Contains("Bar"))
        {
            _out.WriteLine("  " + go.name + ": fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        }
        else if (image && image.sprite && go.name.Contains("Icon"))
        {
            _out.WriteLine("  " + go.name + ": " + image.sprite.name);
        }
        else if (image && image.sprite)
        {
            _out.WriteLine("  " + go.name + ": picture " + image.sprite.texture.width + "x" + image.sprite.texture.height);
        }
        SkinSlot slot = go.GetComponent<SkinSlot>();
        if (slot)
        {
            // Shows the slot's skin id, with " (ticked)" while its Tick object is active.
            _out.WriteLine("  " + go.name + ": " + slot.skin.id + (slot.Tick.activeSelf ? " (ticked)" : ""));
        }
        if (go.GetComponent<Rotate>())
        {
            // Yaw rounded to whole degrees, so a model that is turning shows a different number on
            // each call.
            _out.WriteLine("  " + go.name + ": turning, at " + Mathf.RoundToInt(transform.rotation.eulerAngles.y) + " degrees");
        }

        // Children are visited depth first, in hierarchy order.
        foreach (Transform child in transform)
        {
            Print(child);
        }
    }
}

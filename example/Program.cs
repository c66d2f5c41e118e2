/*
 * Runs the game from text commands read line by line from standard input. Main registers and
 * starts the scenes, strips each line's # comment and echoes the line. "wait seconds" runs the
 * engine and "show" prints the screen; any other line runs inside an Engine.Step as Type.Member
 * followed by arguments. Call finds the type by its simple name, then invokes a matching method,
 * prints a member chain or assigns a nested member, all by reflection. Non-static members act on
 * the active object of the type, and errors from these commands are printed instead of ending the
 * loop.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using EVP;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Starts the game and plays the commands read from standard input, one a line (see README.md).
/// </summary>
public static class Program
{
    /// <summary>
    /// Only public members are reachable from commands.
    /// </summary>
    const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

    // Only a paid purchase grants these, and the store answers unpaid.
    static readonly string[] PaidFor =
    {
        "GameManager.PurchaseProductResult", "GameManager.UnlockHints", "GameManager.AddCoins",
        "UserPrefs.isAllHintsUnlocked", "UserPrefs.isCoinsPurchsed", "UserPrefs.isIgnoreAds", "UserPrefs.totalCoins"
    };

    public static void Main()
    {
        GameScenes.Register();
        GameScenes.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Drops everything after the first #, so "wait 2 # pause" becomes "wait 2". Blank and
            // comment-only lines are skipped without an echo.
            line = line.Split('#')[0].Trim();
            if (line.Length == 0)
                continue;
            Console.WriteLine("> " + line);
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Only commands outside wait and show pass through Run's error handling.
            if (words[0] == "wait")
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
            else if (words[0] == "show")
                Show();
            else
                Engine.Step(() => Run(words));
        }
        PlayerPrefs.Save();
    }

    /// <summary>Calls a method, sets a member or prints it, during a frame as a tap would.</summary>
    static void Run(string[] words)
    {
        try
        {
            Call(words);
        }
        catch (Exception e)
        {
            // Reflection wraps exceptions thrown inside the called code, so the inner message is
            // printed when there is one.
            Console.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
    }

    static void Call(string[] words)
    {
        // "UserPrefs.currentLevel 3" gives path [UserPrefs, currentLevel] and args [3].
        string[] path = words[0].Split('.');
        string[] args = words.Skip(1).ToArray();
        // Takes the first type with a matching simple name, searching the game's assembly before
        // the engine's and ignoring namespaces.
        Type type = typeof(GameManager).Assembly.GetTypes().Concat(typeof(Engine).Assembly.GetTypes()).FirstOrDefault(t => t.Name == path[0])
            ?? throw new Exception("no type " + path[0]);
        // Methods are considered only for a two-part path; longer paths are always member chains.
        MethodInfo[] methods = type.GetMethods(Members).Where(m => path.Length == 2 && m.Name == path[1]).ToArray();
        // A listed member may be read, but calling it or assigning it is refused.
        if (PaidFor.Contains(words[0]) && (methods.Length > 0 || args.Length > 0))
            throw new Exception(words[0] + " is granted by a paid purchase only");
        if (methods.Length > 0)
            Call(type, methods.Where(m => m.GetParameters().Length == args.Length).ToArray(), args);
        else if (args.Length == 0)
            Console.WriteLine(words[0] + " = " + Format(path.Skip(1).Aggregate(Owner(type, path[1]), (o, name) => Get(Member(o?.GetType() ?? type, name), o))));
        else
            Assign(Owner(type, path[1]), type, path, 1, args[0]);
    }

    /// <summary>Calls the first overload whose parameters the words fit, on the active object of the type unless it is static.</summary>
    static void Call(Type type, MethodInfo[] methods, string[] args)
    {
        foreach (MethodInfo method in methods)
        {
            object[] values;
            try
            {
                // A word that fails to parse for its parameter skips to the next overload.
                values = method.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
            }
            catch (Exception)
            {
                continue;
            }
            object target = method.IsStatic ? null : Active(type);
            object result = method.Invoke(target, values);
            // A returned IEnumerator is started as a coroutine on the target instead of being
            // printed.
            if (result is IEnumerator routine)
                ((MonoBehaviour)target).StartCoroutine(routine);
            else if (method.ReturnType != typeof(void))
                Console.WriteLine(method.Name + " = " + Format(result));
            return;
        }
        throw new Exception("no " + type.Name + " method takes those arguments");
    }

    static object Assign(object owner, Type type, string[] path, int i, string text)
    {
        MemberInfo member = Member(type, path[i]);
        Type memberType = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
        // The innermost member is set first and each owner is written back up the chain. This is
        // what makes struct members work: "T.pos.y 2" changes a copy of pos, and that copy is then
        // stored into pos.
        object value = i == path.Length - 1 ? Parse(text, memberType) : Assign(Get(member, owner), memberType, path, i + 1, text);
        if (member is FieldInfo field)
            field.SetValue(owner, value);
        else
            ((PropertyInfo)member).SetValue(owner, value);
        return owner;
    }

    static object Owner(Type type, string name)
    {
        MemberInfo member = Member(type, name);
        // A property counts as static when its getter is static.
        bool isStatic = member is FieldInfo f ? f.IsStatic : ((PropertyInfo)member).GetMethod.IsStatic;
        return isStatic ? null : Active(type);
    }

    static object Active(Type type)
    {
        // Inactive objects, such as hidden levels, are not found.
        return Object.FindObjectOfType(type) ?? throw new Exception("no active " + type.Name);
    }

    static MemberInfo Member(Type type, string name)
    {
        // Fields are tried before properties of the same name.
        return (MemberInfo)type.GetField(name, Members) ?? type.GetProperty(name, Members) ?? throw new Exception(type.Name + " has no " + name);
    }

    static object Get(MemberInfo member, object owner)
    {
        return member is FieldInfo field ? field.GetValue(owner) : ((PropertyInfo)member).GetValue(owner);
    }

    static object Parse(string text, Type type)
    {
        if (type.IsEnum)
            return Enum.Parse(type, text);
        if (type == typeof(Vector3))
        {
            // Written with commas and no spaces, such as 0,0,8, because the line was split on
            // spaces.
            float[] xyz = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(xyz[0], xyz[1], xyz[2]);
        }
        // The invariant culture makes "1.5" parse the same in every locale.
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static string Format(object value)
    {
        if (value is GameObject go)
            return go.name + (go.activeInHierarchy ? " (shown)" : " (hidden)");
        // Collections other than strings print their items joined, as "1, 0, 0".
        return value is IEnumerable list && !(value is string) ? string.Join(", ", list.Cast<object>()) : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>The screen: the game state, each visible label, and the player's car.</summary>
    static void Show()
    {
        Console.WriteLine("state: " + GameManager.Instance.GetCurrentGameState() + (Time.timeScale == 0 ? " (paused)" : ""));
        UILabel[] labels = Object.FindObjectsOfType<UILabel>().Where(Visible).ToArray();
        // Labels whose text still equals their name, as Wire leaves them, are grouped on the
        // "shown" line; the rest print their name and text.
        foreach (UILabel label in labels.Where(l => l.text != l.name))
            Console.WriteLine("  " + label.name + ": " + label.text);
        Console.WriteLine("  shown: " + string.Join(" ", labels.Where(l => l.text == l.name).Select(l => l.name)));
        HUDMenuEventListner hud = Object.FindObjectOfType<HUDMenuEventListner>();
        // Unity's bool test treats destroyed objects as false, so a destroyed HUD or car prints
        // nothing.
        VehicleController car = hud ? hud.target : null;
        if (car)
            Console.WriteLine(FormattableString.Invariant($"car: {car.transform.position} speed {car.speed:0.00}"));
    }

    static bool Visible(UILabel label)
    {
        if (!label.enabled)
            return false;
        // A label counts as hidden when it is disabled, or when it or any ancestor has a widget
        // with alpha at or below zero.
        for (Transform t = label.transform; t != null; t = t.parent)
            if (t.GetComponent<UIWidget>() is UIWidget widget && widget.alpha <= 0)
                return false;
        return true;
    }
}

// The host (the start): loads the game's Menu scene, then reads commands from standard input, one a line, and
// prints the state after each: tap | send <object> <method> [args], key escape, wait <seconds>, show <object>.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Runs the game from text commands. Main takes an optional device from the DEVICE variable, starts
/// the scenes through Scenes.Start and prints the session's collection totals. It then reads one
/// command per line, echoing it, passing it to Run and printing State after it. tap and send both
/// end in Send, which uses Find to get the object and reflection to call a method or set a field,
/// with the words turned into values by Convert; tap is refused while InputBlocked holds. wait runs
/// whole frames of Scenes.FrameTime, and show prints the object's tree through the recursive Show.
/// </summary>
public static class Program {
    /// <summary>
    /// Set by the Application.quitting handler and checked before each read, so a command that
    /// makes the game quit ends the loop without reading another line.
    /// </summary>
    static bool quit;

    public static void Main() {
        // Subscribed before Scenes.Start, so a quit raised while the first scene loads is also
        // seen.
        Application.quitting += () => quit = true;
        // The device, when given: DEVICE="<screen width>x<height> <max texture size> <stencil bits>", e.g. "720x1280 2048 0".
        string[] device = (Environment.GetEnvironmentVariable("DEVICE") ?? "").Split(new[] { ' ', 'x' }, StringSplitOptions.RemoveEmptyEntries);
        // Splitting on both spaces and 'x' turns "720x1280 2048 0" into 720, 1280, 2048 and 0; any
        // other number of parts leaves the engine's defaults untouched.
        if (device.Length == 4) {
            NGUITools.screenSize = new Vector2(float.Parse(device[0]), float.Parse(device[1]));
            SystemInfo.maxTextureSize = int.Parse(device[2]);
            SystemInfo.supportsStencil = int.Parse(device[3]);
        }
        // The Saves folder under the working directory becomes Application.persistentDataPath
        // inside Scenes.Start.
        Scenes.Start(Path.Combine(Environment.CurrentDirectory, "Saves"));
        GameManager game = GameManager.Instance;
        Console.WriteLine("Session " + game.sessionCount + ", stars " + game.GetStarsCollected() + "/" + game.GetTotalStars()
            + ", medals " + game.GetMedalsCollected() + "/" + game.GetTotalMedals());
        Console.WriteLine(State());
        string line;
        // Stops at end of input or once quit is set.
        while (!quit && (line = Console.ReadLine()) != null) {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without an echo or a state line,
            // so scripts can carry notes.
            if (line.Length == 0 || line.StartsWith("#")) {
                continue;
            }
            Console.WriteLine("> " + line);
            // The trimmed line is not empty here, so words[0] always exists; RemoveEmptyEntries
            // lets words be separated by several spaces.
            Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            Console.WriteLine(State());
        }
    }

    static void Run(string[] words) {
        if (words[0] == "tap" && words.Length >= 3) {
            if (InputBlocked()) {
                Console.WriteLine("input blocked: tap ignored");
            } else {
                Send(words[1], words[2], words.Skip(3).ToArray());
            }
        } else if (words[0] == "send" && words.Length >= 3) {
            Send(words[1], words[2], words.Skip(3).ToArray());
        } else if (words[0] == "key" && words.Length == 2 && words[1] == "escape") {
            // One frame follows the key so that its effect is already in the state printed next.
            Engine.PressEscape();
            Engine.RunFrame(Scenes.FrameTime);
        } else if (words[0] == "wait" && words.Length == 2) {
            // The seconds become a frame count: wait 1.5 gives 1.5 / 0.1 = 15 frames, while wait
            // 0.04 gives 0.4, which rounds to 0 frames.
            int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Scenes.FrameTime);
            for (int i = 0; i < frames; i++) {
                Engine.RunFrame(Scenes.FrameTime);
            }
        } else if (words[0] == "show" && words.Length == 2 && Find(words[1]) != null) {
            Show(Find(words[1]).transform, words[1]);
        } else {
            // Also reached by show for a name that Find cannot resolve and by any command with the
            // wrong number of words.
            Console.WriteLine("unknown command or object: " + string.Join(" ", words));
        }
    }

    static bool InputBlocked() {
        // All is true for an empty sequence, so when no UICamera exists at all, input also counts
        // as blocked.
        return Object.FindObjectsOfType<UICamera>().All(camera => !camera.enabled);
    }

    /// <summary>An active object by name; "name#2" is the second active object of that name.</summary>
    static GameObject Find(string name) {
        // "Button#2" splits into "Button" and "2", giving index 1; a name without '#' gives index
        // 0, the first match.
        string[] parts = name.Split('#');
        int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
        GameObject[] found = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(go => go.name == parts[0]).ToArray();
        // An index past the matches gives null, which Send and Run report as nothing answering.
        return index < found.Length ? found[index] : null;
    }

    /// <summary>
    /// Calls the method on each of the object's components that has it, the words converted to its parameters
    /// (missing ones take their default, a Vector3 is written "x,y,z") and what it returns printed; where no method
    /// has that name, a field of that name is set.
    /// </summary>
    static void Send(string objectName, string member, string[] args) {
        GameObject go = Find(objectName);
        bool answered = false;
        // GetComponentsInChildren also returns components of descendants, and these are skipped,
        // so only the object's own components are asked. A missing object gives an empty array.
        foreach (Component component in go != null ? go.transform.GetComponentsInChildren<Component>() : new Component[0]) {
            if (component.gameObject != go) {
                continue;
            }
            // Of the public methods with that name, the one with the fewest parameters that can
            // still take every word wins: with one word, Foo() is excluded and Foo(int) beats
            // Foo(int, int).
            MethodInfo method = component.GetType().GetMethods()
                .Where(m => m.Name == member && m.GetParameters().Length >= args.Length)
                .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            FieldInfo field = component.GetType().GetField(member);
            if (method != null) {
                ParameterInfo[] parameters = method.GetParameters();
                // Parameters beyond the given words take their declared default, else the zero
                // value of a value type, else null.
                object[] values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType)
                    : p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
                object result = Engine.Invoke(component, method, values);
                if (method.ReturnType != typeof(void)) {
                    Console.WriteLine("  " + member + ": " + result);
                }
                answered = true;
            } else if (field != null && args.Length == 1) {
                field.SetValue(component, Convert(args[0], field.FieldType));
                answered = true;
            }
        }
        // Printed once per command, only if no component on the object had the method or the
        // field.
        if (!answered) {
            Console.WriteLine("nothing answers " + member + " on " + objectName);
        }
    }

    static object Convert(string value, Type type) {
        if (type == typeof(Vector3)) {
            // "1,2.5,0" becomes (1, 2.5, 0); the invariant culture makes '.' the decimal
            // separator.
            float[] xyz = value.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(xyz[0], xyz[1], xyz[2]);
        }
        // Enum names match without regard to case; other types go through ChangeType, so "3"
        // becomes an int and "true" a bool.
        return type.IsEnum ? Enum.Parse(type, value, true) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>Prints the active labels, sprites and textures under the object, and the animators set active.</summary>
    static void Show(Transform transform, string path) {
        Animator animator = transform.gameObject.GetComponent<Animator>();
        // Reported only when the object has an Animator whose "active" parameter is true.
        if (animator != null && animator.GetBool("active")) {
            Console.WriteLine("  " + path + ": animator active");
        }
        foreach (UIWidget widget in transform.GetComponentsInChildren<UIWidget>()) {
            // Widgets of descendants are skipped here and printed by the recursive call below
            // under their own path.
            if (widget.gameObject != transform.gameObject) {
                continue;
            }
            if (widget is UILabel label) {
                Console.WriteLine("  " + path + ": \"" + label.text + "\"" + (label.enabled ? "" : " (hidden)"));
            } else if (widget is UISprite sprite) {
                // The fill is shown only below 1, with two decimals, so a full sprite prints its
                // name alone.
                Console.WriteLine("  " + path + ": sprite " + sprite.spriteName + (sprite.fillAmount < 1f ? " fill " + sprite.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : ""));
            } else if (widget is UITexture texture) {
                Console.WriteLine("  " + path + ": texture " + (texture.mainTexture != null ? texture.mainTexture.name : "none"));
            }
        }
        for (int i = 0; i < transform.childCount; i++) {
            // A child that is itself inactive is skipped along with its whole subtree; paths grow
            // one name at a time, such as "MedalGoal/TimeGoal/Label".
            if (transform.GetChild(i).gameObject.activeSelf) {
                Show(transform.GetChild(i), path + "/" + transform.GetChild(i).gameObject.name);
            }
        }
    }

    static string State() {
        BackgroundManager background = GameManager.Instance.backgroundManager;
        // Prints "-" when the game has no background manager; a background that is still moving is
        // marked "(moving)".
        string position = background != null ? background.activePositionName + (background.movingToTarget ? " (moving)" : "") : "-";
        List<string> popups = Object.FindObjectsOfType<Popup>().Select(p => p.popupID).ToList();
        // Purchase popups are shown while their root object is active.
        popups.AddRange(TransactionManager.Instance.purchasePopups.Where(p => p.root.activeSelf).Select(p => "Purchase " + p.type));
        string menus = string.Join(", ", Object.FindObjectsOfType<Menu>().Select(m => m.menuID));
        // A state line looks like "[scene Menu | background MainMenu | popup - | menu Ingame]",
        // with "| input blocked" added while InputBlocked holds.
        return "[scene " + Application.loadedLevelName + " | background " + position + " | popup " + (popups.Count > 0 ? string.Join(", ", popups) : "-")
            + " | menu " + (menus.Length > 0 ? menus : "-") + (InputBlocked() ? " | input blocked" : "") + "]";
    }
}

// The user's side of the Player: typed commands that stand for taps, and a print of the screen.
//   call TARGET METHOD [ARG ...]  calls a public method of a live component, as a button's listener does.
//                                 TARGET is a component type, or Type:ObjectName, or Type:Label (the one
//                                 whose object or children show that text, else the one on a card
//                                 showing it). An ARG that names a field of that component passes the
//                                 field's value (a prefab, say); an ARG naming a prefab of Placeholders
//                                 passes that prefab, as a button wired to it in the inspector does.
//   pause / resume                the user leaves the app / comes back to it.
//   screen                        prints the live hierarchy of active objects with their texts.
//   frames [N]                    runs N frames (1 by default).
//   acceleration X,Y,Z            the phone's accelerometer reads X,Y,Z (in g) from now on.
//   drag TARGET X,Y X,Y ...       one finger goes down at the first screen point on TARGET's transform
//                                 gesture, moves through the others (a frame each) and is lifted.
//   tap TARGET X,Y                a finger taps TARGET's tap gesture at the screen point.
//   pinch TARGET X,Y SCALE        two fingers go down at X,Y on TARGET's transform gesture, spread
//                                 by SCALE and are lifted.
//   quit                          leaves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Commands
    {
        /// <summary>
        /// Runs one command line and returns what it prints.
        /// </summary>
        public static string Run(string line)
        {
            List<string> words = Split(line);
            if (words.Count == 0)
            {
                return string.Empty;
            }
            switch (words[0])
            {
                case "call":
                    if (words.Count < 3)
                    {
                        return "usage: call TARGET METHOD [ARG ...]";
                    }
                    return Call(words[1], words[2], words.Skip(3).ToList());
                case "screen":
                    return Screen();
                case "frames":
                    int count = words.Count > 1 ? int.Parse(words[1], CultureInfo.InvariantCulture) : 1;
                    Frames(count);
                    return string.Empty;
                case "acceleration":
                    if (words.Count < 2)
                    {
                        return "usage: acceleration X,Y,Z";
                    }
                    float[] xyz = words[1].Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    Input.SetAcceleration(new Vector3(xyz[0], xyz[1], xyz[2]));
                    return string.Empty;
                case "drag":
                case "tap":
                case "pinch":
                    return Touch(words[0], words.Skip(1).ToList());
                case "pause":
                    PlayerLoop.SendApplicationFocus(false);
                    PlayerLoop.SendApplicationPause(true);
                    return string.Empty;
                case "resume":
                    PlayerLoop.SendApplicationPause(false);
                    PlayerLoop.SendApplicationFocus(true);
                    return string.Empty;
                case "quit":
                    PlayerLoop.QuitRequested = true;
                    return string.Empty;
            }
            return "unknown command: " + words[0];
        }

        // A gesture on the component that TARGET names: a drag or pinch on its ScreenTransformGesture,
        // a tap on its TapGesture.
        private static string Touch(string kind, List<string> args)
        {
            int needed = kind == "drag" ? 3 : kind == "tap" ? 2 : 3;
            if (args.Count < needed)
            {
                return kind == "drag" ? "usage: drag TARGET X,Y X,Y ..." : kind == "tap" ? "usage: tap TARGET X,Y" : "usage: pinch TARGET X,Y SCALE";
            }
            Component component = Find(args[0]);
            if (component == null)
            {
                return "no active " + args[0];
            }
            List<Vector2> points = args.Skip(1).Where(a => a.Contains(',')).Select(a => (Vector2)Convert(a, typeof(Vector2), component)).ToList();
            if (kind == "tap")
            {
                TapGesture tap = component.GetComponent<TapGesture>();
                if (tap == null)
                {
                    return args[0] + " has no tap gesture";
                }
                tap.Tap(points[0]);
                return string.Empty;
            }
            ScreenTransformGesture gesture = component.GetComponent<ScreenTransformGesture>();
            if (gesture == null)
            {
                return args[0] + " has no transform gesture";
            }
            if (kind == "drag")
            {
                gesture.BeginTransform(points[0], 1);
                for (int i = 1; i < points.Count; i++)
                {
                    gesture.Transform(points[i] - points[i - 1], 1f);
                    Frames(1);
                }
            }
            else
            {
                gesture.BeginTransform(points[0], 2);
                gesture.Transform(Vector3.zero, float.Parse(args[2], CultureInfo.InvariantCulture));
            }
            gesture.EndTransform();
            return string.Empty;
        }

        /// <summary>
        /// Runs frames, giving the network a moment between them, as real frames take time.
        /// </summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count && !PlayerLoop.QuitRequested; i++)
            {
                PlayerLoop.RunFrame();
                Thread.Sleep(2);
            }
        }

        /// <summary>
        /// The first active component that TARGET names: a type name, or Type:ObjectName, or Type:Label for
        /// the one whose object or children show the text Label (when no object has that name), else the one
        /// on a card that shows it (a tile's favourite button).
        /// </summary>
        public static Component Find(string target)
        {
            string[] parts = target.Split(new[] { ':' }, 2);
            List<Component> candidates = LiveObjects()
                .SelectMany(go => go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go))
                .Where(c => c.GetType().Name == parts[0]).ToList();
            if (parts.Length == 1)
            {
                return candidates.FirstOrDefault();
            }
            return candidates.FirstOrDefault(c => c.gameObject.name == parts[1])
                ?? candidates.FirstOrDefault(c => Shows(c.gameObject, parts[1]))
                ?? candidates.FirstOrDefault(c => c.transform.parent != null && Shows(c.transform.parent.gameObject, parts[1]));
        }

        // Whether a text of the object or of its children reads text: a button known by its label.
        private static bool Shows(GameObject go, string text)
        {
            return go.GetComponentsInChildren<Text>().Any(t => t.text == text);
        }

        private static string Call(string target, string methodName, List<string> args)
        {
            Component component = Find(target);
            if (component == null)
            {
                return "no active " + target;
            }
            MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Count && m.GetParameters().Length >= args.Count);
            if (method == null)
            {
                return target + " has no public " + methodName + " taking " + args.Count + " arguments";
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                values[i] = i < args.Count ? Convert(args[i], parameters[i].ParameterType, component) : parameters[i].DefaultValue;
            }
            object result;
            try
            {
                result = method.Invoke(component, values);
            }
            catch (TargetInvocationException e)
            {
                // As Unity does for a listener that throws: the error is logged and the app goes on.
                Debug.LogException(e.InnerException ?? e);
                return string.Empty;
            }
            return method.ReturnType == typeof(void) ? string.Empty : "= " + result;
        }

        private static object Convert(string text, Type type, Component component)
        {
            FieldInfo field = component.GetType().GetField(text, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null && type.IsAssignableFrom(field.FieldType))
            {
                return field.GetValue(component);
            }
            if (type == typeof(GameObject) && Placeholders.PrefabComponents.ContainsKey(text))
            {
                return Placeholders.Prefab(text);
            }
            if (text == "null")
            {
                return null;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(Vector2))
            {
                string[] xy = text.Split(',');
                return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The live hierarchy of active objects, with what their texts, toggles and images show.
        /// </summary>
        public static string Screen()
        {
            StringBuilder screen = new StringBuilder();
            foreach (GameObject root in PlayerLoop.SceneObjects.Where(go => go.activeInHierarchy && !go.name.StartsWith("~")))
            {
                Print(root.transform, 0, screen);
            }
            return screen.ToString();
        }

        private static void Print(Transform t, int depth, StringBuilder screen)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            screen.Append(new string(' ', depth * 2)).Append(t.name);
            foreach (Component c in t.gameObject.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == t.gameObject))
            {
                Text text = c as Text;
                InputField input = c as InputField;
                Toggle toggle = c as Toggle;
                RawImage image = c as RawImage;
                if (text != null && !string.IsNullOrEmpty(text.text))
                {
                    screen.Append(" \"").Append(text.text).Append('"');
                }
                else if (input != null)
                {
                    screen.Append(" [").Append(input.text).Append(']');
                }
                else if (toggle != null)
                {
                    screen.Append(toggle.isOn ? " (on)" : " (off)");
                }
                else if (image != null && image.texture != null)
                {
                    screen.Append(" <").Append(image.texture.width).Append('x').Append(image.texture.height).Append('>');
                }
            }
            screen.Append('\n');
            foreach (Transform child in t)
            {
                Print(child, depth + 1, screen);
            }
        }

        private static IEnumerable<GameObject> LiveObjects()
        {
            Stack<Transform> pending = new Stack<Transform>(PlayerLoop.SceneObjects.Where(go => go.activeInHierarchy).Select(go => go.transform).Reverse());
            while (pending.Count > 0)
            {
                Transform t = pending.Pop();
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                yield return t.gameObject;
                for (int i = t.childCount - 1; i >= 0; i--)
                {
                    pending.Push(t.GetChild(i));
                }
            }
        }

        // Words separated by spaces; "quoted words" keep their spaces.
        private static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = null;
            bool quoted = false;
            foreach (char ch in line.Trim())
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                    word = word ?? new StringBuilder();
                }
                else if (ch == ' ' && !quoted)
                {
                    if (word != null)
                    {
                        words.Add(word.ToString());
                        word = null;
                    }
                }
                else
                {
                    (word = word ?? new StringBuilder()).Append(ch);
                }
            }
            if (word != null)
            {
                words.Add(word.ToString());
            }
            return words;
        }
    }
}

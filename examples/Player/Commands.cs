// The user's side of the Player: typed commands that stand for taps, and a print of the screen.
//   call TARGET METHOD [ARG ...]  calls a public method of a live component, as a button's listener does.
//                                 TARGET is a component type, or Type:ObjectName, or Type:Label (the one
//                                 whose object or children show that text, else the one on a card
//                                 showing it). An ARG that names a field of that component passes the
//                                 field's value (a prefab, say); an ARG naming a prefab of Placeholders
//                                 passes that prefab, as a button wired to it in the inspector does;
//                                 for a component parameter, an ARG naming an object (or its label)
//                                 passes that object's component.
//   pause / resume                the user leaves the app / comes back to it.
//   drag TARGET X,Y X,Y           one finger drags from one screen point to the other over a few frames: on
//                                 TARGET's ScreenTransformGesture, or pressing TARGET (a control taking
//                                 pointer-down) and moving on the screen.
//   drag SOURCE X,Y X,Y TARGET    a finger drags SOURCE (a tray button) onto TARGET (the room's drop zone).
//   screen                        prints the live hierarchy of active objects with their texts.
//   frames [N]                    runs N frames (1 by default).
//   acceleration X,Y,Z            the phone's accelerometer reads X,Y,Z (in g) from now on.
//   drag TARGET X,Y X,Y ...       one finger goes down at the first screen point on TARGET's transform
//                                 gesture, moves through the others (a frame each) and is lifted.
//   tap TARGET X,Y                a finger taps TARGET's tap gesture at the screen point.
//   pinch TARGET X,Y SCALE [DX,DY]  two fingers go down at X,Y on TARGET's transform gesture, spread
//                                 by SCALE, move together by DX,DY if given, and are lifted.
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
using UnityEngine.EventSystems;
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
                case "drag":
                    if (words.Count < 4)
                    {
                        return "usage: drag TARGET X,Y X,Y [X,Y ...] [DROP-TARGET]";
                    }
                    if (words.Count > 4 && words[4].Contains(','))
                    {
                        return Touch(words[0], words.Skip(1).ToList());
                    }
                    try
                    {
                        Vector2 from = (Vector2)Convert(words[2], typeof(Vector2), null);
                        Vector2 to = (Vector2)Convert(words[3], typeof(Vector2), null);
                        return words.Count > 4 ? DragAndDrop(words[1], from, to, words[4]) : Drag(words[1], from, to);
                    }
                    catch (Exception e)
                    {
                        // As Unity does for a touch handler that throws: the error is logged and the app goes on.
                        Debug.LogException(e);
                        return string.Empty;
                    }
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
                return kind == "tap" ? "usage: tap TARGET X,Y" : "usage: pinch TARGET X,Y SCALE [DX,DY]";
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
                if (points.Count > 1)
                {
                    gesture.Transform(points[1], 1f);
                }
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

        // A hidden component that TARGET names by type or Type:ObjectName: a listener may call a panel that
        // is not showing yet (a help panel's DisplayHelp).
        private static Component FindHidden(string target)
        {
            string[] parts = target.Split(new[] { ':' }, 2);
            return PlayerLoop.SceneObjects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.GetComponentsInChildren<Component>(true))
                .FirstOrDefault(c => c.GetType().Name == parts[0] && (parts.Length == 1 || c.gameObject.name == parts[1]));
        }

        // Whether a text of the object or of its children reads text: a button known by its label.
        private static bool Shows(GameObject go, string text)
        {
            return go.GetComponentsInChildren<Text>().Any(t => t.text == text);
        }

        private static string Call(string target, string methodName, List<string> args)
        {
            Component component = Find(target) ?? FindHidden(target);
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

        // A finger goes down at from, moves to to in a few steps a frame apart, and is lifted.
        private static string Drag(string target, Vector2 from, Vector2 to)
        {
            const int steps = 8;
            Component component = Find(target);
            TouchScript.Gestures.ScreenTransformGesture gesture = component == null ? null : component.GetComponent<TouchScript.Gestures.ScreenTransformGesture>();
            if (gesture == null && component is UnityEngine.EventSystems.IPointerDownHandler)
            {
                TouchScript.TouchManagerInstance touches = (TouchScript.TouchManagerInstance)TouchScript.TouchManager.Instance;
                touches.BeginTouches(from);
                ((UnityEngine.EventSystems.IPointerDownHandler)component).OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = from });
                for (int i = 1; i <= steps; i++)
                {
                    touches.MoveTouches(from + (to - from) * i / steps);
                    Frames(1);
                }
                touches.EndTouches();
                return string.Empty;
            }
            if (gesture == null)
            {
                return "no active " + target + " with a ScreenTransformGesture or taking pointer-down";
            }
            gesture.BeginTransform(from, 1);
            for (int i = 0; i < steps; i++)
            {
                gesture.Transform((to - from) / steps, 1f);
                Frames(1);
            }
            gesture.EndTransform();
            return string.Empty;
        }

        /// <summary>
        /// A finger drags SOURCE (a tray button) from one screen point onto TARGET (a drop zone) and lets go at
        /// the other, in a few steps, as the event system sends it: a potential drag and its beginning to the
        /// source, the pointer entering the target, the drags, then the drop on the target and the drag's end.
        /// </summary>
        private static string DragAndDrop(string sourceName, Vector2 from, Vector2 to, string targetName)
        {
            const int steps = 4;
            Component source = Find(sourceName);
            Component target = Find(targetName);
            if (source == null || target == null)
            {
                return "no active " + (source == null ? sourceName : targetName);
            }
            PointerEventData pointer = new PointerEventData(EventSystem.current) { position = from, pressPosition = from, delta = (to - from) / steps, pointerDrag = source.gameObject };
            TouchScript.TouchManagerInstance touches = (TouchScript.TouchManagerInstance)TouchScript.TouchManager.Instance;
            touches.BeginTouches(from);
            Send<IInitializePotentialDragHandler>(source, h => h.OnInitializePotentialDrag(pointer));
            Send<IBeginDragHandler>(source, h => h.OnBeginDrag(pointer));
            Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(pointer));
            for (int i = 1; i <= steps; i++)
            {
                pointer.position = from + (to - from) * i / steps;
                touches.MoveTouches(pointer.position);
                Send<IDragHandler>(source, h => h.OnDrag(pointer));
                Frames(1);
            }
            Send<IDropHandler>(target, h => h.OnDrop(pointer));
            Send<IEndDragHandler>(source, h => h.OnEndDrag(pointer));
            touches.EndTouches();
            return string.Empty;
        }

        private static void Send<T>(Component on, Action<T> handle) where T : class
        {
            foreach (T handler in on.gameObject.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == on.gameObject).OfType<T>())
            {
                handle(handler);
            }
        }

        private static object Convert(string text, Type type, Component component)
        {
            FieldInfo field = component == null ? null : component.GetType().GetField(text, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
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
            if (typeof(Component).IsAssignableFrom(type))
            {
                return Find(type.Name + ":" + text);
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

/*
 * Runs the game as a text console. Run takes one command line, snapshots the screen with Look,
 * lets Do carry out the command, steps frames through Host.Step, and then reports the lines that
 * changed. Look walks every active object under Host.Roots through Objects, which gives each
 * object a slash path. Find and Call search that same list, so a path printed by look is what
 * click, type and pick accept. Command mistakes are thrown as CommandError and skip both the frame
 * step and the diff, while other exceptions are printed and the frames still run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// 命令：一行命令进，屏幕上的变化出。游戏时间只在命令里走：wait 走给定的秒数，
    /// 其他命令之后走 FramesAfter 帧，让它的效果（Start、协程的第一步、已返回的网络请求）显出来。
    /// </summary>
    public static class Commands
    {
        public const int FramesAfter = 2;

        public const string Help = "look | click PATH | call Type.Method [args] | type PATH TEXT | pick PATH N | wait SECONDS | quit";

        static readonly string[] Names = { "click", "call", "type", "pick", "wait", "quit" };

        // 一帧的时长
        public static float FrameTime
        {
            get { return 1f / Application.targetFrameRate; }
        }

        public static void Frames(int count)
        {
            // Stops early once quit is requested, so a quit in the middle of a wait steps no more
            // frames.
            for (int i = 0; i < count && !Host.QuitRequested; i++)
            {
                Host.Step(FrameTime);
            }
        }

        /// <summary>
        /// 执行一行命令。look 返回整个画面；其他命令返回画面的变化（- 消失的行，+ 出现的行）。
        /// </summary>
        public static string Run(string line)
        {
            // A null separator array splits on any whitespace and drops empty entries, so repeated
            // spaces between words do no harm.
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return string.Empty;
            }
            // look returns the full screen and steps no frames, even when it has extra words.
            if (words[0] == "look")
            {
                return string.Join("\n", Look()) + "\n";
            }
            List<string> before = Look();
            string result = string.Empty;
            try
            {
                result = Do(words, line.Trim());
            }
            catch (CommandError e)
            {
                // A command mistake returns only its message: no frames are stepped and no diff is
                // printed.
                return e.Message + "\n";
            }
            catch (Exception e)
            {
                // 游戏代码抛出的异常：像引擎一样记下来，接着玩
                result = "error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e) + "\n";
            }
            // wait has already stepped its own frames, so it gets no extra FramesAfter.
            if (words[0] != "wait")
            {
                Frames(FramesAfter);
            }
            return result + Diff(before, Look());
        }

        static string Do(string[] w, string line)
        {
            // Sets the minimum word count for each command. An unknown word maps to int.MaxValue,
            // so it always fails here and prints the help. For example, pick needs a path and an
            // index (3 words), and quit needs only itself (1).
            int need = Array.IndexOf(Names, w[0]) < 0 ? int.MaxValue : w[0] == "pick" ? 3 : w[0] == "quit" ? 1 : 2;
            if (w.Length < need)
            {
                throw new CommandError("commands: " + Help);
            }
            switch (w[0])
            {
                case "wait":
                    // Seconds times frame rate, rounded: wait 1.5 at 60 frames per second steps 90
                    // frames, and a negative value steps none.
                    Frames((int)Math.Round(Number(w[1]) * Application.targetFrameRate));
                    break;
                case "click":
                    Button button = Widget<Button>(w[1]);
                    // Only Button.enabled is checked before onClick is invoked directly.
                    if (!button.enabled)
                    {
                        throw new CommandError(w[1] + " is disabled");
                    }
                    button.onClick.Invoke();
                    break;
                case "type":
                    // 文字是路径之后的整行（可含空格）
                    Widget<InputField>(w[1]).text = line.Substring(line.IndexOf(w[1], w[0].Length) + w[1].Length).Trim();
                    break;
                case "pick":
                    // 换了选项时 value 自己报告 onValueChanged，和引擎一样
                    Widget<Dropdown>(w[1]).value = (int)Number(w[2]);
                    break;
                case "call":
                    // Returns early with the call's result; Run still steps frames and appends the
                    // diff.
                    return Call(w[1], w.Skip(2).ToArray());
                case "quit":
                    // Only sets the flag. The frame step in Run then does nothing, and the read
                    // loop in Program stops.
                    Host.QuitRequested = true;
                    break;
            }
            return string.Empty;
        }

        static float Number(string text)
        {
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float n))
            {
                throw new CommandError("not a number: " + text);
            }
            return n;
        }

        // 调用一个活着的组件的公开方法，像场景里按钮所绑定的那样；参数按方法的参数类型转换
        static string Call(string target, string[] args)
        {
            // Splits at the last dot and compares the part before it with the short class name, so
            // a namespace-qualified name does not match.
            int dot = target.LastIndexOf('.');
            if (dot < 0)
            {
                throw new CommandError("call Type.Method [args]");
            }
            string type = target.Substring(0, dot);
            string method = target.Substring(dot + 1);
            // Takes the first component of that type in path order, searching active objects only.
            MonoBehaviour mb = Objects(Host.Roots, string.Empty).Select(p => p.Value)
                .SelectMany(o => o.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == type);
            if (mb == null)
            {
                throw new CommandError("no active " + type);
            }
            // Matches on name and argument count only; among overloads with the same count, it
            // uses the first one reflection returns.
            MethodInfo mi = mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
            if (mi == null)
            {
                throw new CommandError("no method " + target + " with " + args.Length + " argument(s)");
            }
            ParameterInfo[] ps = mi.GetParameters();
            object[] values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                Type t = ps[i].ParameterType;
                // Enums convert by member name; other types go through Convert.ChangeType. A value
                // that cannot convert throws an ordinary exception, which Run prints as "error:"
                // rather than as a CommandError.
                values[i] = t.IsEnum ? Enum.Parse(t, args[i]) : Convert.ChangeType(args[i], t, CultureInfo.InvariantCulture);
            }
            object r = mi.Invoke(mb, values);
            return mi.ReturnType == typeof(void) ? string.Empty : "= " + r + "\n";
        }

        // 路径上的控件（GetComponent 会给缺的对象补上组件，所以这里用 GetComponents）
        static T Widget<T>(string path) where T : Component
        {
            T[] found = Find(path).GetComponents<T>();
            if (found.Length == 0)
            {
                throw new CommandError(path + " has no " + typeof(T).Name);
            }
            return found[0];
        }

        // 路径：完整路径，或只在一个活动对象上成立的路径结尾
        static GameObject Find(string path)
        {
            List<KeyValuePair<string, GameObject>> all = Objects(Host.Roots, string.Empty);
            // An exact full path wins; a suffix is tried only when no full path matches.
            List<GameObject> hits = all.Where(p => p.Key == path).Select(p => p.Value).ToList();
            if (hits.Count == 0)
            {
                // The leading slash keeps suffixes on segment boundaries: OkButton matches
                // Canvas/Panel/OkButton but not Canvas/BigOkButton.
                hits = all.Where(p => p.Key.EndsWith("/" + path)).Select(p => p.Value).ToList();
            }
            if (hits.Count != 1)
            {
                throw new CommandError((hits.Count == 0 ? "no active object " : "several objects end with ") + path);
            }
            return hits[0];
        }

        /// <summary>
        /// 画面：每个活动对象上的游戏组件 {类型}、文字（非空）、按钮、输入框和下拉框，一行一个，按路径。
        /// 同名的兄弟对象从第二个起加 #2、#3……
        /// </summary>
        public static List<string> Look()
        {
            List<string> lines = new List<string>();
            List<KeyValuePair<string, GameObject>> all = Objects(Host.Roots, string.Empty);
            // 代码自己开关的对象（游戏组件的 GameObject 字段和组件字段所在的对象，如 MenuPanel、RankControl.PromptText）：
            // 没有别的可列时记 [shown]
            HashSet<GameObject> toggled = new HashSet<GameObject>(all.SelectMany(p => p.Value.GetComponents<MonoBehaviour>())
                .SelectMany(c => c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.GetValue(c)))
                .Select(v => v is Component k ? k.gameObject : v as GameObject));
            foreach (KeyValuePair<string, GameObject> p in all)
            {
                GameObject o = p.Value;
                int count = lines.Count;
                // Each component adds at most one line, from the first branch it matches, so one
                // object can show several lines.
                foreach (Component c in o.GetComponents<Component>())
                {
                    // 游戏自己的组件：看得出哪个界面开着，call 找得到谁
                    if (c is MonoBehaviour && c.GetType().Assembly != typeof(Component).Assembly)
                    {
                        lines.Add(p.Key + " {" + c.GetType().Name + "}");
                    }
                    else if (c is Text text && text.text != string.Empty)
                    {
                        lines.Add(p.Key + " " + Quote(text.text));
                    }
                    else if (c is Button button)
                    {
                        lines.Add(p.Key + (button.enabled ? " [button]" : " [button, disabled]"));
                    }
                    else if (c is InputField input)
                    {
                        lines.Add(p.Key + " [input] " + Quote(input.text));
                    }
                    else if (c is Dropdown drop)
                    {
                        lines.Add(p.Key + " [dropdown " + drop.value + "] " + string.Join(" | ", drop.options.Select((d, i) => i + "=" + d.text)));
                    }
                }
                // Adds [shown] only when nothing else was listed for this object and game code
                // refers to it, so the object's visibility still appears.
                if (lines.Count == count && toggled.Contains(o))
                {
                    lines.Add(p.Key + " [shown]");
                }
            }
            return lines;
        }

        // 一项一行：换行写成 \n
        static string Quote(string text)
        {
            return "\"" + text.Replace("\n", "\\n") + "\"";
        }

        static List<KeyValuePair<string, GameObject>> Objects(IEnumerable<GameObject> objects, string prefix)
        {
            List<KeyValuePair<string, GameObject>> all = new List<KeyValuePair<string, GameObject>>();
            Dictionary<string, int> seen = new Dictionary<string, int>();
            foreach (GameObject o in objects)
            {
                // Counted before the active check, so hidden siblings still take a number: Item, a
                // hidden Item, and Item list as Item and Item#3.
                seen[o.name] = seen.TryGetValue(o.name, out int n) ? n + 1 : 1;
                if (!o.activeSelf)
                {
                    continue;
                }
                string path = prefix + o.name + (seen[o.name] > 1 ? "#" + seen[o.name] : string.Empty);
                all.Add(new KeyValuePair<string, GameObject>(path, o));
                List<GameObject> children = new List<GameObject>();
                for (int i = 0; i < o.transform.childCount; i++)
                {
                    children.Add(o.transform.GetChild(i).gameObject);
                }
                // Depth-first: each parent is followed directly by its whole subtree, and this
                // order sets the order of the look lines.
                all.AddRange(Objects(children, path + "/"));
            }
            return all;
        }

        // 两份画面的差：消失的行记 -，出现的行记 +
        static string Diff(List<string> before, List<string> after)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string l in Minus(before, after))
            {
                sb.Append("- ").Append(l).Append('\n');
            }
            foreach (string l in Minus(after, before))
            {
                sb.Append("+ ").Append(l).Append('\n');
            }
            return sb.ToString();
        }

        static List<string> Minus(List<string> a, List<string> b)
        {
            List<string> rest = new List<string>(b);
            // Multiset difference: each line of a cancels one equal line in rest. Before [a, a, b]
            // and after [a, c] give "- a", "- b" and "+ c". Lines that only change position are
            // not reported.
            return a.Where(l => !rest.Remove(l)).ToList();
        }
    }

    // 命令本身的错（路径、方法名、参数）：只报一句
    public class CommandError : Exception
    {
        public CommandError(string message) : base(message)
        {
        }
    }
}

// One run of the app: settings, the service, the scenes, and the typed commands (SPEC section 6).
// Program reads commands from standard input; tests construct a Session and call Execute.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using NativeAlert;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Owns the static Engine and Application state for one run. The constructor resets and
    /// configures that state, starts the in-process service unless a URL was given, maps hosts and
    /// loads the first scene. Dispose resets the engine, stops the service and restores console
    /// output, because all of this state is shared process-wide.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public readonly Settings Settings;
        public readonly ScanService.Server Server;   // the in-process service, or null with --service
        public readonly string ServiceUrl;
        /// <summary>Everything printed since the session started; the service's threads write it, so lock it to read.</summary>
        public readonly StringBuilder Log = new StringBuilder();
        /// <summary>
        /// Set by the quit command, or after any command that leaves Engine.QuitRequested true;
        /// once set, Execute only echoes each command and prints a notice.
        /// </summary>
        public bool Quit { get; private set; }

        /// <summary>
        /// Offline, every mapped host points here instead of at the service.
        /// </summary>
        const string Dead = "http://offline.invalid";
        readonly Action<string> m_echo;
        /// <summary>
        /// The lock is the Log builder itself, so an outside reader that locks Log, as its summary
        /// asks, excludes Write too.
        /// </summary>
        object m_lock => Log;
        /// <summary>
        /// Collects the output of the command in progress; it is null between commands, so lines
        /// that service threads write then go only to Log and the echo.
        /// </summary>
        StringBuilder m_current;

        public Session(string[] args, Action<string> echo = null) : this(Settings.Parse(args), echo) { }

        public Session(Settings settings, Action<string> echo = null)
        {
            Settings = settings;
            m_echo = echo;
            // Engine output is routed through Write before the server starts, because the server's
            // Log option also points at Write.
            Engine.Reset();
            Engine.Output = Write;
            if (settings.Service == null)
            {
                Server = new ScanService.Server(new ScanService.ServiceOptions
                {
                    ScanSeconds = settings.ScanSeconds, LatestBuild = settings.LatestBuild, LanDown = settings.LanDown,
                    ScannersFile = settings.Scanners, Log = Write
                });
                // The URL Start returns is what the host map and the scenes use below.
                ServiceUrl = Server.Start();
            }
            else ServiceUrl = settings.Service;
            // The fixed hosts the code names go to the service; offline, every host fails to resolve.
            Engine.HostMap["api.weixin.qq.com"] = Engine.HostMap["www.msftncsi.com"] = Engine.HostMap[Scenes.DevHost] = settings.Offline ? Dead : ServiceUrl;
            // Offline also sends the service's own host and the loopback names to the dead URL, so
            // the service can't be reached directly either.
            if (settings.Offline)
                foreach (var host in new[] { new Uri(ServiceUrl).Host, "127.0.0.1", "localhost" }) Engine.HostMap[host] = Dead;
            // Runs last, because the scenes register with ServiceUrl and may send requests through
            // the host map while they load.
            StartApp();
        }

        void Write(string line)
        {
            // Service threads call Write while commands run, so the appends and the echo are
            // serialized here.
            lock (m_lock)
            {
                Log.AppendLine(line);
                m_current?.AppendLine(line);
                m_echo?.Invoke(line);
            }
        }

        // A fresh start of the app: device settings, then the logo scene.
        void StartApp()
        {
            // The folder is created before persistentDataPath is set; the full path makes a
            // relative data folder absolute.
            Directory.CreateDirectory(Settings.Data);
            Application.persistentDataPath = Path.GetFullPath(Settings.Data);
            Application.isEditor = Settings.Editor;
            // "zh-TW" maps to Traditional Chinese and "zh-CN" to Simplified; any other value, null
            // included, gives English.
            Application.systemLanguage = Settings.Lang == "zh-TW" ? SystemLanguage.ChineseTraditional
                : Settings.Lang == "zh-CN" ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
            Application.internetReachability = Settings.Offline ? NetworkReachability.NotReachable
                : NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.version = Scenes.AppVersion;
            Application.targetFrameRate = 60;
            Time.timeScale = Settings.TimeScale;
            BluetoothLEHardwareInterface.BluetoothOff = Settings.BluetoothOff;
            BluetoothLEHardwareInterface.ScannersFile = Settings.Scanners;
            // Clears any alert left over from an earlier run, because restart calls this method
            // again.
            AndroidNativeAlert.Open = null;
            Scenes.Register(ServiceUrl);
            var load = SceneManager.LoadSceneAsync(0);
            // Pumps at most 100 frames for scene 0 to load, then goes on whether or not it
            // finished, and runs 0.1 s so the first scene can settle.
            for (int i = 0; i < 100 && !load.isDone; i++) Engine.Frame();
            Engine.Run(0.1f);
        }

        /// <summary>Runs one command line and returns what it printed (the echo included).</summary>
        public string Execute(string line)
        {
            // A fresh buffer per command, so Current returns only this command's lines.
            lock (m_lock) m_current = new StringBuilder();
            try
            {
                line = line.Trim();
                // Blank lines and "#" lines produce nothing, not even the echo, even after quit.
                if (line.Length == 0 || line.StartsWith("#")) return "";
                Write("> " + line);
                if (Quit) { Write("(the app has quit)"); return Current(); }
                try { Run(line); }
                catch (TargetInvocationException e) when (e.InnerException != null) { Report(e.InnerException); }
                catch (Exception e) { Report(e); }
                if (Engine.QuitRequested) Quit = true;
                return Current();
            }
            finally { lock (m_lock) m_current = null; }
        }

        /// <summary>
        /// Only valid inside Execute, while m_current is set.
        /// </summary>
        string Current() { lock (m_lock) return m_current.ToString(); }

        void Report(Exception e)
        {
            // Usage errors print only their message; any other exception also prints its type name
            // and stack trace.
            if (e is CommandException) Write("error: " + e.Message);
            else Write(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        class CommandException : Exception { public CommandException(string m) : base(m) { } }

        void Run(string line)
        {
            // Execute passes a trimmed, non-empty line, and every non-space character sets a word,
            // so words[0] always exists.
            var words = Split(line);
            string cmd = words[0].ToLowerInvariant();
            // rest keeps the raw text after the command word, quotes included, so set and alert
            // can unquote their value.
            string rest = line.Substring(words[0].Length).Trim();
            switch (cmd)
            {
                case "call":
                    if (words.Count < 3) throw new CommandException("call <Type> <Method> [args...]");
                    Call(words[1], words[2], words.Skip(3).ToList());
                    break;
                case "set":
                    // The first space separates target from value, so "set Foo.text \"a b\"" gives
                    // target "Foo.text" and value a b.
                    int sp = rest.IndexOf(' ');
                    if (sp < 0) throw new CommandException("set <Type>.<field> <value>");
                    Set(rest.Substring(0, sp), Unquote(rest.Substring(sp + 1).Trim()));
                    break;
                case "press":
                    // A tap on a button: the scene's on-screen one of that name first; a disabled one does nothing.
                    var button = Targets("Button@" + rest, out _).Cast<Button>().FirstOrDefault() ?? throw new CommandException("no button " + rest);
                    // The click handlers run directly; a hidden button and a non-interactable one
                    // are reported differently.
                    if (button.gameObject.activeInHierarchy && button.interactable) button.onClick.Invoke();
                    else Write("(" + rest + " is " + (button.interactable ? "not shown" : "disabled") + ")");
                    break;
                case "alert":
                    if (AndroidNativeAlert.Open == null) throw new CommandException("no alert is open");
                    // The word cancel cancels the open alert; any other text, unquoted, is passed
                    // to Answer.
                    if (rest == "cancel") AndroidNativeAlert.Cancel(); else AndroidNativeAlert.Answer(Unquote(rest));
                    break;
                case "key":
                    Input.PressKey(ParseEnum<KeyCode>(rest));
                    break;
                case "wait":
                    Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                    // wait and the commands below return early, so they skip the extra 0.1 s run
                    // at the end.
                    return;
                case "show":
                    Show();
                    return;
                case "restart":
                    // Reruns the app start with the same settings and the same service.
                    Engine.Reset();
                    StartApp();
                    return;
                case "quit":
                    Quit = true;
                    return;
                default:
                    throw new CommandException("unknown command " + words[0] + " (call, set, press, alert, key, wait, show, restart, quit)");
            }
            // Reached only by call, set, press, alert and key.
            Engine.Run(0.1f);   // let the effects show
        }

        // ---------------- call and set ----------------

        static readonly Assembly[] s_assemblies =
        {
            typeof(MainControl).Assembly, typeof(GameObject).Assembly, typeof(AndroidNativeAlert).Assembly
        };

        /// <summary>
        /// A full pass with exact case runs before the case-insensitive one, so an exact match wins
        /// over a case variant found first. Within a pass the first assembly in list order wins,
        /// matching on the short name or the full name.
        /// </summary>
        static Type FindType(string name)
        {
            foreach (var cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                foreach (var a in s_assemblies)
                    foreach (var t in a.GetTypes())
                        if (string.Equals(t.Name, name, cmp) || string.Equals(t.FullName, name, cmp)) return t;
            throw new CommandException("no type " + name);
        }

        static string PathOf(GameObject go)
        {
            string p = go.name;
            // Parent names are prepended, so OK under Panel under Canvas gives "Canvas/Panel/OK".
            for (var t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
            return p;
        }

        // "Type" or "Type@name": the scene's objects of that type (GameObject or a component), the
        // active ones first; with @name only those whose object name, path end or whole path matches.
        static List<object> Targets(string selector, out Type type)
        {
            string name = null;
            int at = selector.IndexOf('@');
            // Splits at the first '@', so a name may itself contain '@'.
            if (at >= 0) { name = selector.Substring(at + 1); selector = selector.Substring(0, at); }
            type = FindType(selector);
            var found = new List<GameObject>();
            var list = new List<object>();
            foreach (var go in Engine.Objects)
            {
                // The leading "/" makes the name match whole segments: "OK" and "Panel/OK" both
                // match "Canvas/Panel/OK", but "OK" doesn't match "Canvas/NotOK".
                if (name != null && !("/" + PathOf(go)).EndsWith("/" + name)) continue;
                // For a type that is neither GameObject nor a component the list stays empty, yet
                // the type is still returned, so static members can be reached.
                if (type == typeof(GameObject)) list.Add(go);
                else if (typeof(Component).IsAssignableFrom(type)) list.AddRange(go.GetComponents(type));
            }
            // OrderBy is stable, so active objects come first while each group keeps the order of
            // Engine.Objects.
            return list.OrderBy(o => (o is GameObject g ? g : ((Component)o).gameObject).activeInHierarchy ? 0 : 1).ToList();
        }

        void Call(string selector, string method, List<string> args)
        {
            var targets = Targets(selector, out var type);
            object target = targets.FirstOrDefault();
            // With no object in the scene only static members are searched, so an instance method
            // can never be invoked without a target.
            var flags = BindingFlags.Public | BindingFlags.Static | (target != null ? BindingFlags.Instance : 0);
            var methods = type.GetMethods(flags).Where(m => m.Name == method).ToList();
            // A public field or property named instead of a method: its value is printed.
            var member = type.GetField(method, flags) ?? (MemberInfo)type.GetProperty(method, flags);
            // Printing a field or property value happens only when no method has that name and no
            // arguments were given.
            if (methods.Count == 0 && member != null && args.Count == 0)
            { Write("= " + Format(member is FieldInfo fi ? fi.GetValue(target) : ((PropertyInfo)member).GetValue(target))); return; }
            if (methods.Count == 0)
                throw new CommandException(target == null && typeof(Component).IsAssignableFrom(type)
                    ? "no " + selector + " in the scene" : "no public method " + type.Name + "." + method);
            // Overloads are tried by how close their parameter count is to the argument count.
            // With two arguments, (a, b) comes before (a, b, c = 1) and (a); then (a) is skipped
            // because it has too few parameters.
            foreach (var m in methods.OrderBy(m => Math.Abs(m.GetParameters().Length - args.Count)))
            {
                var ps = m.GetParameters();
                // Skips overloads with fewer parameters than arguments, and those with a required
                // parameter beyond the given arguments.
                if (ps.Length < args.Count || ps.Skip(args.Count).Any(p => !p.IsOptional)) continue;
                var values = new object[ps.Length];
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++)
                {
                    if (i >= args.Count) { values[i] = ps[i].DefaultValue; continue; }
                    // A failed conversion only rejects this overload, and the next one is tried.
                    try { values[i] = Convert(args[i], ps[i].ParameterType); } catch (Exception) { ok = false; }
                }
                if (!ok) continue;
                object result = m.Invoke(m.IsStatic ? null : target, values);
                // A returned IEnumerator is started as a coroutine on the target, so it advances
                // with later engine frames; otherwise a non-void result is printed.
                if (result is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
                else if (m.ReturnType != typeof(void)) Write("= " + Format(result));
                return;
            }
            throw new CommandException("no overload of " + type.Name + "." + method + " takes (" + string.Join(", ", args) + ")");
        }

        void Set(string target, string value)
        {
            int dot = target.IndexOf('.', Math.Max(0, target.IndexOf('@')));
            if (dot < 0) throw new CommandException("set <Type>.<field> <value>");
            var targets = Targets(target.Substring(0, dot), out var type);
            object obj = targets.FirstOrDefault();
            var path = target.Substring(dot + 1).Split('.');
            Type t = type;
            for (int i = 0; i < path.Length; i++)
            {
                // Unlike call, set also reaches non-public fields and properties.
                var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | (obj != null ? BindingFlags.Instance : 0);
                var f = t.GetField(path[i], flags);
                var p = f == null ? t.GetProperty(path[i], flags) : null;
                if (f == null && p == null) throw new CommandException("no field " + t.Name + "." + path[i] + (obj == null ? " (and no object in the scene)" : ""));
                bool isStatic = f != null ? f.IsStatic : p.GetMethod.IsStatic;
                object owner = isStatic ? null : obj;
                Type mt = f != null ? f.FieldType : p.PropertyType;
                object current = f != null ? f.GetValue(owner) : p.GetValue(owner);
                // Middle segments step into the current value, using its runtime type, or the
                // declared type when it is null.
                if (i < path.Length - 1) { obj = current; t = current?.GetType() ?? mt; continue; }
                // When the final member holds one of these UI components, the value goes into its
                // displayed state, and the reference itself is left unchanged.
                switch (current)
                {
                    case InputField input: input.text = value; return;
                    case Text text: text.text = value; return;
                    case Toggle toggle: toggle.isOn = (bool)Convert(value, typeof(bool)); return;
                    case Slider slider: slider.value = (float)Convert(value, typeof(float)); return;
                }
                // Any other member gets the value converted to its declared type.
                object v = Convert(value, mt);
                if (f != null) f.SetValue(owner, v); else p.SetValue(owner, v);
            }
        }

        /// <summary>
        /// Enum names match regardless of case.
        /// </summary>
        static T ParseEnum<T>(string s) where T : struct =>
            Enum.TryParse<T>(s, true, out var v) ? v : throw new CommandException("no " + typeof(T).Name + " " + s);

        static object Convert(string s, Type t)
        {
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string)) return s;
            // A delegate parameter always receives null, and so does any reference type given the
            // word null.
            if (!t.IsValueType && (s == "null" || typeof(Delegate).IsAssignableFrom(t))) return null;
            // "1" and "yes" give true and "0" gives false; anything else goes to bool.Parse, which
            // throws on a word such as "no".
            if (t == typeof(bool)) return s == "1" || s.Equals("yes", StringComparison.OrdinalIgnoreCase) || (s != "0" && bool.Parse(s));
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(DateTime)) return DateTime.Parse(s, inv);
            // A drag event: its pointer delta ("dx,dy").
            if (t == typeof(UnityEngine.EventSystems.PointerEventData))
                return new UnityEngine.EventSystems.PointerEventData(null) { delta = (Vector2)Convert(s, typeof(Vector2)) };
            if (t == typeof(Vector3) || t == typeof(Vector2))
            {
                // "1.5,2" gives Vector2(1.5, 2); a Vector3 with two numbers gets z = 0, and fewer
                // than two numbers throws.
                var n = s.Split(',').Select(x => float.Parse(x, inv)).ToArray();
                return t == typeof(Vector2) ? (object)new Vector2(n[0], n[1]) : new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            }
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                // A bare name gets the parameter's type as selector, so "OK" for a Button
                // parameter becomes "Button@OK"; the first match, active ones first, is used.
                var sel = s.Contains('@') ? s : (t == typeof(GameObject) ? "GameObject@" : t.Name + "@") + s;
                return Targets(sel, out _).FirstOrDefault() ?? throw new CommandException("no " + sel);
            }
            // Every other type goes through ChangeType with the invariant culture, so numbers use
            // a dot as decimal point.
            return System.Convert.ChangeType(s, t, inv);
        }

        /// <summary>
        /// Lists and dictionaries are formatted recursively, so a list of "a" and 1.5f prints as
        /// ["a", 1.5].
        /// </summary>
        static string Format(object o) => o switch
        {
            null => "null",
            string s => "\"" + s + "\"",
            float f => f.ToString(CultureInfo.InvariantCulture),
            IDictionary d => "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + ": " + Format(d[k]))) + "}",
            IList l => "[" + string.Join(", ", l.Cast<object>().Select(Format)) + "]",
            _ => o.ToString()
        };

        /// <summary>
        /// Strips one pair of quotes, and only when they are at both ends.
        /// </summary>
        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;

        /// <summary>
        /// Quotes group words and are dropped, and inside quotes \" gives a quote. The any flag
        /// keeps an empty quoted word, so call A B "x y" "" yields call, A, B, x y and an empty
        /// word.
        /// </summary>
        static List<string> Split(string line)
        {
            var words = new List<string>();
            var w = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                // The backslash already appended is overwritten with the quote, and quoting stays
                // on.
                if (c == '"' && quoted && w.Length > 0 && w[w.Length - 1] == '\\') { w[w.Length - 1] = c; continue; }   // \" in quotes
                if (c == '"') { quoted = !quoted; any = true; continue; }
                if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any) words.Add(w.ToString());
                    w.Clear(); any = false;
                    continue;
                }
                w.Append(c); any = true;
            }
            if (any) words.Add(w.ToString());
            return words;
        }

        // ---------------- show ----------------

        // Animator states that leave a panel off the screen (the panels slide rather than hide).
        static readonly string[] s_offscreen =
        {
            "CommonPanel_Up_Down_StandBy", "CommonPanel_Up_Down_GetOut", "CommonPanel_StandBy", "CommonPanel_Out",
            "MainUI_GoLeft", "MainUI_GoRight", "NetStatusOut", "Sub_ClosePanel"
        };

        /// <summary>
        /// Walks from the object up through its parents; a near-transparent CanvasGroup or an
        /// enabled Animator whose layer 0 is in an off-screen state anywhere on that chain hides
        /// it.
        /// </summary>
        static bool OnScreen(GameObject go)
        {
            if (!go.activeInHierarchy) return false;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var g = t.gameObject.GetComponent<CanvasGroup>();
                if (g != null && g.alpha <= 0.01f) return false;
                var a = t.gameObject.GetComponent<Animator>();
                if (a != null && a.enabled && s_offscreen.Any(s => a.GetCurrentAnimatorStateInfo(0).IsName(s))) return false;
            }
            return true;
        }

        /// <summary>
        /// Depth-first and in child order, so each parent is listed before its children.
        /// </summary>
        static IEnumerable<GameObject> Walk(Transform t)
        {
            yield return t.gameObject;
            for (int i = 0; i < t.childCount; i++)
                foreach (var g in Walk(t.GetChild(i))) yield return g;
        }

        static bool Visible(Text t) => t.enabled && t.text != "" && t.color.a > 0.01f;

        /// <summary>
        /// Joins the visible texts of the object and its children, each quoted.
        /// </summary>
        static string Label(GameObject go)
        {
            var texts = go.GetComponentsInChildren<Text>().Where(Visible).Select(x => "\"" + x.text + "\"");
            return string.Join(" ", texts);
        }

        void Show()
        {
            var sb = new StringBuilder("screen:");
            // The roots are copied first, then each hierarchy is walked in child order, which sets
            // the order of the printed lines.
            foreach (var root in Engine.Objects.Where(g => g.transform.parent == null).ToList())
                foreach (var go in Walk(root.transform))
                {
                    if (!OnScreen(go)) continue;
                    string item = null;
                    var input = go.GetComponent<InputField>();
                    var button = go.GetComponent<Button>();
                    var toggle = go.GetComponent<Toggle>();
                    var text = go.GetComponent<Text>();
                    // Input, then button, then toggle, then plain text; text inside a control is
                    // skipped because it already appears in that control's label.
                    if (input != null && input.enabled)
                    {
                        var ph = input.placeholder as Text;
                        // The placeholder is shown only while the input is empty and the
                        // placeholder has text.
                        item = "[input \"" + input.text + "\"" + (input.text == "" && ph != null && ph.text != "" ? " placeholder \"" + ph.text + "\"" : "")
                            + (input.interactable ? "" : " locked") + "]";
                    }
                    else if (button != null && button.enabled)
                        item = "[button" + (button.interactable ? "" : " disabled") + (Label(go) != "" ? " " + Label(go) : "") + "]";
                    else if (toggle != null && toggle.enabled)
                        item = "[toggle " + (toggle.isOn ? "on" : "off") + (Label(go) != "" ? " " + Label(go) : "") + "]";
                    else if (text != null && Visible(text) && go.GetComponentInParent<Button>() == null
                             && go.GetComponentInParent<InputField>() == null && go.GetComponentInParent<Toggle>() == null)
                        item = "\"" + text.text + "\"";
                    if (item != null) sb.Append("\n  ").Append(PathOf(go)).Append(": ").Append(item);
                }
            var alert = AndroidNativeAlert.Open;
            // The first two alert entries are printed as they are, and every later entry in
            // brackets.
            sb.Append("\nalert: ").Append(alert == null ? "none"
                : alert[0] + " | " + alert[1] + " |" + string.Concat(alert.Skip(2).Select(b => " [" + b + "]")));
            Write(sb.ToString());
        }

        /// <summary>
        /// Resets the engine, stops only a service this session started, clears the host map and
        /// sends engine output back to the console.
        /// </summary>
        public void Dispose()
        {
            Engine.Reset();
            Server?.Stop();
            Engine.HostMap.Clear();
            Engine.Output = Console.WriteLine;
        }
    }
}

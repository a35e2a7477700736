// The player's typed commands: what the device and the inspector's wiring did (see the README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class Commands
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static void Run(string line)
        {
            // Splitting into at most three pieces keeps every space after the second word in the
            // last one, so "type Name hello world" gives arg1 "Name" and arg2 "hello world". Runs
            // of spaces are dropped. A blank line would leave words empty, but Main skips blank
            // lines before calling here.
            string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string arg1 = words.Length > 1 ? words[1] : null;
            string arg2 = words.Length > 2 ? words[2] : null;
            // Sample scene commands come first. SampleScenes.Run returns false when no sample is
            // loaded, or when the command isn't one of its own, and only then does the game's
            // switch below run.
            if (SampleScenes.Run(words[0], arg1, arg2)) return;
            switch (words[0])
            {
                case "frames": Frames(int.Parse(arg1)); break;
                // Seconds become whole frames by dividing by Engine.FrameStep and rounding. With a
                // step of 0.02, "wait 1.5" runs 75 frames.
                case "wait": Frames((int)Math.Round(float.Parse(arg1, CultureInfo.InvariantCulture) / Engine.FrameStep)); break;
                case "show": Show(); break;
                // An index of -1 stands for "no list item" in Click.
                case "click": Click(arg1, arg2 == null ? -1 : int.Parse(arg2)); break;
                case "call": Call(arg1, arg2); break;
                case "send": Send(arg1, arg2); break;
                // The key is pressed first, then one frame lets the views react to it.
                case "back": Engine.PressKey(KeyCode.Escape); Frames(1); break;
                case "type": TypeText(arg1, arg2 ?? ""); break;
                case "swipe": Swipe(arg1); break;
                case "touch": Touch(new Vector2(Screen.width / 2f, Screen.height / 2f)); break;
                case "quit": Engine.SendQuit(); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }

        public static void Frames(int count)
        {
            // The loop stops early once a quit is requested, so a long "frames" ends when the game
            // quits.
            for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Frame();
        }

        /// <summary>The open views, top first.</summary>
        static IEnumerable<DRANETECController> Views()
        {
            // With no ViewManager instance the result is empty rather than null. OpenViews is
            // reversed, so its last entry comes first.
            ViewManager vm = SingletonNode<ViewManager>.Instance;
            return vm == null ? Enumerable.Empty<DRANETECController>() : vm.OpenViews.AsEnumerable().Reverse();
        }

        static void Show()
        {
            // Reversed again, so the printout lists the top view last.
            List<DRANETECController> views = Views().Reverse().ToList();
            Console.WriteLine("views (top last): " + views.Count);
            foreach (DRANETECController view in views)
            {
                // ActiveState is tried first as a public field, then as a public property. When
                // neither exists, state stays null and is left out of the line.
                object state = view.GetType().GetField("ActiveState")?.GetValue(view) ?? view.GetType().GetProperty("ActiveState")?.GetValue(view, null);
                Console.WriteLine("  " + view.GetType().Name + " [" + view.name + "]" + (state != null ? " state=" + state : ""));
                foreach (UILabel label in view.GetComponentsInChildren<UILabel>())
                    if (!string.IsNullOrEmpty(label.text)) Console.WriteLine("    " + label.name + ": " + label.text);
                foreach (DRANETECSelector selector in view.GetComponentsInChildren<DRANETECSelector>())
                {
                    // curSelectedLabel is private, so it is read by reflection. Selectors with
                    // nothing selected print nothing.
                    object selected = typeof(DRANETECSelector).GetField("curSelectedLabel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(selector);
                    if (selected != null) Console.WriteLine("    selector " + selector.name + ": " + selected);
                }
                foreach (UI2DSprite sprite in view.GetComponentsInChildren<UI2DSprite>())
                    if (sprite.sprite2D != null) Console.WriteLine("    sprite " + sprite.name + ": " + sprite.sprite2D.name);
                foreach (CGAnimCharacterSwitcher character in view.GetComponentsInChildren<CGAnimCharacterSwitcher>())
                    if (character.CurrentCharacter != CharacterAssetManager.CharacterNameEnum.NONE) Console.WriteLine("    character " + character.name + ": " + character.CurrentCharacter);
            }
            SoundManager sound = SingletonNode<SoundManager>.Instance;
            if (sound != null)
            {
                // The private audioSourceList holds the sound slots. Only BGM slots that are
                // playing a clip are listed, and with none the line is just "bgm: ".
                var slots = (List<SoundManager.ManagerSoundData>)typeof(SoundManager).GetField("audioSourceList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sound);
                var bgm = slots.Where(s => s.AudioType == SoundClipData.ClipType.BGM && s.Source.isPlaying && s.Source.clip != null)
                    .Select(s => s.Source.clip.name + (s.Source.mute ? " (muted)" : "") + " vol=" + s.Source.volume.ToString("0.##", CultureInfo.InvariantCulture));
                Console.WriteLine("bgm: " + string.Join(", ", bgm));
            }
        }

        /// <summary>Whether the type's code names the string: a receiver handles a button whose name it compares.</summary>
        static bool Mentions(Type type, string text)
        {
            // The type's nested types are scanned too, so a string used in code inside them also
            // counts.
            foreach (Type t in new[] { type }.Concat(type.GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public)))
            {
                // DeclaredOnly limits the scan to code written in each type itself, constructors
                // included.
                foreach (MethodBase m in t.GetMethods(All).Cast<MethodBase>().Concat(t.GetConstructors(All)))
                {
                    // A method without a body gives null and is skipped.
                    byte[] il = m.GetMethodBody()?.GetILAsByteArray();
                    if (il == null) continue;
                    // The check stops four bytes short of the end, so il[i + 4] is always in
                    // range.
                    for (int i = 0; i + 4 < il.Length; i++)
                    {
                        // The scan wants a 0x72 byte with a 0x70 byte four bytes later. The four
                        // bytes between are read as a little-endian token and resolved as a
                        // string.
                        if (il[i] != 0x72 || il[i + 4] != 0x70) continue;
                        try
                        {
                            // A byte match that is not a real string token makes ResolveString
                            // throw ArgumentException. That match is skipped and the scan goes on.
                            if (t.Module.ResolveString(BitConverter.ToInt32(il, i + 1)) == text) return true;
                        }
                        catch (ArgumentException) { }
                    }
                }
            }
            return false;
        }

        static void Click(string name, int index)
        {
            // The top view whose receiver names that button, else the top one that takes any button.
            var receivers = Views().SelectMany(v => v.GetComponents<DRANETECEventReceiver>()).ToList();
            // A receiver is matched first by its code naming this exact button. Failing that, the
            // first one, top view first, whose code names "ButtonClick" is taken.
            DRANETECEventReceiver receiver = receivers.FirstOrDefault(r => Mentions(r.GetType(), name)) ?? receivers.FirstOrDefault(r => Mentions(r.GetType(), "ButtonClick"));
            if (receiver == null)
            {
                Console.WriteLine("no open view handles " + name);
                return;
            }
            // Inactive children are searched too. Only an object that carries a DRANETECLayoutBase
            // counts as the button.
            Transform t = receiver.GetComponentsInChildren<Transform>(true).FirstOrDefault(x => x.name == name && x.GetComponent<DRANETECLayoutBase>() != null);
            // When no such button exists, a child named after it is made under the receiver and
            // given a layout through SceneData.AddComponent. The receiver still gets an object
            // with the name it compares.
            DRANETECLayoutBase layout = t != null ? t.GetComponent<DRANETECLayoutBase>() : (DRANETECLayoutBase)SceneData.AddComponent(Child(receiver.gameObject, name), typeof(DRANETECLayoutBase));
            if (index < 0)
            {
                // With no index, the click is sent with the layout alone.
                receiver.ReceivedEvent("ButtonClick", layout);
            }
            else
            {
                // The index counts list items in hierarchy order under the receiver, and only
                // active ones, because inactive children are not included here.
                DRANETECListItem item = receiver.GetComponentsInChildren<DRANETECListItem>().ElementAtOrDefault(index);
                if (item == null)
                {
                    Console.WriteLine("no list item " + index);
                    return;
                }
                receiver.ReceivedEvent("ButtonClick", layout, item);
            }
            // One frame lets the click's effects run before the next command.
            Frames(1);
        }

        static GameObject Child(GameObject parent, string name)
        {
            // Unlike GameScene.Child, a new object is always made, even if a child of that name
            // exists.
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        static Type FindType(string name)
        {
            // The game's assembly is tried first, then the UI assembly. The name must be the full
            // type name as Assembly.GetType expects it.
            return typeof(GameRoot).Assembly.GetType(name) ?? typeof(UIWidget).Assembly.GetType(name) ?? throw new ArgumentException("no type " + name);
        }

        /// <summary>The component of that type on the top open view that has one, else on any active object.</summary>
        static Component Open(Type type, out DRANETECController view)
        {
            foreach (DRANETECController v in Views())
            {
                // Views are searched top first, so the topmost view holding the component wins.
                Component c = v.GetComponentsInChildren(type).FirstOrDefault();
                if (c != null) { view = v; return c; }
            }
            view = null;
            // With no open view holding one, view stays null and any active object of that type is
            // used.
            return UnityEngine.Object.FindObjectOfType(type) as Component ?? throw new ArgumentException("no open " + type.Name);
        }

        static void Call(string target, string arg)
        {
            // The type name ends at the last dot, so "A.B.Method" gives type "A.B" and method
            // "Method".
            int dot = target.LastIndexOf('.');
            Type type = FindType(target.Substring(0, dot));
            Component c = Open(type, out DRANETECController view);
            // Only public instance methods taking zero or one parameter qualify. The first one
            // that reflection returns under that name is used.
            MethodInfo m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public).First(x => x.Name == target.Substring(dot + 1) && x.GetParameters().Length <= 1);
            ParameterInfo[] ps = m.GetParameters();
            // An argument is built to match the single parameter. A controller parameter gets the
            // open view, or else the controller beside the component. A list item parameter gets
            // the one whose ListIndex equals arg. An enum is parsed by member name. Anything else
            // goes through Convert.ChangeType with invariant culture, so "0.5" becomes 0.5f for a
            // float.
            object[] values = ps.Length == 0 ? new object[0]
                : typeof(DRANETECController).IsAssignableFrom(ps[0].ParameterType) ? new object[] { view ?? c.GetComponent<DRANETECController>() }
                : typeof(DRANETECListItem).IsAssignableFrom(ps[0].ParameterType) ? new object[] { (view != null ? view.gameObject : c.gameObject).GetComponentsInChildren(ps[0].ParameterType).Cast<DRANETECListItem>().FirstOrDefault(x => x.ListIndex == int.Parse(arg)) }
                : new object[] { ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, arg) : Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) };
            object result = m.Invoke(c, values);
            // A null result prints as an empty line.
            if (m.ReturnType != typeof(void)) Console.WriteLine(result);
            Frames(1);
        }

        static void Send(string typeName, string keyAndObject)
        {
            // The argument is "key object": parts[0] is the event key and the optional parts[1]
            // names an object.
            string[] parts = keyAndObject.Split(' ');
            Component c = Open(FindType(typeName), out DRANETECController view);
            GameObject data = c.gameObject;
            // The named object is looked for under the view holding the component, inactive ones
            // included. It falls back to the component's own object when no view was found.
            if (parts.Length > 1)
                data = (view != null ? view.gameObject : c.gameObject).GetComponentsInChildren<Transform>(true).First(t => t.name == parts[1]).gameObject;
            ((DRANETECEventReceiver)c).ReceivedEvent(parts[0], data);
            Frames(1);
        }

        static void TypeText(string name, string text)
        {
            foreach (DRANETECController view in Views())
            {
                UIInput input = view.GetComponentsInChildren<UIInput>(true).FirstOrDefault(x => x.name == name);
                if (input == null) continue;
                // The field is cleared first, so Insert replaces the old text instead of adding to
                // it.
                input.value = "";
                input.Insert(text);
                // Only the first view, top first, with an input of that name gets the text, then
                // one frame runs.
                Frames(1);
                return;
            }
            Console.WriteLine("no open input " + name);
        }

        static void Touch(Vector2 at)
        {
            // A tap is one finger going down and lifting at the same point, with a frame after
            // each phase so both are seen.
            Engine.SetTouches(new UnityEngine.Touch { fingerId = 0, position = at, phase = TouchPhase.Began });
            Engine.Frame();
            Engine.SetTouches(new UnityEngine.Touch { fingerId = 0, position = at, phase = TouchPhase.Ended });
            Engine.Frame();
        }

        static void Swipe(string direction)
        {
            Vector2 from = new Vector2(Screen.width / 2f, Screen.height / 2f);
            // Any direction other than up, down or left swipes right, always by 200 pixels.
            Vector2 delta = direction == "up" ? new Vector2(0, 200) : direction == "down" ? new Vector2(0, -200) : direction == "left" ? new Vector2(-200, 0) : new Vector2(200, 0);
            Engine.SetTouches(new UnityEngine.Touch { fingerId = 0, position = from, phase = TouchPhase.Began });
            Engine.Frame();
            // The move is split into two equal steps of delta / 2. The finger ends exactly at from
            // + delta when it lifts.
            Engine.SetTouches(new UnityEngine.Touch { fingerId = 0, position = from + delta / 2, deltaPosition = delta / 2, phase = TouchPhase.Moved });
            Engine.Frame();
            Engine.SetTouches(new UnityEngine.Touch { fingerId = 0, position = from + delta, deltaPosition = delta / 2, phase = TouchPhase.Ended });
            Engine.Frame();
        }
    }
}

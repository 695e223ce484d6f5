// The host: the keyboard, mouse and screen of the game. Reads commands one a line and plays frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Host turns text commands into fake Input state and Engine frames. The only state it keeps across
/// commands is hovered, so that consecutive clicks on one element send pointer-enter only once.
/// </summary>
public class Host
{
    readonly TextWriter output;
    /// <summary>
    /// This is the element the last successful Click entered. Its exit handlers run when a
    /// different element is clicked. Nothing else resets it.
    /// </summary>
    GameObject hovered;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    // Registers the scenes and prefabs and starts scene 0. Debug lines go to the same writer.
    public Host(TextWriter output)
    {
        this.output = output;
        Console.SetOut(output);
        Scenes.RegisterAll();
        Prefabs.RegisterAll();
        // Engine.quitRequested is static and Run's loop checks it. If a previous run left it true,
        // Run would return at once without reading a line.
        Time.timeScale = 1; Time.time = 0; Engine.quitRequested = false;   // a new run
        // Scene 0 is Scenes.Splash. It only exists once the registrations above have run, so Start
        // must come after them.
        Engine.Start(0);
    }

    /// <summary>
    /// Reading stops at end of input or as soon as a frame has requested quit. Lines after the quit
    /// are never read.
    /// </summary>
    public void Run(TextReader input)
    {
        string line;
        while (!Engine.quitRequested && (line = input.ReadLine()) != null) Exec(line);
    }

    public void Quit() => Engine.Quit();

    /// <summary>
    /// Blank lines are ignored. Lines starting with # are echoed as they are. Every other line is
    /// echoed with "&gt; " and then dispatched on its first word. Malformed arguments print "bad
    /// command". Any other exception from game code is printed and the run goes on.
    /// </summary>
    public void Exec(string commandLine)
    {
        string line = commandLine.Trim();
        if (line.Length == 0) return;
        if (line.StartsWith("#")) { output.WriteLine(line); return; }
        output.WriteLine("> " + line);
        // The trimmed line is not empty here, so a[0] always exists. Missing later tokens throw
        // IndexOutOfRangeException, which the first catch turns into "bad command".
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // rest is the line after the command word, so names with spaces survive. For example,
        // "goto Palm Tree" gives "Palm Tree". This works because line was trimmed, so a[0] starts
        // at index 0.
        string rest = line.Substring(a[0].Length).Trim();
        try
        {
            switch (a[0])
            {
                case "wait": Play(F(a[1])); break;
                case "key": Hold(a[1], 0); break;
                case "hold": Hold(a[1], F(a[2])); break;
                case "mouse":
                    // The button is pressed, at least one frame is played, then it is released.
                    // Unlike Hold, no extra frame is played after the release.
                    int b = int.Parse(a[1]);
                    Input.SetMouseButton(b, true); Play(a.Length > 2 ? F(a[2]) : 0); Input.SetMouseButton(b, false);
                    break;
                case "axis":
                    // The axis name is every token between the command and the last two. For
                    // example, "axis Mouse X 0.5 1" gives the axis "Mouse X", set to 0.5 for 1
                    // second and then back to 0.
                    string axis = string.Join(" ", a.Skip(1).Take(a.Length - 3));
                    Input.SetAxis(axis, F(a[a.Length - 2])); Play(F(a[a.Length - 1])); Input.SetAxis(axis, 0);
                    break;
                case "goto": Goto(rest); break;
                // The flags are matched as whole tokens anywhere after the path, e.g. "click
                // Some/Button right shift".
                case "click": Click(a[1], a.Contains("right"), a.Contains("shift"), a.Contains("ctrl")); break;
                case "slide": Slide(a[1], F(a[2])); break;
                case "show": Show(); break;
                case "count": Count(rest); break;
                default: output.WriteLine("unknown command: " + a[0]); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            // FormatException also covers unknown key names, which Key rejects, and numbers that
            // do not parse.
            output.WriteLine("bad command: " + line);
        }
        catch (Exception e)
        {
            output.WriteLine("Error: " + e.GetType().Name + ": " + e.Message);
        }
    }

    /// <summary>
    /// Using the invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    static float F(string s) => float.Parse(s, Inv);
    /// <summary>
    /// A single digit maps to the top-row keys: "3" gives Alpha0 + 3 = Alpha3. Other strings are
    /// parsed as KeyCode names, ignoring case. Strings starting with a digit are refused, because
    /// Enum.TryParse would also accept numeric values such as "42".
    /// </summary>
    static KeyCode Key(string s) => s.Length == 1 && char.IsDigit(s[0]) ? KeyCode.Alpha0 + (s[0] - '0')
        : Enum.TryParse(s, true, out KeyCode k) && !char.IsDigit(s[0]) ? k : throw new FormatException();

    // plays the given seconds of frames (at least one)
    void Play(float seconds)
    {
        // The frame count is seconds divided by the step, rounded, with a minimum of one. With a
        // step of 0.02 s, 0.25 s gives Math.Round(12.5) = 12 frames (halves round to even), and 0
        // s still gives 1 frame.
        int frames = Math.Max(1, (int)Math.Round(seconds / Engine.frameStep));
        for (int i = 0; i < frames && !Engine.quitRequested; i++) Engine.Frame();
    }

    // holds the keys joined by '+' together
    void Hold(string keys, float seconds)
    {
        // ToList resolves every key name before any key is pressed. So a bad name throws before
        // anything is set and no key is left stuck down.
        var held = keys.Split('+').Select(Key).ToList();
        foreach (var k in held) Input.SetKey(k, true);
        Play(seconds);
        foreach (var k in held) Input.SetKey(k, false);
        Play(0);   // the release takes a frame too
    }

    // ---- screen: objects by path; "name[i]" is the i-th (from 0) of siblings sharing a name ----
    static List<Transform> Roots() => Resources.FindObjectsOfTypeAll<Transform>().Where(t => t.parent == null).ToList();
    /// <summary>
    /// Children come back in sibling order, which the bracket indices of Segment and FindPath rely
    /// on.
    /// </summary>
    static IEnumerable<Transform> Children(Transform t) { for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i); }

    /// <summary>
    /// The index counts only siblings with the same name. For siblings Text, Button, Text, the
    /// second Text becomes "Text[1]" and Button stays "Button". Show prints these segments, so its
    /// paths can be fed back to click and slide.
    /// </summary>
    static string Segment(Transform t, List<Transform> siblings)
    {
        var same = siblings.Where(s => s.gameObject.name == t.gameObject.name).ToList();
        return same.Count > 1 ? t.gameObject.name + "[" + same.IndexOf(t) + "]" : t.gameObject.name;
    }

    /// <summary>
    /// The path is walked segment by segment, starting from the scene roots, inactive ones
    /// included. Each segment takes the index-th child with that name, and the first one when there
    /// is no bracket. Any missing segment returns null. br &gt; 0 keeps a leading '[' as part of
    /// the name. A bracket that is not numeric stays in the name, because a failed TryParse leaves
    /// index at 0.
    /// </summary>
    static GameObject FindPath(string path)
    {
        List<Transform> level = Roots();
        Transform found = null;
        foreach (var seg in path.Split('/'))
        {
            string name = seg; int index = 0;
            int br = seg.LastIndexOf('[');
            if (br > 0 && seg.EndsWith("]") && int.TryParse(seg.Substring(br + 1, seg.Length - br - 2), out index)) name = seg.Substring(0, br);
            found = level.Where(t => t.gameObject.name == name).Skip(index).FirstOrDefault();
            if (found == null) return null;
            level = Children(found).ToList();
        }
        return found.gameObject;
    }

    // moves the mouse onto the element (pointer enter/exit) and clicks it, with shift or ctrl held for the click
    void Click(string path, bool right, bool shift, bool ctrl)
    {
        var go = FindPath(path);
        // Only elements active in the whole hierarchy can be clicked.
        if (go == null || !go.activeInHierarchy) { output.WriteLine("no active element " + path); return; }
        // The event carries no EventSystem, only which button was pressed.
        var data = new PointerEventData(null) { button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left };
        // Enter and exit fire only when the target changes, as when a mouse moves between
        // elements. A PlanTooltip shown on enter therefore stays until a different element is
        // clicked.
        if (hovered != go)
        {
            if (hovered != null) foreach (var h in hovered.GetComponents<IPointerExitHandler>()) h.OnPointerExit(data);
            hovered = go;
            foreach (var h in go.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(data);
        }
        // The modifiers stay down through the click handlers and the frame that follows, so code
        // polling the keys sees them. The release is not followed by a frame.
        if (shift) Input.SetKey(KeyCode.LeftShift, true);
        if (ctrl) Input.SetKey(KeyCode.LeftControl, true);
        var handlers = go.GetComponents<IPointerClickHandler>();
        // Even with no handlers, the frame below still plays.
        if (handlers.Length == 0) output.WriteLine("nothing to click at " + path);
        foreach (var h in handlers) h.OnPointerClick(data);
        Play(0);
        Input.SetKey(KeyCode.LeftShift, false); Input.SetKey(KeyCode.LeftControl, false);
    }

    void Slide(string path, float value)
    {
        var go = FindPath(path);
        // The element must be active, must have a Slider and must be interactable.
        var slider = go != null && go.activeInHierarchy ? go.GetComponent<Slider>() : null;
        if (slider == null || !slider.interactable) { output.WriteLine("no active slider " + path); return; }
        slider.value = value;
        // One frame lets the game's scripts react to the new value before the next command.
        Play(0);
    }

    // prints every active, enabled Text, every Slider's value and every container slot's icon
    void Show()
    {
        // The paths printed use Segment, so each one can be passed back to FindPath.
        var roots = Roots();
        foreach (var r in roots) Show(r, Segment(r, roots));
    }

    void Show(Transform t, string path)
    {
        var go = t.gameObject;
        // Returning here skips the whole subtree. Because the walk starts at the roots, checking
        // activeSelf at each level amounts to checking activeInHierarchy.
        if (!go.activeSelf) return;
        var text = go.GetComponent<Text>();
        if (text != null && text.enabled && text.text.Length > 0)
            output.WriteLine(path + ": " + text.text.Replace("\r\n", " / ").Replace("\n", " / "));
        var slider = go.GetComponent<Slider>();
        // For example, a value of 37.5 with a max of 100 prints "path = 37.5 / 100". The "0.##"
        // format keeps up to two decimals.
        if (slider != null) output.WriteLine(path + " = " + slider.value.ToString("0.##", Inv) + " / " + slider.maxValue.ToString("0.##", Inv));
        if (go.GetComponent<ContainerSlot>() != null)
        {
            var icon = t.Find("Icon")?.GetComponent<Image>();
            if (icon != null && icon.sprite != null) output.WriteLine(path + " [" + icon.sprite.name + "]");
        }
        var children = Children(t).ToList();
        foreach (var c in children) Show(c, path + "/" + Segment(c, children));
    }

    // what there is to see: active world objects by name (without "(Clone)"), those starting with the given name or all
    void Count(string name)
    {
        // RectTransforms are skipped so UI elements are never counted. With a name, prefix matches
        // at any depth are counted. Without one, only direct children of DynamicObjects are
        // counted. Names are merged without "(Clone)", so "Rock" and two "Rock(Clone)" print as
        // "Rock 3", sorted by name.
        var counts = UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => !(t is RectTransform) && (name.Length > 0 ? t.gameObject.name.StartsWith(name)
                : t.parent != null && t.parent.gameObject.name == "DynamicObjects"))
            .GroupBy(t => t.gameObject.name.Replace("(Clone)", "")).OrderBy(g => g.Key);
        output.WriteLine(string.Join(", ", counts.Select(g => g.Key + " " + g.Count())));
    }

    // ---- walking: turn with the mouse axes and walk with Vertical until the thing is in reach and looked at ----
    const float Reach = 2f, GiveUp = 60f;

    /// <summary>
    /// The target is the nearest object whose name starts with name, excluding the player's own
    /// hierarchy. Each frame, the yaw and pitch between the camera's forward and the aim point are
    /// fed in as mouse axes. The player walks only when roughly facing the target. Success needs
    /// four consecutive frames that are in reach and aimed or seen. Otherwise it gives up after
    /// GiveUp seconds of frames.
    /// </summary>
    void Goto(string name)
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        if (player == null) { output.WriteLine("goto: no player"); return; }
        var target = UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => t.gameObject.name.StartsWith(name) && !(t is RectTransform) && !Under(t, player.transform))
            .OrderBy(t => (t.position - player.transform.position).sqrMagnitude).FirstOrDefault()?.gameObject;
        if (target == null) { output.WriteLine("goto: nothing named " + name); return; }
        var cam = player.GetComponent<PlayerControls>().GetMainCam().transform;
        // Dividing the axis by sens turns the camera by about the same angle per frame whatever
        // the saved sensitivity is.
        float sens = PlayerPrefs.GetFloat("mousesens", 1f) * 2f;   // PlayerControls.lookSpeed
        // A target with only trigger colliders needs no matching pitch and no line of sight, since
        // a ray would pass through it.
        bool solid = target.GetComponentsInChildren<Collider>().Any(c => !c.isTrigger);
        int settled = 0;
        float dist = 0;
        for (float t = 0; t < GiveUp && !Engine.quitRequested; t += Engine.frameStep)
        {
            if (target == null || !target.activeInHierarchy) { Stop(); output.WriteLine("goto: " + name + " is gone"); return; }
            var (aim, d) = AimPoint(target, cam.position);
            dist = d;
            Vector3 to = aim - cam.position, fwd = cam.forward;
            float flat = new Vector3(to.x, 0, to.z).magnitude;
            // The headings come from Atan2(x, z), measured from +z. Delta wraps their difference
            // into -180..180 degrees.
            float yaw = Delta(Mathf.Atan2(fwd.x, fwd.z), Mathf.Atan2(to.x, to.z));
            float pitch = (Mathf.Atan2(to.y, flat) - Mathf.Atan2(fwd.y, new Vector3(fwd.x, 0, fwd.z).magnitude)) * Mathf.Rad2Deg;
            // When the target is almost straight above or below, the horizontal heading is
            // unstable, so turning is suppressed.
            if (flat < 0.3f) yaw = 0;
            bool aimed = Mathf.Abs(yaw) < 4 && (Mathf.Abs(pitch) < 4 || !solid);
            bool seen = Sees(cam, target, player.transform);
            // In reach, the target must also be visible, closer than 1 m, or not solid.
            bool near = dist <= Reach && (seen || dist < 1f || !solid);
            // Any frame that fails resets the count, so success needs four settled frames in a
            // row.
            settled = near && (aimed || seen) ? settled + 1 : 0;
            if (settled >= 4) break;
            // Each frame asks for 0.3 of the remaining angle, clamped to ±10, which eases the view
            // onto the target.
            Input.SetAxis("Mouse X", Mathf.Clamp(yaw * 0.3f / sens, -10, 10));
            Input.SetAxis("Mouse Y", Mathf.Clamp(pitch * 0.3f / sens, -10, 10));
            // The player walks forward only while out of reach and within 25 degrees of the
            // target's heading. Otherwise the player only turns.
            Input.SetAxis("Vertical", !near && Mathf.Abs(yaw) < 25 ? 1 : 0);
            Engine.Frame();
        }
        Stop();
        // dist is the value measured on the last frame.
        output.WriteLine(settled >= 4
            ? "goto: at " + target.name + " (" + dist.ToString("0.0", Inv) + " m)"
            : "goto: gave up on " + name + ", " + dist.ToString("0.0", Inv) + " m from " + target.name);
    }

    void Stop()
    {
        Input.SetAxis("Mouse X", 0); Input.SetAxis("Mouse Y", 0); Input.SetAxis("Vertical", 0);
        Play(0.25f);   // the mouse smoothing runs out
    }

    // the first solid thing straight ahead of the eye (not the player) belongs to the target
    static bool Sees(Transform cam, GameObject target, Transform player)
    {
        // The mask covers layer 0 plus Ground, Actors and Water.
        int mask = 1 << 0 | 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Actors") | 1 << LayerMask.NameToLayer("Water");
        Vector3 from = cam.position;
        // The ray is cast up to eight times. Each time it restarts 5 cm past the last hit, so
        // triggers and the player's own colliders are stepped over without hitting the same
        // surface again. The first solid hit that is not the player decides the result.
        for (int i = 0; i < 8 && Physics.Raycast(from, cam.forward, out RaycastHit hit, Reach + 1, mask); i++)
        {
            if (!hit.collider.isTrigger && !Under(hit.collider.transform, player)) return Under(hit.collider.transform, target.transform);
            from = hit.point + cam.forward * 0.05f;
        }
        return false;
    }

    /// <summary>
    /// A transform counts as under itself.
    /// </summary>
    static bool Under(Transform t, Transform root)
    {
        for (; t != null; t = t.parent) if (t == root) return true;
        return false;
    }

    /// <summary>
    /// For example, from 170° to -170° the raw difference is -340, which wraps to +20, so the turn
    /// takes the short way.
    /// </summary>
    static float Delta(float from, float to)
    {
        float d = (to - from) * Mathf.Rad2Deg;
        while (d > 180) d -= 360;
        while (d < -180) d += 360;
        return d;
    }

    // the middle of the target's solid collider (or its position) and the distance from the eye to that collider's box
    static (Vector3, float) AimPoint(GameObject target, Vector3 eye)
    {
        var cols = target.GetComponentsInChildren<Collider>();
        // A solid collider is preferred; otherwise any collider is used.
        var col = cols.FirstOrDefault(c => !c.isTrigger) ?? cols.FirstOrDefault();
        var pos = target.transform.position;
        // Without a collider, only the horizontal distance to the position is measured.
        if (col == null) return (pos, new Vector3(pos.x - eye.x, 0, pos.z - eye.z).magnitude);
        var b = col.bounds;
        // p is the point of the bounds box closest to the eye. With the eye at x = 0 and a box
        // spanning x 3..5, p.x is 3. When the eye is inside the box, the distance is zero.
        var p = new Vector3(Mathf.Clamp(eye.x, b.min.x, b.max.x), Mathf.Clamp(eye.y, b.min.y, b.max.y), Mathf.Clamp(eye.z, b.min.z, b.max.z));
        return (b.center, (p - eye).magnitude);
    }
}

public static class Program
{
    /// <summary>
    /// Commands are read from standard input and everything is written to standard output.
    /// </summary>
    public static void Main()
    {
        var host = new Host(Console.Out);
        host.Run(Console.In);
        // This runs after input ends or a quit has been requested.
        host.Quit();
    }
}

/*
 * Drives the game from text commands at a fixed 0.02-second frame. Start registers the scenes and
 * loads one. Run splits a command, writes the matching fields on Input, steps the engine for the
 * requested time and returns State's line. Held keys and the left button stay set for the duration
 * and are then cleared, and one more frame runs so the release is seen. Face turns the view with
 * repeated mouse moves, and State sums up either the menu or the player, the ship modules and the
 * enemies.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The host's part: runs the frames and turns typed commands into keyboard and mouse input.
public static class Host
{
    public const float FrameTime = 0.02f;
    /// <summary>
    /// Face divides the wanted angle by this; S_ShipController's default mouseSensitivity is also
    /// 2.
    /// </summary>
    const float MouseSensitivity = 2f;

    public static void Start(int scene)
    {
        // State's interpolated floats are formatted with the current culture, so this keeps the
        // decimal point a dot on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        Engine.Load(scene);
    }

    public static void Frames(float seconds)
    {
        // Always at least one frame: 0.5 s gives 25 steps, and 0.001 s rounds to 0 but still runs
        // 1.
        for (int i = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0; i--) Engine.Step(FrameTime);
    }

    /// <summary>
    /// Anything unmapped is parsed case-insensitively as a KeyCode name, else it becomes None,
    /// which Run rejects.
    /// </summary>
    static KeyCode Key(string name) => name switch
    {
        "space" => KeyCode.Space,
        "shift" => KeyCode.LeftShift,
        "ctrl" => KeyCode.LeftControl,
        "1" => KeyCode.Alpha1,
        "2" => KeyCode.Alpha2,
        "3" => KeyCode.Alpha3,
        _ => Enum.TryParse(name, true, out KeyCode key) ? key : KeyCode.None
    };

    // one command; returns the state line that follows it
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Reads an optional duration at words[index], else one frame, so "key w 0.5" holds W for
        // 25 frames.
        float Seconds(int index) => words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : FrameTime;
        switch (words.FirstOrDefault())
        {
            case "key":
                KeyCode[] keys = words[1].Split('+').Select(Key).ToArray();
                // One unknown part rejects the whole command before any input is set or any frame
                // is run.
                if (keys.Contains(KeyCode.None)) return "unknown key: " + line;
                foreach (KeyCode key in keys) Input.held.Add(key);
                Frames(Seconds(2));
                Input.held.Clear();
                Frames(FrameTime);
                break;
            case "click":
                Input.leftButton = true;
                Frames(Seconds(1));
                Input.leftButton = false;
                Frames(FrameTime);
                break;
            case "scroll":
                // Any word other than up scrolls down.
                Input.scroll = words[1] == "up" ? 1 : -1;
                Frames(FrameTime);
                break;
            case "look":
                Input.mouseDelta = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                Frames(FrameTime);
                break;
            case "face":
                Face(string.Join(" ", words.Skip(1)));
                break;
            case "wait":
                Frames(Seconds(1));
                break;
            case "button":
                // Calls a public parameterless S_MainMenu method, named by the second word,
                // through reflection.
                typeof(S_MainMenu).GetMethod(words[1]).Invoke(FindMenu(), null);
                Frames(FrameTime);
                break;
            default:
                return "unknown command: " + line;
        }
        return State();
    }

    // the eye that the mouse turns: the ship's camera in ship mode, else the player's
    static Transform Eye() => S_GeneralControl.instance.currentControlMode == S_GeneralControl.CurrentControlMode.Ship
        ? S_GeneralControl.instance.s_ShipController.shipCamera.transform
        : S_GeneralControl.instance.s_firstPersonController.playerCamera;

    // turns the view to the named object by moving the mouse
    static void Face(string name)
    {
        // The words after face are joined again, so names with spaces work; an unknown name means
        // the loop never runs.
        Transform target = GameObject.Find(name)?.transform;
        for (int i = 0; target != null && i < 10; i++)
        {
            // Gives the target's direction in the eye's local axes: x right, y up, z forward.
            Vector3 d = Quaternion.Inverse(Eye().rotation) * (target.position - Eye().position);
            // For example, d = (1, 0, 1) gives yaw 45 and pitch 0; a target above the eye gives a
            // negative pitch.
            float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, pitch = -Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
            // Stops once both angles are under 0.2 degrees, or after 10 frames.
            if (Mathf.Abs(yaw) < 0.2f && Mathf.Abs(pitch) < 0.2f) break;
            // Divided by the sensitivity, so a yaw of 45 becomes a mouse x of 22.5.
            Input.mouseDelta = new Vector2(yaw, -pitch) * (1 / MouseSensitivity);
            Frames(FrameTime);
        }
    }

    public static string State()
    {
        if (Engine.currentScene == 0)
        {
            S_MainMenu menu = FindMenu();
            return $"scene=0 cameraPosition={menu.cameraPositionIndex} blackout={menu.blackoutCanvasGroup.alpha:0.00}";
        }
        S_GeneralControl general = S_GeneralControl.instance;
        S_Player p = general.player;
        S_PlayerShip ship = S_PlayerShip.instance;
        string Module(float health, bool on) => $"{health:0.#}/{(on ? "on" : "off")}";
        // voidmites counts only active, living ones; endScreen is whether Find returns the
        // end-screen window.
        return
            $"scene=1 mode={general.currentControlMode} alive={p.isAlive} health={p.healthSystem.currentHealth:0.#} stamina={p.healthSystem.currentStamina:0.#} " +
            $"oil={p.oilUnits} energy={p.energyUnits} debris={p.spaceDebrisUnits} voidolite={p.voidoliteUnits} tool={p.weaponSystem.currentWeaponToolIndex} " +
            $"position={general.s_firstPersonController.transform.position} prompt=\"{general.player.GetComponent<S_PlayerInteractor>().interactorDialog.text}\" " +
            $"generator={Module(ship.electricGenerator.systemHealth, ship.electricGenerator.moduleEnabled)} detector={Module(ship.detector.systemHealth, ship.detector.moduleEnabled)} " +
            $"thrusters={Module(ship.thrusters.systemHealth, ship.thrusters.moduleEnabled)} oilStation={ship.oilStation.rawOilMinerals}raw/{ship.oilStation.oilToConsume}ready " +
            $"voidmites={GameObject.all.Count(g => g.activeInHierarchy && g.GetComponent<M_Voidmite>() is M_Voidmite m && m.isAlive)} " +
            $"endScreen={GameObject.Find("HUD_EndScreenWindow") != null}";
    }

    public static S_MainMenu FindMenu() => GameObject.Find("MainMenu").GetComponent<S_MainMenu>();
}

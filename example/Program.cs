// The host: builds the Menu and Game scenes and the prefabs, as Unity's scene and prefab files would,
// runs the engine stand-in's frames and turns the commands typed on standard input into the player's
// input. The first argument, if any, is the PlayerPrefs file.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

const int Solid = 8; // walls, boxes and players: the beam's mask holds this layer
// Set this before any PlayerPrefs read, because the prefs file is read once on first use and its
// contents are kept from then on.
if (args.Length > 0) PlayerPrefs.file = args[0];

// Each name is both a prefab key and the tag that the built bullet gets.
string[] bullets = { "Bullet", "DeagleBullet", "VectorBullet", "AKBullet", "M249Bullet", "BarretBullet", "GrenadeBullet" };
// Prefab assets: outside every scene, since the first Load clears the objects made so far.
var assets = bullets.Append("BoxEffect").Append("Player").ToDictionary(name => name, name => new GameObject(name));
// A null bullet marks the one weapon built as a ParticleDistructor instead of a Gun. The magazine
// value sets both the starting rounds and the magazine size, so every weapon starts full.
var weapons = new (string name, string bullet, int magazine, float reloadTime, float startTimeBtwShot)[]
{
    ("Deagle", "DeagleBullet", 7, 1.5f, 0.4f), ("Glock", "Bullet", 15, 1.2f, 0.2f), ("Vector", "VectorBullet", 30, 1.8f, 0.06f),
    ("MP5", "Bullet", 30, 1.8f, 0.08f), ("AK", "AKBullet", 30, 2f, 0.1f), ("M249", "M249Bullet", 100, 4f, 0.08f),
    ("Barret", "BarretBullet", 5, 3f, 1f), ("Crossbow", "Bullet", 1, 1f, 1f), ("Grenade", "GrenadeBullet", 1, 2f, 1f),
    ("Panzer", "GrenadeBullet", 1, 3f, 1f), ("Distructor", null, 3, 3f, 2.5f),
};

Engine.Scenes["Menu"] = () =>
{
    var inputName = Obj("InputName").AddComponent<InputField>();
    var armorToggle = Obj("ArmorToggle").AddComponent<Toggle>();
    // Add takes field names and values in pairs, so here region is set to "eu" and inputName to
    // the field made above.
    Add<PhotonManager>(Obj("PhotonManager"), "region", "eu", "inputName", inputName);
    Obj("MenuGun").AddComponent<MenuGun>();
    Add<ArmorToggleControl>(Obj("ArmorToggleControl"), "armorToggle", armorToggle);
};

Engine.Scenes["Game"] = () =>
{
    // The player field gets the Player asset object, not a built copy. The spawn point sits at the
    // origin, where peers are also spawned.
    Add<GameSystem>(Obj("GameSystem"), "player", assets["Player"], "spawn", Obj("Spawn").transform,
        "pingText", Label("PingText", ""), "FPSText", Label("FPSText", ""));
    Label("TextHealth", "HP: 100");
    Label("TextArmor", "");
    Label("TextScore", "SCORE: 0");
    Label("MagazineText", "");
    Obj("LineRenderer").AddComponent<LineRenderer>().enabled = false;
    var leaderboard = Obj("Leaderboard");
    // There are ten slots, each with child Name and Score texts. The three arrays share one index,
    // so slot i shows nameText[i] and scoreText[i].
    var slots = Enumerable.Range(0, 10).Select(i => Obj("Slot" + i, leaderboard)).ToArray();
    Add<Leaderboard>(leaderboard, "refreshRate", 1f, "slots", slots,
        "nameText", slots.Select((slot, i) => Obj("Name" + i, slot).AddComponent<Text>()).ToArray(),
        "scoreText", slots.Select((slot, i) => Obj("Score" + i, slot).AddComponent<Text>()).ToArray());
    // Four unit circles lie eight units from the centre. Only Wall and Box go on the Solid layer,
    // so a raycast masked with that layer stops at them and passes through the score and dead
    // zones.
    foreach (var (tag, x, y) in new[] { ("Wall", 8f, 0f), ("Box", 0f, 8f), ("ScoreZone", 0f, -8f), ("DeadZone", -8f, 0f) })
    {
        var item = Obj(tag, null, x, y);
        item.tag = tag;
        item.layer = tag == "Wall" || tag == "Box" ? Solid : 0;
        item.AddComponent<SpriteRenderer>();
        item.AddComponent<CircleCollider2D>().radius = 1;
    }
};

// PhotonNetwork.Spawn runs this builder and then sets the position, rotation and owner, so the
// builder leaves the player at the origin.
Engine.Prefabs["Player"] = () =>
{
    var player = Obj("Player");
    player.tag = "Player";
    player.layer = Solid;
    player.AddComponent<PhotonView>();
    player.AddComponent<SpriteRenderer>();
    player.AddComponent<CircleCollider2D>().radius = 0.5f;
    var armor = Obj("Armor", player);
    armor.AddComponent<SpriteRenderer>();
    armor.SetActive(false);
    var camera = Obj("Camera", player);
    var view = camera.AddComponent<Camera>();
    camera.AddComponent<CameraMove>();
    var control = Add<PlayerControl>(player, "player", player, "playerName", Obj("Name", player).AddComponent<Text>(), "ArmorObject", armor);
    Gun ak = null;
    foreach (var w in weapons)
    {
        var weapon = Obj(w.name, player);
        weapon.AddComponent<SpriteRenderer>();
        var shotPoint = Obj("ShotPoint", weapon, 1, 0).transform;
        // These are the fields that both Gun and ParticleDistructor take. Each weapon gets the
        // camera, its own particle system and a shot point one unit along its x axis.
        object[] values = { "_camera", view, "shotPoint", shotPoint, "shoot", weapon.AddComponent<ParticleSystem>(), "magazine", w.magazine,
            "magazineSize", w.magazine, "reloadTime", w.reloadTime, "startTimeBtwShot", w.startTimeBtwShot };
        if (w.bullet == null)
            Add<ParticleDistructor>(weapon, values.Concat(new object[] { "collisionMask", (LayerMask)(1 << Solid),
                "fireAudio", weapon.AddComponent<AudioSource>(), "fadeDuration", 1f }).ToArray());
        else
        {
            var gun = Add<Gun>(weapon, values.Append("bullet").Append(assets[w.bullet]).ToArray());
            if (w.name == "AK") ak = gun;
        }
        // All weapons start inactive, and their ShotPoint children with them.
        weapon.SetActive(false);
        // The distructor goes in the PlayerControl field named ParticleDistructor, and every other
        // weapon goes in the field named after it. A name with no such field makes Set throw a
        // NullReferenceException.
        Set(control, w.bullet == null ? "ParticleDistructor" : w.name, weapon);
    }
    // _gun is the AK built in the loop, left null if the table has no AK row.
    Add<IsMine>(player, "_playerControl", control, "_gun", ak, "_camera", camera);
    return player;
};

// The foreach variable is fresh on each pass, so each builder keeps its own tag.
foreach (var tag in bullets)
    Engine.Prefabs[tag] = () =>
    {
        var bullet = Obj(tag);
        bullet.tag = tag;
        // BarretBullet gets no spread; every other bullet gets 3.
        Add<Bullet>(bullet, "nameBullet", tag, "speed", 20f, "lifeTime", 2f, "spreadAngle", tag == "BarretBullet" ? 0f : 3f, "boxEffect", assets["BoxEffect"]);
        bullet.AddComponent<PhotonView>();
        bullet.AddComponent<Rigidbody2D>();
        bullet.AddComponent<CircleCollider2D>().radius = 0.1f;
        bullet.AddComponent<SpriteRenderer>();
        return bullet;
    };

Engine.Prefabs["BoxEffect"] = () =>
{
    var effect = Obj("BoxEffect");
    effect.AddComponent<PhotonView>();
    effect.AddComponent<SpriteRenderer>();
    return effect;
};

// One frame runs before any command, so the menu's Start methods have already run.
Engine.Load("Menu");
Engine.Step();
for (string line; (line = Console.ReadLine()) != null;)
{
    // An empty line leaves no words, so word[0] throws, and the catch below reports it like any
    // bad command.
    var word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        switch (word[0])
        {
            // This keeps everything after "type ", spaces included: "type red fox" sets the text
            // to "red fox".
            case "type": Find<InputField>("InputName").text = line.Length > 5 ? line.Substring(5) : ""; break;
            case "click": Click(word[1]); break;
            case "toggle":
                var toggle = Find<Toggle>("ArmorToggle");
                toggle.isOn = !toggle.isOn;
                // The toggle is flipped before ArmorEnable is sent to the first active object that
                // has that method.
                Click("ArmorEnable");
                break;
            // Key names follow KeyCode, e.g. "hold W" or "hold Mouse0". Holding a key that is
            // already held changes nothing, since held is a set.
            case "hold": Input.held.Add(Enum.Parse<KeyCode>(word[1])); break;
            case "release": Input.held.Remove(Enum.Parse<KeyCode>(word[1])); break;
            // Positions are screen pixels, where (400, 300) is the screen centre and maps to the
            // camera's position.
            case "mouse": Input.mousePosition = new Vector3(Number(word[1]), Number(word[2])); break;
            case "wait":
                // Seconds become whole frames: "wait 1" runs 1 / 0.02 = 50 frames, and "wait 0.5"
                // runs 25.
                for (int frames = (int)MathF.Round(Number(word[1]) / Engine.FrameTime); frames > 0; frames--) Engine.Step();
                break;
            case "peer":
                var room = PhotonNetwork.CurrentRoom;
                // With no room joined, room is null, so this line throws and is reported as a
                // failed command. A full room refuses the peer.
                if (room.Players.Count >= room.MaxPlayers) throw new InvalidOperationException("the room is full");
                var peer = new Player { NickName = word[1] };
                room.Players.Add(peer);
                // A peer joins with a starting score, e.g. "peer red 5".
                peer.AddScore(int.Parse(word[2]));
                // The peer's player spawns at the origin owned by the peer, so its PhotonView is
                // not the local player's.
                PhotonNetwork.Spawn("Player", new Vector3(0, 0), Quaternion.identity, peer);
                break;
            case "peerfire":
                // The arguments are peer name, prefab, x, y and angle in degrees, e.g. "peerfire
                // red AKBullet 0 0 90". First throws when no player has that name.
                PhotonNetwork.Spawn(word[2], new Vector3(Number(word[3]), Number(word[4])), Quaternion.Euler(0, 0, Number(word[5])),
                    PhotonNetwork.PlayerList.First(p => p.NickName == word[1]));
                break;
            case "show": Show(); break;
            default: throw new FormatException("no such command");
        }
    }
    catch (Exception e)
    {
        // The failed command is printed, and reading goes on with the next line.
        Console.WriteLine("cannot do '" + line + "': " + e.Message);
    }
}

GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
{
    var o = new GameObject(name);
    // The parent is set before the position, so x and y are world coordinates that get turned into
    // the child's local ones.
    o.transform.parent = parent?.transform;
    o.transform.position = new Vector3(x, y);
    return o;
}

Text Label(string name, string text)
{
    var label = Obj(name).AddComponent<Text>();
    label.text = text;
    return label;
}

// Sets serialized fields, public or private, as a scene or prefab file does.
T Add<T>(GameObject o, params object[] fields) where T : Component, new()
{
    var component = o.AddComponent<T>();
    // Fields come in name, value pairs; an odd count reads past the array and throws.
    for (int i = 0; i < fields.Length; i += 2) Set(component, (string)fields[i], fields[i + 1]);
    return component;
}

// With these flags, GetField finds fields declared on the component's own type and inherited
// public or protected ones, but not private fields of a base class. A name it cannot find gives
// null, and SetValue then throws.
void Set(object target, string field, object value) =>
    target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

// This takes the first active object with that name; when none is active, GetComponent is called
// on null and throws.
T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

// Parsing uses the invariant culture, so "0.5" reads the same whatever the machine's locale.
float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

// Output always has two decimals and a dot, e.g. 1.5 prints as 1.50.
string Decimals(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);

// A button or toggle wired to a public method of a behaviour in the scene.
void Click(string method) => Engine.Objects.First(o => o.activeInHierarchy &&
    o.GetComponents<MonoBehaviour>().Any(b => b.GetType().GetMethod(method, Type.EmptyTypes) != null)).SendMessage(method);

// Prints the scene name, then for each active object its texts, its sprite with tag and position,
// and an enabled beam's two ends and start alpha.
void Show()
{
    Console.WriteLine("scene " + Engine.scene);
    foreach (var o in Engine.Objects.Where(o => o.activeInHierarchy))
    {
        foreach (var text in o.GetComponents<Text>()) Console.WriteLine($"text {o.name}: {text.text}");
        foreach (var field in o.GetComponents<InputField>()) Console.WriteLine($"text {o.name}: {field.text}");
        var p = o.transform.position;
        if (o.GetComponent<SpriteRenderer>() != null) Console.WriteLine($"sprite {o.name} {o.tag} {Decimals(p.x)} {Decimals(p.y)}");
        var line = o.GetComponent<LineRenderer>();
        if (line != null && line.enabled)
        {
            Vector3 from = line.GetPosition(0), to = line.GetPosition(1);
            Console.WriteLine($"line {Decimals(from.x)} {Decimals(from.y)} {Decimals(to.x)} {Decimals(to.y)} alpha {Decimals(line.startColor.a)}");
        }
    }
}

/*
 * Plays the example host as a separate process for each test. Each test builds a newline-separated
 * script of waits, clicks, key holds, mouse moves, simulated peers and their shots, and `show`
 * dumps, then checks the text the host prints back. Run is the only way to reach the host and
 * returns its output split into one part per `show`. A prefs path links runs: when two Run calls
 * get the same path, the second sees what the first saved. Sprites reads x and y from the sprite
 * lines of one dump.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Each test plays the host in example/ as a player would: commands in, what it prints out.</summary>
public class JobTests
{
    /// <summary>
    /// The wait before the click matters: Job04 shows that a click sent at once leaves the host in
    /// Menu.
    /// </summary>
    const string Join = "wait 0.1\nclick CreateRoomButton\nwait 0.2\n";
    // Past the 3 s after spawning in which the player cannot be hit, with Bob in the room.
    const string Hittable = Join + "wait 3\npeer Bob 0\n";
    // Five bullets of five kinds that hit at once, in this order.
    const string Volley = "peerfire Bob Bullet 4 0 180\npeerfire Bob DeagleBullet -4 0 0\npeerfire Bob VectorBullet 0 4 270\n" +
        "peerfire Bob AKBullet 0 -4 90\npeerfire Bob M249Bullet 2.83 2.83 225\nwait 0.3\nshow\n";

    /// <summary>Runs the host in its own process, so no static state passes between tests; a part a `show`.
    /// An exception that a script throws in a frame fails the test.</summary>
    static string[] Run(string commands, string prefs = null)
    {
        var dll = Path.Combine(AppContext.BaseDirectory, "Example.dll");
        // When no prefs path is given, a fresh one is used, so the run starts with nothing saved.
        var start = new ProcessStartInfo("dotnet", $"\"{dll}\" \"{prefs ?? NewPrefs()}\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using var host = Process.Start(start);
        // The whole script is written before stdin is closed, and closing it gives the host end of
        // input; without that, ReadToEnd below would not return.
        host.StandardInput.Write(commands);
        host.StandardInput.Close();
        // All output is read before WaitForExit, so the host cannot block on a full output pipe
        // while the test waits for it to exit.
        var output = host.StandardOutput.ReadToEnd();
        host.WaitForExit();
        Assert.DoesNotContain("Exception:", output);
        // Part 0 holds what was printed before the first show. Each later part starts with a scene
        // name and also carries log lines printed up to the next show.
        return output.Split("scene ");
    }

    /// <summary>A PlayerPrefs file of a test's own, beside the test build; there is none until a value is saved.</summary>
    static string NewPrefs() => Path.Combine(AppContext.BaseDirectory, Guid.NewGuid() + ".prefs");

    /// <summary>
    /// Lines read "sprite name tag x y", so fields 3 and 4 are the position. The trailing space
    /// keeps "AK" from matching AKBullet, and a name like "Player Player" also pins the tag.
    /// </summary>
    static (float x, float y)[] Sprites(string shown, string name) => shown.Split('\n')
        .Where(line => line.StartsWith("sprite " + name + " ")).Select(line => line.Split(' '))
        .Select(w => (float.Parse(w[3], CultureInfo.InvariantCulture), float.Parse(w[4], CultureInfo.InvariantCulture))).ToArray();

    [Fact]
    public void Job01_PlayerName()
    {
        // A typed name that was never saved leaves the leaderboard row as unnamed.
        Assert.Contains("text Name0: unnamed", Run("type Ann\n" + Join + "show\n")[1]);
        var prefs = NewPrefs();
        Run("type Ann\nclick SaveName\n", prefs);
        // Same prefs as the saving run: the name comes back in the menu input field and in both
        // game labels.
        var shown = Run("show\n" + Join + "show\n", prefs);
        Assert.Contains("text InputName: Ann", shown[1]);
        Assert.Contains("text Name0: Ann", shown[2]);
        Assert.Contains("text Name: Ann", shown[2]);
    }

    [Fact]
    public void Job02_WeaponChoice()
    {
        var shown = Run("click SaveBarret\n" + Join + "show\n")[1];
        Assert.Contains("text MagazineText: 5/5", shown);
        // Only the weapon sprite is untagged, so this checks that the Barret is the one weapon
        // shown.
        Assert.Equal(new[] { "Barret" }, shown.Split('\n').Where(l => l.StartsWith("sprite") && l.Contains(" Untagged")).Select(l => l.Split(' ')[1]));
    }

    [Fact]
    public void UnknownWeaponNameGivesTheAK()
    {
        var prefs = NewPrefs();
        // Prefs are one key, a tab and a value per line; Laser is no known weapon, so the host
        // falls back to the AK and its 30 rounds.
        File.WriteAllText(prefs, "nameGun\tLaser\n");
        var shown = Run(Join + "show\n", prefs)[1];
        Assert.Contains("sprite AK ", shown);
        Assert.Contains("text MagazineText: 30/30", shown);
    }

    [Fact]
    public void Job03_Armor()
    {
        // With armor on, holding D for one second ends at x 6, not the 9 of Job06. The 2.2 s wait
        // puts the shot past the 3 s in which the player cannot be hit.
        var shown = Run("toggle\n" + Join + "show\nhold D\nwait 1\nrelease D\nwait 2.2\npeer Bob 0\n" +
            "peerfire Bob AKBullet 6 4 270\nwait 0.3\nshow\nwait 2\nshow\n");
        Assert.Contains("text TextArmor: ARMOR: 50", shown[1]);
        Assert.Contains("sprite Armor Untagged 0.00 0.00", shown[1]);
        Assert.Contains("sprite Player Player 6.00 0.00", shown[2]);
        Assert.Contains("text TextArmor: Armor: 40", shown[2]);
        Assert.Contains("text TextArmor: ARMOR: 50", shown[3]);
    }

    [Fact]
    public void Job04_ConnectAndJoin_NotBeforeTheConnection()
    {
        // The first shot lands inside the 3 s after spawning and leaves HP at 100; the second, 2.5
        // s later, takes it to 90.
        var shown = Run("click CreateRoomButton\nwait 0.2\nshow\n" + Join + "show\npeer Bob 0\npeerfire Bob AKBullet 4 0 180\nwait 0.3\nshow\n" +
            "wait 2.5\npeerfire Bob AKBullet 4 0 180\nwait 0.3\nshow\n");
        Assert.StartsWith("Menu", shown[1]);
        Assert.Contains("Вы подключены к eu", shown[0]);
        Assert.Contains("Создана комната с именем Room\nВы подключились к комнате", shown[1]);
        Assert.StartsWith("Game", shown[2]);
        Assert.Contains("sprite Player Player 0.00 0.00", shown[2]);
        Assert.Contains("text TextHealth: HP: 100", shown[3]);
        Assert.Contains("text TextHealth: HP: 90", shown[4]);
    }

    [Fact]
    public void Job05_HUD()
    {
        var shown = Run(Join + "show\n")[1];
        // The trailing newline pins each value, so that HP: 100 cannot also pass as HP: 1000.
        foreach (var label in new[] { "PingText: PING:0", "FPSText: FPS: 50", "TextHealth: HP: 100", "TextArmor: ARMOR: 0", "TextScore: SCORE: 0", "MagazineText: 30/30" })
            Assert.Contains("text " + label + "\n", shown);
    }

    [Fact]
    public void Job06_Movement()
    {
        // One second of D moves the player 9 units along x.
        Assert.Contains("sprite Player Player 9.00 0.00", Run(Join + "hold D\nwait 1\nrelease D\nshow\n")[1]);
    }

    [Fact]
    public void Reload_HalvesSpeed_AndASecondRDoesNotStackAReload()
    {
        // R held during the move halves the distance to 4.5. The P burst fires five rounds; had
        // the second R queued a reload, the magazine would be full again by the last show.
        var shown = Run(Join + "hold R\nwait 0.02\nhold D\nwait 1\nrelease D\nrelease R\nshow\nwait 0.5\nhold R\nwait 0.1\nrelease R\n" +
            "wait 0.5\nhold P\nwait 0.45\nrelease P\nwait 1\nshow\n");
        Assert.Contains("sprite Player Player 4.50 0.00", shown[1]);
        Assert.Contains("text MagazineText: 25/30", shown[2]);
    }

    [Fact]
    public void Job07_AimFireReload()
    {
        // Screen point 400 500 aims straight up. The magazine is empty after about 3 s of holding,
        // refills after release, and a manual R also refills it.
        var shown = Run(Join + "mouse 400 500\nwait 0.1\nhold Mouse0\nwait 0.3\nshow\nwait 3\nshow\nrelease Mouse0\nwait 2\nshow\n" +
            "hold P\nwait 0.2\nrelease P\nhold R\nwait 0.1\nrelease R\nshow\nwait 2\nshow\n");
        Assert.Contains("text MagazineText: 27/30", shown[1]);
        var bullets = Sprites(shown[1], "AKBullet");
        Assert.Equal(3, bullets.Length);
        Assert.All(bullets, b => Assert.True(Math.Abs(b.x) < 0.4 && b.y > 1));
        Assert.Contains("text MagazineText: 0/30", shown[2]);
        Assert.Contains("text MagazineText: 30/30", shown[3]);
        Assert.Contains("text MagazineText: 28/30", shown[4]);
        Assert.Contains("text MagazineText: 30/30", shown[5]);
    }

    [Theory]
    [InlineData("AK", "25/30")]
    [InlineData("Distructor", "2/3")]
    public void AReloadCutShortByLeaving_DoesNotStopTheNextGame(string weapon, string magazine)
    {
        // Leaving mid-reload and rejoining must still let the weapon fire: five AK rounds, or one
        // Distructor shot.
        var shown = Run("click Save" + weapon + "\n" + Join + "hold R\nwait 0.5\nrelease R\nclick LeaveRoom\n" + Join + "hold P\nwait 0.5\nrelease P\nshow\n");
        Assert.Contains("text MagazineText: " + magazine, shown[1]);
    }

    [Fact]
    public void Job08_BulletFlight()
    {
        // 400 100 aims down and 600 300 aims right. The bullets aimed down must differ in x/y,
        // which shows spread, and the bullets aimed right must stop short of x 7.2.
        var shown = Run(Join + "mouse 400 100\nwait 0.1\nhold P\nwait 0.4\nrelease P\nshow\nwait 2\nshow\nmouse 600 300\nwait 0.1\nhold P\nwait 0.6\nshow\n");
        var down = Sprites(shown[1], "AKBullet");
        Assert.True(down.Length == 4 && down.All(b => b.y < -1) && down.Select(b => b.x / b.y).Distinct().Count() > 1);
        Assert.Empty(Sprites(shown[2], "AKBullet"));
        var right = Sprites(shown[3], "AKBullet");
        Assert.NotEmpty(right);
        Assert.All(right, b => Assert.True(b.x < 7.2));
        // Another player's bullets are its client's to end and to leave effects for, not this one's.
        shown = Run(Join + "peer Bob 0\npeerfire Bob BarretBullet 0 5 90\npeerfire Bob AKBullet 5 0 0\nwait 0.3\nshow\n");
        // Bob's bullets leave no box effect, and his rightward AK bullet is still in flight.
        Assert.DoesNotContain("sprite BoxEffect", shown[1]);
        Assert.Single(Sprites(shown[1], "AKBullet"));
    }

    [Theory]
    [InlineData("AK", "400 500", false, false)]
    [InlineData("Barret", "400 500", true, true)]
    [InlineData("Barret", "600 300", false, false)]
    [InlineData("Grenade", "400 500", true, false)]
    [InlineData("Grenade", "600 300", true, false)]
    public void BulletsPassOrEndAtBoxesAndWalls(string weapon, string mouse, bool passes, bool boxEffect)
    {
        var shown = Run("click Save" + weapon + "\n" + Join + "mouse " + mouse + "\nwait 0.1\nhold P\nwait 0.02\nrelease P\nwait 0.6\nshow\n")[1];
        // A bullet counts as passing when any one has gone beyond 9.5 in x or y; the cases show
        // that a box effect appears only where a Barret bullet passes.
        Assert.Equal(passes, Sprites(shown, weapon + "Bullet").Any(b => b.x > 9.5 || b.y > 9.5));
        Assert.Equal(boxEffect, shown.Contains("sprite BoxEffect"));
    }

    [Fact]
    public void Job09_DamageAndDeath()
    {
        var shown = Run(Hittable + Volley + "peerfire Bob GrenadeBullet 4 0 180\nwait 0.3\nshow\n");
        // The volley costs 76 HP; the grenade then kills, which sends the host back to Menu with
        // no player sprite.
        Assert.Contains("text TextHealth: HP: 24", shown[1]);
        Assert.StartsWith("Menu", shown[2]);
        Assert.DoesNotContain("sprite Player", shown[2]);
    }

    [Fact]
    public void Armor_TakesAHitOnlyWhenItCoversIt()
    {
        // 50 armor: the Bullet takes 20 of it, the Deagle's 34 goes to health, the rest to armor.
        var shown = Run("toggle\n" + Hittable + Volley + "peerfire Bob BarretBullet 4 0 180\nwait 0.3\nshow\n");
        // HP drops only by the Deagle's 34, while armor pays 42 for the other four hits; the
        // Barret then kills.
        Assert.Contains("text TextHealth: HP: 66\ntext TextArmor: Armor: 8", shown[1]);
        Assert.StartsWith("Menu", shown[2]);
        shown = Run("toggle\n" + Hittable + "peerfire Bob BarretBullet 4 0 180\nwait 0.3\nshow\npeerfire Bob GrenadeBullet 4 0 180\nwait 0.3\nshow\n");
        // Alone, the Barret takes all 50 armor and 50 HP, and the grenade that follows kills.
        Assert.Contains("text TextHealth: HP: 50\ntext TextArmor: Armor: 0", shown[1]);
        Assert.StartsWith("Menu", shown[2]);
    }

    [Fact]
    public void Job10_Regeneration()
    {
        var shown = Run(Hittable + "peerfire Bob AKBullet 4 0 180\nwait 0.3\nshow\nwait 1\nshow\nwait 5\nshow\nwait 1\nshow\n");
        Assert.Contains("text TextHealth: HP: 90", shown[1]);
        // Regeneration gives 2 HP in the first second after the hit. HP is back to 100 five
        // seconds later and stays at 100.
        Assert.Contains("text TextHealth: HP: 92", shown[2]);
        Assert.Contains("text TextHealth: HP: 100", shown[3]);
        Assert.Contains("text TextHealth: HP: 100", shown[4]);
    }

    [Fact]
    public void Job11_Zones()
    {
        // S moves the player into a zone that adds score; W plus A moves it into one that costs
        // health.
        var shown = Run(Join + "wait 3\nhold S\nwait 0.8\nrelease S\nwait 1\nshow\nhold W\nhold A\nwait 0.8\nrelease W\nrelease A\nwait 0.5\nshow\n");
        var score = int.Parse(shown[1].Split("text TextScore: SCORE: ")[1].Split('\n')[0]);
        // The range allows for timing: the score rises while the player stands in the zone.
        Assert.InRange(score, 50, 60);
        Assert.Contains("text Score0: ", shown[1]);
        Assert.DoesNotContain("text Score0: 0\n", shown[1]);
        Assert.InRange(int.Parse(shown[2].Split("text TextHealth: HP: ")[1].Split('\n')[0]), 70, 80);
    }

    [Fact]
    public void Job12_Leaderboard()
    {
        var shown = Run(Join + "peer Bob 5\npeer Cy 2\nwait 1\nshow\nwait 2\nhold S\nwait 0.8\nrelease S\nwait 1\nshow\n");
        // The rows are sorted by score, highest first, and there are only three; the local player
        // with 0 comes last.
        Assert.Contains("text Name0: Bob\ntext Name1: Cy\ntext Name2: unnamed\ntext Score0: 5\ntext Score1: 2\ntext Score2: 0\n", shown[1]);
        Assert.DoesNotContain("Name3", shown[1]);
        // After scoring in the zone, the local player tops the board.
        Assert.Contains("text Name0: unnamed\ntext Name1: Bob\ntext Name2: Cy\n", shown[2]);
    }

    [Fact]
    public void Job13_Camera()
    {
        var shown = Run(Join + "peer Bob 0\nhold D\nwait 0.5\nrelease D\nmouse 400 500\nwait 0.1\nhold Mouse0\nwait 0.3\nshow\n")[1];
        Assert.Contains("sprite Player Player 4.50 0.00", shown);
        // The same screen point as in Job07 still sends bullets straight above the player, now at
        // x 4.5, so the aim follows the player's position.
        Assert.All(Sprites(shown, "AKBullet"), b => Assert.True(Math.Abs(b.x - 4.5f) < 0.4 && b.y > 1));
    }

    [Fact]
    public void Job14_RemotePlayers()
    {
        var shown = Run(Join + "peer Bob 0\nhold D\nhold Mouse0\nwait 1\nshow\n")[1];
        // The local player comes first at 9,0, and Bob stays at 0,0.
        Assert.Equal(new[] { (9f, 0f), (0f, 0f) }, Sprites(shown, "Player Player"));
        Assert.Single(Sprites(shown, "AK"));
        // No name was typed, so the in-game name label is empty.
        Assert.Contains("text Name: \n", shown);
    }

    [Fact]
    public void Job15_BeamWeapon()
    {
        // One Distructor shot, then aim down at 400 200 and a second shot.
        var shown = Run("click SaveDistructor\n" + Join + "hold P\nwait 0.1\nrelease P\nwait 1.9\nshow\nwait 0.1\nshow\nwait 1\nshow\n" +
            "mouse 400 200\nwait 0.5\nhold P\nwait 0.1\nrelease P\nwait 2\nshow\nwait 1\nshow\n");
        // At 2.0 s no beam is drawn yet, but the hit on the Wall is already logged and one charge
        // is used.
        Assert.DoesNotContain("line ", shown[1]);
        Assert.Contains("text MagazineText: 2/3", shown[1]);
        Assert.Contains("Попадание в объект: Wall", shown[1]);
        // The beam runs from 1,0 to the wall at 7,0 and has fully faded one second later.
        Assert.Contains("line 1.00 0.00 7.00 0.00 alpha 0.9", shown[2]);
        Assert.Contains("line 1.00 0.00 7.00 0.00 alpha 0.00", shown[3]);
        // With nothing below, the beam is 1000 long; the pattern allows for negative zero in x.
        Assert.Matches(@"line -?0.00 -1.00 -?0.00 -1001.00 alpha 0.9", shown[4]);
        Assert.Contains(" -1001.00 alpha 0.00", shown[5]);
        Assert.DoesNotContain("Попадание", shown[3]);
    }

    [Fact]
    public void Job16_LeaveTheRoom()
    {
        var shown = Run("type Ann\nclick SaveName\n" + Join + "click LeaveRoom\nwait 0.1\nshow\n" + Join + "show\n");
        // Leaving returns the host to Menu with the saved name still in the field, and a new room
        // can be created and joined.
        Assert.StartsWith("Menu", shown[1]);
        Assert.Contains("text InputName: Ann", shown[1]);
        Assert.Contains("Создана комната с именем Room", shown[1]);
        Assert.StartsWith("Game", shown[2]);
    }
}

// The script's jobs, through Main as the stand-in host creates it, on the stand-in's world. The world is
// shared, so the tests stay in this one class, which xunit runs one test at a time.
using System;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

/// <summary>
/// Each test gets a new instance, so the constructor rebuilds the world and loads a new Main before
/// every test. Main's private fields are read and written by name through reflection, so renaming
/// one breaks these tests only when they run.
/// </summary>
public class MainTests
{
    readonly StringWriter output = new StringWriter();
    readonly Main main;
    readonly Ped person;

    public MainTests()
    {
        // This must come before NewWorld and Load, so that what Main prints while it is created,
        // such as its animation requests, reaches this test's writer.
        Console.SetOut(output);
        Host.NewWorld();
        // NewWorld adds the player's character first, at index 0, and then this ped 3 m in front
        // of him.
        person = (Ped)World.Entities[1];
        Host.Load(typeof(Main).Assembly);
        // Single fails the setup if the assembly holds any Script besides Main.
        main = (Main)Host.Scripts.Single();
    }

    static object Get(Main script, string field)
    {
        // GetField gives null for an unknown name, so a misspelt field fails with a
        // NullReferenceException rather than an assertion.
        return typeof(Main).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(script);
    }

    object Get(string field)
    {
        return Get(main, field);
    }

    void Set(string field, object value)
    {
        typeof(Main).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, value);
    }

    // Starts a game, then gives the player the turn with the chambers forced.
    void StartPlayersTurn(int currentChamber, int chamberWithBullet)
    {
        Host.KeyDown(Keys.J);
        GivePlayerTheTurn(currentChamber, chamberWithBullet);
    }

    void GivePlayerTheTurn(int currentChamber, int chamberWithBullet)
    {
        // These values replace Main's own random draws, so a test fixes whose turn it is (1 being
        // the player's) and where the bullet sits.
        Set("whosTurn", 1);
        Set("currentChamber", currentChamber);
        Set("chamberWithBullet", chamberWithBullet);
    }

    [Fact]
    public void LoadTakesTheStartKeyFromTheIniAsksForBothAnimationsAndLoadsBothSounds()
    {
        Assert.Equal(Keys.J, Get("StartRussianRoulette"));
        Assert.Contains("native REQUEST_ANIM_DICT(\"mp_suicide\")", output.ToString());
        Assert.Contains("native REQUEST_ANIM_DICT(\"weapons@pistol_1h@gang\")", output.ToString());
        Assert.NotNull(((SoundPlayer)Get("SpinChamber")).Stream);
        Assert.NotNull(((SoundPlayer)Get("EmptyChamber")).Stream);
        // The shipped ini is overwritten in place, so the finally block writes it back even when
        // an assertion fails; without it, later tests would start with another key.
        string path = Path.Combine("scripts", "RussianRoulette.ini");
        string shipped = File.ReadAllText(path);
        try
        {
            File.WriteAllText(path, "[Controls]\nStartRussianRoulette = K\n");
            Assert.Equal(Keys.K, Get(new Main(), "StartRussianRoulette"));
            File.WriteAllText(path, "[Controls]\n");
            // A section without the key and a missing file must both give J, so J is Main's own
            // fallback and not only the ini's value.
            Assert.Equal(Keys.J, Get(new Main(), "StartRussianRoulette"));
            File.Delete(path);
            Assert.Equal(Keys.J, Get(new Main(), "StartRussianRoulette"));
        }
        finally
        {
            File.WriteAllText(path, shipped);
        }
    }

    [Fact]
    public void StartKeyNearAPersonSeatsHimAtATableAndDrawsTheGame()
    {
        Host.KeyDown(Keys.J);
        Prop[] props = World.Entities.OfType<Prop>().ToArray();
        // Split drops the " #n" handle that Entity appends to each name, leaving the model, in the
        // order the props were created.
        Assert.Equal(new[] { "prop_chair_02", "prop_table_05", "prop_chair_02" }, props.Select(prop => prop.ToString().Split(' ')[0]));
        Assert.Same(person, Get("Opponent"));
        Assert.True(person.IsPersistent);
        Assert.Equal(props[2].Position, person.Position);
        Assert.InRange((int)Get("whosTurn"), 1, 2);
        Assert.InRange((int)Get("chamberWithBullet"), 1, 6);
        Assert.InRange((int)Get("currentChamber"), 1, 6);
        Assert.True((bool)Get("IsPlaying"));
        Assert.Contains("screen fades in", output.ToString());
    }

    [Fact]
    public void NothingStartsUnlessTheFirstPedWithin7MetresIsALivingHuman()
    {
        // At 8 m he stands outside the 7 m range.
        person.Position = new Vector3(0f, 8f, 0f);
        Host.KeyDown(Keys.J);
        // The dog comes before the new person in the world's list, so it is the first ped found
        // and blocks the start even though a human stands just as near.
        new Ped("dog", new Vector3(0f, 2f, 0f), false);
        new Ped("person", new Vector3(0f, 2f, 0f), true);
        Host.KeyDown(Keys.J);
        person.Position = new Vector3(0f, 3f, 0f);
        person.Kill();
        Host.KeyDown(Keys.J);
        // None of the three tries may have built the table.
        Assert.Empty(World.Entities.OfType<Prop>());
        Assert.False((bool)Get("IsPlaying"));
    }

    [Fact]
    public void PlayersTurnShowsTheThreeControls()
    {
        StartPlayersTurn(1, 3);
        Host.Tick();
        // On a keyboard these are Q, F and Space, the keys the following tests press.
        Assert.Contains("~INPUT_COVER~ Pull the trigger.~n~~INPUT_JUMP~ Shoot opponent.~n~~INPUT_ENTER~ Spin chamber.", output.ToString());
    }

    [Fact]
    public void PullingTheTriggerFiresTheNextChamberWrappingFrom6To1()
    {
        StartPlayersTurn(1, 3);
        // From chamber 1 the trigger fires chamber 2, which is empty, so the turn passes to the
        // opponent (2).
        Host.KeyDown(Keys.Q);
        Assert.Equal(2, Get("currentChamber"));
        Assert.Equal(2, Get("whosTurn"));
        Assert.False(Game.Player.Character.IsDead);
        GivePlayerTheTurn(6, 1);
        // From 6 the next chamber wraps to 1, where the bullet is.
        Host.KeyDown(Keys.Q);
        Assert.True(Game.Player.Character.IsDead);
    }

    [Fact]
    public void ShootingTheOpponentEmptyFiresTheFollowingChamberAtThePlayer()
    {
        StartPlayersTurn(1, 4);
        // The shot at him fires chamber 2 and the following one, 3, is fired at the player; with
        // the bullet in 4 both are empty.
        Host.KeyDown(Keys.Space);
        Assert.Equal(3, Get("currentChamber"));
        Assert.Equal(2, Get("whosTurn"));
        GivePlayerTheTurn(1, 3);
        // Now the shot at him (chamber 2) is empty and chamber 3, fired at the player, holds the
        // bullet.
        Host.KeyDown(Keys.Space);
        Assert.True(Game.Player.Character.IsDead);
        Assert.False(person.IsDead);
    }

    [Fact]
    public void SpinningDrawsANewChamberAndKeepsThePlayersTurn()
    {
        // Chamber 0 lies outside 1 to 6, so the range check shows that the spin drew a new
        // chamber.
        StartPlayersTurn(0, 3);
        Host.KeyDown(Keys.F);
        Assert.InRange((int)Get("currentChamber"), 1, 6);
        Assert.Equal(1, Get("whosTurn"));
    }

    [Fact]
    public void OpponentsEmptyTurnHandsTheTurnBackWithoutHisPistol()
    {
        Host.KeyDown(Keys.J);
        // No chamber number is 0, so none of his shots can fire the bullet.
        Set("chamberWithBullet", 0);
        // His move is drawn at random, so his turns go on until one of them has aimed at the player too.
        for (int turn = 0; turn < 100 && !output.ToString().Contains("aim_med_loop"); turn++)
        {
            Set("whosTurn", 2);
            // Every tick must end his turn: it returns to 1, and his weapons being removed is the
            // last line printed.
            Host.Tick();
            Assert.Equal(1, Get("whosTurn"));
            Assert.EndsWith(person + "'s weapons removed", output.ToString().Trim());
        }
        Assert.Contains("aim_med_loop", output.ToString());
    }

    [Fact]
    public void PlayersDeathClearsTheTableAndTheOpponent()
    {
        StartPlayersTurn(1, 2);
        Host.KeyDown(Keys.Q);
        Host.Tick();
        // Only the player's character may remain: the props and the opponent are deleted.
        Assert.Equal(new Entity[] { Game.Player.Character }, World.Entities);
        Assert.False((bool)Get("IsPlaying"));
    }

    [Fact]
    public void OpponentsDeathClearsTheTableLeavesHisBodyAndFreesTheStartKey()
    {
        StartPlayersTurn(2, 3);
        // From chamber 2 the shot at him fires chamber 3, which holds the bullet.
        Host.KeyDown(Keys.Space);
        Host.Tick();
        // His body stays in the world, but it is released to the game rather than kept persistent.
        Assert.Equal(new Entity[] { Game.Player.Character, person }, World.Entities);
        Assert.Contains(Game.Player.Character + "'s tasks cleared", output.ToString());
        Assert.Contains(person + " released to the game", output.ToString());
        new Ped("person", new Vector3(0f, 2f, 0f), true);
        // The dead body stands nearer the start of the list than the new person, so it is removed
        // to let J find a living human first; a game starting then shows the start key works
        // again.
        person.Delete();
        Host.KeyDown(Keys.J);
        Assert.True((bool)Get("IsPlaying"));
    }

    [Fact]
    public void NoWantedLevelWhileAGameRuns()
    {
        StartPlayersTurn(1, 3);
        // This is set after the game has started, so only the next tick can have cleared it.
        Game.Player.WantedLevel = 3;
        Host.Tick();
        Assert.Equal(0, Game.Player.WantedLevel);
    }
}

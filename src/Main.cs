/*
 * Runs a Russian roulette mini-game between the player and a nearby ped. A configurable key seats
 * the player and the first living human ped found within 7 units at a table built from spawned
 * props, and then the two take turns. Shared fields hold the state: currentChamber and
 * chamberWithBullet each range from 1 to 6, and whosTurn is 1 for the player, 2 for the opponent
 * and 420 once a game is over. OnKeyDown starts the game and resolves the player's choices, while
 * OnTick shows the prompt, plays the opponent's turn and tears everything down when either side
 * dies. Wait calls block the script between animations, sounds and fades.
 */
using System;
using System.Media;
using GTA;
using GTA.Native;
using GTA.Math;
using System.Windows.Forms;

public class Main : Script
{
    /// <summary>
    /// Spawned when a game starts and deleted when it ends, whichever side dies.
    /// </summary>
    Prop PlayerChair;
    Prop PedChair;
    Prop Table;
    /// <summary>
    /// Made persistent for the match. It is deleted if the player dies, but only released back to
    /// the game if it dies itself.
    /// </summary>
    Ped Opponent;
    SoundPlayer SpinChamber;
    SoundPlayer EmptyChamber;
    /// <summary>
    /// Chamber under the hammer, 1 to 6. Every trigger pull first advances it, wrapping 6 to 1, and
    /// then compares it with chamberWithBullet.
    /// </summary>
    int currentChamber;
    /// <summary>
    /// Chosen once per game and never changed by a spin, so only currentChamber moves.
    /// </summary>
    int chamberWithBullet;
    /// <summary>
    /// Starts at 0 and is set to 420 after a game, so the action checks that need 1 and the
    /// opponent turn that needs 2 stay inactive outside a game.
    /// </summary>
    int whosTurn;
    bool IsPlaying = false;
    Keys StartRussianRoulette;
    ScriptSettings IniSettings;
    public Main()
    {
        // The path is relative, so the INI is expected in the scripts folder.
        IniSettings = ScriptSettings.Load("scripts\\RussianRoulette.ini");
        Tick += OnTick;
        KeyDown += OnKeyDown;
        SpinChamber = new SoundPlayer(RussianRoulette.Resources.spinchamber);
        EmptyChamber = new SoundPlayer(RussianRoulette.Resources.emptychamber);
        // Both animation dictionaries are requested up front so later TASK_PLAY_ANIM calls can use
        // them: mp_suicide for aiming at oneself and the gang pistol set for aiming across the
        // table.
        Function.Call(Hash.REQUEST_ANIM_DICT, "mp_suicide");
        Function.Call(Hash.REQUEST_ANIM_DICT, "weapons@pistol_1h@gang");
        // OnTick runs about every millisecond, which the per-frame help text relies on.
        Interval = 1;
        // Falls back to J when the INI has no Controls/StartRussianRoulette entry.
        StartRussianRoulette = IniSettings.GetValue<Keys>("Controls", "StartRussianRoulette", Keys.J);
    }
    void OnTick(object sender, EventArgs e)
    {
        if(IsPlaying)
        {
            // Cleared on every tick of a game, so the shootings leave the player with no wanted
            // level.
            Game.Player.WantedLevel = 0;
        }
        if(IsPlaying == true && whosTurn == 1 && Opponent.IsDead == false)
        {
            // The ~INPUT_...~ tokens show as control icons: Cover pulls the trigger on oneself,
            // Jump shoots the opponent and Enter spins.
            DisplayHelpTextThisFrame("~INPUT_COVER~ Pull the trigger.~n~~INPUT_JUMP~ Shoot opponent.~n~~INPUT_ENTER~ Spin chamber.");
        }
        if(IsPlaying == true && Game.Player.Character.IsDead == true)
        {
            // After the player dies, the script waits 9.5 seconds before removing the props and
            // the opponent and ending the game.
            Wait(9500);
            PlayerChair.Delete();
            PedChair.Delete();
            Table.Delete();
            Opponent.Delete();
            whosTurn = 420;
            IsPlaying = false;
        }
        if(IsPlaying == true && Opponent.IsDead == true)
        {
            Wait(2000);
            Game.FadeScreenOut(500);
            Wait(2000);
            // Clearing the player's tasks immediately takes them out of the seated scenario before
            // the chairs are deleted.
            Game.Player.Character.Task.ClearAllImmediately();
            PlayerChair.Delete();
            PedChair.Delete();
            Table.Delete();
            // The dead opponent is handed back to the game rather than deleted, and the reference
            // is cleared.
            Opponent.MarkAsNoLongerNeeded();
            Opponent = null;
            whosTurn = 420;
            Wait(2000);
            Game.FadeScreenIn(500);
            IsPlaying = false;
        }
        // The opponent's move comes from RandomValue in 1 to 10. Values 4 to 10 (seven in ten)
        // pull the trigger on itself, 1 or 2 spin first, and 3 fires at the player. The ranges do
        // not overlap, so exactly one branch runs.
        if(IsPlaying == true && whosTurn == 2)
        {
            Random rand = new Random();
            int RandomValue = rand.Next(1, 11);
            Wait(1500);
            if(RandomValue >= 4)
            {
                // Example: with currentChamber 6 and the bullet in 1, this wraps to 1 and the shot
                // fires.
                if(currentChamber == 6)
                {
                    currentChamber = 1;
                }
                else
                {
                    currentChamber += 1;
                }
                if(currentChamber == chamberWithBullet)
                {
                    PlayDialogue(Opponent, "GENERIC_FRIGHTENED_HIGH");
                    Opponent.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                    // Duration -1 with flag 49 holds the aim pose. The shot at its own head is
                    // followed by Kill, so the death does not depend on the bullet landing.
                    Function.Call(Hash.TASK_PLAY_ANIM, Opponent, "mp_suicide", "pistol", 8.0, -4.0, -1, 49, 0.0, false, false, false);
                    Wait(750);
                    Vector3 headpos = Opponent.GetBoneCoord(Bone.SKEL_Head);
                    Function.Call(Hash.SET_PED_SHOOTS_AT_COORD, Opponent, headpos.X, headpos.Y, headpos.Z, false);
                    Wait(200);
                    Opponent.Kill();
                }
                else
                {
                    PlayDialogue(Opponent, "GENERIC_FRIGHTENED_HIGH");
                    Opponent.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                    // A 500 ms pose, an empty click, the weapon taken away and the turn passed
                    // back to the player.
                    Function.Call(Hash.TASK_PLAY_ANIM, Opponent, "mp_suicide", "pistol", 8.0, -4.0, 500, 48, 0.0, false, false, false);
                    Wait(750);
                    EmptyChamber.Play();
                    Opponent.Weapons.RemoveAll();
                    whosTurn = 1;
                }
            }

            if(RandomValue <= 2)
            {
                // The spin picks 1 to 6 and the usual advance follows, so the chamber fired is the
                // one after the spun value. A spin of 6 fires chamber 1.
                currentChamber = rand.Next(1, 7);
                SpinChamber.Play();
                Wait(2000);
                if (currentChamber == 6)
                {
                    currentChamber = 1;
                }
                else
                {
                    currentChamber += 1;
                }
                if (currentChamber == chamberWithBullet)
                {
                    PlayDialogue(Opponent, "GENERIC_FRIGHTENED_HIGH");
                    Opponent.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                    Function.Call(Hash.TASK_PLAY_ANIM, Opponent, "mp_suicide", "pistol", 8.0, -4.0, -1, 49, 0.0, false, false, false);
                    Wait(750);
                    Vector3 headpos = Opponent.GetBoneCoord(Bone.SKEL_Head);
                    Function.Call(Hash.SET_PED_SHOOTS_AT_COORD, Opponent, headpos.X, headpos.Y, headpos.Z, false);
                    Wait(200);
                    Opponent.Kill();
                }
                else
                {
                    PlayDialogue(Opponent, "GENERIC_FRIGHTENED_HIGH");
                    Opponent.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                    Function.Call(Hash.TASK_PLAY_ANIM, Opponent, "mp_suicide", "pistol", 8.0, -4.0, 500, 48, 0.0, false, false, false);
                    Wait(750);
                    EmptyChamber.Play();
                    Opponent.Weapons.RemoveAll();
                    whosTurn = 1;
                }
            }
            // After a miss at the player, the opponent must still fire at itself with the next
            // chamber. Example: currentChamber 2 and bullet 4 misses on 3, then kills the opponent
            // on 4.
            if(RandomValue == 3)
            {
                if (currentChamber == 6)
                {
                    currentChamber = 1;
                }
                else
                {
                    currentChamber += 1;
                }
                if (currentChamber == chamberWithBullet)
                {
                    Opponent.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                    Function.Call(Hash.TASK_PLAY_ANIM, Opponent, "weapons@pistol_1h@gang", "aim_med_loop", 8.0, -4.0, -1, 49, 0.0, false, false, false);
                    Wait(750);
                    Vector3 headpos = Game.Player.Character.GetBoneCoord(Bone.SKEL_Head);
                    Function.Call(Hash.SET_PED_SHOOTS_AT_COORD, Opponent, headpos.X, headpos.Y, headpos.Z, false);
                    Wait(200);
                    // Killing the player here lets the player-death branch of OnTick end the game
                    // on the next tick.
                    Game.Player.Character.Kill();
                }
                else
                {
                    Opponent.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                    Function.Call(Hash.TASK_PLAY_ANIM, Opponent, "weapons@pistol_1h@gang", "aim_med_loop", 8.0, -4.0, -1, 49, 0.0, false, false, false);
                    Wait(750);
                    EmptyChamber.Play();
                    // The second advance, for the opponent's forced shot at itself.
                    if (currentChamber == 6)
                    {
                        currentChamber = 1;
                    }
                    else
                    {
                        currentChamber += 1;
                    }
                    if (currentChamber == chamberWithBullet)
                    {
                        PlayDialogue(Opponent, "GENERIC_FRIGHTENED_HIGH");
                        Opponent.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                        Function.Call(Hash.TASK_PLAY_ANIM, Opponent, "mp_suicide", "pistol", 8.0, -4.0, -1, 49, 0.0, false, false, false);
                        Wait(750);
                        Vector3 headpos = Opponent.GetBoneCoord(Bone.SKEL_Head);
                        Function.Call(Hash.SET_PED_SHOOTS_AT_COORD, Opponent, headpos.X, headpos.Y, headpos.Z, false);
                        Wait(200);
                        Opponent.Kill();
                    }
                    else
                    {
                        PlayDialogue(Opponent, "GENERIC_FRIGHTENED_HIGH");
                        Opponent.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                        Function.Call(Hash.TASK_PLAY_ANIM, Opponent, "mp_suicide", "pistol", 8.0, -4.0, 500, 48, 0.0, false, false, false);
                        Wait(750);
                        EmptyChamber.Play();
                        Opponent.Weapons.RemoveAll();
                        whosTurn = 1;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Handles the start key and the player's three actions. The actions read game control state
    /// inside a key event and are gated only by whosTurn == 1, not by IsPlaying.
    /// </summary>
    void OnKeyDown(object sender, KeyEventArgs e)
    {
        if(e.KeyCode == StartRussianRoulette && IsPlaying == false)
        {
            // With no ped in range the key press does nothing.
            Ped[] peds = World.GetNearbyPeds(Game.Player.Character, 7f);
            if (peds.Length == 0)
            {
                return;
            }
            // Only the first ped returned is tried. If it is dead or not human, the game does not
            // start and Opponent is reset to null.
            Opponent = peds[0];
            if (Opponent.IsAlive && Opponent.IsHuman)
            {
                // The screen stays faded out while the props are placed and both peds are warped
                // into seats.
                Game.FadeScreenOut(500);
                Wait(1000);
                // The chair is placed 1 unit below the player's position and turned 180 degrees
                // from the player's heading. The scenario warp then seats the player on the
                // nearest scenario within 0.5 units.
                PlayerChair = World.CreateProp("prop_chair_02", new Vector3(Game.Player.Character.Position.X, Game.Player.Character.Position.Y, Game.Player.Character.Position.Z - 1), false, false);
                PlayerChair.Heading = Game.Player.Character.Heading - 180;
                Function.Call(Hash.TASK_USE_NEAREST_SCENARIO_TO_COORD_WARP, Game.Player.Character, Game.Player.Character.Position.X, Game.Player.Character.Position.Y, Game.Player.Character.Position.Z, 0.5, 0);
                // The table uses the player's position after seating, offset 1.3 units against the
                // chair's forward vector.
                Table = World.CreateProp("prop_table_05", new Vector3(Game.Player.Character.Position.X, Game.Player.Character.Position.Y, Game.Player.Character.Position.Z - 0.5f) + (PlayerChair.ForwardVector * -1.3f), false, false);
                // The opponent's chair is 2.5 units along the player's forward vector and shares
                // the player's heading.
                PedChair = World.CreateProp("prop_chair_02", new Vector3(Game.Player.Character.Position.X, Game.Player.Character.Position.Y, Game.Player.Character.Position.Z - 0.5f) + (Game.Player.Character.ForwardVector * 2.5f), false, false);
                PedChair.Heading = Game.Player.Character.Heading;
                // Persistence keeps the game from despawning the opponent during the match.
                Opponent.IsPersistent = true;
                Opponent.Task.ClearAllImmediately();
                // The opponent is cleared of tasks and moved onto its chair, so the
                // nearest-scenario warp seats it there.
                Opponent.Position = PedChair.Position;
                Function.Call(Hash.TASK_USE_NEAREST_SCENARIO_TO_COORD_WARP, Opponent, Opponent.Position.X, Opponent.Position.Y, Opponent.Position.Z, 0.5, 0);
                Random rand = new Random();
                // The first turn is 1 or 2. The bullet and starting chambers are drawn separately
                // from 1 to 6, so they can match.
                whosTurn = rand.Next(1, 3);
                chamberWithBullet = rand.Next(1, 7);
                currentChamber = rand.Next(1, 7);
                SpinChamber.Play();
                Wait(2000);
                Game.FadeScreenIn(500);
                // IsPlaying is set last, after the fade-in, so OnTick does not run turns or checks
                // during setup.
                IsPlaying = true;
            }
            else
            {
                Opponent = null;
            }
        }
        // Shooting the opponent advances one chamber. A hit kills the opponent and OnTick ends the
        // game. A miss forces the player to fire at themselves with the following chamber, just as
        // the opponent must in its own case.
        if(Game.IsControlJustPressed(0, GTA.Control.Jump) == true && whosTurn == 1)
        {
            if (currentChamber == 6)
            {
                currentChamber = 1;
            }
            else
            {
                currentChamber += 1;
            }
            if (currentChamber == chamberWithBullet)
            {
                Game.Player.Character.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "weapons@pistol_1h@gang", "aim_med_loop", 8.0, -4.0, -1, 49, 0.0, false, false, false);
                Wait(750);
                Vector3 headpos = Opponent.GetBoneCoord(Bone.SKEL_Head);
                Function.Call(Hash.SET_PED_SHOOTS_AT_COORD, Game.Player.Character, headpos.X, headpos.Y, headpos.Z, false);
                Wait(200);
                Opponent.Kill();
            }
            else
            {
                Game.Player.Character.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "weapons@pistol_1h@gang", "aim_med_loop", 8.0, -4.0, -1, 49, 0.0, false, false, false);
                Wait(750);
                EmptyChamber.Play();
                if (currentChamber == 6)
                {
                    currentChamber = 1;
                }
                else
                {
                    currentChamber += 1;
                }
                if (currentChamber == chamberWithBullet)
                {
                    PlayDialogue(Game.Player.Character, "GENERIC_FRIGHTENED_HIGH");
                    Game.Player.Character.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                    Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "mp_suicide", "pistol", 8.0, -4.0, -1, 49, 0.0, false, false, false);
                    Wait(750);
                    Vector3 headpos = Game.Player.Character.GetBoneCoord(Bone.SKEL_Head);
                    Function.Call(Hash.SET_PED_SHOOTS_AT_COORD, Game.Player.Character, headpos.X, headpos.Y, headpos.Z, false);
                    Wait(200);
                    Game.Player.Character.Kill();
                }
                else
                {
                    PlayDialogue(Game.Player.Character, "GENERIC_FRIGHTENED_HIGH");
                    Game.Player.Character.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                    Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "mp_suicide", "pistol", 8.0, -4.0, 500, 48, 0.0, false, false, false);
                    Wait(750);
                    EmptyChamber.Play();
                    whosTurn = 2;
                }
            }
        }
        // A spin only redraws currentChamber. The turn stays with the player, who must still
        // shoot.
        if(Game.IsControlJustPressed(0, GTA.Control.Enter) == true && whosTurn == 1)
        {
            Random rand = new Random();
            currentChamber = rand.Next(1, 7);
            SpinChamber.Play();
        }
        // A pull on the player's own head: a hit kills the player and OnTick cleans up, while a
        // click passes the turn to the opponent.
        if(Game.IsControlPressed(0, GTA.Control.Cover) == true && whosTurn == 1)
        {
            if (currentChamber == 6)
            {
                currentChamber = 1;
            }
            else
            {
                currentChamber += 1;
            }
            if (currentChamber == chamberWithBullet)
            {
                PlayDialogue(Game.Player.Character, "GENERIC_FRIGHTENED_HIGH");
                Game.Player.Character.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "mp_suicide", "pistol", 8.0, -4.0, -1, 49, 0.0, false, false, false);
                Wait(750);
                Vector3 headpos = Game.Player.Character.GetBoneCoord(Bone.SKEL_Head);
                Function.Call(Hash.SET_PED_SHOOTS_AT_COORD, Game.Player.Character, headpos.X, headpos.Y, headpos.Z, false);
                Wait(200);
                Game.Player.Character.Kill();
            }
            else
            {
                PlayDialogue(Game.Player.Character, "GENERIC_FRIGHTENED_HIGH");
                Game.Player.Character.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "mp_suicide", "pistol", 8.0, -4.0, 500, 48, 0.0, false, false, false);
                Wait(750);
                EmptyChamber.Play();
                whosTurn = 2;
            }
        }
    }
    /// <summary>
    /// The audio flag is switched on only around the speech call. SPEECH_PARAMS_FORCE asks for the
    /// line to be spoken.
    /// </summary>
    void PlayDialogue(Ped ped, string dialogue)
    {
        Function.Call(Hash._SET_AUDIO_FLAG, "IsDirectorModeActive", 1);
        Function.Call(Hash._PLAY_AMBIENT_SPEECH1, ped, dialogue, "SPEECH_PARAMS_FORCE");
        Function.Call(Hash._SET_AUDIO_FLAG, "IsDirectorModeActive", 0);
    }
    /// <summary>
    /// Help text lasts for a single frame, which is why OnTick issues it again on every tick of the
    /// player's turn. The "STRING" command passes the text as a literal substring component.
    /// </summary>
    void DisplayHelpTextThisFrame(string text)
    {
        Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
        Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 0, 0, 1, -1);
    }
}

/*
 * Plays each job of the game end to end, from the splash and menu through gameplay to win, loss,
 * pause and quit. Each test loads a scene, drives it with typed commands and waits, then checks
 * saved preferences, active objects, time scale, the audio snapshot and the printed output. Waits
 * are in game seconds, and many checks bracket a timing between two waits, such as a splash switch
 * between 4.8 and 5.1 seconds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each job of the game, in the order a player meets them.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void Splash_keeps_the_screen_awake_and_loads_the_menu_after_its_delay()
    {
        // Starts from another timeout, so the assertion below can only pass if the splash changed
        // it.
        Screen.sleepTimeout = 0;
        load(0);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        // The menu must not be loaded at 4.8 seconds but must be at 5.1, which brackets the splash
        // delay.
        run("wait 4.8");
        Assert.Equal("Splash", Engine.loadedScene);
        run("wait 0.3");
        Assert.Equal("Main Menu", Engine.loadedScene);
    }

    [Fact]
    public void Menu_flow_from_play_to_a_scene_panel_and_back()
    {
        // Three levels of the first band are saved as reached, which the panel must show as
        // exactly three interactable buttons.
        load(2, ("Levels1-10", 3));
        run("click Menu OnPlay");
        Assert.True(find("GunSelection").activeSelf);
        Assert.False(find("MainPage").activeSelf);
        run("click Menu onGunSelected 2");
        // The default of -1 proves the gun index was actually written.
        Assert.Equal(2, PlayerPrefs.GetInt("Weapon", -1));
        Assert.True(find("SceneSelection").activeSelf);
        run("click Menu OnSceneSelection Levels1-10");
        Assert.Equal("Levels1-10", PlayerPrefs.GetString("Scene", ""));
        Assert.Equal(3, unlocked("Levels1-10"));
        run("click Menu OnBack Levels1-10");
        Assert.False(find("Levels1-10").activeSelf);
    }

    [Fact]
    public void Level_selection_saves_the_level_asks_for_an_ad_and_loads_gameplay()
    {
        load(2);
        // Choosing a level prints an interstitial request, saves the level and shows the loading
        // screen, and gameplay arrives within 0.02 seconds.
        Assert.Contains("interstitial", run("click Menu OnLevelSelection 4"));
        Assert.Equal(4, PlayerPrefs.GetInt("Level", 0));
        Assert.True(find("Loading").activeSelf);
        run("wait 0.02");
        Assert.Equal("Gameplay", Engine.loadedScene);
        Assert.NotNull(find("Level 4"));
    }

    [Fact]
    public void Sound_toggles_and_holds_on_the_next_start()
    {
        load(2);
        run("click Menu OnSound");
        // The default of 1 proves that 0 was written rather than left unset.
        Assert.Equal(0f, PlayerPrefs.GetFloat("Sound", 1f));
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("Sound Off", find("SoundButton").GetComponent<Image>().sprite.name);
        // Restarting the menu without clearing preferences checks that the saved 0 is applied
        // again on start.
        Host.start(2);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("Sound Off", find("SoundButton").GetComponent<Image>().sprite.name);
        run("click Menu OnSound");
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal("Sound On", find("SoundButton").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void More_games_opens_the_link()
    {
        load(2);
        // Only the printed open request is checked, with the given address carried through
        // unchanged.
        Assert.Contains("Opening https://example.com/more", run("click Menu OnMoreGames https://example.com/more"));
    }

    [Fact]
    public void Escape_shows_the_quit_dialog_once_no_closes_it_yes_quits()
    {
        load(2);
        // Escape held for 0.1 seconds spans several frames, yet exactly one printed line may name
        // the checked ad request, so the dialog opens once per press rather than once per frame.
        string _said = run("hold Escape", "wait 0.1", "release Escape");
        Assert.Single(_said.Split('\n'), l => l.Contains("StartApp"));
        Assert.True(find("QuitDialog").activeSelf);
        run("click Menu quitNo");
        Assert.False(find("QuitDialog").activeSelf);
        run("click Menu quitYes");
        // Yes ends the application, seen through the engine's quit flag.
        Assert.True(Engine.quit);
    }

    [Fact]
    public void Next_returns_to_the_level_panel_of_the_band_just_played()
    {
        load(2, ("Levels11-20", 4));
        // Plays level 13 of the second band, so that Next has a band other than the first to
        // return to.
        run("click Menu OnSceneSelection Levels11-20", "click Menu OnLevelSelection 13", "wait 0.02");
        // Next loads the menu and advances the saved level by one, from 13 to 14. It opens that
        // band's level panel instead of the main page, and the four unlocked buttons come from the
        // saved band value.
        run("click Gamemanager OnNext", "wait 0.04");
        Assert.Equal("Main Menu", Engine.loadedScene);
        Assert.Equal(14, PlayerPrefs.GetInt("Level", 0));
        Assert.False(find("MainPage").activeSelf);
        Assert.True(find("Levels11-20").activeSelf);
        Assert.Equal(4, unlocked("Levels11-20"));
    }

    [Fact]
    public void Level_start_sets_health_weapon_position_level_and_next()
    {
        level(20, weapon: 2);
        // Health falls by 3 for each level after the first, so level 20 gives 100 - 3 × 19 = 43.
        Assert.Equal(100f - 3f * 19, PlayerPrefs.GetFloat("Health", 0f));
        Assert.True(find("Sniper").activeSelf);
        Assert.False(find("Handgun").activeSelf);
        // The player starts at (0, 1, -2); near allows 0.05 of drift from the physics step.
        near(new Vector3(0f, 1f, -2f), find("Player").transform.position);
        Assert.NotNull(find("Level 20"));
        Assert.False(find("NextButton").activeSelf);
    }

    [Fact]
    public void Moving_walks_runs_jumps_bobs_the_gun_and_looks_around()
    {
        level(1);
        Transform _player = find("Player").transform, _bob = find("Gun Bob").transform;
        CapsuleCollider _capsule = find("Player").GetComponent<CapsuleCollider>();
        Vector3 _rest = _bob.localPosition;
        // The forward axis is held for 50 frames of 0.02 seconds, one second in all. This must
        // carry the player about 3 units and, at some frame, move the gun bob more than 0.05 from
        // rest.
        run("axis Vertical 1");
        float _sway = Enumerable.Range(0, 50).Max(i => { run("wait 0.02"); return (_bob.localPosition - _rest).magnitude; });
        Assert.InRange(_player.position.z, 2.8f, 3.2f);
        Assert.True(_sway > 0.05f, "the gun bobs while walking: " + _sway);
        // While walking, the capsule carries the low-friction material; once the player is
        // standing still it is back to high friction.
        Assert.Equal("Zero Friction", _capsule.material.name);
        // One second of sprint takes the player from about 3 to about 9, twice the walking
        // distance.
        run("hold LeftShift", "wait 1", "release LeftShift", "axis Vertical 0");
        Assert.InRange(_player.position.z, 8.6f, 9.4f);
        // A short jump lifts the player above 1.3, and half a second later the player is back at
        // height 1 to two decimals.
        run("hold Jump", "wait 0.1", "release Jump");
        Assert.True(_player.position.y > 1.3f);
        run("wait 0.5");
        Assert.Equal(1f, _player.position.y, 2);
        Assert.Equal("High Friction", _capsule.material.name);
        // Both mouse axes at 1 for 0.2 seconds turn the body to yaw 18 and the camera to pitch
        // 342, that is -18, so looking runs at about 90 degrees a second.
        run("axis Mouse X 1", "axis Mouse Y 1", "wait 0.2", "axis Mouse X 0", "axis Mouse Y 0");
        Assert.Equal(18f, _player.eulerAngles.y, 1);
        Assert.Equal(342f, find("Main Camera").transform.localRotation.eulerAngles.x, 1);
    }

    [Fact]
    public void Firing_sends_a_pooled_bullet_to_the_target_and_alerts_the_enemies()
    {
        level(1);
        GunController _gun = find("Handgun").GetComponent<GunController>();
        // One frame with the trigger down fires once. The handgun clip drops from 12 to 11, the
        // muzzle light shows, the shot sound plays and exactly one bullet is out of the pool.
        run("click Gamemanager onShootingDown", "wait 0.02");
        Assert.Equal(11, get<int>(_gun, "_localShootingProperties._currentClipCount"));
        Assert.True(find("Muzzle Light").activeSelf);
        Assert.Equal("Shot", _gun.GetComponent<AudioSource>().lastPlayed.name);
        Assert.Single(active("Bullet"));
        // The shot also alerts the patroller, which is not the enemy hit.
        Assert.True(get<bool>(find("Patroller").GetComponent<Enemy>(), "_localAlertStatus"));
        run("click Gamemanager onShootingUp", "wait 0.3");
        // After 0.3 seconds the bullet has reached the enemy and halved its health.
        Assert.Equal(50f, health("Enemy"));
    }

    [Fact]
    public void An_empty_clip_reloads_by_itself_from_the_reserve()
    {
        level(1);
        GunController _gun = find("Handgun").GetComponent<GunController>();
        run("wait 0.6");
        // With one round left, the first press empties the clip and the second finds it empty. The
        // reload then starts by itself and within 1.1 seconds refills to 12, with 24 shown in
        // reserve.
        Scenes.set(_gun, ("_localShootingProperties._currentClipCount", 1));
        shoot();
        shoot();
        Assert.Equal(0, get<int>(_gun, "_localShootingProperties._currentClipCount"));
        run("wait 1.1");
        Assert.Equal(12, get<int>(_gun, "_localShootingProperties._currentClipCount"));
        Assert.Equal("24", find("Ammo Count").GetComponent<Text>().text);
    }

    [Fact]
    public void The_sniper_scope_zooms_in_and_out()
    {
        level(1, weapon: 2);
        Camera _main = find("Main Camera").GetComponent<Camera>(), _weapon = find("Weapon Camera").GetComponent<Camera>();
        // A second of zoom narrows the main camera to 15 to 16 degrees and fades the scope fully
        // in. It also culls every weapon layer, hides the cross hair and brings the sniper to its
        // aiming position.
        run("wait 0.6", "click Gamemanager gunZoom", "wait 1");
        Assert.InRange(_main.fieldOfView, 15f, 16f);
        Assert.InRange(find("Sniper Scope").GetComponent<GUITexture>().color.a, 0.99f, 1f);
        Assert.Equal(0, _weapon.cullingMask);
        Assert.False(find("Cross Hair").activeSelf);
        near(get<Vector3>(find("Sniper").GetComponent<GunController>(), "_localAimingProperties._aimingPosition"), find("Sniper").transform.localPosition);
        // One second of full mouse X while zoomed turns the player only 30 degrees, against 90 a
        // second unzoomed.
        run("axis Mouse X 1", "wait 1", "axis Mouse X 0");
        Assert.Equal(30f, find("Player").transform.eulerAngles.y, 0);
        // Zooming out restores a field of view of 57 to 58, a weapon culling mask of layer 8 only,
        // and the cross hair, with shooting mode off.
        run("click Gamemanager gunZoom", "wait 1");
        Assert.InRange(_main.fieldOfView, 57f, 58f);
        Assert.InRange(find("Sniper Scope").GetComponent<GUITexture>().color.a, 0f, 0.01f);
        Assert.Equal(1 << 8, _weapon.cullingMask);
        Assert.True(find("Cross Hair").activeSelf);
        Assert.False(GunController._shootingMode);
        // A switch that takes the sniper out before its zoom-out ends still shows the next gun.
        Scenes.set(find("Sniper").GetComponent<GunController>(), ("_gunDisableTime", 0.04f));
        run("click Gamemanager gunZoom", "wait 1", "click Gamemanager switchWeapon", "wait 0.1");
        Assert.True(find("Handgun").activeSelf);
        Assert.Equal(1 << 8, _weapon.cullingMask);
        Assert.Equal(0f, find("Sniper Scope").GetComponent<GUITexture>().color.a);
    }

    [Fact]
    public void Switching_takes_the_next_gun_in_and_saves_it()
    {
        level(1);
        // Switching from the handgun, index 0, brings in the rifle and saves its index 1.
        run("wait 0.6", "click Gamemanager switchWeapon", "wait 1.2");
        Assert.False(find("Handgun").activeSelf);
        Assert.True(find("Rifle").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("Weapon", 0));
        // Holding fire for 0.3 seconds on the rifle must use at least one of its 30 rounds.
        run("click Gamemanager onShootingDown", "wait 0.3", "click Gamemanager onShootingUp");
        Assert.True(get<int>(find("Rifle").GetComponent<GunController>(), "_localShootingProperties._currentClipCount") < 30);
        // Fire held through a switch stops with the take-out, though the release comes after it.
        run("click Gamemanager onShootingDown", "wait 0.3", "click Gamemanager switchWeapon");
        // The clip count read at the switch must not change afterwards, though the trigger stays
        // down another 0.2 seconds.
        int _clip = get<int>(find("Rifle").GetComponent<GunController>(), "_localShootingProperties._currentClipCount");
        run("wait 0.2", "click Gamemanager onShootingUp", "wait 0.5");
        Assert.Equal(_clip, get<int>(find("Rifle").GetComponent<GunController>(), "_localShootingProperties._currentClipCount"));
    }

    [Fact]
    public void Bullets_return_to_the_pool_after_a_hit_or_their_lifetime_and_decals_expire()
    {
        level(1);
        // A bullet from x -5 towards x -12 stops at about x -9.5. It leaves one decal there and is
        // back in the pool within 0.1 seconds.
        fire(new Vector3(-5f, 1f, 0f), new Vector3(-12f, 1f, 0f));
        run("wait 0.1");
        Assert.Empty(active("Bullet"));
        near(new Vector3(-9.5f, 1f, 0f), active("Decal").Single().transform.position);
        // A bullet fired straight up meets nothing. It is still out at 1.8 seconds and back by
        // 2.1, which brackets its lifetime.
        fire(new Vector3(0f, 1f, 1f), new Vector3(0f, 60f, 1f));
        run("wait 1.8");
        Assert.Single(active("Bullet"));
        run("wait 0.3");
        Assert.Empty(active("Bullet"));
        // The first shot's decal is gone within about 5.2 seconds of its hit.
        run("wait 3");
        Assert.Empty(active("Decal"));
    }

    [Fact]
    public void Alerted_enemies_turn_to_the_player_and_fire_at_the_player_or_the_hit_locations()
    {
        level(1);
        // Alerts every available unit directly, then samples each active bullet's target over 200
        // frames, four seconds in all.
        find("Central Mind").GetComponent<CentralMind>().alertAvailableUnits();
        HashSet<Vector3> _targets = new HashSet<Vector3>();
        for (int i = 0; i < 200; i++) {
            run("wait 0.02");
            foreach (GameObject _bullet in active("Bullet")) _targets.Add(_bullet.GetComponent<Bullet>()._targetPosition);
        }
        // The alerted enemy turns to yaw 180 to face the player and shows its shooting light.
        // Every sampled target must be a tagged hit location or the player's position.
        Assert.Equal(180f, find("Enemy").transform.eulerAngles.y, 0);
        Assert.True(child("Enemy", "Shooting Light").activeSelf);
        Assert.NotEmpty(_targets);
        Assert.Subset(GameObject.FindGameObjectsWithTag("Hit Locations").Select(o => o.transform.position).Append(find("Player").transform.position).ToHashSet(), _targets);
    }

    [Fact]
    public void A_dead_enemy_leaves_its_pushed_ragdoll_and_blood_and_is_destroyed()
    {
        level(1);
        GameObject _enemy = find("Enemy"), _ragdoll = child("Enemy", "Ragdoll"), _blood = child("Enemy", "Blood Projector");
        // Two handgun shots half a second apart kill the enemy. Its ragdoll and blood projector
        // are left active and unparented, so they outlast the destroyed enemy object.
        run("wait 0.6");
        shoot();
        run("wait 0.5");
        shoot();
        run("wait 0.3");
        Assert.True(_ragdoll.activeSelf);
        Assert.Null(_ragdoll.transform.parent);
        Assert.True(_ragdoll.transform.position.z > 12.1f, "pushed away from the player");
        Assert.True(_blood.activeSelf);
        Assert.Null(_blood.transform.parent);
        // The counter reads kills over the level's target, 1 of 2 on level 1.
        Assert.Equal("1/2", find("Kill").GetComponent<Text>().text);
        Assert.DoesNotContain(_enemy, Engine.objects);
    }

    [Fact]
    public void The_kill_count_reaches_the_target_and_the_win_follows_the_interval()
    {
        level(1);
        kill("Enemy");
        Assert.Equal("1/2", find("Kill").GetComponent<Text>().text);
        kill("Patroller");
        Assert.Equal("2/2", find("Kill").GetComponent<Text>().text);
        // Once the target is reached, no terrorist is sent.
        Assert.Empty(active("Terrorist"));
        // The win dialog must be hidden at 3 seconds and shown by 5, which brackets the interval
        // after the last kill.
        run("wait 3");
        Assert.False(find("WinDialog").activeSelf);
        run("wait 2");
        Assert.True(find("WinDialog").activeSelf);
    }

    [Fact]
    public void The_kill_view_slows_time_and_sound_then_restores_both_and_goes()
    {
        level(1);
        // A kill drops time to a quarter and switches to the slow-motion snapshot. After 1.7
        // seconds both are back to normal and the kill view object is destroyed.
        kill("Enemy");
        GameObject _view = find("Kill View");
        Assert.Equal(0.25f, Time.timeScale);
        Assert.Equal("Slow Motion", AudioMixerSnapshot.current.name);
        run("wait 1.7");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Normal", AudioMixerSnapshot.current.name);
        Assert.DoesNotContain(_view, Engine.objects);
    }

    [Fact]
    public void A_win_shows_its_dialog_saves_progress_then_an_ad_and_a_pause()
    {
        level(1);
        // A win shows the dialog with its next button and raises the band's saved progress from
        // nothing to 2 while time still runs. 0.3 seconds later an ad request is printed and time
        // stops.
        run("click Gamemanager GameDecision Win");
        Assert.True(find("WinDialog").activeInHierarchy);
        Assert.True(find("NextButton").activeInHierarchy);
        Assert.Equal(2, PlayerPrefs.GetInt("Levels1-10", 0));
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("Unity and AdMob", run("wait 0.3"));
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void The_level_is_lost_when_the_players_health_runs_out()
    {
        // Level 30 starts with 100 - 3 × 29 = 13 health, and bullets from 3 units to the side hit
        // the player. At 5 a hit, as in the hit-effect theory, two hits leave 3 and show two blood
        // effects, and the third ends the level with a loss, an ad request and time stopped.
        level(30);
        Vector3 _player = find("Player").transform.position, _from = _player + new Vector3(3f, 0f, 0f);
        fire(_from, _player);
        fire(_from, _player);
        string _said = run("wait 0.1");
        Assert.False(PlayerHealth._playerDeath);
        Assert.Equal(2, active("Blood Effect").Length);
        fire(_from, _player);
        _said = run("wait 0.1");
        Assert.True(PlayerHealth._playerDeath);
        Assert.Contains("Heyzap", _said);
        Assert.True(find("LoseDialog").activeInHierarchy);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void Pause_resume_restart_and_main_menu()
    {
        level(3);
        // Pausing prints an ad request, shows the pause dialog, stops time and switches to the
        // paused snapshot. Resuming hides the whole dialogs container and restores both.
        Assert.Contains("Unity and Heyzap", run("click Gamemanager OnPause"));
        Assert.True(find("PauseDialog").activeInHierarchy);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Paused", AudioMixerSnapshot.current.name);
        run("click Gamemanager OnResume");
        Assert.False(find("Dialogs").activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Normal", AudioMixerSnapshot.current.name);
        // Restart reloads the scene exactly once and brings back the same level.
        int _loads = Engine.loads;
        run("click Gamemanager OnRestart", "wait 0.02");
        Assert.Equal(_loads + 1, Engine.loads);
        Assert.NotNull(find("Level 3"));
        // Main menu goes through the splash scene rather than loading the menu directly.
        run("click Gamemanager OnMainMenu", "wait 0.02");
        Assert.Equal("Splash", Engine.loadedScene);
    }

    [Fact]
    public void Escape_opens_the_quit_dialog_cancel_resumes_quit_goes_to_the_splash()
    {
        level(1);
        // In gameplay the quit dialog also stops time, and cancel starts it again.
        run("hold Escape", "wait 0.1", "release Escape");
        Assert.True(find("QuitDialog").activeSelf);
        Assert.Equal(0f, Time.timeScale);
        run("click Gamemanager OnCancelQuit QuitDialog");
        Assert.False(find("QuitDialog").activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // A single one-frame press reopens the dialog just as the held press did.
        run("key Escape");
        Assert.True(find("QuitDialog").activeSelf);
        // Quitting from gameplay loads the splash scene, while the menu's quit ends the
        // application.
        run("click Gamemanager OnQuit", "wait 0.02");
        Assert.Equal("Splash", Engine.loadedScene);
    }
}

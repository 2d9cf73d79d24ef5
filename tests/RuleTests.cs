/*
 * Checks the rules behind the jobs one branch at a time: reload arithmetic, single against
 * automatic fire, hit effects and damage by target, wave size, enemy paths, band progress, the
 * first game decision and the panel Next opens. Most tests set private values directly and call
 * the method under test, to reach a case without playing up to it.
 */
using System.Collections;
using System.Linq;
using SWS;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and branches the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// A handgun clip holds 12, and a reload moves 12 minus the clip from the reserve, or the whole
    /// reserve if it is smaller. For example, 10 in reserve with 5 loaded needs 7 and leaves 3.
    /// </summary>
    [Theory]
    [InlineData(100, 4, 92, 12)] // a full clip from a large reserve
    [InlineData(10, 2, 0, 12)] // a small reserve that fits
    [InlineData(10, 5, 3, 12)] // a small reserve that does not fit tops up what fits
    public void Reloading_completes_by_the_reserve_and_clip_rules(int reserve, int clip, int reserveAfter, int clipAfter)
    {
        level(1);
        GunController _gun = find("Handgun").GetComponent<GunController>();
        Scenes.set(_gun, ("_localShootingProperties._ammoCount", reserve), ("_localShootingProperties._currentClipCount", clip));
        // Called directly, so no reload time passes.
        _gun.reloadingComplete();
        Assert.Equal(reserveAfter, get<int>(_gun, "_localShootingProperties._ammoCount"));
        Assert.Equal(clipAfter, get<int>(_gun, "_localShootingProperties._currentClipCount"));
    }

    [Fact]
    public void R_reloads_preload_tops_up_after_a_shot_and_an_empty_gun_clicks()
    {
        // The sniper clip holds 5. The first shot leaves 4, and after the kill's slowed time the
        // gun tops itself back to 5, leaving the reserve at 19.
        level(1, weapon: 2);
        GunController _sniper = find("Sniper").GetComponent<GunController>();
        run("wait 0.6");
        shoot();
        Assert.Equal(4, get<int>(_sniper, "_localShootingProperties._currentClipCount"));
        run("wait 2.8"); // the shot's kill slows time for a while
        Assert.Equal(5, get<int>(_sniper, "_localShootingProperties._currentClipCount"));
        Assert.Equal(19, get<int>(_sniper, "_localShootingProperties._ammoCount"));
        // With 2 loaded, R refills to 5 within 1.1 seconds. With both clip and reserve at 0, a
        // shot plays the empty sound instead.
        Scenes.set(_sniper, ("_localShootingProperties._currentClipCount", 2));
        run("key R", "wait 1.1");
        Assert.Equal(5, get<int>(_sniper, "_localShootingProperties._currentClipCount"));
        Scenes.set(_sniper, ("_localShootingProperties._currentClipCount", 0), ("_localShootingProperties._ammoCount", 0));
        shoot();
        Assert.Equal("Empty Gun", _sniper.GetComponent<AudioSource>().lastPlayed.name);
    }

    [Fact]
    public void A_single_shot_gun_fires_once_a_press_and_an_automatic_one_while_held()
    {
        level(1, weapon: 0);
        // Held for 0.3 seconds, the handgun fires one round, 12 to 11, while the rifle fires two
        // or three, 30 to 27 or 28.
        run("wait 0.6", "click Gamemanager onShootingDown", "wait 0.3", "click Gamemanager onShootingUp");
        Assert.Equal(11, get<int>(find("Handgun").GetComponent<GunController>(), "_localShootingProperties._currentClipCount"));
        level(1, weapon: 1);
        run("wait 0.6", "click Gamemanager onShootingDown", "wait 0.3", "click Gamemanager onShootingUp");
        Assert.InRange(get<int>(find("Rifle").GetComponent<GunController>(), "_localShootingProperties._currentClipCount"), 27, 28);
    }

    [Theory]
    [InlineData("Wall", "Wall Effect")]
    [InlineData("Metal", "Metal Effect")]
    [InlineData("Enemy", "Blood Effect")]
    [InlineData("Player", "Blood Effect")]
    public void A_bullet_hit_shows_the_effect_of_what_it_hits(string target, string effect)
    {
        // Each bullet comes from 3 units along x. Only walls and metal leave a decal. A hit costs
        // the enemy 34 of its 100 and the player 5 of 100, and the other target stays whole.
        level(1, weapon: 1);
        Vector3 _target = find(target).transform.position;
        fire(_target + new Vector3(3f, 0f, 0f), _target);
        run("wait 0.1");
        Assert.True((active(effect).Single().transform.position - _target).magnitude < 2.1f);
        Assert.Equal(target == "Wall" || target == "Metal", active("Decal").Length == 1);
        Assert.Equal(target == "Enemy" ? 66f : 100f, health("Enemy"));
        Assert.Equal(target == "Player" ? 95f : 100f, get<float>(find("Player").GetComponent<PlayerHealth>(), "_localHealth"));
    }

    [Theory]
    [InlineData(2, 1)] // target 3: one more alive would pass it
    [InlineData(3, 2)] // target 4: refilled to the scene maximum of 3
    public void A_kill_sends_a_wave_up_to_the_scene_maximum_and_never_past_the_target(int number, int spawned)
    {
        // Levels 2 and 3 have kill targets of 3 and 4. Each terrorist sent takes one of the 3
        // paths out of the free list.
        level(number);
        kill("Enemy");
        Assert.Equal(spawned, active("Terrorist").Length);
        Assert.Equal(3 - spawned, get<ArrayList>(find("Central Mind").GetComponent<CentralMind>(), "_availablePaths").Count);
    }

    [Fact]
    public void A_dynamic_enemy_walks_its_path_rests_at_a_waypoint_fights_and_frees_the_path_when_it_dies()
    {
        // Level 2 sends one terrorist on the first kill. After 10 seconds it must stand on a
        // waypoint past the first with its shooting light on, and stay there 2 more seconds.
        // Killing it returns its path to the free list, and the object still exists a frame later.
        level(2);
        kill("Enemy");
        GameObject _terrorist = find("Terrorist");
        run("wait 10");
        Vector3 _rest = _terrorist.transform.position;
        PathManager _path = _terrorist.GetComponent<Enemy>()._spawnPath;
        Assert.Contains(_rest, _path.waypoints.Skip(1).Select(w => w.position));
        Assert.True(child("Terrorist", "Shooting Light").activeSelf);
        run("wait 2");
        Assert.Equal(_rest, _terrorist.transform.position);
        kill("Terrorist");
        Assert.Contains(_path, get<ArrayList>(find("Central Mind").GetComponent<CentralMind>(), "_availablePaths").Cast<PathManager>());
        run("wait 0.02");
        Assert.Contains(_terrorist, Engine.objects);
    }

    [Fact]
    public void A_placed_patroller_rests_at_a_waypoint_and_walks_on_after_the_interval()
    {
        level(1);
        // At 4 seconds the patroller rests at (10, 1, 0); one second later it has walked on to a z
        // between -5.9 and -0.5.
        run("wait 4");
        near(new Vector3(10f, 1f, 0f), find("Patroller").transform.position);
        run("wait 1");
        Assert.InRange(find("Patroller").transform.position.z, -5.9f, -0.5f);
    }

    [Theory]
    [InlineData(4, 3, 5)] // a higher level
    [InlineData(2, 5, 5)] // a lower one
    [InlineData(10, 5, 10)] // the tenth level
    public void A_win_saves_the_next_level_of_the_band_when_it_is_higher(int number, int saved, int expected)
    {
        // The band value becomes the level plus one only when that is higher, and level 10 saves
        // 10, not 11.
        load(1, ("Level", number), ("Scene", "Levels1-10"), ("Levels1-10", saved));
        run("click Gamemanager GameDecision Win");
        Assert.Equal(expected, PlayerPrefs.GetInt("Levels1-10", 0));
    }

    [Fact]
    public void The_first_game_decision_stands()
    {
        // After a win, a loss call prints no ad request and leaves the win dialog up.
        level(1);
        run("click Gamemanager GameDecision Win");
        Assert.DoesNotContain("Heyzap", run("click Gamemanager GameDecision Lose"));
        Assert.True(find("WinDialog").activeSelf);
        Assert.False(find("LoseDialog").activeSelf);
    }

    [Theory]
    [InlineData(5, "Levels1-10")]
    [InlineData(15, "Levels11-20")]
    [InlineData(25, "Levels21-30")]
    public void Next_opens_the_level_panel_of_the_band_played(int played, string panel)
    {
        // Sets the static Next flag and the played level, then restarts the menu. Only the panel
        // of the band holding that level may open, with its two saved levels unlocked.
        load(2, ("Scene", panel), (panel, 2));
        Gamemanager.isNextbtn = true;
        MainMenuManager.levelNumber = played;
        Host.start(2);
        Assert.Equal(new[] { panel }, new[] { "Levels1-10", "Levels11-20", "Levels21-30" }.Where(p => find(p).activeSelf));
        Assert.Equal(2, unlocked(panel));
    }
}

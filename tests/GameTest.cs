/*
 * Shared helpers for the game's tests. load and level reset saved preferences and static flags,
 * then start a scene through the host. run feeds typed commands and returns what they print. The
 * other helpers find objects, read private values by dotted path, and fire or land shots without
 * going through the interface.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a freshly loaded scene of example/ with cleared PlayerPrefs, and plays
/// through the same typed commands a player gives.
/// </summary>
public abstract class GameTest
{
    /// <summary>
    /// Clears every saved preference before writing the given pairs. It also resets the next-button
    /// flag and level number, since these statics outlive a test and would leak into the next scene
    /// start.
    /// </summary>
    protected static void load(int scene, params (string key, object value)[] saved)
    {
        PlayerPrefs.saved.Clear();
        foreach ((string _key, object _value) in saved) PlayerPrefs.saved[_key] = _value;
        Gamemanager.isNextbtn = false;
        MainMenuManager.levelNumber = 0;
        Host.start(scene);
    }

    protected static void level(int number, int weapon = 0)
    {
        // Starts scene 1 with the level, weapon and first band saved, as the menu leaves them
        // before gameplay.
        load(1, ("Level", number), ("Weapon", weapon), ("Scene", "Levels1-10"));
    }

    /// <summary>
    /// Joins the text each command printed, in order, so a test can search it for what a step
    /// announced.
    /// </summary>
    protected static string run(params string[] commands) => string.Concat(commands.Select(Host.run));
    protected static GameObject find(string name) => Host.find(name);
    protected static GameObject child(string parent, string name)
    {
        Transform _parent = find(parent).transform;
        return Enumerable.Range(0, _parent.childCount).Select(i => _parent.GetChild(i).gameObject).First(o => o.name == name);
    }

    protected static T get<T>(object target, string path) => (T)Scenes.get(target, path);
    protected static void shoot() => run("click Gamemanager onShootingDown", "wait 0.1", "click Gamemanager onShootingUp");
    /// <summary>
    /// The pool takes the target first and the origin second.
    /// </summary>
    protected static void fire(Vector3 from, Vector3 to) => find("Pool").GetComponent<Pools>().fireBullet(to, from);
    protected static float health(string enemy) => get<float>(find(enemy).GetComponent<Enemy>(), "_localHealthMeasure");
    protected static GameObject[] active(string name) => Engine.objects.Where(o => o.name == name && o.activeInHierarchy).ToArray();

    /// <summary>
    /// Two hits of the handgun, as a bullet gives them.
    /// </summary>
    protected static void kill(string name)
    {
        Enemy _enemy = find(name).GetComponent<Enemy>();
        _enemy.bulletHit(Vector3.forward, _enemy.transform.position);
        _enemy.bulletHit(Vector3.forward, _enemy.transform.position);
    }

    protected static int unlocked(string panel)
    {
        Button[] _buttons = Enumerable.Range(0, 10).Select(i => find(panel).transform.GetChild(i).GetComponent<Button>()).ToArray();
        // Only the panel's first ten children are read. The unlocked buttons must come first, so
        // buttons on, on, off, off return 2, while on, off, on fails here.
        Assert.All(_buttons.SkipWhile(b => b.interactable), b => Assert.False(b.interactable));
        return _buttons.Count(b => b.interactable);
    }

    protected static void near(Vector3 expected, Vector3 actual, float within = 0.05f)
    {
        Assert.True((expected - actual).magnitude <= within, $"expected {expected}, was {actual}");
    }
}

/*
 * Starts the game in the Player on a fresh save folder and exposes the menu, stage and UI as
 * clicks, commands and lookups that assert success. Before the first test uses the class, it
 * snapshots the static fields of the listed game types. Each new TestGame or Restart resets the
 * engine and writes that snapshot back, so state from one test cannot leak into the next. Tests
 * run one at a time because this state is shared. Dispose fails the test if the engine recorded
 * any exception during the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.SimpleAndroidNotifications;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One run of the game in the player, on a fresh save folder; static state is reset as at a new start.
public sealed class TestGame : IDisposable
{
    public readonly Player player = new Player();
    /// <summary>
    /// A new folder for each instance, named by a GUID, so saves never carry over between tests.
    /// </summary>
    public readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    public TestGame()
    {
        // The save path is set before the statics are reset and before the player starts.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        ResetStatics();
        // Drops engine output so tests stay quiet.
        EngineHost.output = _ => { };
    }

    /// <summary>
    /// Must stay above initial, because static initializers run in textual order and initial reads
    /// this array.
    /// </summary>
    static readonly Type[] statics =
    {
        typeof(GameData), typeof(CoinManager), typeof(LevelController), typeof(TextManager), typeof(GameController),
        typeof(SceneController), typeof(LocalizationManager), typeof(SDKController), typeof(SDKScript), typeof(UnityIAP),
        typeof(LeanTween), typeof(CarLoader), typeof(LevelObjectPooler), typeof(CameraShake), typeof(NotificationManager),
        typeof(ASCSDKInterface)
    };

    // The static fields as the program starts, taken before any test runs the game.
    static readonly Dictionary<FieldInfo, object> initial = statics
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral).ToDictionary(f => f, f => Copy(f.GetValue(null)));

    /// <summary>
    /// Copies one-dimensional arrays element by element and recursively, so each level of a jagged
    /// array gets a new array. Multidimensional arrays and all other values are returned as they
    /// are.
    /// </summary>
    static object Copy(object value)
    {
        // Literal constants are skipped, since their values cannot be set.
        if (!(value is Array array) || array.Rank > 1) return value;
        Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
        for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i)), i);
        return copy;
    }

    // Forgets the engine and every static field of the game, as when the program starts again.
    public static void ResetStatics()
    {
        EngineHost.Reset();
        foreach (var (field, value) in initial)
        {
            // Writable fields get a fresh copy of their start value. Readonly dictionaries and
            // lists are emptied in place instead, and other readonly fields keep their current
            // value.
            if (!field.IsInitOnly) field.SetValue(null, Copy(value));
            else if (field.GetValue(null) is System.Collections.IDictionary d) d.Clear();
            else if (field.GetValue(null) is System.Collections.IList l) l.Clear();
        }
    }

    // A player past the intro and the tutorial, with coins.
    public TestGame Seasoned(int coins = 1000)
    {
        // Writes to the prefs of the fresh save, and tests call it before the game starts. Returns
        // this so calls can be chained.
        PlayerPrefsX.SetBool("isFirstStart", false);
        PlayerPrefsX.SetBool("showIntro", false);
        PlayerPrefsX.SetBool("showTutorial", false);
        PlayerPrefs.SetInt("coins", coins);
        return this;
    }

    public TestGame Start()
    {
        player.Start();
        return this;
    }

    public TestGame ToMenu()
    {
        Start();
        // Seven seconds is enough for the start-up scenes to reach the menu.
        Wait(7);
        Assert.Equal("menu", Scene);
        return this;
    }

    // Plays the current stage from the menu.
    public CarController Play()
    {
        Click("playButton");
        // Three seconds covers the loading scene before the stage opens.
        Wait(3);
        Assert.StartsWith("lvl_", Scene);
        return LevelController.Instance.carController;
    }

    public void Restart()
    {
        // Keeps the same save folder, so saved progress survives while in-memory state starts
        // over.
        ResetStatics();
        Start();
    }

    public string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    public void Wait(float seconds) => player.Wait(seconds);
    /// <summary>
    /// The player answers ok when it carries out a command. Any other answer fails the test.
    /// </summary>
    public void Click(string button) => Assert.Equal("ok", player.Do("click " + button));
    public void Do(string command) => Assert.Equal("ok", player.Do(command));
    public GameObject Find(string name) => player.Find(name);
    public bool Active(string name) => Find(name) != null;
    public string Text(string name) => Find(name).GetComponent<TMP_Text>().text;
    /// <summary>
    /// Returns the first component of type T on any active object, and throws if none exists.
    /// </summary>
    public T Get<T>() => EngineHost.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).First(c => c != null);

    public void Dispose()
    {
        // Runs at the end of each test's using block, so an engine exception fails the test even
        // if every assert passed.
        Assert.Empty(EngineHost.exceptions);
    }
}

using System;
using System.IO;
using System.Linq;
using BackOfSpace;
using UnityEngine;
using Xunit;

// The scripts share statics, as in Unity: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the example's scene in a new data folder; none may leave an exception logged.
/// </summary>
public abstract class GameTest : IDisposable {
    protected static GameManager Gm => GameManager.main;
    protected static SaveLoadManager Saves => SaveLoadManager.main;
    protected static GameSaveData Save => SaveLoadManager.main.gameSaveData;
    protected static int SatIndex => Gm.currentRegion.GetSatteliteIndex(Gm.currentSattelite);

    protected static string Start(string _dir = null) {
        _dir = _dir ?? Directory.CreateTempSubdirectory("backofspace").FullName;
        Scene.Build(_dir, 1);
        return _dir;
    }

    protected static void StartRun() {
        Scene.Run("set GameManager.isMainMenu false");
        Scene.Run("call GameManager.StartTheTimer");
    }

    /// <summary>Left claims the ink matches the word, Right that it does not.</summary>
    protected static void Answer(bool _right) {
        Stroop stroop = ColorManager.main.currentStroop;
        Scene.Run(((int)stroop.color == (int)stroop.text) == _right ? "Left" : "Right");
    }

    protected static bool Logged(string _text) => Host.log.Any(l => l.Contains(_text));

    protected static int Count(string _text) => Host.log.Count(l => l.Contains(_text));

    protected static T Find<T>(string _name) => Host.Find(_name).GetComponent<T>();

    public void Dispose() {
        Assert.Empty(Host.errors);
    }
}

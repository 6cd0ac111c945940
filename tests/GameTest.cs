// Shared by the tests: each test starts the game through the host's scene code (example/Scenes.cs) on a save
// folder of its own, and plays as the host does: frames, taps and the animation events sent by hand.

using System;
using System.IO;
using System.Linq;
using UnityEngine;

public abstract class GameTest : IDisposable {
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest() {
        Start();
    }

    protected static GameManager Game {
        get { return GameManager.Instance; }
    }

    /// <summary>Starts the game again on the same save folder, as a second run of the app.</summary>
    protected void Start() {
        Unibiller.onBillerReady = null;
        Unibiller.onTransactionsRestored = null;
        Unibiller.onPurchaseFailed = null;
        Unibiller.onPurchaseCompleteEvent = null;
        Unibiller.onPurchaseDeferred = null;
        Unibiller.onPurchaseCancelled = null;
        Environment.SetEnvironmentVariable("UNIBILL_ANSWER", null);
        Scenes.Start(saveFolder);
    }

    protected static void Wait(float seconds) {
        for (float time = 0f; time < seconds - 0.001f; time += Scenes.FrameTime) {
            Engine.RunFrame(Scenes.FrameTime);
        }
    }

    protected static T Find<T>(string name) where T : class {
        return GameObject.Find(name).GetComponent<T>();
    }

    /// <summary>A button press: the named method on each of the object's own scripts that has it, as the host's tap.</summary>
    protected static void Tap(string name, string method) {
        GameObject go = GameObject.Find(name);
        foreach (MonoBehaviour script in go.transform.GetComponentsInChildren<MonoBehaviour>().Where(s => s.gameObject == go)) {
            script.GetType().GetMethod(method)?.Invoke(script, null);
        }
    }

    protected static string OpenPopup() {
        Popup[] popups = UnityEngine.Object.FindObjectsOfType<Popup>();
        return popups.Length > 0 ? popups[0].popupID : null;
    }

    /// <summary>Loads a level as the level select does, through the load screen's animation events.</summary>
    protected static void PlayLevel(int world, int level) {
        Game.currentWorldID = Game.worlds[world].worldID;
        Game.currentLevelID = Game.worlds[world].levels[level].levelID;
        Game.LoadLevel();
        SceneManager scenes = Find<SceneManager>("_SceneManager");
        scenes.StartLoading();
        if (world == 0 && level == 0) {
            scenes.IntroComplete();
            scenes.StartLoading();
        }
        Wait(0.5f);
        scenes.LoadCompleted();
        Wait(0.5f);
    }

    /// <summary>Back from a level to the menu's level select, through the load screen.</summary>
    protected static void BackToLevelSelect() {
        Game.LoadLevelSelect();
        SceneManager scenes = Find<SceneManager>("_SceneManager");
        scenes.StartLoading();
        Wait(0.5f);
        scenes.LoadCompleted();
        Wait(0.5f);
    }

    public void Dispose() {
        Engine.Reset();
        if (Directory.Exists(saveFolder)) {
            Directory.Delete(saveFolder, true);
        }
    }
}

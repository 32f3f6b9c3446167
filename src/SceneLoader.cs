/*
 * Keeps one persistent object that holds the level list, loads levels and saves each level's
 * storage. Awake restores every level's storage before Start adopts an already open level and
 * counts stars. LoadLevel destroys the old level root and records the new level. Update then runs
 * a state machine: Starting waits out a delay and loads the scene additively, Loading polls for
 * the level root and prepares its audio and cars, and FakeLoading waits out the rest of the delay
 * before starting the level. Each storage is saved under a key built from the prefix and the scene
 * name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    private const string STORAGE_PREFIX = "SCOREZ_";
    /// <summary>
    /// This is used twice: Starting waits longer than this before loading, then Loading plus
    /// FakeLoading together last about this long. If the root appears after 0.4 s, FakeLoading
    /// waits 0.7 s; a load slower than 1.1 s gives a negative wait, and FakeLoading ends on its
    /// next frame.
    /// </summary>
    private const float MIN_LOADING_TIME = 1.1f;

    /// <summary>
    /// The states run Off, Starting, Loading, FakeLoading and back to Off.
    /// </summary>
    private enum LoadingState
    {
        Off,
        Starting,
        Loading,
        FakeLoading,
    }

    public static SceneLoader Instance { get; private set; }

    public List<string> Groups = new List<string>();
    public List<SceneGates> Gates = new List<SceneGates>();
    public List<SceneDetails> Scenes = new List<SceneDetails>();
    public SceneDetails Current { get; private set; }

    private LoadingState _loadingState;
    /// <summary>
    /// Counts up during Starting and Loading, and down during FakeLoading.
    /// </summary>
    private float _fakeLoadingTimer;
    /// <summary>
    /// This is true in every state but Off, including the delay before the scene load begins.
    /// </summary>
    public bool IsLoading
    {
        get { return _loadingState != LoadingState.Off; }
    }

    public GameMode Mode { get; set; }

    private void Awake()
    {
        Instance = this;
        // Storages are restored here, before Start, so CalculateStarCount sees the saved best
        // times.
        LoadSceneStorages();

        // Keeps the loader and its Scenes list alive across scene changes.
        DontDestroyOnLoad(gameObject);
    }

    void Start ()
    {
	    // When play starts inside a level rather than the main menu, that scene becomes Current. A
	    // scene missing from Scenes leaves Current null.
	    if (!SceneManager.GetActiveScene().name.Equals(Main.MainMenuName))
	    {
            SceneDetails sd = Scenes.Find(x => x.SceneName.Equals(SceneManager.GetActiveScene().name));
	        if (sd != null)
	        {
	            Main.Instance.CurrentScene = sd.SceneName;
                Current = sd;
                Mode = sd.Mode;
	        }
	    }

	    CalculateStarCount();
	}

    private void Update()
    {
        switch (_loadingState)
        {
            case LoadingState.Off:
                break;
            case LoadingState.Starting:
                // Unscaled time keeps the delay running even when timeScale is zero.
                _fakeLoadingTimer += Time.unscaledDeltaTime;
                if (_fakeLoadingTimer > MIN_LOADING_TIME)
                {
                    Main.Instance.HideMenu(MenuType.Main);
                    _loadingState = LoadingState.Loading;
                    _fakeLoadingTimer = 0f;
                    // The additive load leaves the persistent scene loaded; the level's objects
                    // are then found through a root object named after the scene.
                    SceneManager.LoadScene(Current.SceneName, LoadSceneMode.Additive );
                    AudioController.Instance.SwitchMusics(false);
                }
                break;
            case LoadingState.FakeLoading:
                _fakeLoadingTimer -= Time.unscaledDeltaTime;
                    if (_fakeLoadingTimer <= 0f)
                    {
                        _loadingState = LoadingState.Off;
                            Main.Instance.StartLevel();
                    }
                break;
            case LoadingState.Loading:
                _fakeLoadingTimer += Time.unscaledDeltaTime;
                // at first we get the level root
                GameObject root = GameObject.Find(Current.SceneName);
                if (root != null)
                {
                    foreach (AudioSource audioSourceT in root.transform.GetComponentsInChildren<AudioSource>(true))
                    {
                        // we set all the sounds to SFX channel
                        audioSourceT.outputAudioMixerGroup = AudioController.Instance.SFXMixerGroup;
                    }

                    // preparing the cars
                    foreach (CarController carController in root.GetComponentsInChildren<CarController>())
                    {
                        // Racing mode applies difficulty to every car; other modes deactivate
                        // every car with playerNumber above 1, which leaves player one.
                        if (Mode == GameMode.Racing)
                        {
                            carController.SetDifficulty();
                        }
                        else
                        {
                            if (carController.playerNumber > 1)
                            {
                                carController.gameObject.SetActive(false);
                            }
                        }
                    }
                    // Turns the elapsed load time into the remaining wait that FakeLoading counts
                    // down.
                    _fakeLoadingTimer = MIN_LOADING_TIME - _fakeLoadingTimer;

                    _loadingState = LoadingState.FakeLoading;
                }
                break;
        }
    }

    /// <summary>
    /// An unknown name logs an error and leaves the current level and the loading state unchanged.
    /// </summary>
    public void LoadLevel(string sceneName)
    {
        SceneDetails level = Scenes.Find(x => x.SceneName == sceneName);
        if (level == null)
        {
            Debug.LogError(name + " :: Cannot find level with : " + sceneName);
            return;
        }

        LoadLevel(level);
    }

    public List<SceneDetails> GetGroupScenes(int group)
    {
        // Results keep the order of the Scenes list, and GetNextLevel and ParseGhost depend on
        // that order.
        return Scenes.FindAll((x => x.Group == group));
    }

    private void LoadLevel(SceneDetails level)
    {
        Main.Instance.ClearPopUps();
        Main.Instance.FakeFadeIn();

        // This must run before Current is replaced, because the old root is found by the old
        // Current's scene name.
        RemoveCurrentLevel();

        Current = level;
        Main.Instance.CurrentScene = level.SceneName;
        Mode = Current.Mode;

        // Stores the scene name under the "LastScene" key.
        GameDataController.Save(Current.SceneName, "LastScene");

        // setting the fake state
        _loadingState = LoadingState.Starting;
        _fakeLoadingTimer = 0f;
    }

    public void RemoveCurrentLevel()
    {
        if (Current != null)
        {
            GameObject root = GameObject.Find(Current.SceneName);
            if (root != null)
            {
                Destroy(root);
            }
        }
    }

    /// <summary>
    /// Returns the level after current within the group. For a group of 5 where current has index
    /// 4, or when current is not in the group, it returns null.
    /// </summary>
    public SceneDetails GetNextLevel(string current, int group)
    {
        List<SceneDetails> levels = GetGroupScenes( group);
        int index = levels.FindIndex(x => x.SceneName == current);
        if (index > -1 && index < levels.Count - 1)
        {
            return levels[index + 1];
        }

        return null;
    }

    public void SaveCurrentStorage()
    {
        if (Current == null)
        {
            return;
        }

        // The key is the prefix plus the scene name, and LoadSceneStorages reads with the same
        // format.
        string key = string.Format("{0}{1}", STORAGE_PREFIX, Current.SceneName);
        GameDataController.Save(Current.Storage.ToJson(true), key);
    }

    public void SaveSceneStorage(string sceneName, SceneStorage storage)
    {
        SceneDetails details = Scenes.Find(x => x.SceneName == sceneName);
        if (details == null)
        {
            return;
        }

        // Replaces the level's in-memory storage as well as writing it out.
        details.Storage = storage;
        string key = string.Format("{0}{1}", STORAGE_PREFIX, sceneName);
        GameDataController.Save(details.Storage.ToJson(true), key);
    }

    /// <summary>
    /// Returns the default values for scene storage 
    /// </summary>
    static SceneStorage GetDefaultStorage(SceneDetails sd)
    {
        // The sd parameter is ignored, and each call returns a new empty SceneStorage.
        return new SceneStorage();
    }


    void LoadSceneStorages()
    {
        foreach (SceneDetails sceneDetails in Scenes)
        {
            string key = string.Format("{0}{1}", STORAGE_PREFIX, sceneDetails.SceneName);
            // Saved data is read into the existing Storage object. Missing data, or an
            // EndOfStreamException while reading, gives a default storage; any other exception
            // propagates out of Awake.
            if ( GameDataController.Exists(key) )
            {
                try
                {
                    sceneDetails.Storage.FromJson(
                        Json.Deserialize(GameDataController.Load<string>(key)) as Dictionary<string, object>, true);
                }
                catch (EndOfStreamException)
                {
                    sceneDetails.Storage = GetDefaultStorage(sceneDetails);
                }
            }
            else
            {
                sceneDetails.Storage = GetDefaultStorage(sceneDetails);
            }
        }

  
    }

    public void ResetStorages()
    {
        foreach (SceneDetails sceneDetails in Scenes)
        {
            string key = string.Format("{0}{1}", STORAGE_PREFIX, sceneDetails.SceneName);
            // Only levels with a saved key are reset; the others keep their in-memory storage.
            if (GameDataController.Exists(key))
            {
                GameDataController.Delete(key);
                sceneDetails.Storage = GetDefaultStorage(sceneDetails);
            }
        }
    }

    public int CalculateGroupDevStars(int group)
    {
        return GetGroupScenes(group).Count(t => t.Storage.DevBeaten );
    }

    /// <summary>
    /// The total is AdStars plus up to three stars per level in groups 0, 1 and 2, and it is also
    /// stored in SaveGame.TotalStars. Each group stops at its first level without a best time, so
    /// later levels in that group count for nothing. With a best of 42 and targets 40, 45 and 50, a
    /// level earns 2 stars.
    /// </summary>
    public int CalculateStarCount()
    {
        // there is always the ad reward
        int act = SaveGame.Instance.AdStars;
        List<SceneDetails> scenes = GetGroupScenes(0);
        for (int i = 0; i < scenes.Count; i++)
        {
            SceneDetails s = scenes[i];

            float bestTime = s.Storage.GetBestTime();
            if (bestTime <= 0)
            {
                // if this level is not played quit loop ( following levels should not count)
                break;
            }

            // bestTime > 0 always holds here because of the break above; a lower time meets more
            // targets.
            act += bestTime > 0 && bestTime <= s.Target1 ? 1 : 0;
            act += bestTime > 0 && bestTime <= s.Target2 ? 1 : 0;
            act += bestTime > 0 && bestTime <= s.Target3 ? 1 : 0;
        }
        scenes = GetGroupScenes(1);
        for (int i = 0; i < scenes.Count; i++)
        {
            SceneDetails s = scenes[i];

            float bestTime = s.Storage.GetBestTime();
            if (bestTime <= 0)
            {
                // if this level is not played quit loop ( following levels should not count)
                break;
            }

            act += bestTime > 0 && bestTime <= s.Target1 ? 1 : 0;
            act += bestTime > 0 && bestTime <= s.Target2 ? 1 : 0;
            act += bestTime > 0 && bestTime <= s.Target3 ? 1 : 0;
        }
        scenes = GetGroupScenes(2);
        for (int i = 0; i < scenes.Count; i++)
        {
            SceneDetails s = scenes[i];

            float bestTime = s.Storage.GetBestTime();
            if (bestTime <= 0)
            {
                // if this level is not played quit loop ( following levels should not count)
                break;
            }

            act += bestTime > 0 && bestTime <= s.Target1 ? 1 : 0;
            act += bestTime > 0 && bestTime <= s.Target2 ? 1 : 0;
            act += bestTime > 0 && bestTime <= s.Target3 ? 1 : 0;
        }

        SaveGame.Instance.TotalStars = act;
        return act;
    }

    /// <summary>
    /// Returns the index in the full Scenes list, matched by name, or -1 for null or no match.
    /// </summary>
    public int GetSceneNumber(SceneDetails sd)
    {
        if (sd == null)
        {
            return -1;
        }

        for (int i = 0; i < Scenes.Count; i++)
        {
            if (sd.SceneName.Equals(Scenes[i].SceneName))
            {
                return i;
            }
        }
        return -1;
    }

    public SceneDetails GetScene(string sceneName)
    {
        return Scenes.Find(x => x.SceneName == sceneName);
    }

    /// <summary>
    /// Returns the level's position within its own group, or -1. As a side effect, a found level
    /// sets the selected group on the MainController, if one exists.
    /// </summary>
    public int ParseGhost(string track)
    {
        var target = GetScene(track);
        if (target == null || target.Storage == null)
        {
            return -1;
        }

        List<SceneDetails> scenes = GetGroupScenes(target.Group);
        for (int i = 0; i < scenes.Count; i++)
        {
            if (scenes[i].SceneName.Equals(target.SceneName))
            {
                if (FindObjectOfType<MainController>() != null)
                {
                    FindObjectOfType<MainController>().SelectedGroup = target.Group;
                }
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Maps each scene name to its storage's cloud string. Dictionary.Add throws if two entries
    /// share a scene name.
    /// </summary>
    public Dictionary<string, object> ToJson()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        foreach (SceneDetails sceneDetails in Scenes)
        {
            data.Add(sceneDetails.SceneName, sceneDetails.Storage.ToCloudString()  );
        }
        return data;
    }

    /// <summary>
    /// Levels absent from sData keep their current storage, and keys that match no level are
    /// ignored.
    /// </summary>
    public void FromJson(Dictionary<string, object> sData)
    {
        foreach (SceneDetails sceneDetails in Scenes)
        {
            if (sData.ContainsKey(sceneDetails.SceneName))
            {
                sceneDetails.Storage.FromCloudString(sData[sceneDetails.SceneName] as string);
            }
        }
    }

    /// <summary>
    /// Counts like one group of CalculateStarCount, but without AdStars and without storing the
    /// result.
    /// </summary>
    public int CalculateStarCountForGroup(int group)
    {
        int act = 0;
        List<SceneDetails> scenes = GetGroupScenes(group);
        for (int i = 0; i < scenes.Count; i++)
        {
            SceneDetails s = scenes[i];

            float bestTime = s.Storage.GetBestTime();
            if (bestTime <= 0)
            {
                // if this level is not played quit loop ( following levels should not count)
                break;
            }

            act += bestTime > 0 && bestTime <= s.Target1 ? 1 : 0;
            act += bestTime > 0 && bestTime <= s.Target2 ? 1 : 0;
            act += bestTime > 0 && bestTime <= s.Target3 ? 1 : 0;
        }

        return act;
    }
}

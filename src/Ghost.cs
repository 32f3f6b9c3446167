using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// On the level root (SceneRoot adds it). Records the player car's lap as a GhostData frame every
/// Interval seconds of lap time, keeps a record lap as the track's ghost (key "GHOST_" + scene) and
/// replays on the same lap clock, while the ghost setting is on, the ghost GhostNetwork holds, else the
/// track's own. Text format: the lap time on the first line, then one frame a line:
/// "x y z qx qy qz qw inGoal" (inGoal 0 or 1).
/// </summary>
public class Ghost : MonoBehaviour
{
    private const float Interval = 0.1f;

    private CarController _car;
    private GameObject _ghostCar;
    private List<GhostData> _frames = new List<GhostData>();
    // The track's own ghost, and GhostNetwork's (SetGhostData) raced while GhostNetwork holds it.
    private List<GhostData> _replay;
    private List<GhostData> _network;
    private float _lastLapTime;

    public static string Key
    {
        get { return "GHOST_" + SceneLoader.Instance.Current.SceneName; }
    }

    private void Update()
    {
        if (UIController.Instance == null)
        {
            return;
        }

        if (_car == null)
        {
            Setup();
        }

        TrackController track = TrackController.Instance;
        if (!track.RaceOver)
        {
            // The lap clock goes back to 0 at the start gate, a rewind and a restart: a new lap.
            if (track.LapTime < _lastLapTime)
            {
                _frames = new List<GhostData>();
            }
            _lastLapTime = track.LapTime;
            while (track.LapTime > 0f && _frames.Count * Interval <= track.LapTime)
            {
                _frames.Add(Frame(false));
            }
        }
        Replay(track.LapTime);
    }

    private void Setup()
    {
        _car = Array.Find(GetComponentsInChildren<CarController>(), c => c.playerNumber == 1);
        _ghostCar = Instantiate(_car.CarRenderer.gameObject, transform);
        foreach (Collider c in _ghostCar.GetComponentsInChildren<Collider>(true))
        {
            c.enabled = false;
        }

        if (GhostNetwork.Instance.GhostTime > 0f)
        {
            SetGhostData();
        }
        if (GameDataController.Exists(Key))
        {
            float time;
            _replay = Read(GameDataController.Load<string>(Key), out time);
        }
    }

    /// <summary>
    /// Keeps the lap just finished as the track's ghost when it is the track's best.
    /// </summary>
    public void NewRecord()
    {
        float lapTime = TrackController.Instance.LapTime;
        if (lapTime > SceneLoader.Instance.Current.Storage.GetBestTime())
        {
            return;
        }

        _frames.Add(Frame(true));
        GameDataController.Save(Write(_frames, lapTime), Key);
        _replay = _frames;
    }

    public void SetGhostData()
    {
        _network = GhostNetwork.Instance.Frames;
    }

    private GhostData Frame(bool inGoal)
    {
        return new GhostData { position = _car.transform.position, rotation = _car.transform.rotation, inGoal = inGoal };
    }

    private void Replay(float lapTime)
    {
        List<GhostData> replay = GhostNetwork.Instance.GhostTime > 0f ? _network : _replay;
        int i = (int)(lapTime / Interval);
        bool show = SettingsController.Instance.Ghost && replay != null && i + 1 < replay.Count && !replay[i].inGoal;
        _ghostCar.SetActive(show);
        if (show)
        {
            float t = lapTime / Interval - i;
            _ghostCar.transform.position = Vector3.Lerp(replay[i].position, replay[i + 1].position, t);
            _ghostCar.transform.rotation = Quaternion.Lerp(replay[i].rotation, replay[i + 1].rotation, t);
        }
    }

    public static string Write(List<GhostData> frames, float lapTime)
    {
        var text = new StringBuilder(lapTime.ToString(CultureInfo.InvariantCulture)).Append('\n');
        foreach (GhostData f in frames)
        {
            text.AppendFormat(CultureInfo.InvariantCulture, "{0:0.####} {1:0.####} {2:0.####} {3:0.####} {4:0.####} {5:0.####} {6:0.####} {7}\n",
                f.position.x, f.position.y, f.position.z, f.rotation.x, f.rotation.y, f.rotation.z, f.rotation.w, f.inGoal ? 1 : 0);
        }
        return text.ToString();
    }

    public static List<GhostData> Read(string text, out float lapTime)
    {
        string[] lines = text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        lapTime = float.Parse(lines[0], CultureInfo.InvariantCulture);
        var frames = new List<GhostData>();
        for (int i = 1; i < lines.Length; i++)
        {
            float[] v = Array.ConvertAll(lines[i].Trim().Split(' '), s => float.Parse(s, CultureInfo.InvariantCulture));
            frames.Add(new GhostData { position = new Vector3(v[0], v[1], v[2]), rotation = new Quaternion(v[3], v[4], v[5], v[6]), inGoal = v[7] > 0f });
        }
        return frames;
    }
}

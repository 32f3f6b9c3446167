using System;

/// <summary>
/// One entry of SceneLoader.Scenes. A best time at or under a target (seconds) earns its star.
/// </summary>
[Serializable]
public class SceneDetails
{
    public string SceneName;
    public string VisibleName;
    public int Group;
    public GameMode Mode = GameMode.Challenge;
    public float Target1;
    public float Target2;
    public float Target3;
    public int CollectableCount;
    public SceneStorage Storage = new SceneStorage();
}

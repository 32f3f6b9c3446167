/*
 * Holds the project's tag and object-name strings as constants and mirrors each one in the TAG
 * enum, in the same order, so code can switch on a number or compare a string. Every enum member
 * is spelled exactly like its constant's value.
 */
using UnityEngine;

public class Tags {

    /// <summary>
    /// The first seven strings, Untagged through GameController, are the tags Unity defines by
    /// default; the rest belong to this project.
    /// </summary>
    public const string UNTAGGED = "Untagged";
    public const string RESPAWN = "Respawn";
    public const string FINISH = "Finish";
    public const string EDITOR_ONLY = "EditorOnly";
    public const string MAIN_CAMERA = "MainCamera";
    public const string PLAYER = "Player";
    public const string GAME_CONTROLLER = "GameController";
    public const string WALL = "Wall";
    public const string OBSTACLE = "Obstacle";
    public const string CHECKPOINT = "Checkpoint";
    public const string CAR = "Car";
    public const string RESPAWN_ZONE = "RespawnZone";
    public const string SLOW_CAR = "SlowCar";
    public const string BONUS_BOX = "BonusBox";
    public const string BTN_REMAP_INPUT = "btnRemapInput";
    public const string BTN_NAVIGATION_INPUT_MENU = "btnNavigationInputMenu";
    public const string BTNPAUSE = "btn_Pause";
    
    public const string ANIMATION = "animation";
    public const string PARTICLE_SYS = "ParticleSys";
    public const string CAR_CAMERA = "CarCamera";
    public const string PARTICLE_SYSTEM = "ParticleSystem";
    public const string TRIGGER_AI = "TriggerAI";
    public const string TRIGGER_START = "TriggerStart";

    public const string CAMERA_MAIN_MENU = "CameraMainMenu";

    /// <summary>
    /// Ground surfaces and track features; in TAG they hold values 24 (Grass) to 31 (Snow).
    /// </summary>
    public const string GRASS = "Grass";
	public const string ASPHALT = "Asphalt";
	public const string SAND = "Sand";
	public const string BOOST = "Boost";
	public const string JUMP = "Jump";
    public const string OIL = "Oil";   
    public const string JUMP_SMALL = "JumpSmall";
    public const string SNOW = "Snow"; 

    /// <summary>
    /// The enum representation of all the tag strings above.
    /// </summary>
    public enum TAG
    {
        /// <summary>
        /// Values run 0 to 31 in constant order, and names keep the strings' casing and
        /// underscores, so TAG.btn_Pause.ToString() returns "btn_Pause" and Enum.Parse on a tag
        /// string finds its member; renaming either side breaks that match.
        /// </summary>
        Untagged = 0,
        Respawn = 1,
        Finish = 2,
        EditorOnly = 3,
        MainCamera = 4,
        Player = 5,
        GameController = 6,
        Wall = 7,
        Obstacle = 8,
        Checkpoint = 9,
        Car = 10,
        RespawnZone = 11,
        SlowCar = 12,
        BonusBox = 13,
        btnRemapInput = 14,
        btnNavigationInputMenu = 15,
        btn_Pause = 16,
        animation = 17,
        ParticleSys = 18,
        CarCamera = 19,
        ParticleSystem = 20,
        TriggerAI = 21,
        TriggerStart = 22,
        CameraMainMenu = 23,
        Grass = 24,
        Asphalt = 25,
        Sand = 26,
        Boost = 27,
        Jump = 28,
        Oil = 29,
        JumpSmall = 30,
        Snow = 31
    }

}

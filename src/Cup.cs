/*
 * Serializable data holding a cup's races and the index of the current race.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Cup 
{
    public string Name;
    public List<Race> Races;
    public int CurrentRace;

    public Race GetCurrentRace()
    {
        // Throws if CurrentRace is outside the range of Races.
        return Races[CurrentRace];
    }
}

[System.Serializable]
public class Race
{
    public string Name;
    public List<int> GoalOrder;
    public Dictionary<int, int> PlayerPoints;
}

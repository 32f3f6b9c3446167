/*
 * Serializable snapshot of a pose and goal state.
 */
using System;
using UnityEngine;

[Serializable]
public class GhostData
{
	public Vector3 position;
	public Quaternion rotation;
	public bool inGoal;
}

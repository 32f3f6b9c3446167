/*
 * Defines an asset, created from the Inventory menu, that holds a list of entries, each grouping a
 * test-mode flag, a canvas object, car objects and a list of booleans.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Inventory/List TestCar", order = 1)]
public class InventoryGlobalPrefs : ScriptableObject
{
	public List<ItemGlobalPrefs> inventoryItem = new List<ItemGlobalPrefs>();
}
[System.Serializable]
public class ItemGlobalPrefs
{
	public bool b_TestMode;
	public GameObject Canvas_TestMode;
	public List<GameObject> list_Cars = new List<GameObject>();
	public List<bool> list_playerType = new List<bool>();
}

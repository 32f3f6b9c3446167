/*
 * Builds the end-of-race results screen from the current cup's races. It shows this race's
 * finishing order, the standings before this race, and the standings including it. ShowNow hides
 * everything, creates rows by cloning the three template rows, fills the pre-race totals, then
 * starts WaitAndEnable. WaitAndEnable reveals the panels in timed steps and ends by showing one of
 * two button groups, depending on whether this was the cup's last race. _totalScores carries the
 * all-race sums from ShowNow to the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RaceOverUi : MonoBehaviour {

	public PlayerRaceDetails RaceDetail;
	public PlayerRaceDetails TotalDetail;
	public PlayerRaceDetails TotalDetailAll;
	public GameObject Buttons;
	public GameObject ButtonsCupOver;

	Dictionary<int, int> _totalScores;

	public void ShowNow() {
		ButtonsCupOver.SetActive(false);
		Buttons.SetActive(false);
		gameObject.SetActive(true);
		TotalDetailAll.gameObject.SetActive(false);
		TotalDetail.gameObject.SetActive(false);
		RaceDetail.gameObject.SetActive(false);
		Race currentRace = GameModeController.Instance.CurrentCup.GetCurrentRace();

		Dictionary<int, int> currentScores = new Dictionary<int, int>(currentRace.PlayerPoints.Count);
		_totalScores = new Dictionary<int, int>(currentRace.PlayerPoints.Count);
		foreach (Race race in GameModeController.Instance.CurrentCup.Races) {
			bool thisRace = false;
			// Races are matched by Name, so the current race is whichever cup race shares its
			// name.
			if (race.Name.Equals(currentRace.Name)) {
				thisRace = true;

				// The row parent stays hidden while rows are added; WaitAndEnable shows it after
				// about a second.
				RaceDetail.transform.parent.gameObject.SetActive(false);
				for (int i = 0; i < race.GoalOrder.Count; i++) {
					int playerId = race.GoalOrder[i];
					// Each finisher gets a clone of the template row under the same parent, and
					// the position shown is its GoalOrder index plus one.
					GameObject go = Instantiate(RaceDetail.gameObject, RaceDetail.transform.parent);
					PlayerRaceDetails prd = go.GetComponent<PlayerRaceDetails>();
					// Player id 1 is labelled as the local player.
					prd.PlayerName.text = playerId == 1 ? "YOU" : "Player " + playerId;
					prd.Points.text = string.Empty + race.PlayerPoints[playerId];
					prd.Position.text = string.Empty + (i + 1);
					prd.gameObject.SetActive(true);
				}
			}

			// A race without points adds nothing to either total.
			if (race.PlayerPoints == null) {
				continue;
			}

			foreach (int playerId in race.PlayerPoints.Keys) {
				// The current race is left out of currentScores, so it holds the standings before
				// this race. For example, 10 points in an earlier race and 8 now give
				// currentScores 10 and _totalScores 18.
				if (!thisRace) {
					if (currentScores.ContainsKey(playerId)) {
						currentScores[playerId] += race.PlayerPoints[playerId];
					} else {
						currentScores.Add(playerId, race.PlayerPoints[playerId]);
					}
				}

				if (_totalScores.ContainsKey(playerId)) {
					_totalScores[playerId] += race.PlayerPoints[playerId];
				} else {
					_totalScores.Add(playerId, race.PlayerPoints[playerId]);
				}
			}
		}
		TotalDetail.transform.parent.gameObject.SetActive(false);
		// Sorting by points descending gives the place order; tied players keep the dictionary's
		// enumeration order because OrderByDescending is stable.
		List<int> keys = currentScores.OrderByDescending(c => c.Value).Select(c => c.Key).ToList();

		int place = 1;
		foreach (int playerId in keys) {
			Debug.Log("total points for player " + playerId + " = " + currentScores[playerId]);
			GameObject go = Instantiate(TotalDetail.gameObject, TotalDetail.transform.parent);
			PlayerRaceDetails prd = go.GetComponent<PlayerRaceDetails>();
			prd.PlayerName.text = playerId == 1 ? "YOU" : "Player " + playerId;
			prd.Points.text = string.Empty + currentScores[playerId];
			prd.Position.text = string.Empty + place;
			prd.gameObject.SetActive(true);
			place++;
		}
		TotalDetail.transform.parent.gameObject.SetActive(true);
		TotalDetailAll.transform.parent.gameObject.SetActive(false);
		StartCoroutine(WaitAndEnable());
	}

	/// <summary>
	/// Each wait sums scaled Time.deltaTime, so it does not advance while Time.timeScale is 0. Each
	/// loop ends once elapsed exceeds its limit, roughly 1, 0.5, 0.1 and 0.25 seconds.
	/// </summary>
	IEnumerator WaitAndEnable() {
		float elapsed = 0f;
		while (elapsed <= 1f) {
			elapsed += Time.deltaTime;
			yield return null;
		}
		RaceDetail.transform.parent.gameObject.SetActive(true);
		elapsed = 0f;
		while (elapsed <= 0.5f) {
			elapsed += Time.deltaTime;
			yield return null;
		}
		// The pre-race totals are hidden, then the overall totals are built and shown after a
		// short pause.
		TotalDetail.transform.parent.gameObject.SetActive(false);
		elapsed = 0f;
		while (elapsed <= 0.1f) {
			elapsed += Time.deltaTime;
			yield return null;
		}


		// Same ranking as in ShowNow, but over _totalScores, which includes this race.
		List<int> keys = _totalScores.OrderByDescending(c => c.Value).Select(c => c.Key).ToList();
		int place = 1;
		foreach (int playerId in keys) {
			Debug.Log("total points for player " + playerId + " = " + _totalScores[playerId]);
			GameObject go = Instantiate(TotalDetailAll.gameObject, TotalDetailAll.transform.parent);
			PlayerRaceDetails prd = go.GetComponent<PlayerRaceDetails>();
			prd.PlayerName.text = playerId == 1 ? "YOU" : "Player " + playerId;
			prd.Points.text = string.Empty + _totalScores[playerId];
			prd.Position.text = string.Empty + place;
			prd.gameObject.SetActive(true);
			place++;
		}
		TotalDetailAll.transform.parent.gameObject.SetActive(true);
		elapsed = 0f;
		while (elapsed <= 0.25f) {
			elapsed += Time.deltaTime;
			yield return null;
		}
		// Only one button group is shown: the cup-over group after the last race, otherwise the
		// normal one.
		if (GameModeController.Instance.IsLastRace()) {
			ButtonsCupOver.SetActive(true);
		} else {
			Buttons.SetActive(true);
		}
	}
}

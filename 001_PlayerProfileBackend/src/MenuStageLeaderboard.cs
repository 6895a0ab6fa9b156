/*
 * Builds the leaderboard screen. Opening the stage starts a coroutine that requests leaderboard
 * data and waits until all of it has arrived. If the score was updated, it plays a rank-up
 * animation first. It then hides the loading graphic and fills the rival list, the top-20 list and
 * a single player row from prefabs. The rival list is fetched using the player's rank, and the
 * top-20 list starts at rank 0. Ranks are zero-based, so rank 0 gets the first-place prefab. The
 * visible list can be toggled between rival and top 20.
 */
using UnityEngine;
using OddUI;

public class MenuStageLeaderboard : MenuStage {
	// Variables
	[Header("Leaderboard Components")]
	[SerializeField] GameObject loadingFruit;

	[SerializeField] LeaderboardRankUp rankUpGraphic;

	[Header("Rival Leaderaboard Components")]
	[SerializeField] GameObject rival_Leaderboard;
	[SerializeField] GameObject rival_LeaderboardEntries;

	[Header("Top 20 Leaderboard Components")]
	[SerializeField] GameObject top20_Leaderboard;
	[SerializeField] GameObject top20_LeaderboardEntries;
	[SerializeField] GameObject top20_PlayerScoreEnty;

	[Header("Leaderboard Entry Prefabs")]
	[SerializeField] GameObject entry_Rank1;
	[SerializeField] GameObject entry_Rank2;
	[SerializeField] GameObject entry_Rank3;
	[SerializeField] GameObject entry_PlayerSmall;
	[SerializeField] GameObject entry_PlayerLarge;
	[SerializeField] GameObject entry_FlatColour;
	[SerializeField] GameObject entry_PatternedColour;

	[SerializeField] GameObject divider_Black;
	[SerializeField] GameObject divider_Brown;

	/// <summary>
	/// The player's own entry. The prefab and divider pickers read its rank, so it must be fetched
	/// before any list is built.
	/// </summary>
	LeaderboardEntryData playerEntry;
	LeaderboardEntryData[] rivalEntries;
	LeaderboardEntryData[] top20Entries;


	Coroutine createDataCorutine;

	// Methods
	public override void OpenMenuStage() {
		base.OpenMenuStage();
		// The coroutine handle is kept in createDataCorutine.
		createDataCorutine = StartCoroutine(UpdateAndShowLeaderboard());
	}

	public override void CloseMenuStage() {
		// This does not call base; closing the stage loads the MainMenu scene through SceneHandler
		// instead.
		SceneHandler.LoadScene("MainMenu");
	}

	void DeleteLeaderBoardEntries(GameObject leaderboardParnet) {
		foreach (RectTransform leaderboardEntry in leaderboardParnet.transform) {
			Destroy(leaderboardEntry.gameObject);
		}
	}

	// Show/Hide Leaderboards
	public void ShowRivalLeaderboard() {
		rival_Leaderboard.SetActive(true);
		top20_Leaderboard.SetActive(false);
	}

	public void ShowTop20Leaderboard() {
		rival_Leaderboard.SetActive(false);
		top20_Leaderboard.SetActive(true);
	}

	/// <summary>
	/// Each panel flips its own state independently. One active and one inactive therefore swap,
	/// while two panels in the same state stay matched.
	/// </summary>
	public void SwapLeaderboards() {
		rival_Leaderboard.SetActive(!rival_Leaderboard.activeSelf);
		top20_Leaderboard.SetActive(!top20_Leaderboard.activeSelf);
	}

	// Get Leaderboard Data
	void GetAndSetAllLeaderboardEntryData() {
			
		// USED FOR TESTING LEADERBOARD / API CONNECTIONS
		playerEntry = LeaderboardHandler.Debug_GetPlayerLeaderboardEntry();
		// The rival range is keyed on playerEntry.rank, which is why the player entry is fetched
		// on the line above.
		rivalEntries = LeaderboardHandler.Debug_GetRangeOfLeaderboardEntries(playerEntry.rank, 20);
		top20Entries = LeaderboardHandler.Debug_GetRangeOfLeaderboardEntries(0, 20);

		Debug.Log("GOT LEADERBOARD ENTRIES!");

		SetLeaderboardEntries(rival_LeaderboardEntries, rivalEntries);
		SetLeaderboardEntries(top20_LeaderboardEntries, top20Entries);

		// The player row goes through the single-entry overload, so it gets either a podium prefab
		// or the large player prefab.
		SetLeaderboardEntries(top20_PlayerScoreEnty, playerEntry);
	}

	// Set Leaderboard Entries
	void SetLeaderboardEntries(GameObject leaderboardParent, LeaderboardEntryData[] leaderboardEntries) {
		// For each entry, this instantiates the prefab chosen by rank under the parent and fills
		// it with rank, user ID and value. A divider follows every entry except the last, so 20
		// entries give 19 dividers. An empty array creates nothing.
		for (int i = 0; i < leaderboardEntries.Length; i++) {
			GameObject leaderboardEntryPrefab = GetLeaderboardEntryType(i, leaderboardEntries);

			GameObject leaderboardEntry = Instantiate(leaderboardEntryPrefab, leaderboardParent.transform);
			LeaderboardEntry lbEntryUi = leaderboardEntry.GetComponent<LeaderboardEntry>();
			lbEntryUi.SetLeaderboardData(leaderboardEntries[i].rank, leaderboardEntries[i].userID, leaderboardEntries[i].value);

			if (i < leaderboardEntries.Length - 1) {
				// Spawn Dividers
				GameObject dividerPrefab = GetDividerType(i, leaderboardEntries);
				GameObject divider = Instantiate(dividerPrefab, leaderboardParent.transform);
			}
		}
	}

	void SetLeaderboardEntries(GameObject leaderboardParent, LeaderboardEntryData leaderboardEntry) {
		GameObject leaderboardEntryPrefab = GetLeaderboardEntryType(leaderboardEntry);

		GameObject leaderboardEntryGameObject = Instantiate(leaderboardEntryPrefab, leaderboardParent.transform);
		LeaderboardEntry lbEntryUi = leaderboardEntryGameObject.GetComponent<LeaderboardEntry>();
		lbEntryUi.SetLeaderboardData(leaderboardEntry.rank, leaderboardEntry.userID, leaderboardEntry.value);
	}

	/// <summary>
	/// Ranks 0, 1 and 2 get the podium prefabs. Rank 3 and above alternates patterned (even) and
	/// flat (odd), unless the rank equals the player's rank, which falls through to the small
	/// player prefab. For example, rank 4 is patterned, rank 7 is flat, and rank 7 as the player's
	/// own rank is small player. A negative rank also reaches the small player prefab.
	/// </summary>
	GameObject GetLeaderboardEntryType(int index, LeaderboardEntryData[] entries) {
		// Top 3 Leaderboard Entries
		if (entries[index].rank < 3) {
			if (entries[index].rank == 0) {
				return entry_Rank1;
			}
			else if (entries[index].rank == 1) {
				return entry_Rank2;
			}
			else if (entries[index].rank == 2) {
				return entry_Rank3;
			}
		}

		if (entries[index].rank >= 3 && entries[index].rank != playerEntry.rank) {
			if (entries[index].rank % 2 == 0) {
				return entry_PatternedColour;
			}
			else if (entries[index].rank % 2 != 0) {
				return entry_FlatColour;
			}
		}

		return entry_PlayerSmall;
	}

	/// <summary>
	/// This uses the same podium mapping as the list overload, but every other rank, including the
	/// player's, gets the large player prefab.
	/// </summary>
	GameObject GetLeaderboardEntryType(LeaderboardEntryData entry) {
		// Top 3 Leaderboard Entries
		if (entry.rank < 3) {
			if (entry.rank == 0) {
				return entry_Rank1;
			}
			else if (entry.rank == 1) {
				return entry_Rank2;
			}
			else if (entry.rank == 2) {
				return entry_Rank3;
			}
		}

		return entry_PlayerLarge;
	}

	GameObject GetDividerType(int index, LeaderboardEntryData[] entries) {
		// Dividers sit after entry i. They are black after podium ranks, after the entry just
		// above the player and after the player's own entry, and brown everywhere else. For
		// example, with the player at rank 10, the dividers after ranks 0–2, 9 and 10 are black.
		if (entries[index].rank < 3 || entries[index].rank == playerEntry.rank || entries[index].rank == playerEntry.rank - 1) {
			return divider_Black;
		}
		else {
			return divider_Brown;
		}
	}

	// Pass loaded scores to script to create ui
	System.Collections.IEnumerator UpdateAndShowLeaderboard() {
		// WaitUntil re-evaluates HasAllLeaderboardData each frame, so the lists are built only
		// once it returns true.
		LeaderboardHandler.Debug_GetLeaderboards();

		// Waits until player data has be "Set" by local settings or on server
		yield return new WaitUntil(LeaderboardHandler.HasAllLeaderboardData);

		// Player has destroy fruit - big score update, play rank up graphic
		if (LeaderboardHandler.CheckIfScoreWasUpdated()) {
			// The graphic stays up until it reports it has looped to the rank. Then it is hidden,
			// and the same loading-hide and list-building steps run as in the else branch.
			rankUpGraphic.Show();
			yield return new WaitUntil(() => rankUpGraphic.HasLoopedToRank());

			rankUpGraphic.Hide();
			loadingFruit.SetActive(false);
			GetAndSetAllLeaderboardEntryData();
		}
		else {
			loadingFruit.SetActive(false);
			GetAndSetAllLeaderboardEntryData();
		}
	}
}

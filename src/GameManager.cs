/*
 * GameManager is a persistent singleton that runs play sessions, and it keeps progress in
 * PlayerPrefs: credits, lives, level, fuel, seed, owned ships and high scores. When the Game scene
 * loads, OnLevelWasLoaded creates the ship and either restores or resets saved progress.
 * BeginLevel then starts the LevelCreation coroutine, which lays out planets, adds hazards, places
 * the player and starts the round timer. A good landing with every planet complete runs
 * LandingRoutine, LevelComplete and StartNewLevel; the planet landed on becomes the origin of the
 * next level. Deaths go through LoseLife and Restart, which rebuild the current level around the
 * same origin, and the Ghost callbacks drive multiplayer races.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using System;
using System.Collections.Generic;

/// <summary>
/// LevelCreation picks a Difficulty for each level, and its integer value selects the game music
/// track.
/// </summary>
public enum Difficulty {
	Easy,
	Medium,
	Hard,
	VeryHard
}

/// <summary>
/// Most fields are static so they survive scene loads; inspector-tuned fields are instance fields
/// reached through Instance.
/// </summary>
public class GameManager : Singleton<GameManager> {

	/// <summary>
	/// Order matters: shipIndex and the comma-separated "ShipsOwned" flags in PlayerPrefs both
	/// index into this array.
	/// </summary>
	public GameObject[] shipPrefabs;
	/// <summary>
	/// CreateShip sets this on every Game scene load, and UpdatePlayer prefers it over searching
	/// the scene.
	/// </summary>
	static GameObject currentShip = null;
	static int shipIndex = 0;

	public GameObject[] enemyPrefabs;

	/// <summary>
	/// At most one enemy exists at a time; AddDifficulty destroys the previous one before spawning
	/// a replacement.
	/// </summary>
	static GameObject enemyObject = null;


	public GameObject[] fastEnemyPrefabs;

	static GameObject fastEnemyObject = null;


	public GameObject[] blackholePrefabs;

	/// <summary>
	/// These hazard arrays keep the last level's spawns so AddDifficulty can destroy them before it
	/// places new ones.
	/// </summary>
	static GameObject[] blackHole = null;


	public GameObject[] ionCloudPrefabs;

	static GameObject[] ionClouds = null;

	public GameObject[] meteorShowerPrefabs;

	static GameObject[] meteorShowers = null;




	/// <summary>
	/// These back the static Paused and Running properties; Running gates the round timer in
	/// FixedUpdate.
	/// </summary>
	bool isPaused { get; set; }
	bool gameRunning { get; set; }

	bool controllerPluggedIn { get; set; }

	public AudioClip getCoins;

	public AudioClip spendCoins;

	/// <summary>
	/// This is the round clock in seconds. FormatTime, the accidental-death check and the ghost
	/// race bonus all read it.
	/// </summary>
	float roundTimeElapsed = 0;
	Transform player { get; set; }
	Ship playerShip { get; set; }

	/// <summary>
	/// Index 0 is always the spawn planet, and a level counts as complete only when every entry
	/// reports Complete.
	/// </summary>
	static Planet[] currentPlanets = null;

	/// <summary>
	/// This planet is carried into the next level or kept for a restart, and it is always placed at
	/// the world origin.
	/// </summary>
	static Planet origin = null;

	static Difficulty difficulty = Difficulty.Easy;

	/// <summary>
	/// Each x..y pair bounds the random distance between consecutive planets at that tier.
	/// </summary>
	public Vector2 easyPlanetDistance = new Vector2(150.0f, 200.0f);
	public Vector2 mediumPlanetDistance = new Vector2(200.0f, 250.0f);
	public Vector2 hardPlanetDistance = new Vector2(250.0f, 300.0f);
	public Vector2 veryHardPlanetDistance = new Vector2(300.0f, 500.0f);

	/// <summary>
	/// levelComplete stops PlayerLanded from starting a second landing routine, and levelReady
	/// stays false while a level is being built.
	/// </summary>
	static bool levelComplete = false;
	static bool levelReady = false;

	GameCanvas gameCanvas;

	/// <summary>
	/// A hazard appears on every level at or above its threshold. The exact threshold level also
	/// gets a level message and an achievement.
	/// </summary>
	public int asteroidLevel = 2;

	public int enemyLevel = 4;


	public int ionCloudLevel = 6;


	public int blackholeLevel = 8;


	public int meteorShowerLevel = 11;


	public int fastEnemyLevel = 12;


	/// <summary>
	/// When true, OnLevelWasLoaded restores level, lives, fuel and seed from PlayerPrefs instead of
	/// starting fresh.
	/// </summary>
	public static bool continuingGame = false;

	static int livesRemaining = 3;

	static LandingPad startingLP = null;

	/// <summary>
	/// This holds the ship's velocity from when Pause froze it, so that unpausing can restore it.
	/// </summary>
	static Vector3 pauseVelocity = Vector3.zero;

	/// <summary>
	/// This is derived from the "AdFree" pref, and ads stay enabled only while that value is 0.
	/// </summary>
	static bool adsEnabled = true;

	static bool showingAd = false;


	/// <summary>
	/// This is the credit balance; AwardCredit saturates it at int.MaxValue instead of letting it
	/// overflow.
	/// </summary>
	static int spaceBucks = 0;

	/// <summary>
	/// LandingCredit multiplies this by the level, so landing on level 3 pays 3000.
	/// </summary>
	static int creditsPerLandBase = 1000;

	static int adCreditReward = 5000;
	static int rewardAdCreditReward = 10000;
	static int dailyCreditReward = 3000;
	/// <summary>
	/// This rate pays out for each second the player beats the ghost; 2.5 s ahead gives 250
	/// credits.
	/// </summary>
	static int creditsPerSecond = 100;

	string levelName = string.Empty;
	int levelNum = 1;


	static GameMode mode = GameMode.Single;

	static bool isMultiplayer = false;

	public string currencyName = "Credits";
	public string currencyAbbreviation = "cR";

	/// <summary>
	/// SetSeed also seeds UnityEngine.Random, so the planet layout, hazards and sun direction all
	/// follow from this value.
	/// </summary>
	static int seed = 0;


	/// <summary>
	/// This makes Restart ignore calls while a rebuild is already in progress.
	/// </summary>
	static bool isRestarting = false;

	public static bool blockPause = false;



	// Awake, not Start: in the Game scene Start runs after OnLevelWasLoaded has set this game's lives.
	void Awake() {
		if (PlayerPrefs.HasKey("Lives")) {
			livesRemaining = PlayerPrefs.GetInt("Lives");
		}
	}

	void Start() {
		// Frame rate is capped at 30; the round clock uses fixed steps, so the cap does not change
		// it.
		Application.targetFrameRate = 30;
		gameRunning = false;
		// The game starts paused and not running until StartRoundTime runs at the end of
		// LevelCreation.
		isPaused = true;

		if (PlayerPrefs.HasKey("Credits")) {
			spaceBucks = PlayerPrefs.GetInt("Credits");
		}
			
		if (PlayerPrefs.HasKey("AdFree")) {
			// Buying ad-free stores 1, so ads are on only when the stored value is 0.
			adsEnabled = PlayerPrefs.GetInt("AdFree") == 0;
		}



		// This polling coroutine runs for the life of the manager.
		StartCoroutine(CheckForControllers());
	}

	/// <summary>
	/// The clock uses fixedDeltaTime so round time advances with physics steps and stops whenever
	/// Running is false.
	/// </summary>
	void FixedUpdate() {
		if (gameRunning) {
			roundTimeElapsed += Time.fixedDeltaTime;
		}
	}

	void Update() {
		// While a control is being rebound, Cancel must not pause the game or open the quit
		// dialogue.
		if (OptionsManager.SettingControls) {
			return;
		}

		// Cancel toggles the pause menu in the Game scene and asks to quit in the Menu scene.
		if (cInput.GetButtonDown("Cancel")) {
			if (SceneManager.GetActiveScene().name == "Game")
				PauseManager.Pause(!PauseManager.Paused);
			else if (SceneManager.GetActiveScene().name == "Menu")
			{
				MainMenu mmenu = FindObjectOfType<MainMenu>();
				if (mmenu != null) {
					mmenu.ShowQuitDialogue();
				}
			}
		}
	}

	void OnLevelWasLoaded(int i) {
		if (SceneManager.GetActiveScene().name == "Game")
		{
			// CreateShip must run first so UpdatePlayer can pick up currentShip rather than search
			// the scene.
			CreateShip();
			UpdatePlayer();


			if (!continuingGame) {
				levelNum = 1;

				// A fresh game tops lives up to 3 but keeps any surplus, for example lives gained
				// from daily rewards.
				if (livesRemaining < 3) {
					livesRemaining = 3;
				}

				PlayerShip.currentFuel = PlayerShip.maxFuel;
				PlayerPrefs.SetFloat("Fuel", PlayerShip.maxFuel);

				// Multiplayer runs leave the saved single-player progress and seed untouched.
				if (!isMultiplayer) {

					PlayerPrefs.SetInt("Level", 1);

					PlayerPrefs.SetInt("Lives", livesRemaining);

					// DateTime.Now.Millisecond gives 0 to 999, so a fresh single-player game uses
					// one of 1000 seeds.
					SetSeed(DateTime.Now.Millisecond);			
					PlayerPrefs.SetInt ("SingleSeed", seed);
				}
			}
			else {
				// Continuing restores the saved level; if the Level key is missing it falls back
				// to 1.
				levelNum = PlayerPrefs.HasKey("Level") ? PlayerPrefs.GetInt("Level") : 1;


				// If the Lives key is missing, a continued game gets a single life.
				livesRemaining = PlayerPrefs.HasKey("Lives") ? PlayerPrefs.GetInt("Lives") : 1;

				// Continuing costs 30 fuel: a saved 80 becomes 50, and a missing key gives 100 -
				// 30 = 70.
				PlayerShip.currentFuel = (PlayerPrefs.HasKey("Fuel") ? PlayerPrefs.GetFloat("Fuel") : 100) - 30.0f;

				if (!isMultiplayer)
					SetSeed(PlayerPrefs.HasKey ("SingleSeed") ? PlayerPrefs.GetInt ("SingleSeed") : DateTime.Now.Millisecond);
			}

			// The Game scene must contain a GameCanvas, because later steps use it without a null
			// check.
			gameCanvas = FindObjectOfType<GameCanvas>();
			gameCanvas.SetCredits(spaceBucks);
			gameCanvas.SetLivesIcon(playerShip.invisOutline);


			// Passing no planet makes LevelCreation generate planet 0 and adopt it as the origin.
			BeginLevel();
			SetSunDirection();
			StartRoundTime();
		}
	}

	/// <summary>
	/// This returns the cached player when one is set. Otherwise it takes currentShip, then any
	/// Ship in the scene, and it returns false when none is found.
	/// </summary>
	public static bool UpdatePlayer() {
		if (Player != null) {
			return true;
		}

		if (currentShip != null) {
			Player = currentShip.transform;
			PlayerShip = currentShip.GetComponent<Ship>();
		}
		else {
			Ship player = GameObject.FindObjectOfType<Ship>();
			if (player != null && player.transform != null) {
				Player = player.transform;
				PlayerShip = player;
			}
			else {
				Player = null;
				PlayerShip = null;
			}
		}
		return (Player != null);
	}

	/// <summary>
	/// Log has an empty body, so every Log call in this class produces no output.
	/// </summary>
	public static void Log(string msg, UnityEngine.Object obj = null) {
	}

	public static void StartRoundTime() {
		TimeElapsed = 0;
		Paused = false;
		Running = true;
	}

	public static void StopRoundTime() {
		Paused = true;
		Running = false;
	}

	public static void ResetRoundTime() {
		TimeElapsed = 0;
	}

	/// <summary>
	/// Each unit is peeled off in turn. For 3725.25 s: 1 hour leaves 125.25, 2 minutes leave 5.25,
	/// 5 seconds leave 0.25, and 250 ms remain, giving "01:02:05.250".
	/// </summary>
	public static string FormatTime(string sep = ":") {
		float time = Instance.roundTimeElapsed;

		int hours = Mathf.FloorToInt(time / 3600.0f);
		time -= hours * 3600.0f;

		int minutes = Mathf.FloorToInt(time / 60.0f);
		time -= minutes * 60.0f;

		int seconds = Mathf.FloorToInt(time);

		time -= seconds;

		int ms = (int)(time * 1000.0f);


		return hours.ToString("D2") + sep + minutes.ToString("D2") + sep + seconds.ToString("D2") + "." + ms.ToString("D3");
	}

	/// <summary>
	/// Pausing stashes and zeroes the ship's velocity and blocks control; unpausing restores the
	/// stashed velocity.
	/// </summary>
	public static void Pause(bool paused = true) {
		Paused = paused;

		Running = !paused;
		UpdatePlayer();

		if (Player != null) {
			PlayerShip.CanControl = !paused;
			if (paused) {
				pauseVelocity = PlayerShip.rigid.velocity;
				PlayerShip.rigid.velocity = Vector3.zero;
			}
			else {
				PlayerShip.rigid.velocity = pauseVelocity;
			}
		}
	}

	/// <summary>
	/// Landings are ignored once the level is complete, so repeated touchdowns cannot start a
	/// second transition.
	/// </summary>
	public static void PlayerLanded(LandingPad lp) {
		if (levelComplete) {
			return;
		}

		Instance.StartCoroutine(LandingRoutine(lp));
	}

	/// <summary>
	/// The level completes only when every planet reports Complete. The landing is then re-checked
	/// after 0.5 s so a bounce does not count, and levelComplete is cleared on a bad landing so a
	/// later landing can try again.
	/// </summary>
	static IEnumerator LandingRoutine(LandingPad lp) {
		if (currentPlanets != null && currentPlanets.Length > 0) {
			levelComplete = true;

			for (int i = 0; i < currentPlanets.Length; ++i) {
				if (currentPlanets[i] == null || !currentPlanets[i].Complete) {
					levelComplete = false;
					break;
				}
			}

			if (levelComplete) {
				yield return new WaitForSeconds(0.5f);
				if (PlayerShip.LandingGood == false) {
					levelComplete = false;
					yield break;
				}

				AudioManager.PlayVictory();

				Pause();

				LevelComplete();


				// This delay lets the victory moment play before the drag is restored and the next
				// level starts from this pad.
				yield return new WaitForSeconds(0.75f);

				PlayerShip.rigid.drag = PlayerShip.vacuumDrag;

				StartNewLevel(lp);
			}
		}
	}


	/// <summary>
	/// This records the purchase in PlayerPrefs and saves at once.
	/// </summary>
	public static void AdFree(bool disableAds = true) {
		adsEnabled = !disableAds;
		PlayerPrefs.SetInt("AdFree", 1);
		PlayerPrefs.Save();
	}


	/// <summary>
	/// Landing pays 1000 times the current level, for example 4000 on level 4.
	/// </summary>
	public static void LandingCredit() {
		int credits = creditsPerLandBase * Level;
		AwardCredit(credits);
	}

	/// <summary>
	/// Negative amounts are spends from SpendCredit. Every call updates the UI, plays a sound and
	/// saves the balance.
	/// </summary>
	public static void AwardCredit(int amt) {
		if (amt == 0) {
			return;
		}

		// The check tests for overflow without doing the addition: with the balance at
		// int.MaxValue-100, awarding 500 sets it to exactly int.MaxValue.
		if (amt > 0 && int.MaxValue - amt < spaceBucks) {
			spaceBucks = int.MaxValue;
		}
		else {
			spaceBucks += amt;
		}

		if (Instance.gameCanvas != null) {
			Instance.gameCanvas.SetCredits(spaceBucks);
			if (amt > 0) {
				Instance.gameCanvas.AwardPopup(amt);
			}
		}

		MainMenu mmenu = FindObjectOfType<MainMenu>();
		if (mmenu != null) {
			mmenu.UpdateCredits();
		}

		if (amt > 0) {
			AudioManager.PlayClip(Instance.getCoins, false);
			if (PlayerPrefs.HasKey("CreditsEarned")) {
				// From here amt holds the lifetime total earned, not this award.
				amt += PlayerPrefs.GetInt("CreditsEarned");
			}
			PlayerPrefs.SetInt("CreditsEarned", amt);

			// Each achievement reports its percentage of a threshold: 15000 earned lifetime
			// reports 100, 50, 15 and 1.5.
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_CREDITS_1", Mathf.Clamp01(amt / 10000.0f) * 100.0f);
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_CREDITS_2", Mathf.Clamp01(amt / 30000.0f) * 100.0f);
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_CREDITS_3", Mathf.Clamp01(amt / 100000.0f) * 100.0f);
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_CREDITS_4", Mathf.Clamp01(amt / 1000000.0f) * 100.0f);

		}
		else {
			AudioManager.PlayClip(Instance.spendCoins, false);
		}


		PlayerPrefs.SetInt("Credits", spaceBucks);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// This refuses any amount larger than the balance. Otherwise it adds to the lifetime
	/// "CreditsSpent" total and deducts through AwardCredit(-amt).
	/// </summary>
	public static bool SpendCredit(int amt) {
		if (amt > spaceBucks) {
			return false;
		}
		else {
			int credits = amt;
			if (PlayerPrefs.HasKey("CreditsSpent")) {
				credits += PlayerPrefs.GetInt("CreditsSpent");
			}
			PlayerPrefs.SetInt("CreditsSpent", credits);
			AwardCredit(-amt);
			return true;
		}
	}

	/// <summary>
	/// Stats are scaled to 0..1 within fixed ranges: thrust 150 gives 0.5. Fuel is inverted, so
	/// burnRate 4.75 gives 0.5 and 4.0 gives 1.
	/// </summary>
	public static ShipContent GetShipContent(int ndx) {
		UpdateShipList();

		// After UpdateShipList, the list has at least one entry per prefab, so ndx within
		// shipPrefabs is a valid index.
		string shipsListStr = PlayerPrefs.GetString("ShipsOwned");
		string[] shipsList = shipsListStr.Split(',');
		bool owned = (int.Parse(shipsList[ndx]) != 0);
	
		ShipContent sc = new ShipContent();
		Vector2 thrustRange = new Vector2(100.0f, 200.0f);
		Vector2 torqueRange = new Vector2(100.0f, 200.0f);
		Vector2 fuelRange = new Vector2(4.0f, 5.5f);

		Ship s = Instance.shipPrefabs[ndx].GetComponent<Ship>();

		sc.name = s.name;
		sc.desc = s.description;
		sc.cost = s.cost;
		sc.owned = owned;
		sc.outline = (sc.owned ? s.ownedOutline : s.invisOutline);
		sc.accel = Mathf.Clamp01((s.thrustForce - thrustRange.x) / (thrustRange.y - thrustRange.x));
		sc.turn = Mathf.Clamp01((s.torqueForce - torqueRange.x) / (torqueRange.y - torqueRange.x));
		sc.fuel = 1.0f - Mathf.Clamp01((s.burnRate - fuelRange.x) / (fuelRange.y - fuelRange.x));

		sc.index = ndx;
		sc.rewardOnly = s.rewardOnly;


		return sc;
	}

	/// <summary>
	/// This pads the ownership list to the prefab count and forces ship 0 to owned; it never
	/// shrinks the list.
	/// </summary>
	static void UpdateShipList() {
		string shipsListStr = PlayerPrefs.GetString("ShipsOwned");
		string[] shipsList = shipsListStr.Split(',');

		if (shipsList.Length < Instance.shipPrefabs.Length) {
			string[] newShipsList = new string[Instance.shipPrefabs.Length];
			newShipsList[0] = "1";
			for (int i = 1; i < shipsList.Length; ++i) {
				newShipsList[i] = shipsList[i];
			}
			// An empty pref splits to one empty string, so with 4 prefabs both "" and "1,0" become
			// "1,0,0,0".
			for (int i = (shipsList.Length < 1 ? 1 : shipsList.Length); i < newShipsList.Length; ++i) {
				newShipsList[i] = "0";
			}
			PlayerPrefs.SetString("ShipsOwned", String.Join(",", newShipsList));
			PlayerPrefs.Save();
			shipsList = newShipsList;
		}
	}

	/// <summary>
	/// Reward-only ships are left out of the count that drives the ship-collection achievements.
	/// </summary>
	static int OwnedShipCount() {
		string shipsListStr = PlayerPrefs.GetString("ShipsOwned");
		string[] shipsList = shipsListStr.Split(',');

		int ships = 0;
		for (int i = 0; i < shipsList.Length; ++i) {
			if (int.Parse(shipsList[i]) != 0) {
				Ship s = Instance.shipPrefabs[i].GetComponent<Ship>();
				if (s != null && !s.rewardOnly) {
					ships++;
				}
			}
		}

		return ships;
	}


	public static bool PurchaseShip(int ndx) {
		Ship s = Instance.shipPrefabs[ndx].GetComponent<Ship>();
		if (s != null && SpendCredit(s.cost)) {
			UpdateShipList();

			string shipsListStr = PlayerPrefs.GetString("ShipsOwned");
			string[] shipsList = shipsListStr.Split(',');
			shipsList[ndx] = "1";
			PlayerPrefs.SetString("ShipsOwned", String.Join(",", shipsList));
			PlayerPrefs.Save();

			// Progress is the share of ten ships, so 3 owned reports 30.
			float perc = OwnedShipCount()/10.0f;
			perc = Mathf.Clamp01(perc) * 100.0f;
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_SHIP_BOUGHT", 100.0f);
			SocialManager.IncrementAchievement("ACHIEVEMENT_ID_SHIPS_1", 1, perc);
			SocialManager.IncrementAchievement("ACHIEVEMENT_ID_SHIPS_2", 1, perc);

			Analytics.CustomEvent("ShipUnlocked", new Dictionary<string, object> { { "cost", s.cost }, { "playercredits", Credits }, { "player", SocialManager.getUsername() }, { "gametime", Time.time }, { "reward", false } });

			return true;
		}
		return false;
	}

	/// <summary>
	/// This unlocks only when force is true and charges nothing; GiveRewardShip is its caller.
	/// </summary>
	static bool UnlockShip(int ndx, bool force = false) {
		if (force == false)
			return false;


		Ship s = Instance.shipPrefabs[ndx].GetComponent<Ship>();
		if (s != null) {
			UpdateShipList();

			string shipsListStr = PlayerPrefs.GetString("ShipsOwned");
			string[] shipsList = shipsListStr.Split(',');
			shipsList[ndx] = "1";
			PlayerPrefs.SetString("ShipsOwned", String.Join(",", shipsList));
			PlayerPrefs.Save();

			Log("Unlocked free ship " + s.name);
			Analytics.CustomEvent("ShipUnlocked", new Dictionary<string, object> { { "cost", s.cost }, { "playercredits", Credits }, { "player", SocialManager.getUsername() }, { "gametime", Time.time }, { "reward", true } });

			return true;
		}
		return false;
	}

	/// <summary>
	/// This runs when a level is completed, so finishing levels 4, 9, 14 and so on shows an ad
	/// before levels 5, 10 and 15.
	/// </summary>
	void MaybeShowAd() {
		if (!adsEnabled) {
			return;
		}

		int nextLevel = Level + 1;
		if (nextLevel > 0 && nextLevel % 5 == 0) {
			ShowSkippableAd();
		}
	}

	/// <summary>
	/// showingAd makes LevelCreation wait until AdManager reports back through RewardEnded or
	/// AdEnded.
	/// </summary>
	public void ShowRewardAd() {
		showingAd = true;
		Pause();
		AudioManager.PauseMusic(true);
		AdManager.PlayReward();
	}

	public void ShowSkippableAd() {
		showingAd = true;
		Pause();
		AudioManager.PauseMusic(true);
		AdManager.PlayAd();
	}

	/// <summary>
	/// This unpauses and resumes music whether or not the ad was watched; only a watched ad pays
	/// out.
	/// </summary>
	public static void AdEnded(bool watched = false) {
		Pause(false);
		AudioManager.PauseMusic(false);
		showingAd = false;
		if (watched) {
			AwardCredit(adCreditReward);
		}
	}

	public static void RewardEnded(bool watched = false) {
		Pause(false);
		AudioManager.PauseMusic(false);
		showingAd = false;
		if (watched) {
			AwardCredit(rewardAdCreditReward);
		}
	}

	/// <summary>
	/// Rewards cycle on d % 7. Days 0, 3 and 6 pay 3000, 12000 and 21000 credits; days 1 and 4 give
	/// a life.
	/// </summary>
	public static void GiveDailyReward(int d) {
		int day = d % 7;
		if (day == 0 || day == 3 || day == 6) {
			AwardCredit(dailyCreditReward * (1 + day));
			RewardUI.SetReward(RewardType.Currency, string.Empty, dailyCreditReward * (1 + day));
		}
		else if (day == 1 || day == 4 || day == 7) {
			AddLives(1);
			RewardUI.SetReward(RewardType.Life, string.Empty, 1);
		}
		else if (day == 2 || day == 5) {
			// On days 2 and 5 this gives the first unowned reward-only ship, or 6000 or 15000
			// credits if none is left.
			if (!GiveRewardShip()) {
				// The fallback scales with the day of the cycle, d % 7.
				AwardCredit(dailyCreditReward * day);
				RewardUI.SetReward(RewardType.Currency, string.Empty, dailyCreditReward * day);
			}
		}
	}

	/// <summary>
	/// This sets the reward UI before unlocking. GetShipContent is called for every ship, which
	/// also keeps the ownership list padded.
	/// </summary>
	static bool GiveRewardShip() {
		int shipNdx = -1;
		for (int i = 0; i < Instance.shipPrefabs.Length; ++i) {
			ShipContent sc = GetShipContent(i);
			if (!sc.owned && sc.rewardOnly) {
				shipNdx = i;
				break;
			}
		}

		if (shipNdx >= 0) {
			RewardUI.SetReward(RewardType.Ship, GetShipContent(shipNdx).name, shipNdx);
			return UnlockShip(shipNdx, true);
		}
		return false;
	}

	/// <summary>
	/// This is a test harness that builds i levels in a row and counts levels whose Planet objects
	/// in the scene do not match currentPlanets.
	/// </summary>
	void RunTest(int i) {
		StartCoroutine(Test(i));
	}

	IEnumerator Test(int i) {
		int c = 0;
		int errors = 0;
		while (c < i) {
			if (levelReady) {
				StartNewLevel();
				c++;
				yield return new WaitForSeconds(1.0f);
				while (!levelReady) {
					yield return new WaitForEndOfFrame();
				}
				Planet[] planetsFound = FindObjectsOfType<Planet>();
				if (planetsFound.Length != currentPlanets.Length) {
					errors++;
				}
			}
			yield return new WaitForEndOfFrame();
		}
		Log("Test complete, " + errors.ToString() + " errors generating planets.");
	}

	/// <summary>
	/// levelReady is cleared at once, before the coroutine's delays, so waiters such as Test and
	/// AccidentalDeath cannot see the old level as ready.
	/// </summary>
	static void StartNewLevel(LandingPad lp = null) {
		levelReady = false;
		Instance.StartCoroutine(StartingNewLevel(lp));
	}

	static IEnumerator StartingNewLevel(LandingPad lp) {
		yield return new WaitForSeconds(1.0f);
		LoadingUtil.BeginLoad();
		yield return new WaitForSeconds(1.0f);
		PlanetIndicators.Clear();

		// The ship is unparented before planets are destroyed, because in Unity a child is
		// destroyed with its parent.
		if (Player != null) {
			Player.SetParent(null);
		}

		// The planet whose pad was landed on becomes the next origin; ClearPlanets keeps it alive.
		Planet p = null;
		for (int i = 0; i < currentPlanets.Length; ++i) {
			if (currentPlanets[i] == null) {
				continue;
			}
			if (currentPlanets[i].landingPad == lp) {
				p = currentPlanets[i];
			}
		}

		ClearPlanets(lp);
		Instance.levelNum++;
		Instance.BeginLevel(p, false);
	}

	/// <summary>
	/// This runs before levelNum is incremented, so lvl is the level just finished and lvl+1 is
	/// saved as the level to continue from.
	/// </summary>
	static void LevelComplete() {
		int lvl = Instance.levelNum;

		Instance.MaybeShowAd();

		UpdateHighScore();

		if (!isMultiplayer) {
			PlayerPrefs.SetInt("Level", lvl+1);

			PlayerPrefs.SetFloat("Fuel", PlayerShip.currentFuel);
		}
		else {
			if (GhostManager.IsRecording) {
				GhostManager.StopRecording();
			}
			if (GhostManager.doPlayback) {
				GhostManager.doPlayback = false;
			}
			// In a race, finishing faster than the ghost pays per second of margin: ghost 42.5 s
			// against your 40.0 s pays 250.
			if (GhostManager.ghostAvailable) {
				float ghostTotal = GhostManager.GhostTotalTime();

				float timeDiff = ghostTotal - TimeElapsed;

				if (timeDiff > 0) {
					AwardCredit(Mathf.RoundToInt(timeDiff * creditsPerSecond));
				}
			}
		}

		PlayerPrefs.Save();

		if (lvl == 1) {
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_LEVEL_1", 100.0f);
		}
		else if (lvl == 5) {
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_LEVEL_5", 100.0f);
		}
		else if (lvl == 10) {
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_LEVEL_10", 100.0f);
		}
		else if (lvl == 15) {
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_LEVEL_15", 100.0f);
		}

		if (lvl == Instance.asteroidLevel) {
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_ASTEROID", 100.0f);
		}
		else if (lvl == Instance.enemyLevel) {
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_ENEMY", 100.0f);
		}
		else if (lvl == Instance.ionCloudLevel) {
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_ION_CLOUD", 100.0f);
		}
		else if (lvl == Instance.blackholeLevel) {
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_BLACKHOLE", 100.0f);
		}
		else if (lvl == Instance.meteorShowerLevel) {
			SocialManager.ReportAchievementProgress("ACHIEVEMENT_ID_METEOR_SHOWER", 100.0f);
		}
		
	}

	/// <summary>
	/// Single-player keeps the best level. Each multiplayer period keeps its own score, and a
	/// stored seed that differs from the current one counts as a new period, so the score is
	/// replaced.
	/// </summary>
	static void UpdateHighScore() {
		if (Level != 0) {
			bool isHighScore = true;
			if (!isMultiplayer) {
				if (!PlayerPrefs.HasKey("HighScore") || PlayerPrefs.GetInt("HighScore") < Level) {
					PlayerPrefs.SetInt("HighScore", Instance.levelNum);
					NotificationManager.Message("Woohoo!", "You set a new solo high score!", 5.0f, 150, 75);
				}
				else {
					isHighScore = false;
				}
			}
			else if (isMultiplayer) {
				if (mode == GameMode.DailyMP) {
					if (!PlayerPrefs.HasKey("DailyScore") || PlayerPrefs.GetInt("DailyScore") < Level ||
						!PlayerPrefs.HasKey("DailySeed") || PlayerPrefs.GetInt("DailySeed") != seed
					) {
						PlayerPrefs.SetInt("DailyScore", Instance.levelNum);
						PlayerPrefs.SetInt("DailySeed", seed);
						NotificationManager.Message("Woohoo!", "You set a new daily high score!", 5.0f, 150, 75);
					}
					else {
						isHighScore = false;
					}
				}
				else if (mode == GameMode.WeeklyMP) {
					if (!PlayerPrefs.HasKey("WeeklyScore") || PlayerPrefs.GetInt("WeeklyScore") < Level ||
						!PlayerPrefs.HasKey("WeeklySeed") || PlayerPrefs.GetInt("WeeklySeed") != seed
					) {
						PlayerPrefs.SetInt("WeeklyScore", Instance.levelNum);
						PlayerPrefs.SetInt("WeeklySeed", seed);
						NotificationManager.Message("Woohoo!", "You set a new weekly high score!", 5.0f, 150, 75);
					}
					else {
						isHighScore = false;
					}
				}
				else if (mode == GameMode.MonthlyMP) {
					if (!PlayerPrefs.HasKey("MonthlyScore") || PlayerPrefs.GetInt("MonthlyScore") < Level ||
						!PlayerPrefs.HasKey("MonthlySeed") || PlayerPrefs.GetInt("MonthlySeed") != seed
					) {
						PlayerPrefs.SetInt("MonthlyScore", Instance.levelNum);
						PlayerPrefs.SetInt("MonthlySeed", seed);
						NotificationManager.Message("Woohoo!", "You set a new monthly high score!", 5.0f, 150, 75);
					}
					else {
						isHighScore = false;
					}
				}
				else
					isHighScore = false;
			}
			else {
				isHighScore = false;
			}
			// Only a new best is posted to the online leaderboard, using the player's username.
			if (isHighScore) {
				string name = SocialManager.getUsername();

				Instance.StartCoroutine(Leaderboard.postScore(name, Instance.levelNum));
				LeaderboardManager.ForceRequest();
			}
		}
	}

	/// <summary>
	/// This returns 0 when no score is stored or when the mode has no score key.
	/// </summary>
	public static int GetHighScore() {
		if (!isMultiplayer) {
			if (!PlayerPrefs.HasKey("HighScore")) {
				return 0;
			}
			else {
				return PlayerPrefs.GetInt("HighScore");
			}
		}
		else {
			if (mode == GameMode.DailyMP) {
				if (!PlayerPrefs.HasKey("DailyScore")) {
					return 0;
				}
				else {
					return PlayerPrefs.GetInt("DailyScore");
				}
			}
			else if (mode == GameMode.WeeklyMP) {
				if (!PlayerPrefs.HasKey("WeeklyScore")) {
					return 0;
				}
				else {
					return PlayerPrefs.GetInt("WeeklyScore");
				}
			}
			else if (mode == GameMode.MonthlyMP) {
				if (!PlayerPrefs.HasKey("MonthlyScore")) {
					return 0;
				}
				else {
					return PlayerPrefs.GetInt("MonthlyScore");
				}
			}
			else {
				return 0;
			}
		}
	}


	/// <summary>
	/// Unlike the Seed property setter, this also reseeds UnityEngine.Random.
	/// </summary>
	public static void SetSeed(int newSeed) {
		seed = newSeed;
		UnityEngine.Random.seed = seed;
	}

	public static void SetShip(int i) {
		shipIndex = i;
	}

	/// <summary>
	/// This instantiates the prefab chosen by SetShip; it is called on each Game scene load.
	/// </summary>
	static void CreateShip()
	{
		currentShip = Instantiate(Instance.shipPrefabs[shipIndex]);
	}

	/// <summary>
	/// This makes a separate instance that does not touch currentShip or Player; the caller owns
	/// it.
	/// </summary>
	public static Ship RequestShip(int index)
	{
		GameObject go = Instantiate(Instance.shipPrefabs[index]);
		Ship s = go.GetComponent<Ship>();
		return s;
	}



	/// <summary>
	/// This pushes the count to the HUD and the loss screen, and saves it only for single-player.
	/// </summary>
	public static void UpdateLives() {
		if (Instance.gameCanvas != null)
		{
			Instance.gameCanvas.SetLives(livesRemaining);
		}
		LossManager.SetLives(livesRemaining);

		if (!isMultiplayer)
			PlayerPrefs.SetInt("Lives", livesRemaining);

		PlayerPrefs.Save();
	}

	public static void AddLives(int i) {
		livesRemaining += i;
		// log to analytics
		Analytics.CustomEvent("Lives Added", new Dictionary<string, object> { { "level", Level }, { "lives", Lives }, { "added", i }, { "player", SocialManager.getUsername() }, { "gametime", Time.time } });
		UpdateLives();
	}

	/// <summary>
	/// A death in the first second of a round, or while the round is not running, counts as
	/// accidental: no life is lost and the level restarts.
	/// </summary>
	public static void LoseLife(bool showLoss = true) {
		if (isMultiplayer) {
			if (GhostManager.IsRecording) {
				GhostManager.StopRecording(false);
			}
			if (GhostManager.doPlayback) {
				GhostManager.doPlayback = false;
			}
		}

		if (TimeElapsed <= 1.0f || !Running) {
			Instance.StartCoroutine(AccidentalDeath());
			Log("Physics are hard and sometimes we make mistakes. Have a free life on us!");
			Restart();
		}
		else {

			// Lives never go below 0, and the saved fuel is reset to full for the next attempt.
			livesRemaining--;

			if (livesRemaining < 0) {
				livesRemaining = 0;
			}
			UpdateLives();
			LossManager.SetLives(livesRemaining);
			PlayerPrefs.SetFloat("Fuel", PlayerShip.maxFuel);

			PlayerPrefs.Save();
			Pause();
			if (showLoss) {
				Instance.StartCoroutine(ShowDeathScreen());
			}

			// log to analytics
			Analytics.CustomEvent("Death", new Dictionary<string, object> { { "level", Level }, { "currentfuel", PlayerShip.currentFuel }, { "player", SocialManager.getUsername() }, { "gametime", Time.time }, { "accidental", false } });
		}
	}

	/// <summary>
	/// Restart ignores repeat calls while a rebuild is running. The overlay stays up until the
	/// restart finishes and the level is ready.
	/// </summary>
	static IEnumerator AccidentalDeath() {
		// log to analytics
		Analytics.CustomEvent("Death", new Dictionary<string, object> { { "currentfuel", PlayerShip.currentFuel }, { "level", Level }, { "player", SocialManager.getUsername() }, { "gametime", Time.time }, { "accidental", true } });
		AccidentalDeathManager.Show();

		yield return new WaitForSeconds(1.0f);

		Restart();

		while (isRestarting || !levelReady) {
			yield return null;
		}
		AccidentalDeathManager.Show(false);
	}

	/// <summary>
	/// After 2 s the loss screen is shown only if the ship is still dead, was not reset within the
	/// last 2 s, and the Game scene is still active.
	/// </summary>
	static IEnumerator ShowDeathScreen() {
		yield return new WaitForSeconds(2.0f);
		if (PlayerShip == null || PlayerShip.Alive || Time.time - PlayerShip.LastReset < 2.0f || SceneManager.GetActiveScene().name != "Game") {
			yield break;
		}

		LossManager.Show();

		yield return null;
	}

	public static void Restart() {
		
		if (isRestarting) {
			return;
		}

		isRestarting = true;

		Instance.StartCoroutine(Restarting());
	}


	/// <summary>
	/// This rebuilds the same layout with isReset set: planets are kept, pads are reset, and the
	/// ship respawns on the origin.
	/// </summary>
	static IEnumerator Restarting() {
		Pause();
		ResetRoundTime();
		LoadingUtil.BeginLoad();
		yield return new WaitForSeconds(1.0f);
		PlayerShip.Reset();
		pauseVelocity = Vector2.zero;
		PlanetIndicators.Clear();
		Instance.BeginLevel(origin, true);
		isRestarting = false;
	}

	/// <summary>
	/// Every planet is destroyed except the one owning lp. With lp null, only planets without a
	/// landing pad survive.
	/// </summary>
	static void ClearPlanets(LandingPad lp = null) {
		if (Player != null) {
			Player.SetParent(null);
		}

		for (int i = 0; i < currentPlanets.Length; ++i) {
			if (currentPlanets[i] == null) {
				continue;
			}
			if (currentPlanets[i].landingPad != lp) {
				Destroy(currentPlanets[i].gameObject);
			}

		}

	}
	/// <summary>
	/// This is a linear search; the p == null test lets the first valid planet seed nearestDist.
	/// </summary>
	public static Transform NearestPlanet() {
		if (currentPlanets != null && currentPlanets.Length > 0) {
			Transform p = null;
			float dist = 0;
			float nearestDist = 0;
			for (int i = 0; i < currentPlanets.Length; ++i) {
				if (currentPlanets[i] == null || Player == null) {
					continue;
				}
				dist = Vector3.Distance(currentPlanets[i].transform.position, Player.position);
				if (dist < nearestDist || p == null) {
					p = currentPlanets[i].transform;
					nearestDist = dist;
				}
			}

			return p;
		}
		return null;
	}

	public static Transform NearestLP() {
		if (currentPlanets != null && currentPlanets.Length > 0) {
			Transform p = null;
			float dist = 0;
			float nearestDist = 0;
			for (int i = 0; i < currentPlanets.Length; ++i) {
				if (currentPlanets[i] == null || Player == null) {
					continue;
				}

				// The scan stops at the first planet with no landing pad, so planets after it are
				// not considered.
				if (currentPlanets[i].landingPad == null) {
					break;
				}
				dist = Vector3.Distance(currentPlanets[i].landingPad.transform.position, Player.position);
				if (dist < nearestDist || p == null) {
					p = currentPlanets[i].landingPad.transform;
					nearestDist = dist;
				}
			}

			return p;
		}
		return null;
	}

	public static void SetLanding(bool rightStrut = true, bool ok = true) {
	}

	public static void SetHull(bool ok = false) {
	}

	/// <summary>
	/// The first joystick name is polled once a second, and an empty name counts as no controller.
	/// Control setup is enabled only while one is present.
	/// </summary>
	IEnumerator CheckForControllers() {
		OptionsManager.EnableControlSetup(false);
		while (true) {
			string[] controllers = Input.GetJoystickNames();
			if (!controllerPluggedIn && controllers.Length > 0 && controllers[0].Length > 0) {
				controllerPluggedIn = true;
				OptionsManager.EnableControlSetup();
			}
			else if (controllerPluggedIn) {
				if (controllers.Length == 0 || controllers[0].Length == 0) {
					controllerPluggedIn = false;
					OptionsManager.EnableControlSetup(false);
				}
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Any mode other than Single turns on multiplayer, which switches saves, high-score keys and
	/// ghost handling.
	/// </summary>
	public static void SetGametype(GameMode gm) {
		isMultiplayer = (gm != GameMode.Single);
		mode = gm;
	}

	public static void AbortingGame() {
		AsteroidField.ClearFields();
		ResetGame();
		PlayerShip.Reset();
	}

	/// <summary>
	/// In a race, this stops recording, drops any playback ghost and then sends the ghost.
	/// </summary>
	static void ResetGame() {
		if (isMultiplayer) {
			if (GhostManager.IsRecording) {
				GhostManager.StopRecording(false);
			}
			if (GhostManager.doPlayback) {
				GhostManager.doPlayback = false;
				GhostManager.ClearGhostShip();
			}
			GhostManager.SendGhost();
		}
	}


	public static void GhostReplayFinished() {
	}
	public static void GhostReceived(bool ok) {
		Log("Ghost replay received (" + ok + ") for " + mode.ToString());
	}

	/// <summary>
	/// This is the GhostManager callback: on failure the ghost ship is cleared, and on success
	/// replay starts if a ghost is available.
	/// </summary>
	public static void GhostProcessed(bool ok) {
		if (!ok) {
			// if we've not found a ghost replay to use
			// for this level, let the rest of the code know
			// that there's no ghostreplay to use
			Log("Ghost replay unavailable for this level.");
			GhostManager.ClearGhostShip();
		}
		else {
			Log("Beginning playback of ghost.");
			if (GhostManager.ghostAvailable) {
				GhostManager.StartReplay();
			}
		}
	}

	/// <summary>
	/// Either outcome ends multiplayer for the session; on failure any playback ghost is also
	/// removed.
	/// </summary>
	public static void GhostSent(bool ok) {
		if (ok) {
			UpdateHighScore();
			// The race ends with its upload; from here on the session is single play.
			isMultiplayer = false;
			Log("Ghost sent successfully.");
		}
		else {
			// if for some reason the ghost can't be sent
			// let the player carry on with single-play
			// this is NOT a failure condition for the player
			Log("Ghost not sent, multiplayer disabled.");
			isMultiplayer = false;
			if (GhostManager.doPlayback) {
				GhostManager.doPlayback = false;
				GhostManager.ClearGhostShip();
			}
		}
	}


	static void RecordGhost() {
		GhostManager.SaveReplay();
	}

	public static void GhostRecorded() {
	}

	#region LEVEL GENERATION

	/// <summary>
	/// UpdateLives runs at once, while the level itself appears only after LevelCreation's
	/// one-second delay.
	/// </summary>
	public void BeginLevel(Planet p = null, bool isReset = false) {
		StartCoroutine(LevelCreation(p, isReset));
		UpdateLives();
	}

	/// <summary>
	/// With the default thresholds, levels 1-3 are Easy with 2 planets, level 4 Medium with 3,
	/// levels 5-7 Hard with 4, levels 8-10 Hard with 5, and level 11 onward VeryHard with 6.
	/// </summary>
	IEnumerator LevelCreation(Planet planet, bool isReset) {
		levelReady = false;
		yield return new WaitForSeconds(1.0f);
		origin = planet;
		int planets = 2;

		Vector2 planetRadius = Vector2.zero;
		if (levelNum < enemyLevel) {
			difficulty = Difficulty.Easy;
			planetRadius = easyPlanetDistance;
		}
		else if (levelNum < 5) {
			difficulty = Difficulty.Medium;
			planetRadius = mediumPlanetDistance;
			++planets;
		}
		else if (levelNum < blackholeLevel) {
			difficulty = Difficulty.Hard;
			planetRadius = hardPlanetDistance;
			planets += 2;
		}
		else if (levelNum < meteorShowerLevel) {
			difficulty = Difficulty.Hard;
			planetRadius = hardPlanetDistance;
			planets += 3;
		}
		else {
			difficulty = Difficulty.VeryHard;
			planetRadius = veryHardPlanetDistance;
			planets += 4;
		}

		// A reset skips generation and reuses currentPlanets and their hazards.
		if (!isReset) {
			AsteroidField.ClearFields();
			Vector3[] positions = new Vector3[planets];
			Vector3 previous = Vector3.zero;
			float distance = 0;
			float prevDist = 0;
			positions[0] = Vector3.zero;

			// Planets form a random walk from the origin. Each one lies in a random XY direction
			// from the previous planet, at a distance drawn from the tier's range.
			for (int i = 1; i < planets; ++i) {
				positions[i] = previous + new Vector3(UnityEngine.Random.value * (UnityEngine.Random.value > 0.5f ? 1 : -1), UnityEngine.Random.value * (UnityEngine.Random.value > 0.5f ? 1 : -1), 0.0f).normalized * (distance = UnityEngine.Random.Range(planetRadius.x, planetRadius.y));
				bool ready = false;

				int attempts = 0;
				while (!ready) {
					ready = true;

					// The new spot must be at least the previous step's distance from every
					// earlier planet except the one just before it. A failed check keeps the
					// distance, rolls a new direction and waits a frame.
					for (int j = 0; j < i - 1; ++j) {
						if (Vector3.Distance(positions[j], positions[i]) < prevDist) {
							ready = false;
							positions[i] = previous + new Vector3(UnityEngine.Random.value * (UnityEngine.Random.value > 0.5f ? 1 : -1), UnityEngine.Random.value * (UnityEngine.Random.value > 0.5f ? 1 : -1), 0.0f).normalized * distance;
							yield return new WaitForEndOfFrame();
							break;
						}
					}
					if (!ready) {
						++attempts;
						Log("Correcting positions for proximity. Attempt: " + attempts.ToString());
					}
				}

				// prevDist becomes the minimum spacing for the next planet.
				prevDist = distance;
				previous = positions[i];
			}

			currentPlanets = new Planet[planets];

			int firstGenerated = 0;

			// A carried-over origin fills slot 0 and is moved to the world origin, so generation
			// starts at 1.
			if (origin != null) {
				currentPlanets[0] = origin;
				origin.transform.position = positions[0];
				firstGenerated++;
			}

			// The generator receives the partly filled array; a null result retries the same index
			// after a frame.
			for (int i = firstGenerated; i < planets; ++i) {
				Transform go = PlanetGenerator.Create(positions[i], currentPlanets);
				yield return new WaitForEndOfFrame();

				if (go == null) {
					--i;
					continue;
				}
				Planet p = go.GetComponent<Planet>();
				if (p != null) {
					currentPlanets[i] = p;
					// With no carried origin, the first generated planet becomes the origin for
					// restarts and spawning.
					if (i == 0) {
						origin = p;
					}

					if (levelNum > 1)
						p.transform.rotation = Quaternion.LookRotation(Vector3.forward, new Vector3(0, UnityEngine.Random.value * 360.0f, 0));
				}
			}
		}

		// Restarts reset every pad. Before level 3, RotateObject components are removed so planets
		// stay still.
		levelComplete = false;
		for (int i = 0; i < currentPlanets.Length; ++i) {

			if (isReset) {
				currentPlanets[i].landingPad.Reset();
			}
			if (levelNum < 3) {
				RotateObject ro = currentPlanets[i].GetComponentInChildren<RotateObject>();
				if (ro != null) {
					Destroy(ro);
				}
			}
		}
		// The spawn pad is marked as already landed on.
		startingLP = origin.landingPad;
		startingLP.landedOn = true;
		ResetRoundTime();
		yield return new WaitForFixedUpdate();

		// Level reveal waits for any ad, since the ad's end callback unpauses the game.
		while (showingAd) {
			yield return new WaitForEndOfFrame();
		}

		gameCanvas.FlashLevel(levelNum);

		// Hazards are added only to fresh levels; restarts keep the hazards already spawned.
		if (!isReset) {
			AddDifficulty();
		}

		ShowLevelInfo();

		AudioManager.PlayGameMusic((int)difficulty);

		yield return new WaitForEndOfFrame();
		if (UpdatePlayer()) {
			PlacePlayer();
		}
		PlayerShip.SetStartingFuel();
		yield return new WaitForEndOfFrame();
		PlanetIndicators.UpdateIndicators();
		yield return new WaitForEndOfFrame();



		Log("Finished generating level with " + planets + " planets.");
		// The player regains control only after levelReady is set; multiplayer then starts
		// recording and asks for a ghost for this level.
		levelReady = true;

		LoadingUtil.EndLoad();

		Pause(false);
		PauseManager.Pause(false);
		LossManager.Hide();
		StartRoundTime();

		if (isMultiplayer) {
			RecordGhost();
			GhostManager.RequestGhost(Level);
		}
	}

	/// <summary>
	/// The sun sits at radius 50 in a random XY direction at z -30, aimed at the origin. For
	/// instance, (0.6, 0.8) gives (30, 40, -30).
	/// </summary>
	void SetSunDirection() {
		GameObject sunObject = GameObject.FindGameObjectWithTag("Sun");
		if (sunObject == null) {
			return;
		}
		sunTransform = sunObject.transform;

		Vector3 sunDir = UnityEngine.Random.onUnitSphere;
		sunDir.z = 0;
		sunDir = sunDir.normalized * 50.0f;
		sunDir.z = -30.0f;

		sunTransform.position = sunDir;
		sunTransform.rotation = Quaternion.LookRotation(-sunTransform.position);
	}

	Transform sunTransform { get; set; }

	/// <summary>
	/// The ship is aligned to the pad's spawn point and then parented to the pad, so it moves with
	/// a spinning planet.
	/// </summary>
	void PlacePlayer() {
		if (currentPlanets == null || currentPlanets.Length == 0) {
			return;
		}

		Player.up = currentPlanets[0].landingPad.spawnPos.up;
		Vector3 spawnPosition = currentPlanets[0].landingPad.spawnPos.position;

		Vector3 spawnOffset = Vector3.zero;
		for (int i = 0; i < PlayerShip.Struts.Length; ++i) {
			spawnOffset += Player.InverseTransformPoint(PlayerShip.Struts[i].touchPoint.position);
		}

		// The offset is minus half the sum of the strut touch points. Struts at (-1,-2) and (1,-2)
		// give (0,2), which sets the struts' midpoint on the spawn point.
		spawnOffset *= -0.5f;

		spawnPosition = currentPlanets[0].landingPad.spawnPos.TransformPoint(spawnOffset);

		Player.position = new Vector3(spawnPosition.x, spawnPosition.y, 0);

		PlayerShip.rigid.position = new Vector2(spawnPosition.x, spawnPosition.y);
		PlayerShip.rigid.velocity = Vector2.zero;
		pauseVelocity = Vector2.zero;

		Player.SetParent(currentPlanets[0].landingPad.transform);
	}

	#endregion






	/// <summary>
	/// Index i in the pool stands for the gap between planets i and i+1. Clouds, black holes and
	/// showers remove their gap from the pool, so no two of them share one.
	/// </summary>
	void AddDifficulty() {
		List<int> planetIndex = new List<int>();

		for (int i = 0; i < currentPlanets.Length - 1; ++i) {
			planetIndex.Add(i);
		}

		if (levelNum >= asteroidLevel && planetIndex.Count > 0) {
			int ndx = planetIndex[UnityEngine.Random.Range(0, planetIndex.Count)];
			Vector2[] fields = new Vector2[1];
			Vector3 p = (currentPlanets[ndx].transform.position + currentPlanets[ndx + 1].transform.position) * 0.5f;
			fields[0] = Toolbox.Get2D(p);

			AsteroidField.SetSpawns(fields);
			float space = Toolbox.AsteroidRadius(currentPlanets[0].transform.position, currentPlanets[1].transform.position, 20.0f, 20.0f);
			AsteroidField.GenerateFields(space);
		}
		// From fastEnemyLevel onward, the fast enemy replaces the regular one. Either enemy spawns
		// midway between the last two planets.
		if (levelNum >= fastEnemyLevel && planetIndex.Count > 0) {
			if (fastEnemyObject != null) {
				Destroy(fastEnemyObject);
			}
			int ndx = planetIndex[UnityEngine.Random.Range(0, planetIndex.Count)];
			planetIndex.Remove(ndx);
			Vector3 p = (currentPlanets[currentPlanets.Length -2].transform.position + currentPlanets[currentPlanets.Length - 1].transform.position) * 0.5f;
			ndx = UnityEngine.Random.Range(0, fastEnemyPrefabs.Length);
			fastEnemyObject = GameObject.Instantiate(fastEnemyPrefabs[ndx], p, Quaternion.identity);
		}
		else if (levelNum >= enemyLevel && planetIndex.Count > 0) {
			if (enemyObject != null) {
				Destroy(enemyObject);
			}
			int ndx = planetIndex[UnityEngine.Random.Range(0, planetIndex.Count)];
			planetIndex.Remove(ndx);
			Vector3 p = (currentPlanets[currentPlanets.Length - 2].transform.position + currentPlanets[currentPlanets.Length - 1].transform.position) * 0.5f;
			ndx = UnityEngine.Random.Range(0, enemyPrefabs.Length);
			enemyObject = GameObject.Instantiate(enemyPrefabs[ndx], p, Quaternion.identity);
		}

		if (levelNum >= ionCloudLevel && planetIndex.Count > 0) {
			if (ionClouds != null && ionClouds.Length > 0) {
				for (int i = 0; i < ionClouds.Length; ++i) {
					if (ionClouds[i] == null) {
						continue;
					}
					Destroy(ionClouds[i].gameObject);
				}
			}

			int count = currentPlanets.Length;
			// Integer division sets the count, and Range excludes its maximum: 6 planets give 2,
			// which becomes 1 + Range(0,1) = 1, while 9 planets give 1 or 2.
			int num = Mathf.FloorToInt(count / 3);
			if (num > 1)
				num = 1 + UnityEngine.Random.Range(0, num-1);
			ionClouds = new GameObject[num];

			for (int i = 0; i < num; ++i) {
				int ndx = planetIndex[UnityEngine.Random.Range(0, planetIndex.Count)];
				planetIndex.Remove(ndx);
				Vector3 p = (currentPlanets[ndx].transform.position + currentPlanets[ndx + 1].transform.position) * 0.5f;
				// Clouds sit at z 50, off the z 0 plane where PlacePlayer puts the ship.
				p.z = 50f;
				ionClouds[i] = GameObject.Instantiate(ionCloudPrefabs[UnityEngine.Random.Range(0, ionCloudPrefabs.Length)], p, Quaternion.identity);
			}
		}

		if (levelNum >= blackholeLevel && planetIndex.Count > 0)
		{
			if (blackHole != null && blackHole.Length > 0)
			{
				for (int i = 0; i < blackHole.Length; ++i)
				{
					if (blackHole[i] == null)
					{
						continue;
					}
					Destroy(blackHole[i].gameObject);
				}
			}

			int count = currentPlanets.Length;
			int num = Mathf.FloorToInt(count / 3);
			if (num > 1)
				num = 1 + UnityEngine.Random.Range(0, num - 1);
			blackHole = new GameObject[num];

			for (int i = 0; i < num; ++i)
			{
				int ndx = planetIndex[UnityEngine.Random.Range(0, planetIndex.Count)];
				planetIndex.Remove(ndx);
				Vector3 p = (currentPlanets[ndx].transform.position + currentPlanets[ndx + 1].transform.position) * 0.5f;
				blackHole[i] = GameObject.Instantiate(blackholePrefabs[UnityEngine.Random.Range(0, blackholePrefabs.Length)], p, Quaternion.identity);
			}
		}

		if (levelNum >= meteorShowerLevel && planetIndex.Count > 0) {
			if (meteorShowers != null && meteorShowers.Length > 0) {
				for (int i = 0; i < meteorShowers.Length; ++i) {
					if (meteorShowers[i] == null) {
						continue;
					}
					Destroy(meteorShowers[i].gameObject);
				}
			}

			int count = currentPlanets.Length;
			// Showers use a quarter of the planet count, so 6 planets give 1.
			int num = Mathf.FloorToInt(count / 4);
			if (num > 1)
				num = 1 + UnityEngine.Random.Range(0, num - 1);
			meteorShowers = new GameObject[num];

			for (int i = 0; i < num; ++i) {
				int ndx = planetIndex[UnityEngine.Random.Range(0, planetIndex.Count)];
				planetIndex.Remove(ndx);
				Vector3 p = (currentPlanets[ndx].transform.position + currentPlanets[ndx + 1].transform.position) * 0.5f;
				meteorShowers[i] = GameObject.Instantiate(meteorShowerPrefabs[UnityEngine.Random.Range(0, meteorShowerPrefabs.Length)], p, Quaternion.identity);
			}
		}
	}

	void ShowLevelInfo() {
		string levelInfo = "Difficulty: " + difficulty.ToString() + "\n";


		// Hazard thresholds are checked first, so a level that is also a hazard level shows only
		// the hazard line.
		if (levelNum == asteroidLevel) {
			levelInfo += "Watch out for asteroid fields!";
		}
		else if (levelNum == enemyLevel) {
			levelInfo += "You sense an enemy presence nearby...";
		}
		else if (levelNum == ionCloudLevel) {
			levelInfo += "Your displays flicker from an interference.";
		}
		else if (levelNum == blackholeLevel) {
			levelInfo += "Beware the horizon!";
		}
		else if (levelNum == meteorShowerLevel) {
			levelInfo += "High chance of showers...";
		}
		else if (levelNum == 1) {
			levelInfo += "Reach the distant planet and land on the fueling station pad to continue!";
		}
		else if (levelNum == 2) {
			levelInfo += "Good work! Keep going as long as you can, each level will get harder!";
		}
		else if (levelNum == 3) {
			levelInfo += "Planets now spin!";
		}
		else if (levelNum == 5) {
			levelInfo += "Increased distance, one more destination!";
		}
		else if (levelNum == 9) {
			levelInfo += "Keep your wits about you!";
		}

		gameCanvas.SetLevelInfo(levelInfo);
	}


	/// <summary>
	/// This does nothing outside the Game scene, where no canvas has been found.
	/// </summary>
	public static void SetWarning(string txt) {
		if (Instance.gameCanvas == null)
			return;

		Instance.gameCanvas.SetWarningText(txt);
	}

	/// <summary>
	/// The static wrappers below forward to Instance, so they need the singleton to exist.
	/// </summary>
	public static bool Paused
	{
		get
		{
			return Instance.isPaused;
		}
		set
		{
			Instance.isPaused = value;
		}
	}

	public static bool Running
	{
		get
		{
			return Instance.gameRunning;
		}
		set
		{
			Instance.gameRunning = value;
		}
	}

	public static bool IsRestarting
	{
		get
		{
			return isRestarting;
		}
	}

	public static int Level
	{
		get
		{
			return Instance.levelNum;
		}
	}

	public static string LevelName
	{
		get
		{
			return Instance.levelName;
		}
		set
		{
			Instance.levelName = value;
		}
	}



	/// <summary>
	/// Setting Seed only stores the value; only SetSeed reseeds UnityEngine.Random.
	/// </summary>
	public static int Seed {
		get {
			return seed;
		}
		set {
			seed = value;
		}
	}

	public static GameMode Mode
	{
		get
		{
			return mode;
		}
	}

	public static bool ControllerPluggedIn
	{
		get
		{
			return Instance.controllerPluggedIn;
		}
		set
		{
			Instance.controllerPluggedIn = value;
		}
	}

	/// <summary>
	/// Writes reset or adjust the clock that FixedUpdate keeps advancing while Running.
	/// </summary>
	public static float TimeElapsed
	{
		get
		{
			return Instance.roundTimeElapsed;
		}
		set
		{
			Instance.roundTimeElapsed = value;
		}
	}

	

	/// <summary>
	/// UpdatePlayer refills this and PlayerShip when they are null.
	/// </summary>
	public static Transform Player
	{
		get
		{
			return Instance.player;
		}
		set
		{
			Instance.player = value;
		}
	}

	public static Ship PlayerShip
	{
		get
		{
			return Instance.playerShip;
		}
		set
		{
			Instance.playerShip = value;
		}
	}

	public static int ShipIndex
	{
		get
		{
			return shipIndex;
		}
	}

	public static int Lives
	{
		get
		{
			return livesRemaining;
		}
	}

	public static bool AdsEnabled {
		get {
			return adsEnabled;
		}
	}

	public static int Credits {
		get {
			return spaceBucks;
		}
	}

	public static string CurrencyName
	{
		get
		{
			return Instance.currencyName;
		}
	}

	public static string CurrencyAbbreviation
	{
		get
		{
			return Instance.currencyAbbreviation;
		}
	}

}

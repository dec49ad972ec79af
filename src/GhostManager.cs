/*
 * Records the player's flight as timed frames, uploads it as a signed form post, downloads a
 * competitor's runs and replays one as a ghost ship. All state is static and the singleton
 * instance only hosts the coroutines. Online flow: GetCompetitor fetches a competitor id and seed,
 * CompetitorReceived replaces storedGhost and downloads that user's runs, then RequestGhost picks
 * the run for a level and StartReplay plays it. Local flow: SaveReplay starts Recording,
 * StopRecording ends it, Recording appends the run to savedGhost, and SendGhost waits for that
 * before uploading. Results are reported back through GameManager callbacks.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.IO;
using System;
using System.Security.Cryptography;

public class GhostManager : Singleton<GhostManager> {

	#region Class Definitions

	[System.Serializable]
	public struct GhostArray
	{
		/// <summary>
		/// One entry per level; Recording puts the run for level N at index N-1, while downloaded
		/// arrays are searched by each entry's level field.
		/// </summary>
		public RecordGhost[] savedGhost;
	}
	
	#endregion

	private const string apiRoot = "https://api.game.example/game/crater-maker";
	private const string secretKey = "YOUR_SECRET_KEY";

	// local storage
	private static GhostArray storedGhost;
	/// <summary>
	/// Runs recorded on this device; replaced by a new array at the end of each Recording and read
	/// by the upload.
	/// </summary>
	private static GhostArray savedGhost;

	// record data
	private static bool isRecording = false;
	/// <summary>
	/// StopRecording sets it in the same call that clears doRecord, before Recording resumes and
	/// copies it into the run.
	/// </summary>
	private static bool levelComplete;

	// playback
	private const float frameRate = 0.5f;
	private static RecordGhost replayGhost = null;
	/// <summary>
	/// Fixed depth for the ghost ship, since the recorded z component carries rotation rather than
	/// depth.
	/// </summary>
	private const float replayZOffset = 5.0f;

    #region Public Functions

	public static void GetCompetitor(int highScore)
	{
		Instance.StartCoroutine(getCompetitor(highScore));
	}

	public static void RequestGhost(int level)
	{
		// Cleared first so a result from an earlier level can't stay true; on the early return no
		// GhostProcessed callback is made.
		ghostAvailable = false;
		if (storedGhost.savedGhost == null || storedGhost.savedGhost.Length == 0) {
            return;
        }
        Instance.StartCoroutine(getGhost(level));
	}

	public static void SendGhost()
	{
		Instance.StartCoroutine (sendingGhost ());
	}

    public static void StartReplay()
    {
        if (replayGhost == null) { return; }
        if (Ship == null)
        {
            CreateGhostShip(replayGhost.shipIndex);
            if (Ship == null) { return; }
        }

        if (replayGhost != null)
        {
            if (replayGhost.levelComplete)
            {
                NotificationManager.Message("Opponent: " + replayGhost.name, "Finished the level in " + replayGhost.Seconds + " seconds.", 5.0f, 150, 75);
            }
            else
            {
                NotificationManager.Message("Opponent: " + replayGhost.name, "Died in the level at " + replayGhost.Seconds + " seconds.", 5.0f, 150, 75);
            }
        }

        doPlayback = true;
        Instance.StartCoroutine(Playback());
    }

    public static void SaveReplay()
    {
        // isRecording stays true until Recording has stored the run, which is what sendingGhost
        // waits on; doRecord only controls the loop.
        doRecord = isRecording = true;
        Instance.StartCoroutine(Recording());
    }

    public static void StopRecording(bool finished = true)
    {
        // A run already stopped keeps the way it ended, while it waits to be stored.
        if (!doRecord) { return; }
        doRecord = false;
        levelComplete = finished;
    }

	#endregion

	#region Networking Functions

	// download the competitor ghost
	private static IEnumerator getCompetitor(int highScore)
	{
		// The response supplies the level seed and, on success, the competitor's uuid used for the
		// replay download.
		WWW request = new WWW(Leaderboard.apiRoot + "/competitor?uuid=" + SocialManager.getUniqueId() + "&score=" + highScore.ToString() + "&mode=" + GameManager.Mode.ToString());
		yield return request;

		if (!string.IsNullOrEmpty(request.error)) {
			// A network error leaves CompetitorReceived with its default seed of 42.
			CompetitorReceived(false);
            yield break;
        }

        var jsonOutput = JSON.Parse(request.text);
        if (!jsonOutput["success"].AsBool || !jsonOutput["uuid"].AsBool)
        {
        	CompetitorReceived(false, string.Empty, jsonOutput["seed"].AsInt);
        }
        else
        {
        	CompetitorReceived(true, jsonOutput["uuid"], jsonOutput["seed"].AsInt);
        }
	}

	// request the competitor's ghost data
	private static void CompetitorReceived(bool ok, string other = "", int seed = 42)
	{
		// The seed is applied in every case, so a level can still be built when no competitor is
		// found.
		GameManager.SetSeed (seed);
		// The previous race's rival run goes; only this answer's competitor is replayed.
		storedGhost = new GhostArray();
		if (ok)
		{
			GhostManager.RequestUserGhost(other);
		}
	}

	// downloads the competitor's ghost
	private static void RequestUserGhost(string other)
	{
		Instance.StartCoroutine(getUserGhost(other));
	}

	// called when the ghost is downloaded
	private static IEnumerator getUserGhost(string other)
	{
		WWW request = new WWW(Leaderboard.apiRoot + "/replay?uuid=" + other + "&seed=" + GameManager.Seed.ToString());
		yield return request;
		
		if (!string.IsNullOrEmpty(request.error)) {
			GhostReceived(false);
			yield break;
		}

	    try
        {
        	JSONNode jsonOutput = JSON.Parse(request.text);
        	// The data node is turned back into text so JsonUtility can fill GhostArray; a
        	// malformed body throws and the catch below reports failure.
        	storedGhost = JsonUtility.FromJson<GhostArray>(jsonOutput["data"].ToString());
        	// An empty array counts as failure, which also keeps RequestGhost from searching it.
        	if (!jsonOutput["success"].AsBool || storedGhost.savedGhost == null || storedGhost.savedGhost.Length == 0)
        	{
        		GhostReceived(false);
        	}
        	else
        	{
        		GhostReceived(true);
        	}
	    }
	    catch (Exception exc)
        {
	        Debug.Log("Error: " + exc.Message);
	        GhostReceived(false);
	    }
	}

	// tell the game manager the code is done
	private static void GhostReceived(bool ok)
	{
		GameManager.GhostReceived(ok);
	}

	// get the ghost at a specific level
	private static IEnumerator getGhost(int level)
	{
		replayGhost = null;
    	// Takes the first run whose level matches; with none, replayGhost stays null and failure
    	// is reported.
    	for (var i = 0; i < storedGhost.savedGhost.Length; i++)
    	{
    		if (storedGhost.savedGhost[i].level == level)
    		{
    			replayGhost = storedGhost.savedGhost[i];
    			break;
    		}
    	}

    	GhostProcessed(replayGhost != null);
    	yield return null;
	}

	// create the ghost ship and tell the game manager
	private static void GhostProcessed(bool ok)
	{
		ghostAvailable = ok;
        if (ok)
        {
        	// The ghost ship exists before GameManager hears of success, so StartReplay finds Ship
        	// already set.
        	CreateGhostShip(replayGhost.shipIndex);
        }
		GameManager.GhostProcessed(ok);
	}

	// upload the final ghost to the server
	private static IEnumerator sendingGhost()
	{
		// The run being stopped is stored first (Recording wakes up to frameRate later).
		while (isRecording) {
			yield return null;
		}
		// Serialized only after the wait, so the upload contains the run just appended.
		string jsonData = JsonUtility.ToJson(savedGhost);
		// The fields are Base64-encoded and then URL-escaped; the HMAC-SHA256 signature covers
		// that escaped text exactly as sent.
		string payload = "uuid=" + SocialManager.getUniqueId() + "&name=" + SocialManager.getUsername() + "&seed=" + GameManager.Seed.ToString() + "&mode=" + GameManager.Mode.ToString() + "&score=" + GameManager.Level.ToString();
		payload = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(payload));
		payload = WWW.EscapeURL(payload);
		HMACSHA256 signatureHash = new HMACSHA256(System.Text.Encoding.ASCII.GetBytes(secretKey));
		string signature = BitConverter.ToString(signatureHash.ComputeHash(System.Text.Encoding.ASCII.GetBytes(payload)));
        // BitConverter gives upper-case bytes joined by dashes, e.g. 0A-FF; this turns it into a
        // plain lower-case hex string such as 0aff.
        signature = signature.Replace("-", string.Empty).ToLower();

		// The ghost JSON gets the same encode, escape and sign steps as the payload, with its own
		// signature field.
		jsonData = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(jsonData));
		jsonData = WWW.EscapeURL(jsonData);
		HMACSHA256 ghostHash = new HMACSHA256(System.Text.Encoding.ASCII.GetBytes(secretKey));
		string ghostSignature = BitConverter.ToString(ghostHash.ComputeHash(System.Text.Encoding.ASCII.GetBytes(jsonData)));
        ghostSignature = ghostSignature.Replace("-", string.Empty).ToLower();

		WWWForm requestData = new WWWForm();
		requestData.AddField("payload", payload);
		requestData.AddField("signature", signature);
		requestData.AddField("ghost_payload", jsonData);
		requestData.AddField("ghost_signature", ghostSignature);
		// Posted to this class's apiRoot, while the two downloads use the leaderboard's root.
		WWW request = new WWW(apiRoot + "/replay", requestData);
		yield return request;
		
		if (!string.IsNullOrEmpty(request.error)) {
			GhostSent(false);
			yield break;
		}

		var jsonOutput = JSON.Parse(request.text);
		GhostSent(true);
		yield return null;
	}

	// tell the game manager that the ghost has been sent
	private static void GhostSent(bool ok)
	{
		GameManager.GhostSent(ok);
	}

    #endregion

    #region Replay Functions

    public static Transform ShipTransform{ get; set; }
    /// <summary>
    /// Set together by SetGhostShip and cleared together by ClearGhostShip; a null Ship is how
    /// StartReplay and GhostReplayFinished know no ghost is in the scene.
    /// </summary>
    public static Ship Ship{ get; set; }

    // create a ghost ship
    public static void CreateGhostShip(int shipIndex)
    {
        Ship s = GameManager.RequestShip(shipIndex);
        // If GameManager supplies no ship, the properties keep their previous values.
        if (s == null) { return; }
        SetGhostShip(s.transform, s);
    }

    // clear the ghost ship from the scene
    public static void ClearGhostShip()
    {
        if (Ship != null)
        {
            Destroy(Ship.gameObject);
            ShipTransform = null;
            Ship = null;
        }
    }

    // set the ghost ship variables
    private static void SetGhostShip(Transform tr, Ship ship)
    {
        ShipTransform = tr;
        Ship = ship;
        Ship.SetAsGhost();
    }

    // read out the frames and feed it into a play function
    private static IEnumerator Playback()
    {
        // Interpolation needs a pair of frames, so runs with fewer than two frames are not played.
        if (replayGhost.FrameLength < 2) { yield break; }
        RecordData prevFrame, currentFrame;
        prevFrame = replayGhost.GetFrame(0);
        currentFrame = replayGhost.GetFrame(1);

        int frame = 1;
        float diff = 0.0f;
        while (frame < replayGhost.FrameLength && doPlayback)
        {
            // The blend factor is the share of the current interval already elapsed, clamped to
            // 0..1; e.g. frames at 1.0 and 1.5 with TimeElapsed 1.2 give 0.2 / 0.5 = 0.4.
            diff = GameManager.TimeElapsed - prevFrame.time;
            BlendFrame(prevFrame.position, currentFrame.position, Mathf.Clamp01(diff / (currentFrame.time - prevFrame.time)));
            // Advances at most one frame per physics step, so after a time jump the ghost catches
            // up over several steps.
            if (GameManager.TimeElapsed >= currentFrame.time)
            {
                frame++;
                // Past the last frame the pair is left unchanged and the loop ends at its next
                // check.
                if (frame < replayGhost.FrameLength)
                {
                    prevFrame = currentFrame;
                    currentFrame = replayGhost.GetFrame(frame);
                }
            }
            // Runs once per physics step; clearing doPlayback stops the loop at its next check.
            yield return new WaitForFixedUpdate();
        }

        // Reached both at the end of the run and when doPlayback is cleared, and in both cases the
        // ghost ship is removed.
        GhostReplayFinished();
        doPlayback = false;
        yield return null;
    }

    public static bool ghostAvailable { get; set; }
    public static bool doPlayback { get; set; }

    // play out the frame by lerping between two
    private static void BlendFrame(Vector3 start, Vector3 end, float diff)
    {
        // The recorded z component holds the z rotation angle, so x and y become position at
        // replayZOffset depth and z becomes a turn about the z axis.
        ShipTransform.position = Vector3.Lerp(new Vector3(start.x, start.y, replayZOffset), new Vector3(end.x, end.y, replayZOffset), diff);
        ShipTransform.rotation = Quaternion.Lerp(Quaternion.Euler(0, 0, start.z), Quaternion.Euler(0, 0, end.z), diff);
    }

    // play out the frame by lerping between two
    private static void BlendFrame(Vector3 startPos, Vector3 endPos, Vector3 startRot, Vector3 endRot, float diff)
    {
    	// Positions are used as given, without replayZOffset, and full Euler rotations are
    	// blended.
    	ShipTransform.position = Vector3.Lerp(startPos, endPos, diff);
        ShipTransform.rotation = Quaternion.Lerp(Quaternion.Euler(startRot), Quaternion.Euler(endRot), diff);
    }

    // tell the game manager that the replay is done
    private static void GhostReplayFinished()
    {
        GameManager.GhostReplayFinished();
        if (Ship != null)
        {
        	ClearGhostShip();
        }
    }

    // get the full time of the ghost replay
    public static float GhostTotalTime()
    {
        if (replayGhost == null || replayGhost.FrameLength == 0) { return 0.0f; }
        // Uses the last frame's timestamp, which can differ from Seconds, a frame count times
        // frameRate.
        return replayGhost.frames[replayGhost.FrameLength - 1].time;
    }

    #endregion

    #region Record Functions

    public static bool doRecord { get; set; }
    public static bool IsRecording{ get{ return isRecording; } }
    public static GhostArray Ghost{ get{ return storedGhost; } }
    public static GhostArray Save{ get{ return savedGhost; } }

    // records the ship's flight for replay
    private static IEnumerator Recording()
    {
        // frameRate is stored on the run so Seconds can convert its frame count to time.
        RecordGhost newGhost = new RecordGhost(GameManager.ShipIndex, GameManager.Level, frameRate, GameManager.Seed, SocialManager.getUsername());

        Vector3 posAndRot;
        int ndx = 0;
        while (doRecord)
        {
            // A frame is added only when TimeElapsed has moved since the last one, so a pause adds
            // no duplicate samples.
            if (ndx == 0 || newGhost.frames[ndx - 1].time != GameManager.TimeElapsed)
            {
                posAndRot = GameManager.Player.position;
                // Position z is overwritten with the z Euler angle; BlendFrame reads it back as
                // rotation.
                posAndRot.z = GameManager.Player.rotation.eulerAngles.z;
                newGhost.AddFrame(GameManager.TimeElapsed, posAndRot);
                ndx++;
            }
            yield return new WaitForSeconds(frameRate);
        }

        GhostArray newArray = new GhostArray();
        // Sized by the current level: e.g. at level 3 it holds 3 entries, 0 and 1 copied from
        // savedGhost and the new run at 2, so savedGhost must already hold the earlier levels'
        // runs.
        newArray.savedGhost = new RecordGhost[GameManager.Level];
        if (GameManager.Level > 1)
        {
	        for (var i = 0; i < GameManager.Level - 1; i++)
	        {
	        	newArray.savedGhost[i] = savedGhost.savedGhost[i];
	        }
        }

        newGhost.levelComplete = levelComplete;
        newArray.savedGhost[GameManager.Level - 1] = newGhost;
        savedGhost = newArray;
        // Cleared only after savedGhost is replaced, which releases a waiting sendingGhost.
        isRecording = false;
        RecordingComplete();

        yield return null;
    }

    // tells the GameManager that it's done recording
    private static void RecordingComplete()
    {
        GameManager.GhostRecorded();
    }

    #endregion
}

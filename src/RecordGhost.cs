using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RecordGhost {

	#region Instance Variables
    public int level;
    public string name = "Player";
	public List<RecordData> frames;
    public int shipIndex = -1;
	
	public float frameRate = 1.0f;
	public int seed = 42;
    public bool levelComplete = true;
	#endregion
	
	#region Constructor(s)
	public RecordGhost()
	{
		GameManager.Log("Do not use empty constructor for RecordGhost.");
	}
	
	public RecordGhost(int ship, int levelNum, float framePerSec, int rseed, string player)
	{
		name = player;
		frames = new List<RecordData>();
		shipIndex = ship;
        level = levelNum;
		frameRate = framePerSec; 
		seed = rseed;
	}
	#endregion
	
	#region Methods

	// add a RecordData frame
	public void AddFrame(float t, Vector3 pos)
	{
		RecordData newFrame = new RecordData();
		newFrame.time = t; newFrame.position = pos;
		frames.Add (newFrame);
	}

	// add a RecordData frame
    public void AddFrame(RecordData rd)
	{
		frames.Add (rd);
	}

	// clear the frames
	public void Clear()
	{
		frames.Clear();
	}

	// returns a frame
	public RecordData GetFrame(int ndx)
	{
		return frames[ndx];
	}

	// returns the number of frames
	public int FrameLength
	{
		get
		{
			return frames.Count;
		}
	}

	// returns the frame rate
	public float FrameRate
	{
		get
		{
			return frameRate;
		}
	}

	// returns the seed to build the level
	public int Seed
	{
		get
		{
			return seed;
		}
	}

	// returns the number of seconds of the replay
	public float Seconds
	{
		get
		{
			// Estimate from sample count: 12 frames at 0.5 gives 6 seconds.
			return frames.Count * frameRate;
		}
	}

    public bool LevelComplete
    {
        get { return levelComplete; }
    }
	#endregion
}

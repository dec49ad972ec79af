// Stand-in for the engine's rendering, assets, camera, audio, immediate GUI and inspector attributes: state only, nothing drawn or heard.
using System;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled { get; set; } = true;
		// Set by the core's visibility pass each frame.
		internal bool visible;
	}

	public class MeshRenderer : Renderer {
		// The placeholder mesh's size in local units, centred on its object; the visibility pass tests its box, not a point.
		public Vector3 size;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
	}

	public class LineRenderer : Renderer {
		int length;
		public bool useWorldSpace = true;
		public int positionCount { get { return length; } set { length = Math.Max(0, value); } }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 position) { }
		public void SetColors(Color start, Color end) { }
	}

	public class TrailRenderer : Renderer {
		public float time = 5f;
	}

	public class Texture : Object { }

	public class Texture2D : Texture {
		public Texture2D(int width, int height) { }
	}

	public sealed class Sprite : Object {
		public Bounds bounds { get; private set; }
		// A blank placeholder sprite of the given size in world units, centred on its pivot.
		public static Sprite Create(float width, float height) {
			return new Sprite { bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0f)) };
		}
	}

	public class Camera : Behaviour {
		public bool orthographic;
		public float orthographicSize = 5f, fieldOfView = 60f, farClipPlane = 1000f;
		// Looked up each time: the camera on the active object tagged MainCamera.
		public static Camera main {
			get {
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}
	}

	public class ParticleSystem : Component {
		// Radius of the emission shape; the physics stand-in sends particle collisions inside it.
		public float radius = 1f;
	}

	public sealed class AudioClip : Object {
		public float length { get; private set; }
		// A blank placeholder clip of the given length in seconds.
		public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
	}

	// Plays nothing; keeps the playing state, timed by game time, and tells the log what it plays.
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		bool playing, paused;
		float start, pausedAt;

		float Elapsed { get { return (paused ? pausedAt : Time.time) - start; } }
		bool ClipRunning {
			get {
				if (playing && !loop && (clip == null || Elapsed >= clip.length)) playing = false;
				return playing;
			}
		}

		public bool isPlaying { get { return !paused && ClipRunning; } }

		public void Play() {
			playing = clip != null;
			paused = false;
			start = Time.time;
			if (playing) Say("play");
		}
		public void Stop() {
			if (ClipRunning) Say("stop");
			playing = paused = false;
		}
		public void Pause() {
			if (paused) return;
			paused = true;
			pausedAt = Time.time;
			if (ClipRunning) Say("pause");
		}
		public void UnPause() {
			if (!paused) return;
			paused = false;
			start += Time.time - pausedAt;
			if (ClipRunning) Say("resume");
		}

		// The speaker: one short line in the log for each clip that starts, stops, pauses or resumes.
		void Say(string what) { Debug.Log("Audio: " + what + " " + clip.name + (loop ? " (loop)" : "")); }
	}

	// Immediate-mode GUI: DrawTexture draws nothing; GUI.color persists across frames.
	public static class GUI {
		public static Color color = Color.white;
		public static int depth;
		public static void DrawTexture(Rect position, Texture image) { }
	}

	// Editor-only drawing: nothing happens in a player.
	public static class Gizmos {
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute {
		public HeaderAttribute(string header) { }
	}
}

// Stand-in for the Unity engine's built-in components: Camera (orthographic, 640x1136 screen, 100
// pixels a unit), 2D colliders and Physics2D.OverlapPoint, SpriteRenderer, Animator, AudioSource
// (keeps its state and logs, no sound), AudioListener and RectTransformUtility. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public const float PixelsPerUnit = 100f;
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / PixelsPerUnit, c.y + (p.y - Screen.height / 2f) / PixelsPerUnit, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
		}
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		internal virtual bool Contains(Vector2 p) { return false; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		internal override bool Contains(Vector2 p)
		{
			Vector3 s = transform.lossyScale;
			Vector2 c = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
			return Mathf.Abs(p.x - c.x) <= Mathf.Abs(size.x * s.x) / 2f && Mathf.Abs(p.y - c.y) <= Mathf.Abs(size.y * s.y) / 2f;
		}
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point)
		{
			foreach (Object o in EngineHost.FindAll(typeof(Collider2D)))
			{
				Collider2D c = (Collider2D)o;
				if (c.enabled && c.Contains(point)) return c;
			}
			return null;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	/// <summary>Keeps the triggers set; with a clip length set by the host, calls OnAnimationFinish on the object's scripts when the clip ends.</summary>
	public class Animator : Behaviour
	{
		public float clipLength;
		public readonly List<string> triggers = new List<string>();
		public string lastTrigger { get; private set; }
		float timer;
		bool finished;

		public void SetTrigger(string name) { lastTrigger = name; triggers.Add(name); }

		void Update()
		{
			if (clipLength <= 0f || finished) return;
			timer += Time.deltaTime;
			if (timer < clipLength) return;
			finished = true;
			foreach (MonoBehaviour m in GetComponents<MonoBehaviour>()) EngineHost.Send(m, "OnAnimationFinish");
		}

		T[] GetComponents<T>() where T : class { return gameObject.GetComponents<T>(); }
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public bool isPlaying { get; private set; }
		/// <summary>Every play, stop and one-shot, with the clip's name, for the host and tests.</summary>
		public static readonly List<string> Log = new List<string>();

		void Record(string what)
		{
			string line = what + " " + (clip != null ? clip.name : "-");
			Log.Add(line);
			Debug.Log("[Audio] " + line);
		}
		public void Play() { isPlaying = true; Record("play"); }
		public void Stop() { if (isPlaying) Record("stop"); isPlaying = false; }
		public void Pause() { isPlaying = false; Record("pause"); }
		public void UnPause() { isPlaying = true; Record("unpause"); }
		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
		{
			string line = "se " + oneShot.name + " pitch " + pitch.ToString("0.00") + " volume " + volumeScale.ToString("0.00");
			Log.Add(line);
			Debug.Log("[Audio] " + line);
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>The UI is a screen overlay with the rectangle at the screen's centre: the local point is the offset from there.</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = new Vector2(screenPoint.x - Screen.width / 2f, screenPoint.y - Screen.height / 2f);
			return true;
		}
	}
}

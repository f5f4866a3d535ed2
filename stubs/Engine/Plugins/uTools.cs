// Stand-in for the uTools tween plug-in: scale, position and alpha tweens driven each frame,
// with the ease curves and loop styles the game's panels and buttons use.
using UnityEngine;
using UnityEngine.UI;

namespace uTools
{
	public enum PlayDirection { Forward, Reverse }

	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeOutBounce }

	public enum LoopStyle { Once, Loop, PingPong }

	// Shared timing: a factor runs between 0 (from) and 1 (to); subclasses apply the eased value.
	public abstract class uTweener : MonoBehaviour
	{
		public float duration = 1f;
		public EaseType easeType;
		public LoopStyle loopStyle;
		public float delay;

		private float factor;
		private int direction = 1;
		private float delayLeft;
		private bool playing;
		private bool played;

		protected abstract void Apply (float t);

		// A looping tween added from code and never played (the button pulse) starts by itself.
		protected void Start ()
		{
			if (!played && loopStyle != LoopStyle.Once) {
				Play (PlayDirection.Forward);
			}
		}

		public void Play (PlayDirection dir)
		{
			played = true;
			direction = dir == PlayDirection.Forward ? 1 : -1;
			factor = dir == PlayDirection.Forward ? 0f : 1f;
			delayLeft = delay;
			playing = true;
			Apply (Ease (factor));
		}

		public void Reset ()
		{
			played = true;
			playing = false;
			direction = 1;
			factor = 0f;
			Apply (Ease (factor));
		}

		protected void Update ()
		{
			if (!playing) return;
			if (delayLeft > 0f) {
				delayLeft -= Time.deltaTime;
				if (delayLeft > 0f) return;
			}
			factor += direction * (duration > 0f ? Time.deltaTime / duration : 1f);
			if (factor > 1f || factor < 0f) {
				float end = factor > 1f ? 1f : 0f;
				if (loopStyle == LoopStyle.Once) {
					factor = end;
					playing = false;
				} else if (loopStyle == LoopStyle.Loop) {
					factor = end == 1f ? factor - 1f : factor + 1f;
				} else {
					factor = 2f * end - factor;
					direction = -direction;
				}
				factor = Mathf.Clamp01 (factor);
			}
			Apply (Ease (factor));
		}

		private float Ease (float t)
		{
			switch (easeType) {
			case EaseType.easeInQuad:
				return t * t;
			case EaseType.easeOutQuad:
				return t * (2f - t);
			case EaseType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			default:
				return t;
			}
		}
	}

	public class uTweenScale : uTweener
	{
		public Vector3 from;
		public Vector3 to;

		protected override void Apply (float t)
		{
			transform.localScale = Vector3.Lerp (from, to, t);
		}
	}

	public class uTweenPosition : uTweener
	{
		public Vector3 from;
		public Vector3 to;

		protected override void Apply (float t)
		{
			transform.localPosition = Vector3.Lerp (from, to, t);
		}
	}

	public class uTweenAlpha : uTweener
	{
		public float from;
		public float to;

		protected override void Apply (float t)
		{
			float alpha = Mathf.Lerp (from, to, t);
			foreach (Graphic graphic in GetComponentsInChildren<Graphic> ()) {
				Color c = graphic.color;
				c.a = alpha;
				graphic.color = c;
			}
		}
	}
}

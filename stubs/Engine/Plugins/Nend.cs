// Stand-in for the nend native ad plug-in: LoadAd "loads" the placeholder ad whose title the
// host sets in adTitle, marks the views loaded and raises AdLoaded; RenderAd shows the title.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace NendUnityPlugin.AD.Native
{
	public class NendAdNative : MonoBehaviour
	{
		public NendAdNativeView[] views;
		public string adTitle;
		public UnityEvent AdLoaded = new UnityEvent ();

		public void LoadAd ()
		{
			Debug.Log ("[Nend] load native ad: " + adTitle);
			if (views != null) {
				foreach (NendAdNativeView view in views) {
					if (view != null) view.SetLoaded (adTitle);
				}
			}
			AdLoaded.Invoke ();
		}
	}

	public class NendAdNativeView : MonoBehaviour
	{
		public NendAdNativeText titleText;

		private string title;

		public bool Loaded { get; private set; }

		internal void SetLoaded (string adTitle)
		{
			title = adTitle ?? string.Empty;
			Loaded = true;
		}

		public void RenderAd ()
		{
			Debug.Log ("[Nend] render ad: " + title);
			if (Loaded && titleText != null) titleText.text = title;
		}
	}

	public class NendAdNativeText : Text
	{
	}
}

namespace NendUnityPlugin.AD.Native.Utils
{
	public static class NendAdLogger
	{
		public enum NendAdLogLevel { DEBUG, INFO, WARN, ERROR, OFF }

		public static NendAdLogLevel LogLevel;
	}
}

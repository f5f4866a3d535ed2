// The host example's driver: starts the game at scene "first", runs frames and carries out typed
// commands (click, tap, type, key, wait, pause, resume, offer, screen, quit); shows the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	/// <summary>Game time run after each command, so tweens and dialog closes settle.</summary>
	public const float SettleSeconds = 1f;

	static readonly Type[] DialogTypes = { typeof(DefaultDialog), typeof(MenuDialog), typeof(ServerNoticeDialog),
		typeof(VideoRewardResultDialog), typeof(NameInputPanel), typeof(DataTransferCodeInputPanel) };

	/// <summary>A fresh start of the app: scenes registered, saved data read again, scene "first" loaded, 3 s run.</summary>
	public static void Start()
	{
		Scenes.Register();
		EngineHost.Reset();
		PlayerPrefs.Reload();
		EngineHost.LoadScene("first");
		EngineHost.Run(3f);
	}

	/// <summary>Carries out one command; false when the host should end.</summary>
	public static bool Execute(string line)
	{
		line = line.Trim();
		string verb = line.Split(' ')[0];
		string arg = line.Length > verb.Length ? line.Substring(verb.Length + 1).Trim() : string.Empty;
		switch (verb)
		{
			case "click":
				if (!Click(arg)) Console.WriteLine("no active button: " + arg);
				break;
			case "tap":
				string[] xy = arg.Split(' ');
				Tap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
				break;
			case "type":
				if (!Type(arg.Replace("\\n", "\n"))) Console.WriteLine("no open input field");
				break;
			case "key":
				if (arg != "escape") { Console.WriteLine("unknown key: " + arg); break; }
				Input.PressKey(KeyCode.Escape);
				EngineHost.Run(SettleSeconds);
				break;
			case "wait":
				EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "pause":
				EngineHost.Pause(true);
				break;
			case "resume":
				EngineHost.Pause(false);
				EngineHost.Run(SettleSeconds);
				break;
			case "offer":
				TapjoyUnity.Tapjoy.CompleteOffer(int.Parse(arg, CultureInfo.InvariantCulture));
				EngineHost.Run(SettleSeconds);
				break;
			case "screen":
				Console.Write(Screen());
				break;
			case "quit":
				return false;
			case "":
				break;
			default:
				Console.WriteLine("commands: click NAME | tap X Y | type TEXT | key escape | wait SECONDS | pause | resume | offer POINTS | screen | quit");
				break;
		}
		return !EngineHost.QuitRequested;
	}

	/// <summary>Presses the newest active, interactable button named NAME, else whose label holds NAME.</summary>
	public static bool Click(string name)
	{
		List<Button> buttons = ActiveButtons();
		Button target = buttons.LastOrDefault(b => b.gameObject.name == name)
			?? buttons.LastOrDefault(b => b.GetComponentsInChildren<Text>().Any(t => t.text.Contains(name)));
		if (target == null) return false;
		target.onClick.Invoke();
		EngineHost.Run(SettleSeconds);
		return true;
	}

	/// <summary>A tap at screen pixels (x, y), delivered to the dog's tap handler as the scene's touch area does.</summary>
	public static void Tap(float x, float y)
	{
		Input.Tap(x, y);
		Player player = UnityEngine.Object.FindObjectOfType<Player>();
		if (player != null) player.OnUserTap();
		EngineHost.Run(SettleSeconds);
	}

	/// <summary>Types into the newest open input field.</summary>
	public static bool Type(string text)
	{
		InputField field = EngineHost.SceneObjects().Where(g => g.activeInHierarchy)
			.Select(g => g.GetComponent<InputField>()).LastOrDefault(f => f != null);
		if (field == null) return false;
		field.text = text;
		EngineHost.Run(SettleSeconds);
		return true;
	}

	static List<Button> ActiveButtons()
	{
		return EngineHost.SceneObjects().Where(g => g.activeInHierarchy)
			.Select(g => g.GetComponent<Button>()).Where(b => b != null && b.interactable && b.enabled).ToList();
	}

	static bool IsDialog(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
			if (DialogTypes.Any(type => t.gameObject.GetComponent(type) != null)) return true;
		return false;
	}

	/// <summary>Every active text on screen, one a line, dialogs last; buttons in brackets; pictures and images shown; where the dog stands in screen pixels.</summary>
	public static string Screen()
	{
		StringBuilder scene = new StringBuilder(), dialogs = new StringBuilder();
		foreach (GameObject go in EngineHost.SceneObjects())
		{
			if (!go.activeInHierarchy) continue;
			StringBuilder sb = IsDialog(go) ? dialogs : scene;
			SpriteRenderer picture = go.GetComponent<SpriteRenderer>();
			if (picture != null && picture.sprite != null) sb.Append("  (picture ").Append(picture.sprite.name).Append(")\n");
			RawImage image = go.GetComponent<RawImage>();
			if (image != null && image.enabled && image.texture != null) sb.Append("  (image ").Append(image.texture.width).Append('x').Append(image.texture.height).Append(")\n");
			InputField field = go.GetComponent<InputField>();
			if (field != null) sb.Append("  (input) ").Append(field.text.Replace("\n", " / ")).Append('\n');
			Text text = go.GetComponent<Text>();
			if (text == null || !text.enabled || text.text.Length == 0) continue;
			string shown = text.text.Replace("\n", " / ");
			Button button = go.transform.parent != null ? go.transform.parent.gameObject.GetComponent<Button>() : null;
			if (button != null) shown = "[" + shown + "]" + (button.interactable ? "" : " (disabled)");
			if (text.color == Color.red) shown += " (red)";
			sb.Append("  ").Append(shown).Append('\n');
		}
		Player player = UnityEngine.Object.FindObjectOfType<Player>();
		if (player != null && Camera.main != null)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(player.transform.position);
			scene.Append(string.Format(CultureInfo.InvariantCulture, "  (dog at {0:F0} {1:F0})\n", p.x, p.y));
		}
		return "--- screen (" + Application.loadedLevelName + ")\n" + scene + (dialogs.Length > 0 ? "--- dialogs\n" + dialogs : "") + "---\n";
	}
}

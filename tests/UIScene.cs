using System.Linq;
using UnityEngine;

/// <summary>
/// The UI pieces the engine's scenes and prefabs would hold for the menu, pause and settings
/// tests: prefabs are inactive roots kept across scenes (as assets they run nothing), clicks reach only objects whose
/// collider is enabled, as the UI camera's raycast would.
/// </summary>
static class UIScene {
	public static GameObject Prefab(string name) {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		Object.DontDestroyOnLoad(go);
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component {
		return Host.Child(parent, name).AddComponent<T>();
	}

	public static GameObject Button(GameObject parent, string name, UIDialogBox box, int value, UIDialogBoxButton.Action action = UIDialogBoxButton.Action.Accept) {
		GameObject go = Host.Child(parent, name);
		go.AddComponent<BoxCollider>();
		UIDialogBoxButton button = go.AddComponent<UIDialogBoxButton>();
		button.dialogBox = box;
		button.acceptValue = value;
		button.action = action;
		return go;
	}

	/// <summary>A dialog prefab root: the dialog, its panel, and a show and a hide tween.</summary>
	public static T Dialog<T>(string name) where T : UIDialogBox {
		GameObject root = Prefab(name);
		root.AddComponent<UIPanel>().depth = 0;
		Add<UIPanel>(root, "Inner").depth = 2;
		T box = root.AddComponent<T>();
		TweenScale show = root.AddComponent<TweenScale>();
		show.from = Vector3.zero;
		show.duration = 0.2f;
		TweenScale hide = root.AddComponent<TweenScale>();
		hide.to = Vector3.zero;
		hide.duration = 0.2f;
		box.showDialogTween = show;
		box.hideDialogTween = hide;
		return box;
	}

	/// <summary>The standard confirmation box prefab: description, two buttons and a title.</summary>
	public static UIConfirmationBox ConfirmBox() {
		UIConfirmationBox box = Dialog<UIConfirmationBox>("ConfirmBox");
		GameObject root = box.gameObject;
		box.descriptionLabel = Add<UILabel>(root, "Description");
		box.acceptButton1 = Button(root, "Accept1", box, 0);
		box.acceptLabel = Add<UILabel>(box.acceptButton1, "Label");
		box.acceptButton2 = Button(root, "Accept2", box, 1);
		box.accept2Label = Add<UILabel>(box.acceptButton2, "Label");
		box.title = Host.Child(root, "Title");
		box.titleLabel = Add<UILabel>(box.title, "Label");
		return box;
	}

	/// <summary>The language (LanguageSelector as the scene holds it, its text files set), the UI manager's and window manager's inspector fields, and the UI sounds.</summary>
	public static void SetUp() {
		Language();
		UIManager ui = Singleton<UIManager>.Instance;
		ui.confirmBoxPrefab = ConfirmBox().gameObject;
		GameObject mask = Prefab("Mask");
		mask.AddComponent<UIPanel>();
		Singleton<WindowManager>.Instance.uiMaskPrefab = mask;
		UISoundPlayer sounds = Singleton<UISoundPlayer>.Instance;
		sounds.confirmSFX = Sound("confirm");
		sounds.cancelSFX = Sound("cancel");
		sounds.pauseSFX = Sound("pause");
		sounds.unpauseSFX = Sound("unpause");
		sounds.payoutSFX = Sound("payout");
	}

	public static LanguageSelector Language(params LanguageSelector.FontReplacement[] fonts) {
		GameObject go = Prefab("Language");
		LanguageSelector language = go.AddComponent<LanguageSelector>();
		language.en = Text("Localization/English");
		language.jp = Text("Localization/Japanese");
		language.jpLineHeightOffset = 4f;
		language.fontReplacements = fonts;
		go.SetActive(true);
		return language;
	}

	public static AudioSet Sound(string clip) {
		return new AudioSet { clips = new[] { new AudioClip { name = clip } } };
	}

	public static TextAsset Text(string path) {
		return Resources.Load<TextAsset>(path);
	}

	/// <summary>True while some source plays the named clip.</summary>
	public static bool Playing(string clip) {
		return Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);
	}

	/// <summary>
	/// Clicks go as the UI camera sends them: only to an active object whose collider is enabled;
	/// then a little real time passes, as between two taps.
	/// </summary>
	public static bool Click(GameObject target) {
		bool reached = target.activeInHierarchy && target.GetComponent<Collider>().enabled;
		if (reached) {
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		EngineHost.RunSeconds(0.5f);
		return reached;
	}

	/// <summary>Holds a key or button for a frame, then lets go.</summary>
	public static void Press(string name) {
		Input.Set(name, true);
		EngineHost.RunFrame();
		Input.Set(name, false);
		EngineHost.RunFrame();
	}

	public static UIDialogBox Top() {
		return Object.FindObjectsOfType<UIDialogBox>().FirstOrDefault(d => Singleton<WindowManager>.Instance.IsDialogTop(d));
	}
}

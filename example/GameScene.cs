// The host's scene: what the engine would load from the game's scene file, built here in code
// (scenes are not written). Every object and reference the scripts use is made and wired, with
// blank placeholders for art; the names the scripts check are kept exactly. Tests build the game
// through this same class.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Load is the only place that fills one: it clears static state, lets Build and BuildTrack fill
/// roots, then hands roots to Engine.Activate. Afterwards Tap, Swipe and Press drive the wired
/// scripts.
/// </summary>
public class GameScene
{
	/// <summary>
	/// There is one pool per entry, in this order. Module tests two names exactly ("airball
	/// MODULE", "Arabian MODULE") and BuildTrack tests the prefixes "airball" and "desert", so
	/// renaming an entry changes the obstacles and switchers that theme gets.
	/// </summary>
	public static readonly string[] ThemeNames =
	{
		"canyon MODULE", "desert MODULE", "airball MODULE", "meadow MODULE", "forest MODULE",
		"snow MODULE", "ocean MODULE", "Arabian MODULE", "Cave MODULE"
	};

	/// <summary>
	/// These are the top-level objects passed to Engine.Activate. Root appends here and Build
	/// appends the canvas by hand; objects from Child hang under one of these, and objects from
	/// Asset are never listed.
	/// </summary>
	readonly List<GameObject> roots = new List<GameObject>();
	/// <summary>
	/// Maps a command name to the button object and the action a click runs. Build fills eight
	/// keys: upgrade1 to upgrade4, collect, double, offline-collect and offline-double.
	/// </summary>
	public readonly Dictionary<string, (GameObject button, Action press)> Buttons = new Dictionary<string, (GameObject, Action)>();
	/// <summary>
	/// Build sets this to the Play Area object's script, and Tap and Swipe call its handlers
	/// directly.
	/// </summary>
	public InputScript Input;
	public CanvasScaler CanvasScaler;
	/// <summary>
	/// The ad object made in Build, public so a caller can set its fields, such as adAvailable,
	/// after Load.
	/// </summary>
	public AdmobController Ads;

	/// <summary>
	/// Loads the saved preferences, builds the scene inactive, wires it and wakes it: every Awake
	/// now, every Start in the first frame.
	/// </summary>
	public static GameScene Load(string prefsFile, int width = 1080, int height = 1920, int? seed = null)
	{
		Engine.Reset();
		// Every writable static field in the game's assembly goes back to its type's default (0,
		// false or null), so a second Load in one process does not inherit the last scene's static
		// state. Consts, readonly fields and open generic types cannot be set this way and are
		// skipped. A field with an initializer gets the default, not its initializer, because
		// static constructors do not run again.
		foreach (Type t in typeof(GameController).Assembly.GetTypes())
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!f.IsLiteral && !f.IsInitOnly && !t.IsGenericTypeDefinition) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
		}
		// Prefs are loaded before the scene is built and woken, so any Awake or Start that reads
		// prefs sees the file's values; a missing file leaves them empty.
		PlayerPrefs.Load(prefsFile);
		// This is set before activation for the same reason, so scripts that read the screen size
		// while waking see the requested one.
		Screen.currentResolution = new Resolution { width = width, height = height };
		// With no seed the generator is not reset here, so only a seeded Load gives a repeatable
		// random sequence.
		if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
		GameScene scene = new GameScene();
		// Build only creates and wires; activation comes after it, so every reference a script
		// reads in Awake is already set.
		scene.Build();
		Engine.Activate(scene.roots);
		return scene;
	}

	/// <summary>
	/// Makes a scene-level object at world (x, y, z) and lists it in roots, so it is activated with
	/// the scene.
	/// </summary>
	GameObject Root(string name, float x = 0f, float y = 0f, float z = 0f)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, y, z);
		roots.Add(go);
		return go;
	}

	/// <summary>
	/// SetParent with false keeps the local values, and localPosition is set afterwards, so x, y, z
	/// are relative to the parent. The object is not added to roots; it is reached through its
	/// parent.
	/// </summary>
	static GameObject Child(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// Puts RectTransform first so the object is created with it as its transform: UI(name, p,
	/// typeof(Image)) creates [RectTransform, Image]. The RectTransform casts in Build rely on
	/// this.
	/// </summary>
	static GameObject UI(string name, Transform parent, params Type[] components)
	{
		Type[] all = new Type[components.Length + 1];
		all[0] = typeof(RectTransform);
		components.CopyTo(all, 1);
		return Child(name, parent, 0f, 0f, 0f, all);
	}

	static Text Label(string name, Transform parent) { return UI(name, parent, typeof(Text)).GetComponent<Text>(); }

	/// <summary>
	/// The object is flagged as a prefab asset and kept out of roots, so activation never reaches
	/// it; scripts only get it through the fields Build sets.
	/// </summary>
	static GameObject Asset(string name)
	{
		GameObject go = new GameObject(name);
		go.isPrefabAsset = true;
		return go;
	}

	static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// The box stands on the origin and has equal width and depth. For example, rock (10, 6) gets
	/// center (0, 3, 0) and size (10, 6, 10), so it spans y 0 to 6.
	/// </summary>
	static GameObject Obstacle(string name, float width, float height)
	{
		GameObject go = Asset(name);
		Box(go, new Vector3(0f, height / 2f, 0f), new Vector3(width, height, width));
		return go;
	}

	/// <summary>
	/// Takes one T per object in the same order, so result[i] belongs to objects[i].
	/// </summary>
	static T[] Components<T>(params GameObject[] objects) where T : Component
	{
		return Array.ConvertAll(objects, go => go.GetComponent<T>());
	}

	/// <summary>
	/// Each object is made before the field that points at it is set, and no script runs during
	/// Build, so the wiring order is free of script timing. BuildTrack runs last.
	/// </summary>
	void Build()
	{
		// The plane and its child objects.
		GameObject planeObject = Root("Paperplane", 0f, 6f, 0f);
		// Kinematic, so physics forces and gravity do not move the plane.
		Add<Rigidbody>(planeObject).isKinematic = true;
		Box(planeObject, Vector3.zero, new Vector3(6f, 1.5f, 5f));
		Transform planeT = planeObject.transform;
		GameObject model = Child("plane model", planeT);
		GameObject paperModel = Child("paper plane", model.transform);
		GameObject carpetModel = Child("carpet", model.transform, 0f, 0f, 0f, typeof(Animator), typeof(MeshCollider));
		// Trails sit at local x -3. That is behind the plane as seen by the camera, which starts
		// at x -35 facing +x (yaw 90). Particle emitters sit at the plane's origin. Both are
		// children of the plane itself, not of the model.
		Func<string, GameObject> trail = name => Child(name, planeT, -3f, 0f, 0f, typeof(TrailRenderer));
		Func<string, GameObject> particles = name => Child(name, planeT, 0f, 0f, 0f, typeof(ParticleSystem));
		GameObject[] paperTrails = { trail("paper plane trail L"), trail("paper plane trail R") };
		GameObject[] carpetTrails = { trail("carpet trail L"), trail("carpet trail R") };
		GameObject[] fireTrails = { trail("fire trail L"), trail("fire trail R") };
		GameObject gliderTrail = trail("glider trail"), gliderFireTrail = trail("glider fire trail");
		GameObject shadowParent = Child("shadow parent", planeT);
		PaperplaneController plane = Add<PaperplaneController>(planeObject);
		plane.planeModel = model.transform;
		// Index 0 is the paper plane model and 1 is the carpet, whose Animator and MeshCollider
		// are the ones wired here.
		plane.modelsArray = new[] { paperModel, carpetModel };
		plane.carpetCollider = carpetModel.GetComponent<MeshCollider>();
		plane.trailsArrayPaperplaneSimple = paperTrails;
		plane.trailsArrayCarpet = carpetTrails;
		plane.trailsArrayGliderSimple = new[] { gliderTrail };
		plane.FireTrailsArrayPaperplane = fireTrails;
		plane.FireTrailsArrayGlider = new[] { gliderFireTrail };
		plane.fireParticles = particles("fire particles").GetComponent<ParticleSystem>();
		plane.windParticles = particles("wind particles");
		plane.circleParticles = particles("circle particles");
		plane.linesParticles = particles("lines particles");
		plane.trianglesParticles = particles("triangles particles");
		// The same array instance is given to the Trails Change Size object below, so both scripts
		// see the fire trails' TrailRenderers in the order L, R.
		plane.trailsChangeSizeArray = Components<TrailRenderer>(fireTrails);
		plane.firemodeSparksParticles = particles("sparks").GetComponent<ParticleSystem>();
		plane.poofParticles = particles("poof").GetComponent<ParticleSystem>();
		plane.closeTextObject = Child("close text", planeT);
		plane.spiralTrail = Child("spiral trail", planeT);
		plane.quickLightMilestone = Child("quick light", planeT, 0f, 0f, 0f, typeof(MeshRenderer));
		plane.shadowOceanTransform = Child("ocean shadow", shadowParent.transform).transform;
		plane.tutorialText = Child("tutorial", planeT, 0f, 0f, 0f, typeof(Text)).GetComponent<Text>();
		plane.tutorialText.text = "SWIPE TO STEER";
		plane.trailsCarpet = Child("carpet trails", planeT);
		plane.trailLarge = trail("large trail").GetComponent<TrailRenderer>();

		// Camera, hand, camera helpers and world markers.
		GameObject cameraObject = Root("Main Camera", -35f, 18f, 0f);
		Camera camera = Add<Camera>(cameraObject);
		plane.mainCamera = camera;
		GameObject handObject = Root("Hand", -3f, 5f, 0f);
		HandController hand = Add<HandController>(handObject);
		hand.anim = Add<Animator>(handObject);
		hand.mainCamera = camera;
		hand.plane = planeT;
		hand.holdingHand = Child("holding hand", handObject.transform, 3f, 1f, 0f).transform;
		// Camera points are scene-level markers whose pose is fixed here, and each is also in
		// roots.
		Func<string, Vector3, Vector3, Transform> point = (name, pos, euler) =>
		{
			Transform t = Root(name, pos.x, pos.y, pos.z).transform;
			t.eulerAngles = euler;
			return t;
		};
		hand.positionPoint_1 = point("camera point 1", new Vector3(-35f, 18f, 0f), new Vector3(15f, 90f, 0f));
		hand.positionPoint_2 = point("camera point 2", new Vector3(-25f, 14f, 0f), new Vector3(10f, 90f, 0f));
		hand.positionPoint_3 = point("camera point 3", new Vector3(-40f, 20f, 0f), new Vector3(12f, 90f, 0f));
		// Point 1 holds the camera's start pose (-35, 18, 0), so copying its rotation makes the
		// camera match it before the first frame.
		cameraObject.transform.rotation = hand.positionPoint_1.rotation;

		CameraSpring spring = Add<CameraSpring>(Root("Camera Spring"));
		spring.mainCamera = camera;
		spring.paperPlaneController = plane;
		spring.fireModeSpringCurve = new AnimationCurve(new Keyframe(0f, 0.02f), new Keyframe(2f, 0.2f));
		Add<CameraTarget>(Root("Camera Target")).m_TargetOffset = planeT;
		Add<TrailsChangeSize>(Root("Trails Change Size")).trailsArray = plane.trailsChangeSizeArray;
		GameObject overlay = Root("Cave Overlay", 0f, 10f, 0f);
		Add<MeshRenderer>(overlay).material.color = new Color(0f, 0f, 0f, 1f);
		Add<CaveDarkenTexture>(overlay);
		Ads = Add<AdmobController>(Root("Ad Service"));

		// Prefabs: assets outside the scene that the scripts copy.
		GameObject fireBeam = Asset("fire beam");
		// This is a trigger box 12 by 12 wide that spans y 0 to 60 (center 30, height 60).
		Box(fireBeam, new Vector3(0f, 30f, 0f), new Vector3(12f, 60f, 12f), true);
		GameObject coin = Asset("COLLECTIBLE_coin_gold");
		Box(coin, Vector3.zero, new Vector3(12f, 16f, 12f), true);
		Add<Animator>(coin);
		Child("coin text", Child("coin model", coin.transform).transform, 0f, 4f, 0f, typeof(TextMesh));
		GameObject collisionParticles = Asset("collision particles");
		Add<ParticleSystem>(collisionParticles);
		// A second prefab for the UI coin, separate from the world coin above; it is given to
		// CoinsAnimation.
		GameObject uiCoin = Asset("coin");
		uiCoin.AddComponent<Image>();

		// The game controller and its world objects.
		GameObject gameObject = Root("GameController");
		GameController game = Add<GameController>(gameObject);
		game.groundDummy = Root("Ground Dummy");
		// Both start points equal the plane's initial position (0, 6, 0), and Camera Init Position
		// equals the camera's.
		game.startPoint = Root("Start Point", 0f, 6f, 0f).transform;
		game.startPointFireMode = Root("Start Point Fire Mode", 0f, 6f, 0f).transform;
		game.cameraInitPosition = Root("Camera Init Position", -35f, 18f, 0f).transform;
		game.milestoneGate = Root("Milestone Gate").transform;
		game.milestoneGateDistanceText = Child("Milestone Gate Text", game.milestoneGate, 0f, 40f, 0f, typeof(TextMesh)).GetComponent<TextMesh>();
		game.bestResultMark = Root("Best Result Mark").transform;
		game.bestResultMarkText = Child("Best Result Text", game.bestResultMark, 0f, 10f, 0f, typeof(TextMesh)).GetComponent<TextMesh>();
		game.resultMark = Root("Result Mark").transform;
		game.resultMarkText = Child("Result Text", game.resultMark, 0f, 10f, 0f, typeof(TextMesh)).GetComponent<TextMesh>();
		// One emitter on each side of z 0, at z -60 and z 60.
		game.milestoneFireworks = new[] { Add<ParticleSystem>(Root("Fireworks L", 0f, 0f, -60f)), Add<ParticleSystem>(Root("Fireworks R", 0f, 0f, 60f)) };
		game.mainCamera = camera;
		game.fireplaceObject = fireBeam;
		game.collectibleCoinObject = coin;
		game.collisionParticles = collisionParticles;
		game.cameraBlack = Root("Black Camera");
		Add<Camera>(game.cameraBlack);

		// The canvas and the UI.
		GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(CanvasScaler));
		roots.Add(canvas);
		CanvasScaler = canvas.GetComponent<CanvasScaler>();
		// This matches Load's default screen size of 1080 by 1920.
		CanvasScaler.referenceResolution = new Vector2(1080f, 1920f);
		Transform ui = canvas.transform;
		GameObject top = UI("Top Panel", ui);
		top.transform.localPosition = new Vector3(0f, -300f, 0f);
		UI_CONTROLLER uiController = Add<UI_CONTROLLER>(UI("UI Controller", ui));
		uiController.textMoney = Label("Money", top.transform);
		uiController.textMetersProgress = Label("Meters Progress", top.transform);
		uiController.textMetersBest = Label("Meters Best", top.transform);
		uiController.textCurrentLevel = Label("Current Level", top.transform);
		uiController.textNextLevel = Label("Next Level", top.transform);
		uiController.END_level_TOP = UI("END level TOP", top.transform, typeof(Image));
		game.textMetersEnd = Label("Meters End", top.transform);
		game.timeText = Label("Time", top.transform);
		game.progressBarFill = UI("Progress Fill", top.transform, typeof(Image)).GetComponent<Image>();
		game.fillRedBar = UI("Red Bar", top.transform, typeof(Image)).transform;
		game.imageBallProgress = (RectTransform)UI("Progress Ball", top.transform, typeof(Image)).transform;
		game.imageBallPerfect = (RectTransform)UI("Best Ball", top.transform, typeof(Image)).transform;

		GameObject upgradesBar = UI("Upgrades Panel", ui);
		upgradesBar.transform.localPosition = new Vector3(0f, -700f, 0f);
		game.upgradesBar = upgradesBar;
		Upgrades upgrades = Add<Upgrades>(upgradesBar);
		FadeAlpha fade = Add<FadeAlpha>(upgradesBar);
		Text[] levels = new Text[4], prices = new Text[4];
		GameObject[] gray = new GameObject[4], normal = new GameObject[4], buttons = new GameObject[4];
		// These are method groups bound to this Upgrades instance. Index i is stored under
		// "upgrade" + (i + 1), so Buttons["upgrade1"] runs Click_1.
		Action[] clicks = { upgrades.Click_1, upgrades.Click_2, upgrades.Click_3, upgrades.Click_4 };
		for (int i = 0; i < 4; i++)
		{
			// Each button gets Gray and Normal image children plus level and price labels, and the
			// names count from 1.
			buttons[i] = UI("Upgrade " + (i + 1), upgradesBar.transform, typeof(Image));
			gray[i] = UI("Upgrade " + (i + 1) + " Gray", buttons[i].transform, typeof(Image));
			normal[i] = UI("Upgrade " + (i + 1) + " Normal", buttons[i].transform, typeof(Image));
			levels[i] = Label("Upgrade " + (i + 1) + " Level", buttons[i].transform);
			prices[i] = Label("Upgrade " + (i + 1) + " Price", buttons[i].transform);
			Buttons["upgrade" + (i + 1)] = (buttons[i], clicks[i]);
		}
		upgrades.textLevel_1 = levels[0]; upgrades.textLevel_2 = levels[1]; upgrades.textLevel_3 = levels[2]; upgrades.textLevel_4 = levels[3];
		upgrades.textPrice_1 = prices[0]; upgrades.textPrice_2 = prices[1]; upgrades.textPrice_3 = prices[2]; upgrades.textPrice_4 = prices[3];
		upgrades.grayButtons = gray;
		upgrades.normalButtons = normal;
		upgrades.colorsArray = new[] { Color.white, Color.white, Color.white, Color.white };
		upgrades.upgrade_2_CURVE = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		// FadeAlpha gets the eight labels as elements (four levels, then four prices) and the four
		// button objects separately.
		List<GameObject> elements = new List<GameObject>();
		foreach (Text t in levels) elements.Add(t.gameObject);
		foreach (Text t in prices) elements.Add(t.gameObject);
		fade.elementsArray = elements.ToArray();
		fade.buttonsArray = buttons;

		GameObject kickPanel = UI("Kick Bar Panel", ui);
		kickPanel.transform.localPosition = new Vector3(0f, -500f, 0f);
		GameObject kickBarObject = UI("Kick Bar", kickPanel.transform, typeof(Image));
		KickBar kickBar = Add<KickBar>(kickBarObject);
		kickBar.barImage = kickBarObject.GetComponent<Image>();
		// The pointer is a child of the bar, so its position is relative to the bar.
		GameObject pointer = UI("Kick Bar Pointer", kickBarObject.transform, typeof(Image));
		kickBar.pointer = (RectTransform)pointer.transform;
		kickBar.barImagePointer = pointer.GetComponent<Image>();
		game.kickBar = kickBar;

		// The setter is given the three panels placed above at y -300, -700 and -500.
		CanvasScalerSetter setter = Add<CanvasScalerSetter>(canvas);
		setter.topPanelRectTransform = (RectTransform)top.transform;
		setter.upgradesPanelRectTransform = (RectTransform)upgradesBar.transform;
		setter.kickBarPanelRectTransform = (RectTransform)kickPanel.transform;

		Input = Add<InputScript>(UI("Play Area", ui));
		Input.pointerDownEvent = new UnityEngine.Events.UnityEvent();
		// game.OnTap is the only listener on this new event.
		Input.pointerDownEvent.AddListener(game.OnTap);

		GameObject bonus = UI("Distance Bonus Popup", ui, typeof(Image));
		uiController.distanceBonusPanel = bonus;
		uiController.levelCompleteText = Label("Level Complete", bonus.transform);
		uiController.distanceBonusText = Label("Distance Bonus", bonus.transform);
		// The collect and double buttons differ only in the argument to CloseDistanceBonusPanel:
		// false or true. Both sit under the popup, so Press refuses them while the popup is
		// inactive.
		Buttons["collect"] = (UI("Collect Button", bonus.transform, typeof(Image)), () => uiController.CloseDistanceBonusPanel(false));
		uiController.distanceDoubleBonusButton = UI("Double Bonus Button", bonus.transform, typeof(Image));
		uiController.distanceDoubleBonusText = Label("Distance Double Bonus", uiController.distanceDoubleBonusButton.transform);
		Buttons["double"] = (uiController.distanceDoubleBonusButton, () => uiController.CloseDistanceBonusPanel(true));

		GameObject offline = UI("Offline Popup", ui, typeof(Image));
		uiController.offlinePopup = offline;
		uiController.offlineBonusText = Label("Offline Bonus", offline.transform);
		// The offline popup follows the same pattern, with CloseOfflineBonusPopup.
		Buttons["offline-collect"] = (UI("Offline Collect Button", offline.transform, typeof(Image)), () => uiController.CloseOfflineBonusPopup(false));
		uiController.offlineDoubleBonusButton = UI("Offline Double Button", offline.transform, typeof(Image));
		uiController.offlineDoubleBonusText = Label("Offline Double Bonus", uiController.offlineDoubleBonusButton.transform);
		Buttons["offline-double"] = (uiController.offlineDoubleBonusButton, () => uiController.CloseOfflineBonusPopup(true));

		Text perfect = Label("PERFECT", ui);
		perfect.text = "PERFECT!";
		game.textPerfect = perfect.gameObject;
		game.sparksTextPerfect = UI("Perfect Sparks", ui, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		GameObject coinsAnimationObject = UI("Coins Animation", ui);
		CoinsAnimation coinsAnimation = Add<CoinsAnimation>(coinsAnimationObject);
		coinsAnimation.coinObject = uiCoin;
		coinsAnimation.position_1 = UI("Coins Start", coinsAnimationObject.transform).transform;
		coinsAnimation.position_2 = UI("Coins End", coinsAnimationObject.transform).transform;
		// Coins Start stays at the object's origin, and Coins End is 400 left of it and 900 up.
		coinsAnimation.position_2.localPosition = new Vector3(-400f, 900f, 0f);
		game.interactionPanel = UI("Interaction Panel", ui);
		game.panelBlack = UI("Black Panel", ui, typeof(Image));

		BuildTrack();
	}

	/// <summary>The 9 themes and 55 transition pieces, each a prefab with its obstacle pools.</summary>
	void BuildTrack()
	{
		ModulesController modules = Add<ModulesController>(Root("ModulesController"));
		GameObject lamp = Root("Lamp", -278f, 0f, 0f);
		// The lamp's trigger collider spans y -2 to 28 (center 13, height 30).
		Box(Child("LAMP COLLIDER", lamp.transform), new Vector3(0f, 13f, 0f), new Vector3(20f, 30f, 20f), true);
		modules.lampObject = lamp;
		modules.lampParticles = Add<ParticleSystem>(Child("Lamp Particles", lamp.transform));

		GameObject arch = Asset("arch");
		GameObject rock = Obstacle("rock", 10f, 6f), tree = Obstacle("tree", 6f, 8f), bush = Obstacle("bush", 8f, 4f);
		GameObject lighthouse = Obstacle("lighthouse", 8f, 9f), crystal = Obstacle("crystal", 6f, 6f), cloud = Obstacle("cloud", 12f, 8f);
		GameObject balloon = Obstacle("Baloon red", 10f, 6f), tent = Obstacle("TENT big", 12f, 7f);

		modules.modulesPools = new ModuleData[ThemeNames.Length];
		for (int i = 0; i < ThemeNames.Length; i++)
		{
			// airball gets Baloon red, desert gets TENT big and the rest get rock. The air slot is
			// cloud for airball and crystal otherwise, so "snow MODULE" gets rock and crystal.
			GameObject main = ThemeNames[i].StartsWith("airball") ? balloon : ThemeNames[i].StartsWith("desert") ? tent : rock;
			GameObject air = ThemeNames[i].StartsWith("airball") ? cloud : crystal;
			modules.modulesPools[i] = new ModuleData(ThemeNames[i], Module(ThemeNames[i], arch, main, tree, lighthouse, bush, air));
		}
		// The 55 pieces are named "transition 0" to "transition 54", and all use rock and crystal.
		// None matches a name Module tests, so they get no switcher.
		modules.transitionModulesPools = new ModuleData[55];
		for (int i = 0; i < 55; i++)
		{
			string name = "transition " + i;
			modules.transitionModulesPools[i] = new ModuleData(name, Module(name, arch, rock, tree, lighthouse, bush, crystal));
		}
	}

	/// <summary>
	/// Builds one module prefab: a ground box, an ObstaclesGenerator and, for two theme names, a
	/// switcher. main shares the first pool with second, and second also fills pool 5 on its own.
	/// </summary>
	static GameObject Module(string name, GameObject arch, GameObject main, GameObject second, GameObject lighthouse, GameObject low, GameObject fourth)
	{
		GameObject module = Asset(name);
		// The ground spans x 0 to 215, y -10 to 0 and z -207.5 to 192.5, so its top face is at y
		// 0, where the obstacle boxes stand.
		Box(Child("GROUND " + name, module.transform), new Vector3(107.5f, -5f, -7.5f), new Vector3(215f, 10f, 400f));
		ObstaclesGenerator generator = Add<ObstaclesGenerator>(module);
		// Both bounds lie inside the ground, covering x 10 to 205 and z -85 to 70.
		generator.leftForwardBound = Child("leftForwardBound", module.transform, 205f, 0f, 70f).transform;
		generator.rightBackBound = Child("rightBackBound", module.transform, 10f, 0f, -85f).transform;
		generator.objectsToRemove = new GameObject[0];
		generator.archObject = arch;
		generator.obstaclesPools = new[] { new ObstacleData(main.name, main), new ObstacleData(second.name, second) };
		generator.obstaclesPools_2 = new[] { new ObstacleData(lighthouse.name, lighthouse) };
		generator.obstaclesPools_3 = new[] { new ObstacleData(low.name, low) };
		generator.obstaclesPools_4 = new[] { new ObstacleData(fourth.name, fourth) };
		generator.obstaclesPools_5 = new[] { new ObstacleData(second.name, second) };
		generator.numObjects_5 = 4;
		// The names must match exactly, so no "transition" module passes.
		if (name == "airball MODULE")
		{
			StaticModuleSwitcher river = Add<StaticModuleSwitcher>(module);
			// The switched objects sit at x 107, near the middle of the 215-long ground.
			river.switchedObject = Child("river", module.transform, 107f, 0f, 0f);
			river.numModules = 7;
		}
		if (name == "Arabian MODULE")
		{
			ArabianModuleGatesSwitcher gates = Add<ArabianModuleGatesSwitcher>(module);
			gates.switchedObject = Child("gates", module.transform, 107f, 0f, 0f);
			gates.numModules = 9;
		}
		return module;
	}

	/// <summary>A press on the play area, as the engine's event system gives it.</summary>
	public void Tap() { Input.OnPointerDown(new PointerEventData()); }

	/// <summary>A drag across the play area.</summary>
	public void Swipe(float dx)
	{
		// One event with delta (dx, 0) goes to begin, drag and end in that order, so a swipe is a
		// single drag step. For example, swipe 50 gives one OnDrag with delta.x 50.
		PointerEventData data = new PointerEventData { delta = new Vector2(dx, 0f) };
		Input.OnBeginDrag(data);
		Input.OnDrag(data);
		Input.OnEndDrag(data);
	}

	/// <summary>Presses a UI button if its object is on screen; false otherwise.</summary>
	public bool Press(string name)
	{
		// An unknown name gives false, and so does a button whose object or any parent is
		// inactive. When the button is active, the stored action runs directly rather than through
		// a click handler.
		if (!Buttons.TryGetValue(name, out var button) || !button.button.activeInHierarchy) return false;
		button.press();
		return true;
	}
}

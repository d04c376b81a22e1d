// The engine's part: the scenes, made in code. Engine scenes are not written; this builds the
// flight screen's objects and wires the public fields that the scripts read, as the scene would.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using KreliStudio;

/// <summary>
/// Builds each scene's objects in code. SceneManager.load empties GameObject.live before calling a
/// builder, so build always starts from no objects. Program paths and enter, exit and collide
/// commands match the names given here, so renaming one breaks those lookups.
/// </summary>
public static class scene
{
	public const string flight = "flight";
	public const string demo = "demo";

	public static void register()
	{
		// Stored as delegates, so each load of flight runs build again and makes new objects; the
		// demo scene is one object carrying Demo00.
		SceneManager.scenes[flight] = build;
		SceneManager.scenes[demo] = () => make(demo).AddComponent<Demo00>();
	}

	static GameObject make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject g = new GameObject(name);
		// Object's implicit bool turns a null parent into a root object. The position is set after
		// parenting, so x, y and z are local to the parent.
		if (parent)
			g.transform.SetParent(parent.transform);
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	/// <summary>
	/// Each component gets its own new object named name, a child of parent, or a root when parent
	/// is null.
	/// </summary>
	static T add<T>(string name, GameObject parent) where T : Component, new() => make(name, parent).AddComponent<T>();

	static GameObject collider(string name, float x, float y, float z)
	{
		GameObject g = make(name, null, x, y, z);
		g.AddComponent<Collider>();
		return g;
	}

	static Text label(string name, string text, GameObject parent)
	{
		Text t = add<Text>(name, parent);
		t.text = text;
		return t;
	}

	// a blank placeholder for missing art
	static Sprite sprite(string name) => new Sprite { name = name };

	static PID pid(float kp, float ki, float kd) => new PID { kp = kp, ki = ki, kd = kd };

	static Joystick joystick(string name, GameObject parent)
	{
		Joystick j = add<Joystick>(name, parent);
		// The stick is a child object named after the joystick plus stick, for example
		// updownstick.
		make(name + "stick", j.gameObject);
		return j;
	}

	static Slider slider(string name, GameObject parent, float min, float max, float value)
	{
		Slider s = add<Slider>(name, parent);
		// Min and max go first because Slider.value clamps to the range in force when it is set: a
		// value of -360 written under the default 0 to 1 range would become 0.
		s.minValue = min;
		s.maxValue = max;
		s.value = value;
		return s;
	}

	public static void build()
	{
		collider("floor", 0, 0, 0);
		collider("missionpad1", 0, 0, 0);
		collider("missionpad2", -3, 0, 4);
		collider("wall", 0, 0, 20);

		// the drone: a body with four motors at its corners, propellers and the flight controller
		GameObject body = collider("drone", 0, 0, 0);
		Rigidbody rb = body.AddComponent<Rigidbody>();
		rb.drag = 1;
		rb.constraints = RigidbodyConstraints.FreezeRotation;
		dronemanage dm = body.AddComponent<dronemanage>();
		dm.power = new float[4];
		dm.motors = new drone[4];
		dm.Propellers = new GameObject[4];
		dm.PropellerEffects = new GameObject[4];
		dm.subdrone = make("subdrone", body);
		for (int i = 0; i < 4; i++)
		{
			// The corners go round the square: i 0 gives (0.1, 0, 0.1), 1 gives (-0.1, 0, 0.1), 2
			// gives (-0.1, 0, -0.1) and 3 gives (0.1, 0, -0.1).
			Vector3 corner = new Vector3(i == 0 || i == 3 ? 0.1f : -0.1f, 0, i < 2 ? 0.1f : -0.1f);
			// All four motors are drone components on the body itself, so GetComponent<drone>
			// finds only motors[0]; the others are reached through the array.
			dm.motors[i] = body.AddComponent<drone>();
			dm.motors[i].forcePosition = corner;
			dm.Propellers[i] = make("propeller" + (i + 1), dm.subdrone, corner.x, 0.05f, corner.z);
			dm.PropellerEffects[i] = make("propellereffect" + (i + 1), dm.Propellers[i]);
		}
		dm.audios = body.AddComponent<AudioSource>();
		dm.PadDetector = body.AddComponent<mpdetector>();
		// Each controller gets its own PID, so the integral and last error of one never carry into
		// another.
		dm.pid = pid(400, 1, 400);
		dm.pidrotation = pid(2, 0, 1);
		dm.pidx = pid(4, 0, 3);
		dm.PidZ = pid(4, 0, 3);

		// the flight controls
		GameObject ui = make("canvas");
		dm.levelslider = slider("levelslider", ui, 0, 10, 1);
		dm.turnslider = slider("turnslider", ui, -360, 360, 0);
		dm.ForwardBackInput = add<InputField>("forwardbackinput", ui);
		dm.LeftRightInput = add<InputField>("leftrightinput", ui);
		dm.high = label("high", "", ui);
		dm.rot = label("rot", "", ui);
		dm.LeftRightText = label("leftrighttext", "", ui);
		dm.ForwardBackText = label("forwardbacktext", "", ui);
		dm.updown = joystick("updown", ui);
		dm.rotate = joystick("rotate", ui);
		dm.move = joystick("move", ui);
		dm.progmode = add<Switch>("progmode", ui);
		dm.itakeoff = add<Image>("itakeoff", ui);
		dm.itakeoffvisu = add<Image>("itakeoffvisu", ui);
		dm.tovisu = add<Image>("tovisu", ui);
		dm.TakeoffImage = add<Image>("takeoffimage", ui);
		dm.ModeDropdown = add<Dropdown>("modedropdown", ui);
		dm.progmp = label("progmp", "", ui);
		dm.ton = sprite("ton");
		dm.toff = sprite("toff");
		dm.tonvisu = sprite("tonvisu");
		dm.toffvisu = sprite("toffvisu");

		// the scene controller and its panels
		main m = make("screen").AddComponent<main>();
		m.DM = dm;
		m.dm = dm;
		m.camera1 = add<Camera>("camera", null);
		m.girl = make("girl");
		m.boy = make("boy");
		m.tutoitems = make("tutoitems", ui);
		m.mblocktoggle = add<Switch>("mblocktoggle", ui);
		// Switch calls onValueChanged only when isOn actually changes, so setting it to its
		// current value runs nothing.
		m.mblocktoggle.onValueChanged = m.togglemblock;
		m.gobutton = make("go", ui);
		m.stopbutton = make("stop", ui);
		// These buttons are the label objects themselves, so they are shown and hidden through
		// activeSelf while the caption stays on the Text.
		m.bpnew = label("new", "Nouveau", ui).gameObject;
		m.bpload = label("open", "Ouvrir", ui).gameObject;
		m.bpsave = label("save", "Sauvegarder", ui).gameObject;
		m.mpprog = label("mpprog", "", ui);
		m.dd = add<Dropdown>("mpdropdown", ui);
		m.enhighlight = add<Image>("enhighlight", ui).gameObject;
		m.frhighlight = add<Image>("frhighlight", ui).gameObject;
		label("english", "Anglais", m.enhighlight);
		label("french", "Français", m.frhighlight);
		label("reset", "RAZ", ui);
		m.motorlockbutton = add<Button>("motorlock", ui);
		m.motorlockbutton.gameObject.AddComponent<Image>();
		m.locked = sprite("locked");
		m.unlocked = sprite("unlocked");
		m.powerl = add<UIRadialSlider>("powerl", ui);
		m.powerr = add<UIRadialSlider>("powerr", ui);
		// UIRadialSlider invokes these only when Value changes to a different number.
		m.powerl.onValueChanged = m.lmpowerchange;
		m.powerr.onValueChanged = m.rmpowerchange;
		label("motors", "Moteurs", ui);
		m.cmds = make("cmds", ui);
		m.hidecmds = make("hidecmds", ui);
		m.showcmds = make("showcmds", ui);
		m.actions = make("actions", ui);
		m.hideactions = make("hideactions", ui);
		m.showactions = make("showactions", ui);
		m.tests = make("tests", ui);
		m.hidetests = make("hidetests", ui);
		m.showtests = make("showtests", ui);
		label("irsensor", "Capteur IR", m.tests);
		m.setupcanvas = make("setupcanvas");
		m.licenseedit = add<InputField>("licenseedit", m.setupcanvas);
		m.licensestat = label("licensestat", "", m.setupcanvas);
		m.licensestat2 = label("licensestat2", "", ui);
		m.licenseenterstat = label("licenseenterstat", "", m.setupcanvas);
		label("licensetitle", "Etat de la licence", m.setupcanvas);
		label("licensecode", "Code licence", m.setupcanvas);
		label("close", "Fermer", m.setupcanvas);
		// It is made inactive after everything inside it is built. Its children are then not
		// active in the hierarchy, and Engine.frame sends them no Start or Update until it is
		// turned on.
		m.setupcanvas.SetActive(false);

		// the gate challenge: three gates in a row ahead of the drone
		checkchallenge c = make("challenge").AddComponent<checkchallenge>();
		c.main = m;
		c.time = label("time", "", ui);
		c.ngate = label("ngate", "", ui);
		c.ngatetime = label("ngatetime", "", ui);
		label("gatestitle", "Nombre de portes franchies :", ui);
		label("gatetimetitle", "Temps lors du dernier franchissement :", ui);
		// Phases keeps gate order: gate1, gate2 and gate3 sit at z 4, 8 and 12, all 1.5 above the
		// floor.
		c.Phases = new trig[3];
		for (int i = 0; i < 3; i++)
			c.Phases[i] = collider("gate" + (i + 1), 0, 1.5f, 4 * (i + 1)).AddComponent<trig>();

		// the small scripts: a wheel pair, a sprite sheet and the frame readout
		values v = make("wheels").AddComponent<values>();
		for (int i = 0; i < 2; i++)
		{
			GameObject w = make(i == 0 ? "leftwheel" : "rightwheel", v.gameObject);
			w.AddComponent<Rigidbody>();
			w.AddComponent<HingeJoint>();
			cylinder cy = w.AddComponent<cylinder>();
			// isright is 0 for the left wheel and 1 for the right; both wheels share the one
			// values object.
			cy.isright = i;
			cy.vals = v;
		}
		// The Renderer is added first, so it is already on the object when anm_tex_01 is added and
		// its Awake runs.
		make("spritesheet").AddComponent<Renderer>().gameObject.AddComponent<anm_tex_01>();
		make("fps").AddComponent<fps>().fpstext = label("fpstext", "", ui);
	}
}

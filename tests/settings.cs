/*
 * Tests for the main controller's settings: language, panels kept in setup.cnf, the licence
 * screen, block mode, motor lock, quality and a few scene helpers. setup and saved write and read
 * setup.cnf as a row of 4-byte ints in the test's own folder. Loading again with keepdir keeps
 * that folder, so a test can save, reload and check what came back.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static screen;

public class settings
{
	/// <summary>
	/// Finds a scene object by name and reads its UI text.
	/// </summary>
	static string text(string name) => find(name).GetComponent<UnityEngine.UI.Text>().text;

	/// <summary>
	/// Each value becomes four bytes through BitConverter, in the machine's byte order, so saved
	/// reads it back the same way.
	/// </summary>
	static void setup(params int[] values) => File.WriteAllBytes(Path.Combine(dir, "setup.cnf"), values.SelectMany(BitConverter.GetBytes).ToArray());

	/// <summary>
	/// Reads four bytes per int; trailing bytes that cannot fill an int are dropped by the integer
	/// division.
	/// </summary>
	static int[] saved() { byte[] b = File.ReadAllBytes(Path.Combine(dir, "setup.cnf")); return Enumerable.Range(0, b.Length / 4).Select(i => BitConverter.ToInt32(b, 4 * i)).ToArray(); }

	[Fact]
	public void language_swaps_the_scene_texts_and_is_saved()
	{
		load();
		main m = controller;
		Assert.Equal("IR sensor", text("irsensor"));
		Assert.Equal("Close", text("close"));
		// The current language's highlight is half transparent; switching clears the other one to
		// alpha 0.
		Assert.Equal(0.5f, m.enhighlight.GetComponent<UnityEngine.UI.Image>().color.a);
		m.settexts(1);
		Assert.Equal("Capteur IR", text("irsensor"));
		Assert.Equal(0.5f, m.frhighlight.GetComponent<UnityEngine.UI.Image>().color.a);
		Assert.Equal(0, m.enhighlight.GetComponent<UnityEngine.UI.Image>().color.a);
		// The first saved int is the language.
		Assert.Equal(1, saved()[0]);
		m.settexts(0);
		Assert.Equal("IR sensor", text("irsensor"));
	}

	[Fact]
	public void panels_are_kept_in_setup_cnf()
	{
		load();
		main m = controller;
		Assert.False(m.cmds.activeSelf);
		m.showcmd();
		m.showtest();
		m.showaction();
		m.hideaction();
		Assert.True(m.cmds.activeSelf && m.hidecmds.activeSelf && !m.showcmds.activeSelf);
		Assert.False(m.actions.activeSelf);
		// The file holds the language, then three panel flags; reloading with keepdir restores the
		// panels from it.
		Assert.Equal([0, 1, 0, 1], saved());
		load(keepdir: true);
		Assert.True(controller.cmds.activeSelf);
		Assert.True(controller.tests.activeSelf);
		Assert.False(controller.actions.activeSelf);
	}

	[Theory]
	[InlineData(new int[0], 0, false)]
	[InlineData(new[] { 1 }, 1, false)]
	[InlineData(new[] { 7, 1, 1, 1 }, 0, true)]
	public void setup_cnf_short_missing_or_out_of_range(int[] values, int language, bool open)
	{
		load();
		File.Delete(Path.Combine(dir, "setup.cnf"));
		if (values.Length > 0)
			setup(values);
		load(keepdir: true);
		Assert.Equal(language, StaticClass.language);
		Assert.Equal(language == 1 ? "Capteur IR" : "IR sensor", text("irsensor"));
		Assert.Equal(open, controller.tests.activeSelf);
	}

	[Fact]
	public void licence_code_is_refused_and_the_earlier_one_put_back()
	{
		load();
		main m = controller;
		m.seup();
		Assert.True(m.setupcanvas.activeSelf);
		Assert.StartsWith("Trial license", m.licensestat.text);
		// A licence file written before validation must still be there after the code is refused,
		// with no lic.old left over.
		File.WriteAllText(Path.Combine(dir, "lic.lic"), "earlier");
		m.licenseedit.text = "AB-CD-12";
		m.validatelicense();
		Assert.Equal("bad license code", m.licenseenterstat.text);
		Assert.Equal(new Color(1, 0, 0), m.licenseenterstat.color);
		Assert.Equal("earlier", File.ReadAllText(Path.Combine(dir, "lic.lic")));
		Assert.False(File.Exists(Path.Combine(dir, "lic.old")));
		m.closesetup();
		Assert.False(m.setupcanvas.activeSelf);
		// After switching to French, reopening the screen shows the licence status in French.
		m.settexts(1);
		m.seup();
		Assert.StartsWith("Licence d'essai", m.licensestat.text);
	}

	[Fact]
	public void block_mode_keeps_the_licence_screen_and_home_shut()
	{
		load();
		main m = controller;
		// In block mode neither seup nor homebutton takes effect.
		m.mblocktoggle.isOn = true;
		m.seup();
		m.homebutton();
		frames(1);
		Assert.False(m.setupcanvas.activeSelf);
		Assert.Equal(scene.flight, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void home_loads_the_main_menu()
	{
		load();
		controller.homebutton();
		frames(1);
		Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void motor_lock_carries_left_to_right_and_right_to_left_outside_block_mode()
	{
		load();
		main m = controller;
		// Outside block mode, setting either motor slider copies the value to the other.
		m.powerl.Value = 50;
		Assert.Equal(50, m.powerr.Value);
		m.powerr.Value = 30;
		Assert.Equal(30, m.powerl.Value);
		m.mblocktoggle.isOn = true;
		// In block mode the right slider no longer carries to the left; after togglemotorlock,
		// shown as unlocked, the left no longer carries to the right.
		m.powerr.Value = 10;
		Assert.Equal(30, m.powerl.Value);
		m.togglemotorlock();
		Assert.Equal("unlocked", m.motorlockbutton.image.sprite.name);
		m.powerl.Value = 40;
		Assert.Equal(10, m.powerr.Value);
	}

	[Fact]
	public void low_quality_hides_the_characters()
	{
		// Quality is read at load: level 2 hides the characters, and raising it to 5 afterwards
		// does not show them again.
		QualitySettings.SetQualityLevel(2);
		load();
		QualitySettings.SetQualityLevel(5);
		Assert.False(controller.girl.activeSelf);
		Assert.False(controller.boy.activeSelf);
		Assert.Equal(60, Application.targetFrameRate);
	}

	[Fact]
	public void wheel_motors_target_their_side_speed()
	{
		load();
		values v = get<values>();
		v.lspeed = 3;
		v.rspeed = -2;
		// One frame passes the side speeds on to the hinge motors.
		frames(1);
		JointMotor l = find("leftwheel").GetComponent<HingeJoint>().motor, r = find("rightwheel").GetComponent<HingeJoint>().motor;
		Assert.Equal(3, l.targetVelocity);
		Assert.Equal(-2, r.targetVelocity);
		Assert.True(r.freeSpin);
		Assert.Equal(100, r.force);
	}

	[Fact]
	public void sprite_sheet_shows_the_frame_of_the_time()
	{
		load();
		Time.frameCount = 20;
		frames(1);
		Material m = find("spritesheet").GetComponent<Renderer>().material;
		// A scale of 0.125 on each axis shows one eighth of the texture per frame.
		Assert.Equal(new Vector2(0.125f, 0.125f), m.GetTextureScale("_MainTex"));
		Assert.Equal(new Vector2(0.25f, 0.75f), m.GetTextureOffset("_MainTex"));
	}

	[Fact]
	public void frame_readout()
	{
		load();
		frames(100);
		// 20.0 ms per frame is 1000 / 20 = 50 frames a second.
		Assert.Equal("20.0 ms (50 fps)", get<fps>().fpstext.text);
	}

	[Fact]
	public void demo_turns_auto_animation_off_and_loads_its_scene()
	{
		scene.register();
		// Auto animation is already off as soon as the demo scene loads, before any frame; the
		// scene name is checked only after one frame.
		SceneManager.load(scene.demo);
		Assert.False(GUIAnimSystem.Instance.m_AutoAnimation);
		frames(1);
		Assert.Equal("GA UUI - Demo01 (960x600px)", SceneManager.GetActiveScene().name);
	}
}

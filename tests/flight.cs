/*
 * xUnit tests that drive the flight scene through the screen helpers. Each scene test calls load
 * for a fresh scene and folder, steps engine frames, then reads state off the dronemanage
 * component: UI texts, sprites, motor powers, audio and the rigidbody. The mission pad and crash
 * tests also send text commands through Program.run to place objects and fake collisions. The last
 * test exercises PID on its own, without a scene.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static screen;

public class flight
{
	/// <summary>
	/// Sends a text command naming the two objects that touch, so a collision can be faked without
	/// real physics contact.
	/// </summary>
	static void collide(string a, string b) => Program.run("collide " + a + " " + b);

	[Fact]
	public void takeoff_holds_the_level_height()
	{
		load();
		// Level 1 and 400 frames give the drone time to climb and settle, so the readout shows
		// 1.00 m and zero vertical speed.
		dm.levelslider.value = 1;
		dm.switchtakeoff();
		frames(400);
		Assert.Equal("1.00m, 0.00m/s", dm.high.text);
		Assert.Equal("ton", dm.TakeoffImage.sprite.name);
		Assert.All(dm.PropellerEffects, p => Assert.True(p.activeSelf));
		Assert.True(dm.audios.isPlaying);
		// Engine pitch follows the mean of the motor powers divided by 120.17, checked to three
		// decimals.
		Assert.Equal(dm.power.Average() / 120.17f, dm.audios.pitch, 3);
	}

	[Fact]
	public void land_comes_down_then_powers_off_by_2_a_step()
	{
		load();
		dm.takeoff();
		frames(200);
		dm.land();
		// Stepping one frame at a time finds the touchdown frame, so the next two frames measure
		// the power ramp from a known start.
		while (dm.altitude > 0.001f)
			frames(1);
		frames(1);
		float p = dm.power[0];
		frames(1);
		Assert.Equal(p - 2, dm.power[0], 3);
		frames(100);
		Assert.All(dm.power, p => Assert.Equal(0, p));
		Assert.False(dm.audios.isPlaying);
		Assert.Equal("toffvisu", dm.tovisu.sprite.name);
	}

	[Theory]
	[InlineData(270, "-90deg")]
	[InlineData(-200, "160deg")]
	public void turn_reaches_the_heading_shown_within_180(float heading, string shown)
	{
		load();
		dm.takeoff();
		frames(50);
		dm.turnslider.value = heading;
		frames(300);
		Assert.Equal(shown, dm.rot.text);
	}

	[Fact]
	public void typed_move_flies_along_the_heading_and_stops()
	{
		load();
		dm.takeoff();
		// With the heading at 90, a forward move of 3 ends up along the x axis, read out as -3.00
		// m in the left-right text while z stays at 0.
		dm.turnslider.value = 90;
		frames(200);
		dm.ForwardBackInput.text = "3";
		dm.fbchange();
		Assert.Equal("", dm.ForwardBackInput.text);
		frames(400);
		Assert.StartsWith("-3.00m, ", dm.LeftRightText.text);
		Assert.Equal(0, dm.transform.position.z, 1);
	}

	[Fact]
	public void typed_move_is_ignored_before_takeoff_or_unparsable_or_zero()
	{
		load();
		foreach (string text in new[] { "2", "abc", "0" })
		{
			// The first pass, "2", runs before any takeoff; the later passes take off first, so
			// "abc" and "0" are refused for their text alone.
			if (text != "2")
				dm.takeoff();
			dm.LeftRightInput.text = text;
			dm.rlbchange();
			Assert.Equal("", dm.LeftRightInput.text);
			Assert.Equal(0, dm.gflyx);
		}
	}

	[Fact]
	public void speed_is_capped_at_8_on_each_axis()
	{
		load();
		dm.takeoff();
		frames(100);
		dm.LeftRightInput.text = "40";
		dm.rlbchange();
		float top = 0;
		for (int i = 0; i < 200; i++, frames(1))
			top = Math.Max(top, Math.Abs(dm.GetComponent<Rigidbody>().velocity.x));
		// the cap holds the speed at 8 before each physics step, which adds one step of push
		Assert.InRange(top, 8, 8 + 80 * Time.deltaTime);
	}

	[Fact]
	public void forward_and_sideways_moves_lean_alike()
	{
		// Each call reloads the scene, so both moves start from the same state; lastb and lasta
		// serve as the lean of each axis.
		float lean(bool forward)
		{
			load();
			dm.takeoff();
			frames(100);
			if (forward)
				dm.MoveForwardBack(30);
			else
				dm.MoveLeftRight(-30);
			float top = 0;
			for (int i = 0; i < 100; i++, frames(1))
				top = Math.Max(top, Math.Abs(forward ? dm.lastb : dm.lasta));
			return top;
		}
		Assert.Equal(lean(false), lean(true), 1);
	}

	[Fact]
	public void sticks_drive_only_in_joystick_mode()
	{
		load();
		dm.takeoff();
		dm.move.Vertical = 1;
		dm.updown.Vertical = 1;
		frames(10);
		Assert.True(dm.ModeDropdown.gameObject.activeSelf);
		Assert.True(dm.move.transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal(1, dm.gflyz, 3);
		Assert.Equal(2, dm.levelslider.value, 3);
		// Switching to program mode hides the joystick controls and shows the mission pad panel,
		// while gflyz and the level slider keep the values they had.
		dm.progmode.isOn = true;
		frames(10);
		Assert.False(dm.ModeDropdown.gameObject.activeSelf);
		Assert.False(dm.move.transform.GetChild(0).gameObject.activeSelf);
		Assert.True(dm.progmp.gameObject.activeSelf);
		Assert.Equal(1, dm.gflyz, 3);
		Assert.Equal(2, dm.levelslider.value, 3);
	}

	[Fact]
	public void goes_to_the_mission_pad_below_only()
	{
		load();
		Program.run("enter drone missionpad2");
		dm.takeoff();
		// Pad 1 is not the pad entered, so navigation returns -1 and sets no x target.
		Assert.Equal(-1, dm.navigatetomp(1, 0, 0, 0));
		Assert.Equal(0, dm.gflyx);
		// Picking pad 2 in the dropdown flies the drone to about x -3, z 4 within 500 frames.
		controller.dd.value = 2;
		controller.mpchange(2);
		frames(500);
		Vector3 p = dm.transform.position;
		Assert.Equal(-3, p.x, 1);
		Assert.Equal(4, p.z, 1);
	}

	[Fact]
	public void touching_anything_but_floor_or_a_pad_crashes_for_good()
	{
		load();
		dm.takeoff();
		frames(100);
		collide("drone", "floor");
		collide("drone", "missionpad1");
		// Contacts with the floor and a mission pad leave fall at 0.
		Assert.Equal(0, dm.fall);
		collide("drone", "wall");
		frames(1);
		Assert.Equal(RigidbodyConstraints.None, dm.GetComponent<Rigidbody>().constraints);
		Assert.All(dm.power, p => Assert.Equal(0, p));
		Assert.False(dm.audios.isPlaying);
		// A crashed drone stays down: takeoff after the crash leaves the altitude at -0.05.
		dm.takeoff();
		frames(200);
		Assert.Equal(-0.05f, dm.altitude, 3);
	}

	[Fact]
	public void pid_sums_its_three_parts_over_the_time_frame()
	{
		// The integral and the previous error carry over between calls, so the second result holds
		// only after the first call has run.
		PID p = new PID { kp = 2, ki = 3, kd = 5 };
		// error 1 over 0.5: 2*1 + 3*0.5 + 5*(1-0)/0.5
		Assert.Equal(13.5f, p.Update(1, 0, 0.5f), 4);
		// error 0.5 over 0.5: 2*0.5 + 3*(0.5+0.25) + 5*(0.5-1)/0.5
		Assert.Equal(-1.75f, p.Update(1, 0.5f, 0.5f), 4);
	}
}

/*
 * Drives the flight screen in block mode from the editor's side of a Unix domain socket. Most
 * tests bind a listener in dir, turn mblocktoggle on and run frames so the screen connects. They
 * then trade raw bytes with it and check fields of main, dronemanage and checkchallenge. Messages
 * to the screen are a command byte followed by BitConverter ints or floats, and each send runs one
 * frame so the screen has read them before the asserts. The listener has to exist before the frame
 * in which the screen tries the pipe.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using static screen;

public class blockmode
{
	Socket listener, editor;

	// the editor's end of the pipe: a listener on the socket that the pipe client opens
	void listen()
	{
		listener = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
		listener.Bind(new UnixDomainSocketEndPoint(Path.Combine(dir, "iScratchForCodeyRocky")));
		listener.Listen(1);
	}

	// the flight screen in block mode, connected to the editor
	void connect()
	{
		load();
		listen();
		controller.mblocktoggle.isOn = true;
		frames(1);
		accept();
		frames(1);
	}

	void accept()
	{
		// Waits up to 2,000,000 microseconds, two seconds, for the screen to connect, and fails
		// the test otherwise.
		Assert.True(listener.Poll(2000000, SelectMode.SelectRead));
		editor = listener.Accept();
		editor.ReceiveTimeout = 2000;
	}

	byte[] received()
	{
		// Takes only the bytes already waiting, so an empty array means nothing had arrived yet.
		byte[] b = new byte[editor.Available];
		if (b.Length > 0)
			editor.Receive(b);
		return b;
	}

	void send(params byte[][] parts)
	{
		editor.Send(parts.SelectMany(p => p).ToArray());
		frames(1);
	}

	/// <summary>
	/// Concatenates the four-byte encodings, so f(0.5f, 1, 2, 90, 0) is 20 bytes.
	/// </summary>
	static byte[] f(params float[] v) => v.SelectMany(BitConverter.GetBytes).ToArray();
	static byte[] i(params int[] v) => v.SelectMany(BitConverter.GetBytes).ToArray();

	[Fact]
	public void switch_splits_the_screen_and_keeps_trying_the_pipe()
	{
		load();
		main m = controller;
		m.mblocktoggle.isOn = true;
		Assert.Equal(0.5f, m.camera1.rect.x);
		Assert.Equal(480, m.tutoitems.transform.position.x);
		Assert.Equal(1, StaticClass.mblock);
		frames(3);
		Assert.Equal(0, m.pipeconnected);
		listen();
		frames(1);
		accept();
		Assert.True(m.gobutton.activeSelf);
		m.mblocktoggle.isOn = false;
		Assert.Equal(1, m.camera1.rect.width);
		Assert.Equal(0, m.tutoitems.transform.position.x);
		Assert.Equal(0, StaticClass.mblock);
		received();
		// A zero-byte Receive means the screen closed its end when block mode went off.
		Assert.Equal(0, editor.Receive(new byte[1]));
	}

	[Fact]
	public void editor_messages_drive_the_screen()
	{
		connect();
		main m = controller;
		send([0x40, 1]);
		Assert.True(m.stopbutton.activeSelf);
		Assert.False(m.gobutton.activeSelf);
		Assert.Equal(1, dm.levelslider.value);
		send([0x01, 1]);
		Assert.Equal("tonvisu", dm.tovisu.sprite.name);
		send([0x02], f(0.5f, 1, 2, 90, 0));
		Assert.Equal(1.5f, dm.levelslider.value);
		Assert.Equal(90, dm.turnslider.value);
		Assert.Equal(-1, dm.gflyx, 3);
		Assert.Equal(2, dm.gflyz, 3);
		Program.run("enter drone missionpad2");
		float goal = dm.gflyx;
		send([0x03, 2], f(0.1f, 0.2f, 0.3f));
		Assert.StartsWith("2 x=10 y=20 z=30", m.mpprog.text);
		// to the pad, then the editor's y negated
		Assert.Equal(goal - 3 - dm.transform.position.x - 0.2f, dm.gflyx, 3);
		send([0x80], i(7));
		Assert.Equal(7, m.curcat);
		send([0x81], i(2), i(20, 1, 2, 3, 0), i(20, 4, 5, 6, 1));
		// By these asserts, block (20, 1, 2, 3, 0) gives id 1, after 2, before 3 and dontdraw 0.
		Assert.Equal([1, 4], m.ids);
		Assert.Equal([2, 5], m.afters);
		Assert.Equal([3, 6], m.befores);
		Assert.Equal([0, 1], m.dontdraws);
		// a block that comes after its size is waited for
		editor.Send([0x81, .. i(1, 20)]);
		System.Threading.Tasks.Task.Delay(200).ContinueWith(_ => editor.Send(i(7, 8, 9, 0)));
		frames(1);
		Assert.Equal([7], m.ids);
	}

	[Fact]
	public void points_outside_1_to_8_are_dropped()
	{
		connect();
		Program.run("enter drone missionpad2");
		foreach (byte mp in new byte[] { 0, 9 })
			send([0x03, mp], f(0, 0, 0));
		Assert.Equal("", controller.mpprog.text);
		send([0x01, 0]);
		Assert.Equal("toffvisu", dm.tovisu.sprite.name);
	}

	[Fact]
	public void altitude_is_sent_only_when_it_changed()
	{
		connect();
		Assert.Equal([0x60, .. f(-0.05f)], received());
		frames(5);
		Assert.Empty(received());
		dm.takeoff();
		frames(5);
		byte[] b = received();
		// Altitude messages are five bytes, a 0x60 byte and a float, so b[5] is the second
		// message's first byte.
		Assert.True(b.Length >= 10 && b.Length % 5 == 0 && b[5] == 0x60);
	}

	[Fact]
	public void broken_pipe_hides_go_and_stop_and_reopens()
	{
		connect();
		main m = controller;
		editor.Close();
		frames(1);
		Assert.False(m.gobutton.activeSelf);
		Assert.False(m.stopbutton.activeSelf);
		Assert.Equal(0, m.pipeconnected);
		// The frame after the drop lets the screen open the pipe again, and accept then takes that
		// connection.
		frames(1);
		accept();
		Assert.Equal(1, m.pipeconnected);
		Assert.True(m.gobutton.activeSelf);
	}

	[Fact]
	public void buttons_send_their_commands()
	{
		connect();
		main m = controller;
		received();
		m.go();
		Assert.Equal([0x80, 0x01], received());
		Assert.False(m.bpnew.activeSelf);
		Assert.True(m.stopbutton.activeSelf);
		m.stop();
		Assert.Equal([0x80, 0x02], received());
		Assert.True(m.bpsave.activeSelf);
		Assert.False(m.stopbutton.activeSelf);
		m.onnew();
		m.onload();
		m.onsave();
		m.getactivecat();
		m.getprog();
		// Each button sends 0x80 followed by its own code byte.
		Assert.Equal([0x80, 0x10, 0x80, 0x11, 0x80, 0x12, 0x80, 0x80, 0x80, 0x81], received());
	}

	[Fact]
	public void reset_reloads_the_screen_in_the_same_mode()
	{
		connect();
		main old = controller;
		old.reset();
		received();
		Assert.Equal(0, editor.Receive(new byte[1]));
		frames(2);
		main m = controller;
		Assert.NotSame(old, m);
		Assert.True(m.mblocktoggle.isOn);
		Assert.Equal(0.5f, m.camera1.rect.x);
		Assert.Equal(1, m.pipeconnected);
	}

	[Fact]
	public void gates_count_in_order_while_the_program_runs()
	{
		load();
		main m = controller;
		checkchallenge c = get<checkchallenge>();
		m.mblocktoggle.isOn = true;
		m.go();
		frames(2);
		Assert.Matches(@"^\d\d:\d\ds \d\d$", c.time.text);
		// Entering gate2 before gate1 is not counted; after gate1, the next frame counts gate2
		// too, since its trigger is still set.
		Program.run("enter drone gate2");
		frames(1);
		Assert.Equal("", c.ngate.text);
		Program.run("enter drone gate1");
		frames(1);
		Assert.Equal("1/3", c.ngate.text);
		Assert.Equal(c.time.text, c.ngatetime.text);
		frames(1);
		Assert.Equal("2/3", c.ngate.text);
		Program.run("exit drone gate1");
		Program.run("exit drone gate2");
		// After stop, go starts the count again, so gate1 alone shows 1/3.
		m.stop();
		frames(1);
		m.go();
		Program.run("enter drone gate1");
		frames(1);
		Assert.Equal("1/3", c.ngate.text);
	}
}

/*
 * Runs the main drone scene. At start it restores the saved language and panel layout. When a
 * toggle switches on a split-screen mode, it exchanges binary messages over a named pipe with an
 * external block-programming client. Update polls that pipe once per frame, sends the drone
 * altitude whenever it changes, and turns each incoming opcode into a drone command, a run-state
 * button change or stored program data. UI handlers send requests as two-byte messages starting
 * with 0x80. StaticClass carries language, panel state and mode across scene reloads and into
 * setup.cnf, while the native gateway supplies the application folder and license text one
 * character at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Runtime.InteropServices;
using System.IO;
using System;
using KreliStudio;

public class main : MonoBehaviour
{
    public GameObject gobutton;
    public GameObject stopbutton;
    public Switch mblocktoggle;
    /// <summary>
    /// Set to 1 only while Start assigns mblocktoggle.isOn for a saved mode of 1, so togglemblock
    /// ignores that assignment.
    /// </summary>
    int freezeinit;
	/// <summary>
	/// A pair of French and English strings; settexts replaces a Text whose content exactly equals
	/// one side with the other side.
	/// </summary>
	public struct langitem
	{
		public string fr;
		public string en;
	}
	/// <summary>
	/// Lookup table for settexts. A UI string absent from it is never translated, and a match must
	/// be exact, including the line breaks in the challenge text.
	/// </summary>
	public static langitem[] langitems = new langitem[] {
		new langitem { fr = "Capteur IR", en = "IR sensor" },
		new langitem { fr = "Anglais", en = "English" },
		new langitem { fr = "Français", en = "French" },
		new langitem { fr = "RAZ", en = "Reset" },
		new langitem { fr = "Moteurs", en = "Motors" },
		new langitem { fr = "Test", en = "Test" },
		new langitem { fr = "Prog", en = "Prog" },
		new langitem { fr = "Aide-moi !", en = "Help me!" },
		new langitem { fr = "Je ne veux plus d'aide merci", en = "I do not want help anymore thanks" },
		new langitem { fr = "Recommence les explications stp", en = "Repeat the explanations please" },
		new langitem { fr = "Etat de la licence", en = "License stat" },
		new langitem { fr = "Code licence", en = "License code" },
		new langitem { fr = "Fermer", en = "Close" },
		new langitem { fr = "Licence d'essai, ne peut pas être utilisée dans un établissement scolaire ou à des fins autres que d'évaluation du produit", en = "Trial license, cannot be used in a school or for purposes other than product evaluation" },
		new langitem { fr = "Défi : réalise un programme pour que le drone\nfranchisse les portes (cercles verts) dans l'ordre\n(chaque porte porte un numéro).", en="Challenge: make a program so that the drone\ngo through the gates (green circles) in order\n(each gate has a number)." },
		new langitem { fr = "Nombre de portes franchies :", en = "Number of gates crossed:" },
		new langitem { fr = "Temps lors du dernier franchissement :", en = "Time at the last crossing:" },
		new langitem { fr = "Nouveau", en = "New" },
		new langitem { fr = "Ouvrir", en = "Open" },
		new langitem { fr = "Sauvegarder", en = "Save" },
	};
	public UIRadialSlider radialsliderrotatesensors;
	tuto tuto;
	public GameObject girl;
	public GameObject boy;

	[DllImport("crgateway64.dll")]
    public static extern int init(int lang);

    [DllImport("crgateway64.dll")]
    public static extern int uninit();
    
	[DllImport("crgateway64.dll")]
	public static extern int who(int pos);

	[DllImport("crgateway64.dll")]
	public static extern int where(int pos);

	[DllImport("pipecomdll.dll")]
	public static extern int openpipeclient(string name);

	[DllImport("pipecomdll.dll")]
	public static extern int closepipeclient();

	[DllImport("pipecomdll.dll")]
	public static extern int writepipeclient(uint len, byte[] data);

	[DllImport("pipecomdll.dll")]
	public static extern int leninpipeclient();

	[DllImport("pipecomdll.dll")]
	public static extern int readpipeclient(uint minlen, uint maxlen, byte[] data);

	/// <summary>
	/// 1 while the pipe client is open; while this is 0 and mblock is 1, Update retries opening the
	/// pipe every frame.
	/// </summary>
	public int pipeconnected;
	/// <summary>
	/// 1 in block-programming mode, where the camera covers the right half of the screen and pipe
	/// traffic is active; 0 otherwise.
	/// </summary>
	public int mblock;
	public float height;
	/// <summary>
	/// Altitude last written successfully to the pipe; Update resends whenever the current altitude
	/// differs from it.
	/// </summary>
	float lastvalheight;
	public dronemanage DM;
	public processsensor ps;

	/// <summary>
	/// Category index last returned by the client in an opcode 0x80 reply.
	/// </summary>
	public int curcat;

	/// <summary>
	/// ids, afters, befores and dontdraws are parallel lists filled by opcode 0x81, where entry k
	/// of each list describes the k-th block received.
	/// </summary>
	public System.Collections.Generic.List<int> ids;
	public System.Collections.Generic.List<int> afters;
	public System.Collections.Generic.List<int> befores;
	public System.Collections.Generic.List<int> dontdraws;
	public Text mpprog;
	public Camera camera1;
	public Text debugtxt;
	public GameObject tutoitems;

	void Awake()
    {
        // Unity applies targetFrameRate only when vSyncCount is 0, so these two lines together cap
        // the scene at 60 frames per second.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
    }

	void Start()
	{
		int i = QualitySettings.GetQualityLevel();
		// Quality levels 0 to 2 hide both character models.
		if (i < 3)
		{
			girl.SetActive(false);
			boy.SetActive(false);
		}
        // These defaults are set before readcnf, so a missing or unreadable setup.cnf leaves
        // English selected and all three panels closed.
        StaticClass.language = 0;
		StaticClass.sensorangle = 0;
		StaticClass.testsopen = 0; StaticClass.actionsopen = 0; StaticClass.cmdsopen = 0;
		readcnf();
		// Each hide call also rewrites setup.cnf; readcnf has already set cnfread, so the file is
		// saved with the values just read.
		if (StaticClass.cmdsopen == 0)
			hidecmd();
		if (StaticClass.testsopen == 0)
			hidetest();
		if (StaticClass.actionsopen == 0)
			hideaction();
		// settexts only translates away from the current language. Marking the current language as
		// French (1) makes it convert texts to English when the saved value is 0, and leave them
		// unchanged when it is 1.
		int l = StaticClass.language;
		StaticClass.language = 1;
		settexts(l);
		if (StaticClass.mblock == 1)
		{
			// freezetoggle and freezeinit stay set while isOn is assigned, so if that assignment
			// calls togglemblock, it returns without flipping mblock.
			freezeinit = 1;
			freezetoggle = true;
			mblocktoggle.isOn = true;
			freezetoggle = false;
			freezeinit = 0;
			// Restores the split-screen layout directly, without the init call or the tutoitems
			// shift that togglemblock performs.
			camera1.rect = new Rect(0.5f, 0, 0.5f, 1);
			mblock = 1;
		}
		else
		{
			freezetoggle = true;
			mblocktoggle.isOn = false;
			freezetoggle = false;
		}
		getlicense();
    }

    bool freezetoggle;

    void Update()
    {
		height = DM.altitude;
		// Sends opcode 0x60 followed by the four bytes of the float altitude. lastvalheight
		// changes only when the write succeeds, so a failed write is retried next frame.
		if (mblock == 1 && pipeconnected == 1 && lastvalheight != height)
		{
			byte[] a = new byte[5];
			a[0] = 0x60;
			byte[] b = BitConverter.GetBytes(height);
			b.CopyTo(a, 1);
			if (writepipeclient(5, a) >= 0)
				lastvalheight = height;
		}
		if (mblock == 1)
		{
			if (pipeconnected == 0)
			{
				// A failed open is followed by closepipeclient and retried on the next frame.
				if (openpipeclient("iScratchForCodeyRocky") >= 0)
				{
					pipeconnected = 1;
					gobutton.SetActive(true);
					stopbutton.SetActive(false);
				}
				else
					closepipeclient();
			}
			if (pipeconnected == 1)
			{
				int l = leninpipeclient();
				// A negative pending length counts as a lost connection: both buttons are hidden,
				// and the next frame tries to reopen the pipe.
				if (l < 0)
				{
					gobutton.SetActive(false);
					stopbutton.SetActive(false);
					pipeconnected = 0;
				}
				if (l > 0)
				{
					byte[] a = new byte[1];
					// Only one opcode byte is consumed per frame; each case reads its own payload
					// only if enough bytes are already waiting (a program reply: its count; its blocks
					// are then waited for), otherwise the payload stays in the
					// pipe and is later read as an opcode.
					readpipeclient(1, 1, a);
					switch (a[0])
					{
						case 0x80: // renvoi de la catégorie
							// The payload is one 32-bit int.
							l = leninpipeclient();
							if (l >= 4)
							{
								byte[] b = new byte[4];
								if (readpipeclient(4, 4, b) >= 0)
								{
									curcat = BitConverter.ToInt32(b, 0);
								}
							}
							break;
						case 0x81: // renvoi du programme une liste sous forme : idcat (int), idnext (int) idprev (int)
							// The four lists are created on first use and cleared on every 0x81
							// reply, so they hold only the most recently received program.
							if (ids == null)
								ids = new System.Collections.Generic.List<int>();
							if (afters == null)
								afters = new System.Collections.Generic.List<int>();
							if (befores == null)
								befores = new System.Collections.Generic.List<int>();
							if (dontdraws == null)
								dontdraws = new System.Collections.Generic.List<int>();
							ids.Clear();
							afters.Clear();
							befores.Clear();
							dontdraws.Clear();
							// Layout after the opcode: an int count c, then c records. Each record
							// is an int length d that counts its own four bytes, followed by d - 4
							// payload bytes whose first four ints are category, next, previous and
							// no-draw flag. Example: d = 20 gives a 16-byte payload read at
							// offsets 0, 4, 8 and 12.
							l = leninpipeclient();
							if (l >= 4)
							{
								byte[] b = new byte[4];
								if (readpipeclient(4, 4, b) >= 0)
								{
									int c = BitConverter.ToInt32(b, 0);
									for (int i = 0; i < c; i++)
									{
										if (readpipeclient(4, 4, b) >= 0)
										{
											int d = BitConverter.ToInt32(b, 0);
											d -= 4;
											// A record with d of 4 or less has no payload and adds
											// nothing to the lists.
											if (d > 0)
											{
												byte[] e = new byte[d];
												if (readpipeclient((uint)d, (uint)d, e) >= 0)
												{
													int cat = BitConverter.ToInt32(e, 0);
													int after = BitConverter.ToInt32(e, 4);
													int before = BitConverter.ToInt32(e, 8);
													int dontdraw = BitConverter.ToInt32(e, 12);
													ids.Add(cat);
													afters.Add(after);
													befores.Add(before);
													dontdraws.Add(dontdraw);
												}
											}
										}
									}
								}
							}
							break;
						// The payload is one byte: 1 marks the program as running (Stop shown,
						// level slider set to 1), and any other value marks it as stopped.
						case 0x40:	// retour position vert / rouge du drone
							l = leninpipeclient();
							if (l >= 1)
							{
								byte[] b = new byte[1];
								readpipeclient(1, 1, b);
								lastvalheight = height + 1;	// pour mettre à jour l'ihm générale au prochain passage
								if (b[0] == 1)	// vert
								{
									gobutton.SetActive(false);
									stopbutton.SetActive(true);
									DM.levelslider.value = 1;
								}
								else
								{
									gobutton.SetActive(true);
									stopbutton.SetActive(false);
								}
							}
							break;
						// A byte of 0 lands the drone; any other value takes off.
						case 0x01:	// atterrissage / décollage
							l = leninpipeclient();
							if (l >= 1)
							{
								byte[] b = new byte[1];
								readpipeclient(1, 1, b);
								if (b[0] == 0)	// atterrissage
									DM.land();
								else
									DM.takeoff();
							}
							break;

						case 0x02:	// up/down left/right forward/back rotate
							l = leninpipeclient();
							// The payload is five floats at offsets 0, 4, 8, 12 and 16. up and
							// rotate are added to the level and turn sliders as increments, and
							// left is negated before MoveLeftRight.
							if (l >= 20)
							{
								byte[] b = new byte[20];
								readpipeclient(20, 20, b);
								float up = BitConverter.ToSingle(b, 0);
								float left = BitConverter.ToSingle(b, 4);
								float forward = BitConverter.ToSingle(b, 8);
								float rotate = BitConverter.ToSingle(b, 12);
								float srotate = BitConverter.ToSingle(b, 16);
								DM.levelslider.value += up;
								DM.turnslider.value += rotate;
								if (left != 0)
									DM.MoveLeftRight(-left);
								if (forward != 0)
									DM.MoveForwardBack(forward);
							}
							break;
						
						case 0x03:	// go to a MP
							l = leninpipeclient();
							// The payload is 13 bytes: a one-byte point index followed by three
							// floats x, y and z.
							if (l >= 8 + 4 + 1)
							{
                                byte[] b = new byte[13];
								readpipeclient(13, 13, b);
								float x;
								float y;
								float z;
								int mp = b[0];
								x = BitConverter.ToSingle(b, 1);
								y = BitConverter.ToSingle(b, 5);
								z = BitConverter.ToSingle(b, 9);
								// Only indices 1 to 8 are acted on. The label shows each
								// coordinate times 100, so x = 0.25 displays as 25, and
								// navigatetomp on dm receives the coordinates reordered as -y, z,
								// x.
								if (mp > 0 && mp <= 8)
								{
									mpprog.text = mp.ToString() + " x=" + (x*100).ToString() + " y=" + (y*100).ToString()  + " z=" + (z*100).ToString();
									dm.navigatetomp(mp, -y, z, x);
								}
							}
							break;
					}
				}
			}
		}
	}
	/// <summary>
	/// Flips mblock between split-screen pipe mode and full-screen mode, calling init or uninit on
	/// the gateway. The result is stored in StaticClass so that reset keeps it.
	/// </summary>
	public void togglemblock()
	{
		if (freezetoggle)
			return;
		if (freezeinit == 1)
			return;
		mblock = 1 - mblock;
		if (mblock == 1)
		{
			// diff is the camera width lost or gained, and tutoitems moves by half of it. Example:
			// a 1920-pixel camera shrunk to the right half gives diff 960, shifting the items
			// right by 480; switching back gives -960 and shifts them left by 480.
			int diff = camera1.pixelWidth;
			// Clearing pipeconnected makes Update try to open the pipe on its next frame.
			pipeconnected = 0;
			camera1.rect = new Rect(0.5f, 0, 0.5f, 1);
			init(StaticClass.language);
			diff -= camera1.pixelWidth;
			if (tutoitems)
				tutoitems.transform.position = new Vector3(tutoitems.transform.position.x + diff / 2, tutoitems.transform.position.y, tutoitems.transform.position.z);
		}
		else
		{
			// The pipe is closed before uninit runs.
			if (pipeconnected == 1)
			{
				gobutton.SetActive(false);
				stopbutton.SetActive(false);
				pipeconnected = 0;
				closepipeclient();
			}
			uninit();
			int diff = camera1.pixelWidth;
			camera1.rect = new Rect(0, 0, 1, 1);
			diff -= camera1.pixelWidth;
			if (tutoitems)
				tutoitems.transform.position = new Vector3(tutoitems.transform.position.x + diff / 2, tutoitems.transform.position.y, tutoitems.transform.position.z);
		}
		StaticClass.mblock = mblock;
	}

    public GameObject bpnew, bpload, bpsave;

	/// <summary>
	/// Sends 0x80 0x01 when connected. The buttons change even without a connection, and New, Load
	/// and Save stay hidden until stop.
	/// </summary>
	public void go()
	{
		if (pipeconnected == 1)
		{
			byte[] a = new byte[2];
			a[0] = 0x80;
			a[1] = 0x01;
			writepipeclient(2, a);
		}
        gobutton.SetActive(false);
		stopbutton.SetActive(true);
		bpnew.SetActive(false);
		bpload.SetActive(false);
		bpsave.SetActive(false);
	}
	/// <summary>
	/// Sends 0x80 0x02 when connected, and shows Go, New, Load and Save again.
	/// </summary>
	public void stop()
	{
		if (pipeconnected == 1)
		{
			byte[] a = new byte[2];
			a[0] = 0x80;
			a[1] = 0x02;
			writepipeclient(2, a);
		}
        gobutton.SetActive(true);
		stopbutton.SetActive(false);
		bpnew.SetActive(true);
		bpload.SetActive(true);
		bpsave.SetActive(true);
	}

	/// <summary>
	/// Closes the pipe and stores the current mode in StaticClass, so that Start in the reloaded
	/// scene restores it; then reloads the active scene.
	/// </summary>
	public void reset()
	{
		if (pipeconnected == 1)
		{
			gobutton.SetActive(false);
			stopbutton.SetActive(false);
			pipeconnected = 0;
			closepipeclient();
		}
		StaticClass.mblock = mblock;
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Becomes 1 once readcnf has run, whether or not the file was read; before that, savecnf
	/// writes nothing.
	/// </summary>
	int cnfread;

	/// <summary>
	/// setup.cnf holds four 32-bit ints in BitConverter's byte order: language, then the tests,
	/// actions and commands panel states. A file of exactly four bytes sets only the language. A
	/// missing file raises an exception that is swallowed, leaving the StaticClass values
	/// unchanged.
	/// </summary>
	public void readcnf()
	{
		try
		{
			FileStream a = System.IO.File.Open(Application.persistentDataPath + "/setup.cnf", FileMode.Open, FileAccess.Read);
			if (a != null)
			{
				byte[] b = new byte[4];
				a.Read(b, 0, 4);
				StaticClass.language = BitConverter.ToInt32(b, 0);
				// A language outside 0..1 falls back to 0.
				if (StaticClass.language < 0 || StaticClass.language > 1)
					StaticClass.language = 0;
				if (a.Length > 4)
				{
					a.Read(b, 0, 4);
					StaticClass.testsopen = BitConverter.ToInt32(b, 0);
					a.Read(b, 0, 4);
					StaticClass.actionsopen = BitConverter.ToInt32(b, 0);
					a.Read(b, 0, 4);
					StaticClass.cmdsopen = BitConverter.ToInt32(b, 0);
				}
				a.Close();
			}
		}
		catch (Exception)
		{
		}
		cnfread = 1;
	}

	/// <summary>
	/// Writes all four values in the order readcnf expects; any IO error is ignored.
	/// </summary>
	public void savecnf()
	{
		if (cnfread == 0)
			return;
		try
		{
			FileStream a = File.Create(Application.persistentDataPath + "/setup.cnf");
			byte[] b = BitConverter.GetBytes(StaticClass.language);
			a.Write(b, 0, 4);
			b = BitConverter.GetBytes(StaticClass.testsopen);
			a.Write(b, 0, 4);
			b = BitConverter.GetBytes(StaticClass.actionsopen);
			a.Write(b, 0, 4);
			b = BitConverter.GetBytes(StaticClass.cmdsopen);
			a.Write(b, 0, 4);
			a.Flush();
			a.Close();
		}
		catch (Exception)
		{
		}
	}

	public Text[] allTexts;

	/// <summary>
	/// l is the language to switch to (0 English, 1 French), and StaticClass.language is the one
	/// currently shown; texts are converted only when the two differ. FindObjectsOfTypeAll also
	/// returns inactive Text objects, so hidden panels are translated too. The new language is
	/// saved only when it changed, and the license labels are refreshed in it.
	/// </summary>
	public void settexts(int l)
	{
		allTexts = Resources.FindObjectsOfTypeAll<Text>();
		for (int i = 0; i < allTexts.GetLength(0); i++)
		{
			for (int j = 0; j < langitems.GetLength(0); j++)
			{
				if (l == 0 && StaticClass.language == 1 && allTexts[i].text == langitems[j].fr)
					allTexts[i].text = langitems[j].en;
				if (l == 1 && StaticClass.language == 0 && allTexts[i].text == langitems[j].en)
					allTexts[i].text = langitems[j].fr;
			}
		}
		if (l != StaticClass.language)
		{
			StaticClass.language = l;
			savecnf();
		}
		// The selected language's button gets a half-transparent green tint, and the other becomes
		// fully transparent.
		if (StaticClass.language == 0)	// english
		{
			enhighlight.GetComponent<Image>().color = new Color(0, 1, 0, 0.5f);
			frhighlight.GetComponent<Image>().color = new Color(0, 1, 0, 0);
		}
		if (StaticClass.language == 1)	// français
		{
			frhighlight.GetComponent<Image>().color = new Color(0, 1, 0, 0.5f);
			enhighlight.GetComponent<Image>().color = new Color(0, 1, 0, 0);
		}
		getlicense();
	}

	public GameObject enhighlight;
	public GameObject frhighlight;

	/// <summary>
	/// 1 while the two motor power sliders are locked together; starts locked.
	/// </summary>
	public int motorlocked = 1;

	public Button motorlockbutton;
	public Sprite locked;
	public Sprite unlocked;

	public void togglemotorlock()
	{
		motorlocked = 1-motorlocked;
		if (motorlocked == 1)
			motorlockbutton.image.sprite = locked;
		else
			motorlockbutton.image.sprite = unlocked;

	}
	public UIRadialSlider powerr;
	public UIRadialSlider powerl;

	/// <summary>
	/// Called when the left slider changes; while the sliders are locked, the right slider copies
	/// the left one.
	/// </summary>
	public void lmpowerchange()
	{
		if (motorlocked == 1)
		{
			if(powerr.Value != powerl.Value)
				powerr.Value = powerl.Value;
		}
	}

	/// <summary>
	/// While the sliders are locked, the left slider follows the right one only outside block mode.
	/// </summary>
	public void rmpowerchange()
	{
		if (motorlocked == 1 && mblock == 0)
		{
			if (powerr.Value != powerl.Value)
				powerl.Value = powerr.Value;
		}
	}

	/// <summary>
	/// Requests to the client: 0x80 then 0x80 asks for the category (answered by opcode 0x80), 0x81
	/// asks for the program (answered by 0x81), and 0x10, 0x11 and 0x12 below request new, load and
	/// save.
	/// </summary>
	public void getactivecat()
	{
		byte[] a = new byte[2];
		a[0] = 0x80;
		a[1] = 0x80;
		writepipeclient(2, a);
	}
	public void getprog()
	{
		byte[] a = new byte[2];
		a[0] = 0x80;
		a[1] = 0x81;
		writepipeclient(2, a);
	}
	public void onnew()
	{
		byte[] a = new byte[2];
		a[0] = 0x80;
		a[1] = 0x10;
		writepipeclient(2, a);
	}
	public void onload()
	{
		byte[] a = new byte[2];
		a[0] = 0x80;
		a[1] = 0x11;
		writepipeclient(2, a);
	}
	public void onsave()
	{
		byte[] a = new byte[2];
		a[0] = 0x80;
		a[1] = 0x12;
		writepipeclient(2, a);
	}
	public GameObject hidecmds;
	public GameObject showcmds;
	public GameObject hideactions;
	public GameObject showactions;
	public GameObject hidetests;
	public GameObject showtests;
	public GameObject cmds;
	public GameObject actions;
	public GameObject tests;

	/// <summary>
	/// Each hide/show pair stores the panel state, saves setup.cnf and swaps which of the hide and
	/// show buttons is visible.
	/// </summary>
	public void hidecmd()
    {
		StaticClass.cmdsopen = 0;
		savecnf();
		cmds.SetActive(false);
		hidecmds.SetActive(false);
		showcmds.SetActive(true);
	}

	public void showcmd()
    {
		StaticClass.cmdsopen = 1;
		savecnf();
		cmds.SetActive(true);
		hidecmds.SetActive(true);
		showcmds.SetActive(false);
	}

	public void hideaction()
	{
		StaticClass.actionsopen = 0;
		savecnf();
		actions.SetActive(false);
		hideactions.SetActive(false);
		showactions.SetActive(true);
	}

	public void showaction()
	{
		StaticClass.actionsopen = 1;
		savecnf();
		actions.SetActive(true);
		hideactions.SetActive(true);
		showactions.SetActive(false);
	}
	public void hidetest()
	{
		StaticClass.testsopen = 0;
		savecnf();
		tests.SetActive(false);
		hidetests.SetActive(false);
		showtests.SetActive(true);
	}

	public void showtest()
	{
		StaticClass.testsopen = 1;
		savecnf();
		tests.SetActive(true);
		hidetests.SetActive(true);
		showtests.SetActive(false);
	}


	public GameObject setupcanvas;
	public InputField licenseedit;
	public Text licensestat;
	public Text licensestat2;
	public Text licenseenterstat;

	/// <summary>
	/// Opens the setup panel only outside block mode. getlicense fills the status label, and an
	/// empty result replaces it with the trial notice in the current language.
	/// </summary>
	public void seup()
    {
		if (mblock == 1)
			return;
		licenseedit.text = string.Empty;
		licenseenterstat.text = string.Empty;
		setupcanvas.SetActive(true);
		string s = getlicense();
		if (s.Length == 0)
        {
			if (StaticClass.language == 0)
				licensestat.text = "Trial license, cannot be used in a school or for purposes other than product evaluation";
			else
				licensestat.text = "Licence d'essai, ne peut pas être utilisée dans un établissement scolaire ou à des fins autres que d'évaluation du produit";
		}
	}
	/// <summary>
	/// Backs up any existing lic.lic as lic.old, writes the entered code with dashes removed, then
	/// asks the gateway again through getlicense. A non-empty result keeps the new file and deletes
	/// the backup; otherwise the new file is deleted and the backup, if any, is restored.
	/// </summary>
	public void validatelicense()
    {
		string dirlic = getappdir();
		try
		{
			if (File.Exists(dirlic + "/lic.lic") == true)
			{
				if (File.Exists(dirlic + "/lic.old"))
					File.Delete(dirlic + "/lic.old");
				File.Move(dirlic + "/lic.lic", dirlic + "/lic.old");
			}
			FileStream a = System.IO.File.Create(dirlic + "/lic.lic");
			string s = string.Empty;
			for (int i = 0; i < licenseedit.text.Length; i++)
			{
				if (licenseedit.text[i] != '-')
					s += licenseedit.text[i];
			}
			// GetBytes emits no byte-order mark, so the file holds only the UTF-8 characters of
			// the code.
			byte[] b = new System.Text.UTF8Encoding(true).GetBytes(s);
			a.Write(b, 0, b.Length);
			a.Flush();
			a.Close();
		}
		catch (Exception e)
		{
			// An IO error message is shown here, but the result message below replaces it when the
			// language is 0 or 1.
			licenseenterstat.text = e.Message;
		}
		string r = getlicense();
		if (r.Length > 0)
		{
			File.Delete(dirlic + "/lic.old");
			licenseenterstat.color = new Color(0, 0.5f, 0);
			if (StaticClass.language == 1)
				licenseenterstat.text = "code correct";
			if (StaticClass.language == 0)
				licenseenterstat.text = "correct code, license registered";
		}
		else
        {
			licenseenterstat.color = new Color(1, 0, 0);
			if (StaticClass.language == 0)
				licenseenterstat.text = "bad license code";
			if (StaticClass.language == 1)
				licenseenterstat.text = "erreur dans le code licence";
			File.Delete(dirlic + "/lic.lic");
			if (File.Exists(dirlic + "/lic.old"))
				File.Move(dirlic + "/lic.old", dirlic + "/lic.lic");
		}
	}

    /// <summary>
    /// Builds the folder path from where(i), one character code per index, stopping at the first
    /// value of zero or less or after 1023 characters.
    /// </summary>
    string getappdir()
    {
		string s = string.Empty;
		int i = 0;
		while (true)
		{
			int b = where(i);
			if (b <= 0)
				break;
			s += (char)b;
			i++;
			if (i >= 1023)
				break;
		}
		return s;
	}

	/// <summary>
	/// Reads the license text the same way through who(i). Returns the part after a four-character
	/// prefix, or an empty string when the prefix does not match or a date in parentheses has
	/// passed. Also writes the holder line to both license labels.
	/// </summary>
	string getlicense()
    {
		string liceinfo = string.Empty;
		int i = 0;
		while (true)
		{
			int b = who(i);
			if (b <= 0)
				break;
			liceinfo += (char)b;
			i++;
			if (i >= 1023)
				break;
		}
		// The text must start with 't', then 'e', then 'l' or '2', then ':'.
		if(liceinfo.Length < 4 || liceinfo[0] != 't' || liceinfo[1] != 'e' || (liceinfo[2] != 'l' && liceinfo[2] != '2') || liceinfo[3] != ':')
        {
			return string.Empty;
		}
		liceinfo = liceinfo.Substring(4);
		// The first "(...)" is read as day/month/year separated by two slashes; without a closing
		// parenthesis or both slashes, no date check is made. A part that is not a number makes
		// Convert.ToInt32 throw out of this method.
		int j = liceinfo.IndexOf('(');
		if(j >= 0)
        {
			int k = liceinfo.IndexOf(')', j);
			if (k >= 0)
			{
				string d = liceinfo.Substring(j + 1, k - j - 1);
				int l = d.IndexOf('/');
				if (l >= 0)
				{
					int e = d.IndexOf('/', l + 1);
					if (e >= 0)
                    {
						int jour = System.Convert.ToInt32(d.Substring(0, l));
						int mois = System.Convert.ToInt32(d.Substring(l+1, e-l-1));
						int an = System.Convert.ToInt32(d.Substring(e + 1));
						int annow = System.DateTime.Now.Year;
						int monthnow = System.DateTime.Now.Month;
						int daynow = System.DateTime.Now.Day;
						// The license stays valid through the stated day itself and is cleared
						// from the next day on; only year, month and day are compared.
						if (annow < an || (annow == an && monthnow < mois) || (annow == an && monthnow == mois && daynow <= jour))
						{ }
						else
                            liceinfo = string.Empty;
					}
				}
			}
		}
		if (StaticClass.language == 0)
		{
			licensestat.text = "License granted exclusively to: " + liceinfo;
		}
		else
        {
			licensestat.text = "Licence accordée exclusivement à : " + liceinfo;
		}
		licensestat2.text = licensestat.text;
		return liceinfo;
	}

	public void closesetup()
    {
		setupcanvas.SetActive(false);
	}

	/// <summary>
	/// The main menu cannot be opened while block mode is on.
	/// </summary>
	public void homebutton()
	{
		if (mblock == 1)
			return;
		SceneManager.LoadScene("mainmenu");
	}

	public Dropdown dd;
	/// <summary>
	/// A separate reference from DM; opcode 0x03 and mpchange navigate through this one.
	/// </summary>
	public dronemanage dm;
	public void mpchange(int i)
	{
		int j = dd.value;
		// Dropdown index 0 does nothing. Any other index navigates to that point at the current
		// level-slider altitude, with zero for the other two coordinates.
		if(j > 0)
		{
			dm.navigatetomp(j, 0, dm.levelslider.value, 0);
		}
	}
}

// The start: builds the flight screen and runs it, taking one action a line from standard input.
//   frames N            run N frames of 0.02 s
//   set PATH VALUE      set a value (a slider, a switch, a joystick's axis, a field's text...)
//   call PATH ARGS...   call a method, a UI callback for instance, and print what it returns
//   print PATH          print a value
//   enter A B, exit A B the named objects start or stop touching through a trigger
//   collide A B         the named objects collide
//   load NAME           load a scene: flight, demo, or any other name for an empty one
// A PATH starts at an object's name, a script's or component's type, or a static class, and goes on
// through fields, properties, a game object's components by type and list indexes: main.DM.high.text.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	public static void Main()
	{
		scene.register();
		SceneManager.load(scene.flight);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			try
			{
				run(line.Trim());
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
	}

	public static void run(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#"))
			return;
		switch (w[0])
		{
			case "frames":
				for (int i = int.Parse(w[1]); i > 0; i--)
					Engine.frame();
				break;
			case "load":
				SceneManager.load(line.Substring(5).Trim());
				break;
			case "print":
				Console.WriteLine(w[1] + " = " + show(value(w[1])));
				break;
			case "set":
				{
					object o = owner(w[1], out Type t, out string name);
					MemberInfo m = t.GetMember(name, all)[0];
					Type mt = m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
					object v = convert(line.Substring(line.IndexOf(w[1]) + w[1].Length).Trim(), mt);
					if (m is FieldInfo fi)
						fi.SetValue(o, v);
					else
						((PropertyInfo)m).SetValue(o, v);
					break;
				}
			case "call":
				{
					object o = owner(w[1], out Type t, out string name);
					MethodInfo m = t.GetMethods(all).First(x => x.Name == name && x.GetParameters().Length == w.Length - 2);
					object r = m.Invoke(o, m.GetParameters().Select((p, i) => convert(w[i + 2], p.ParameterType)).ToArray());
					if (m.ReturnType != typeof(void))
						Console.WriteLine(w[1] + " -> " + show(r));
					break;
				}
			case "enter":
			case "exit":
			case "collide":
				{
					GameObject a = find(w[1]), b = find(w[2]);
					if (w[0] == "collide")
					{
						a.SendMessage("OnCollisionEnter", new Collision { collider = b.GetComponent<Collider>() });
						b.SendMessage("OnCollisionEnter", new Collision { collider = a.GetComponent<Collider>() });
					}
					else
					{
						string m = w[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit";
						a.SendMessage(m, b.GetComponent<Collider>());
						b.SendMessage(m, a.GetComponent<Collider>());
					}
					break;
				}
			default:
				throw new Exception("unknown action " + w[0]);
		}
	}

	static GameObject find(string name) => GameObject.live.FirstOrDefault(g => g.name == name) ?? throw new Exception("no object " + name);

	// the object that holds the path's last part, with its type (a static class: null and the class)
	static object owner(string path, out Type type, out string name)
	{
		int dot = path.LastIndexOf('.');
		name = path.Substring(dot + 1);
		return value(path.Substring(0, Math.Max(dot, 0)), out type);
	}

	static object value(string path) => value(path, out _);

	static object value(string path, out Type type)
	{
		string[] parts = path.Split('.');
		object o = GameObject.live.FirstOrDefault(g => g.name == parts[0]);
		o ??= GameObject.live.SelectMany(g => g.components).FirstOrDefault(c => c.GetType().Name == parts[0]);
		type = o?.GetType() ?? new[] { typeof(main).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes()).FirstOrDefault(x => x.Name == parts[0]) ?? throw new Exception("nothing named " + parts[0]);
		foreach (string p in parts.Skip(1))
		{
			MemberInfo m = type.GetMember(p, all).FirstOrDefault();
			if (m is FieldInfo f)
				o = f.GetValue(o);
			else if (m is PropertyInfo pr)
				o = pr.GetValue(o);
			else if (int.TryParse(p, out int i) && o is IList l)
				o = l[i];
			else if (o is GameObject g)
				o = g.components.FirstOrDefault(c => c.GetType().Name == p) ?? throw new Exception("nothing named " + p);
			else
				throw new Exception("nothing named " + p);
			type = o?.GetType();
		}
		return o;
	}

	static object convert(string s, Type t) => t.IsEnum ? Enum.Parse(t, s) : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);

	static string show(object v) => v == null ? "null" : v is IEnumerable e && v is not string ? "[" + string.Join(", ", e.Cast<object>().Select(show)) + "]" : Convert.ToString(v, CultureInfo.InvariantCulture);
}

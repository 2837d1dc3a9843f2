// The start: plays the engine's part. It registers the scene table, loads "_Bootstrap", runs frames and
// reads typed commands from standard input (see README). With no input left it exits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.Register();
		Host.Boot("_Bootstrap");
		Host.Frames(240);
		string lLine;
		while (!Host.QuitRequested && (lLine = Console.ReadLine()) != null)
		{
			string[] w = lLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			Console.WriteLine("> " + lLine.Trim());
			if (!Run(w)) Console.WriteLine("? " + lLine.Trim());
		}
	}

	static bool Run(string[] w)
	{
		string lRest = string.Join(" ", w, 1, w.Length - 1);
		switch (w[0])
		{
			case "frames": Host.Frames(int.Parse(w[1])); return true;
			case "press":
				string[] p = w[1].Split('.', '#');
				if (!Host.Press(p[0], p[1], w.Length > 2 ? w[2] : null, p.Length > 2 ? int.Parse(p[2]) : 0)) return false;
				Host.Frames(60);
				return true;
			case "gui": Host.GuiClick = lRest; Host.Frames(60); return true;
			case "type": return Host.Type(lRest);
			case "slide": return Host.Slide(w[1], float.Parse(w[2], CultureInfo.InvariantCulture));
			case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); Host.Frames(60); return true;
			case "load": UnityEngine.SceneManagement.SceneManager.LoadScene(lRest); Host.Frames(60); return true;
			case "tap": return Drag(new[] { lRest });
			case "drag": return Drag(lRest.Split(','));
			case "show": Show(); return true;
			case "choose": return Choose(w[1], int.Parse(w[2]));
			case "quit": Host.QuitRequested = true; return true;
		}
		return false;
	}

	/// <summary>Presses on the first object, moves over the others and releases, through Input.</summary>
	public static bool Drag(string[] zNames)
	{
		List<Vector3> lPoints = new List<Vector3>();
		foreach (string n in zNames)
		{
			GameObject o = Find(n.Trim());
			if (o == null || Camera.main == null) return false;
			lPoints.Add(Camera.main.WorldToScreenPoint(o.transform.position));
		}
		foreach (Vector3 p in lPoints) { Input.SetMouse(p, true); Host.Frames(4); }
		Input.SetMouse(lPoints[lPoints.Count - 1], false);
		Host.Frames(60);
		return true;
	}

	/// <summary>An active object by name: of several, the one with an enabled collider nearest the view's centre.</summary>
	public static GameObject Find(string zName)
	{
		GameObject lBest = null;
		float lDist = float.MaxValue;
		foreach (Collider c in Host.FindAll<Collider>())
		{
			if (c.gameObject.name != zName || !c.enabled || Camera.main == null) continue;
			Vector3 p = Camera.main.WorldToViewportPoint(c.transform.position);
			float d = (p.x - 0.5f) * (p.x - 0.5f) + (p.y - 0.5f) * (p.y - 0.5f);
			if (d < lDist) { lDist = d; lBest = c.gameObject; }
		}
		return lBest ?? GameObject.Find(zName);
	}

	public static void Show()
	{
		Console.WriteLine("scene: " + Host.SceneName);
		foreach (TMP_Text t in Host.FindAll<TMP_Text>()) if (t.text.Length > 0 && OnScreen(t)) Console.WriteLine("text: " + t.text.Replace("\n", " | "));
		foreach (UnityEngine.UI.Text t in Host.FindAll<UnityEngine.UI.Text>()) if (t.text.Length > 0 && OnScreen(t)) Console.WriteLine("text: " + t.text.Replace("\n", " | "));
		foreach (Dropdown d in Host.FindAll<Dropdown>())
			if (OnScreen(d)) Console.WriteLine("dropdown: " + d.name + " = " + (d.value < d.options.Count ? d.options[d.value].text : "") + " | " + string.Join(", ", d.options.Select((o, i) => i + " " + o.text)));
		foreach (cDude d in Host.FindAll<cDude>()) Console.WriteLine("health: " + d.name + " " + Mathf.CeilToInt(d.mHealth) + "/" + Mathf.CeilToInt(d.mMaxHealth));
		List<cGlyph> lBoard = Host.FindAll<cGlyph>();
		lBoard.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		foreach (cGlyph g in lBoard)
		{
			// As drawn: a grey glyph (its collider off) or one shrunk by a stun takes no drag.
			SpriteRenderer r = g.GetComponentInChildren<SpriteRenderer>();
			bool lbLive = g.GetComponent<Collider>().enabled && r.color.r > 0.9f && r.transform.localScale.x > 0.3f;
			Console.WriteLine("glyph: " + g.name + " " + (r.sprite == null ? "none" : r.sprite.name) + (lbLive ? "" : " (greyed: can't cast)") + " next to " + string.Join(",", g.mLinks.Select(n => n.name)));
		}
		foreach (string l in Host.GuiLabels) Console.WriteLine("gui: " + l);
	}

	/// <summary>No Animator above it has moved its panel out of view.</summary>
	static bool OnScreen(Component zComp)
	{
		for (Transform t = zComp.transform; t != null; t = t.parent) { Animator a = t.GetComponent<Animator>(); if (a != null && !a.shown) return false; }
		return true;
	}

	/// <summary>Picks option zIndex of the drop-down on the named object, as a user does.</summary>
	static bool Choose(string zName, int zIndex)
	{
		Dropdown d = Host.FindAll<Dropdown>().Find(x => x.name == zName);
		if (d == null || zIndex < 0 || zIndex >= d.options.Count) return false;
		d.value = zIndex;
		Host.Frames(60);
		return true;
	}
}

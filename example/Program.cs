// The start: loads the first scene and runs frames, reading one command a line from standard input.
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
	/// <summary>
	/// Parses with the invariant culture, so "0.5" means one half on any machine locale; text that
	/// is not a number throws out of Main.
	/// </summary>
	static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static void Main()
	{
		// Only log lines that start with "PLOG : " reach standard output; all other lines are
		// dropped.
		Engine.OnLog = line =>
		{
			if (line.StartsWith("PLOG : "))
			{
				Console.WriteLine(line);
			}
		};
		Engine.Start("start");
		string input;
		// The loop stops at the end of input, or once Engine.QuitRequested is set, for example
		// after a "quit" command.
		while (!Engine.QuitRequested && (input = Console.ReadLine()) != null)
		{
			// Splits into at most two parts, the command word and the rest, so "tap Play Button 2"
			// gives "tap" and "Play Button 2".
			string[] w = input.Trim().Split(new[] { ' ' }, 2);
			string arg = w.Length > 1 ? w[1].Trim() : "";
			KeyCode key;
			switch (w[0])
			{
			case "wait": Engine.Wait(F(arg)); break;
			case "hold": Engine.Hold(); break;
			case "release": Engine.Release(); break;
			case "pause": Engine.Pause(true); break;
			case "resume": Engine.Pause(false); break;
			case "quit": Engine.Quit(); break;
			case "show": Show(); break;
			case "tap":
				// A trailing integer picks the nth match: "Play Button 2" gives arg "Play Button"
				// and nth 2, while "Play" or "3" keep the whole arg and nth 1.
				int cut = arg.LastIndexOf(' '), nth;
				if (cut > 0 && int.TryParse(arg.Substring(cut + 1), out nth))
				{
					arg = arg.Substring(0, cut);
				}
				else
				{
					nth = 1;
				}
				if (!Engine.Tap(arg, nth))
				{
					Console.Error.WriteLine("tap: nothing to tap at " + arg);
				}
				break;
			case "key":
				// Key names are matched without regard to case; an unknown name is silently
				// ignored.
				if (Enum.TryParse(arg, true, out key))
				{
					Engine.Key(key);
				}
				break;
			case "click":
				// Expects "x y", two numbers separated by one space.
				string[] xy = arg.Split(' ');
				Engine.Click(F(xy[0]), F(xy[1]));
				break;
			case "": break;
			default: Console.Error.WriteLine("unknown command: " + input); break;
			}
		}
	}

	static void Show()
	{
		Console.Write(Engine.Show());
		GameObject balloon = GameObject.Find("Balloon");
		if (balloon != null)
		{
			Vector3 p = balloon.transform.position;
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "balloon: {0:F2},{1:F2}", p.x, p.y));
		}
		if (GameStatic.livesCount != null)
		{
			Console.WriteLine("lives: " + GameStatic.livesCount.GetValue());
		}
		if (GameStatic.jewelsCount != null)
		{
			Console.WriteLine("jewels: " + GameStatic.jewelsCount.GetValue());
		}
	}
}

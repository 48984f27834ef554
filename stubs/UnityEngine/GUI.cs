// Stand-in for the Unity engine: immediate-mode GUI. Drawn texts are recorded for Engine.Show; a
// button returns true when the host's pending click falls in its rect (through GUI.matrix).
using System;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft }

	public class GUIStyle
	{
		public TextAnchor alignment;
		public bool wordWrap;
	}

	public class GUISkin
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle textArea = new GUIStyle();
	}

	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;

		static void Draw(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				lock (Engine.Sync)
				{
					Engine.guiLines.Add(text.Replace("\n", " | ").TrimEnd(' ', '|'));
				}
			}
		}

		public static void Label(Rect position, string text)
		{
			Draw(text);
		}

		public static void Box(Rect position, string text)
		{
			Draw(text);
		}

		public static bool Button(Rect position, string text)
		{
			Draw(text);
			lock (Engine.Sync)
			{
				if (Engine.click.HasValue && position.Contains(matrix.inverse.MultiplyPoint(Engine.click.Value)))
				{
					Engine.click = null;
					return true;
				}
				return false;
			}
		}
	}
}

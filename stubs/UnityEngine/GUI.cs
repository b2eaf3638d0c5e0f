// Stands in for the engine (UnityEngine): the immediate-mode GUI, recording what each frame draws as lines of text.
using System.Globalization;

namespace UnityEngine
{
	public enum ScaleMode
	{
		StretchToFill,
		ScaleToFit
	}

	public class GUIStyle
	{
		public string name = "";
	}

	public class GUISkin : Object
	{
		public GUIStyle button = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];
	}

	public class GUIContent
	{
		public string text;
		public string tooltip;

		public GUIContent(string text, string tooltip = "")
		{
			this.text = text;
			this.tooltip = tooltip;
		}
	}

	public class GUILayoutOption
	{
	}

	public static class GUI
	{
		internal static int sliderCount;
		public static GUISkin skin;
		public static Color color;
		public static int depth;
		public static Matrix4x4 matrix;
		public static string tooltip;

		// Each OnGUI starts from the engine's defaults
		internal static void Begin()
		{
			color = new Color { r = 1f, g = 1f, b = 1f, a = 1f };
			matrix = new Matrix4x4();
			tooltip = "";
		}

		internal static void Draw(string line)
		{
			if(!string.IsNullOrEmpty(line))
			{
				Engine.drawn.Add(line);
			}
		}

		// A texture shows by name, with the alpha it is drawn at when it is not opaque
		internal static void Draw(Texture image)
		{
			if(image)
			{
				Draw("<" + image.name + ">" + (color.a < 1f ? " alpha " + color.a.ToString("0.00", CultureInfo.InvariantCulture) : ""));
			}
		}

		// A button shows its caption, and its style where it is given one; it is true when its caption is the one clicked
		internal static bool Press(GUIContent content, GUIStyle style)
		{
			Draw("[" + content.text + "]" + (style != null && style.name != "" ? " " + style.name : ""));
			if(content.text == Input.hovered)
			{
				tooltip = content.tooltip;
			}
			return content.text == Input.clicked;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			Draw(image);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
		{
			Draw(image);
		}

		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			return Press(content, style);
		}

		public static bool Button(Rect position, string text)
		{
			return Press(new GUIContent(text), null);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Draw(text);
		}

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			Draw(content.text);
		}

		public static void Box(Rect position, string text)
		{
			Draw(text);
		}

		public static void Box(Rect position, string text, GUIStyle style)
		{
			Draw(text);
		}

		public static void BeginGroup(Rect position)
		{
		}

		public static void EndGroup()
		{
		}
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			GUI.Draw("rotate " + angle.ToString("0.##", CultureInfo.InvariantCulture));
		}
	}

	// Layout places nothing here: the controls are recorded in the order drawn
	public static class GUILayout
	{
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption();
		}

		public static bool Button(GUIContent content, params GUILayoutOption[] options)
		{
			return GUI.Press(content, null);
		}

		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.Press(content, style);
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUI.Draw(text);
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUI.Draw(text);
		}

		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			GUI.Draw(content.text);
		}

		public static void Label(Texture image, params GUILayoutOption[] options)
		{
			GUI.Draw(image);
		}

		// The Nth slider drawn in a frame returns the value dragged to, held in its range, else the value it was given
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			GUI.sliderCount++;
			if(Input.slid.TryGetValue(GUI.sliderCount, out float dragged))
			{
				value = System.Math.Clamp(dragged, leftValue, rightValue);
			}
			GUI.Draw("slider " + value.ToString("0.##", CultureInfo.InvariantCulture));
			return value;
		}

		public static void Space(float pixels)
		{
		}

		public static void FlexibleSpace()
		{
		}

		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}
	}
}

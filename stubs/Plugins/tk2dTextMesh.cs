// Stand-in for 2D Toolkit's tk2dTextMesh: a text component; what it holds is what the screen shows.
// Inline colour codes (^C and eight hex digits) take no width; every other character takes charWidth.
using System.Text;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public const int charWidth = 5;
	public const float unitsPerChar = 0.5f;
	public const float unitsPerLine = 1f;

	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public int wordWrapWidth;

	public static string visibleText(string formatted)
	{
		StringBuilder visible = new StringBuilder();
		for (int i = 0; i < formatted.Length; i++)
		{
			if (formatted[i] == '^' && i + 1 < formatted.Length && formatted[i + 1] == 'C') i += 9;
			else visible.Append(formatted[i]);
		}
		return visible.ToString();
	}

	// Breaks the text at spaces so that no line is wider than wordWrapWidth.
	public string FormatText(string unformatted)
	{
		if (wordWrapWidth <= 0) return unformatted;
		int maxChars = wordWrapWidth / charWidth;
		string[] lines = unformatted.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			StringBuilder line = new StringBuilder();
			int lineChars = -1;
			foreach (string word in lines[i].Split(' '))
			{
				int wordChars = visibleText(word).Length;
				if (lineChars >= 0)
				{
					bool wrap = lineChars + 1 + wordChars > maxChars;
					line.Append(wrap ? '\n' : ' ');
					lineChars = wrap ? 0 : lineChars + 1;
				}
				line.Append(word);
				lineChars = System.Math.Max(lineChars, 0) + wordChars;
			}
			lines[i] = line.ToString();
		}
		return string.Join("\n", lines);
	}

	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = visibleText(str).Split('\n');
		int widest = 0;
		foreach (string line in lines) if (line.Length > widest) widest = line.Length;
		return new Bounds(Vector3.zero, new Vector3(widest * unitsPerChar * scale.x, lines.Length * unitsPerLine * scale.y, 0f));
	}
}

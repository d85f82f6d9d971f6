// Stand-in for NGUI's UILabel (outside library): keeps the text; its printed size is measured at half a font size per character.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = "";
	public UIFont font;
	public int lineWidth;

	// The printed size in font-size units (NGUI's relativeSize): x the widest line, y the number of lines,
	// with the text wrapped at lineWidth pixels when it is set.
	public Vector2 relativeSize
	{
		get
		{
			if (string.IsNullOrEmpty(text)) return Vector2.one;
			List<string> lines = Lines();
			int widest = 0;
			foreach (string line in lines) widest = Mathf.Max(widest, line.Length);
			return new Vector2(widest * 0.5f, lines.Count);
		}
	}

	List<string> Lines()
	{
		List<string> lines = new List<string>();
		float scale = transform.localScale.x;
		int maxChars = (lineWidth > 0 && scale > 0f) ? Mathf.Max(1, Mathf.FloorToInt(lineWidth / (scale * 0.5f))) : int.MaxValue;
		foreach (string para in text.Split('\n'))
		{
			string line = "";
			foreach (string word in para.Split(' '))
			{
				if (line.Length > 0 && line.Length + 1 + word.Length > maxChars)
				{
					lines.Add(line);
					line = word;
				}
				else line = line.Length > 0 ? line + " " + word : word;
			}
			lines.Add(line);
		}
		return lines;
	}

	// As NGUI: the scale is the font's size (times its pixel size), then the position is snapped.
	public override void MakePixelPerfect()
	{
		if (font != null)
		{
			float size = font.dynamicFontSize * font.pixelSize;
			transform.localScale = new Vector3(size, size, 1f);
		}
		base.MakePixelPerfect();
	}
}

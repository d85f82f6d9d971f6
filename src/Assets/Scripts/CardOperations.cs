using UnityEngine;
using System.Collections.Generic;

// The card rules: faces "A","2".."10","J","Q","K" (AppConfig.CardValue), the joker "JO".
public class CardOperations
{
	public const string JOKER = "JO";
	public const int RANKS = 13;
	public const int COLORS = 4;

	// A card matches the open card one rank up or down, K and A wrap round; a joker matches every card.
	public bool CompareCards(string face_1, string face_2)
	{
		if (face_1 == JOKER || face_2 == JOKER)
		{
			return face_1 != string.Empty && face_2 != string.Empty;
		}
		int r1 = IntForFace(face_1);
		int r2 = IntForFace(face_2);
		if (r1 == 0 || r2 == 0)
		{
			return false;
		}
		int d = Mathf.Abs(r1 - r2);
		return d == 1 || d == RANKS - 1;
	}

	// 1 for "A" .. 13 for "K"; 0 for anything else (the joker).
	public int IntForFace(string face)
	{
		for (int i = 0; i < RANKS; i++)
		{
			if (AppConfig.Instance.CardValue(i) == face)
			{
				return i + 1;
			}
		}
		return 0;
	}

	// from_packs: the faces are dealt from shuffled packs of 52 (each face 4 times a pack), else each face is drawn on its own.
	public string[] generateRandomFaces(int quantity, bool from_packs = true)
	{
		string[] faces = new string[quantity];
		List<string> pack = new List<string>();
		for (int i = 0; i < quantity; i++)
		{
			if (!from_packs)
			{
				faces[i] = AppConfig.Instance.CardValue(Random.Range(0, RANKS));
				continue;
			}
			if (pack.Count == 0)
			{
				for (int c = 0; c < COLORS * RANKS; c++)
				{
					pack.Add(AppConfig.Instance.CardValue(c % RANKS));
				}
			}
			int r = Random.Range(0, pack.Count);
			faces[i] = pack[r];
			pack.RemoveAt(r);
		}
		return faces;
	}

	public int[] generateRandomColors(int quantity)
	{
		int[] colors = new int[quantity];
		for (int i = 0; i < quantity; i++)
		{
			colors[i] = Random.Range(0, COLORS);
		}
		return colors;
	}
}

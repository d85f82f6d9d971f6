// Side of a level placeholder where a friend's avatar is shown (Intro reads it from the level's "t" key: l, r, b).
public enum AvatarPosition
{
	Left,
	Right,
	Bottom
}

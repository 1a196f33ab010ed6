/*
 * Property attribute carrying drawing hints for a field: a ColorType given to the constructor,
 * plus a material colour, spacing and a separator line whose colour defaults to red, all set as
 * named arguments.
 */
using UnityEngine;

public class ColorBackground : PropertyAttribute
{
	public MaterialColor materialColor;
	public ColorType type;
	public float spaceHeight;
	public float lineHeight;
	public float lineWidth;
	public Color lineColor = Color.red;

	public ColorBackground(ColorType _type)
	{
		type = _type;
	}

	public enum ColorType
	{
		None,
		DebugOnly,
		ModelDependent,
		GUI,
		Susla
	}

	public enum MaterialColor
	{
		None,
		RED,
		PINK,
		PURPLE,
		DEEP_PURPLE,
		INDIGO,
		BLUE,
		LIGHT_BLUE,
		CYAN,
		TEAL,
		GREEN,
		LIGHT_GREEN,
		LIME,
		YELLOW,
		AMBER,
		ORANGE,
		DEEP_ORANGE,
		BROWN,
		GREY,
		BLUE_GREY
	}
}

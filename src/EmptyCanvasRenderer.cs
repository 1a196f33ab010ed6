using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A concrete Graphic that overrides nothing, so the base Graphic behaviour applies unchanged.
/// </summary>
public class EmptyCanvasRenderer : Graphic
{
	private void Test()
	{
	}
}

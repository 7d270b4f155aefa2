using System;
using UnityEngine;

/// <summary>
/// Use in a using block: colors are changed on creation and restored by Dispose, and only when
/// useColor was true.
/// </summary>
public class GUIColorChange : IDisposable {

	/// <summary>
	/// Initializes a new instance of the <see cref="GUIColorChange"/> class.
	/// </summary>
	/// <param name="bgColor">The bg color.</param>
	/// <param name="contentColor">The color of the content.</param>
	/// <param name="useColor">if set to <c>true</c> [use colors].</param>
	public GUIColorChange(Color bgColor, Color contentColor, bool useColor) {
		changedColor = useColor;
		if (changedColor) {
			SaveGUIColors();
			GUI.backgroundColor = bgColor;
			GUI.contentColor = contentColor;
		}
	}


	/// <summary>
	/// Initializes a new instance of the <see cref="GUIColorChange"/> class.
	/// </summary>
	/// <param name="newColor">The new color.</param>
	/// <param name="useColor">if set to <c>true</c> [use color].</param>
	public GUIColorChange(Color newColor, bool useColor) {
		changedColor = useColor;
		if (changedColor) {
			SaveGUIColors();
			GUI.color = newColor;
		}
	}


	/// <summary>
	/// Initializes a new instance of the <see cref="GUIColorChange"/> class.
	/// </summary>
	/// <param name="bgColor">The bg color.</param>
	/// <param name="contentColor">The color of the content.</param>
	public GUIColorChange(Color bgColor, Color contentColor) : this (bgColor, contentColor, true) {
	}


	/// <summary>
	/// Initializes a new instance of the <see cref="GUIColorChange"/> class.
	/// </summary>
	/// <param name="newColor">The new color.</param>
	public GUIColorChange(Color newColor) : this (newColor, true) {}


	/// <summary>
	/// Restores the saved GUI colors.
	/// </summary>
	public void Dispose() {
		// Restores all three colors even if only GUI.color was changed; the others are reassigned
		// their saved values.
		if (changedColor) {
			GUI.color = prevGlobalColor;
			GUI.backgroundColor = prevBGColor;
			GUI.contentColor = prevContentColor;
		}
	}


	private bool changedColor = false;
	private Color prevGlobalColor = Color.grey;
	private Color prevBGColor = Color.grey;
	private Color prevContentColor = Color.grey;


	/// <summary>
	/// Must run before any color is set, or Dispose would restore the changed values.
	/// </summary>
	private void SaveGUIColors() {
		prevGlobalColor = GUI.color;
		prevContentColor = GUI.contentColor;
		prevBGColor = GUI.backgroundColor;
	}
		
}

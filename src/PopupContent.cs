/*
 * Keeps popup lines, their GUIContent labels and the index of the chosen line. Lines are appended
 * with Add, then BuildPopupContentArray sorts them by key, rebuilds the labels and restores the
 * selection, and GetPopupLine reads the chosen line.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class PopupContent
{
	public PopupLine[] popupLines;
	public int selection;
	public GUIContent[] _popupGuiContent;

	public GUIContent[] popupGuiContent {
		get {
			return _popupGuiContent ?? new[] { new GUIContent("Nothing", "Pouet") };
		}
	}

	public PopupContent()
	{
		Reset();
	}

	public void Add(PopupLine field)
	{
		if (popupLines == null) {
			popupLines = new[] { field };
		} else {
			var newarr = new PopupLine[popupLines.Length + 1];
			for (int i = 0; i < popupLines.Length; i++) {
				newarr[i] = popupLines[i];
			}
			newarr[popupLines.Length] = field;
			popupLines = newarr;
		}
	}


	public void Reset()
	{
		popupLines = new PopupLine[] { PopupLine.Empty };
		_popupGuiContent = new[] { GUIContent.none };
		selection = 0;
	}

	public GUIContent[] BuildPopupContentArray(string oldKey)
	{
		// Sorting replaces popupLines, so the loop below re-finds oldKey; if it is absent,
		// selection keeps its old index.
		popupLines = popupLines.OrderBy(pf => pf.key).ToArray();
		_popupGuiContent = popupLines.Select(f => new GUIContent(f.key, f.component + " -> " + f.target)).ToArray();

		for (int i = 0; i < popupLines.Length; i++) {
			if (popupLines[i].key == oldKey) {
				selection = i;
				break;
			}
		}

		return _popupGuiContent;
	}

	public PopupLine GetPopupLine()
	{
		if (popupLines == null) {
			return new PopupLine();
		}

		// An out-of-range selection yields a fresh PopupLine instead of throwing.
		if (selection < 0 || selection >= popupLines.Length) {
			return new PopupLine();
		}

		return popupLines[selection];
	}
}

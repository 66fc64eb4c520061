/*
 * Drives one table row of text cells and width controls, remembering each cell's first text and
 * preferred width so they can be restored. Every public method calls EnsureDefaults first, so the
 * snapshot is taken before any change; indexes past the end of either list are skipped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ResizeableTextTableRow : MonoBehaviour
{
	public List<Text> CellTexts;
	public List<LayoutElement> CellWidthControls;

	// Cached on first set of Text so we can revert if needed
	protected List<string> defaultStrings;
	protected List<float> defaultPreferredWidths;

	protected List<string> DefaultStrings
	{
		get
		{
			if (defaultStrings == null)
			{
				defaultStrings = new List<string>();
			}
			return defaultStrings;
		}
	}
	
	protected List<float> DefaultPreferredWidths
	{
		get
		{
			if (defaultPreferredWidths == null)
			{
				defaultPreferredWidths = new List<float>();
			}
			return defaultPreferredWidths;
		}
	}

	/// <summary>
	/// Each snapshot is taken only while its list is empty, so later edits never overwrite the
	/// remembered values.
	/// </summary>
	private void EnsureDefaults ()
	{
		if (DefaultStrings.Count == 0)
	{
		foreach (Text text in CellTexts)
		{
			DefaultStrings.Add(text.text);
		}
	    }

	    if (DefaultPreferredWidths.Count == 0)
	{
	    foreach (LayoutElement widthControl in CellWidthControls)
	    {
		DefaultPreferredWidths.Add(widthControl.preferredWidth);
	    }
		}
	}

	public void SetCellTextsToDefault()
	{
		EnsureDefaults();

		for (int i = 0 ; i < DefaultStrings.Count ; i++)
		{
			SetCellText(DefaultStrings[i], i);
		}
	}

	public void SetCellWidthsToDefault()
	{
		EnsureDefaults();
		
		for (int i = 0 ; i < DefaultPreferredWidths.Count ; i++)
		{
			if (i < CellWidthControls.Count) CellWidthControls[i].preferredWidth = DefaultPreferredWidths[i];
		}
	}

	public void SetCellContents(List<string> contents)
	{
		EnsureDefaults();

		for (int i = 0 ; i < contents.Count ; i++)
		{
		    // Null or empty entries are shown as "---" instead of a blank cell.
		    if (!string.IsNullOrEmpty(contents[i]))
		    {
			SetCellText(contents[i], i);
		    }
		    else
		    {
			SetCellText("---",i);
		    }
		}
	}

	/// <summary>
	/// Entries beyond CellWidthControls are ignored and extra controls are hidden; with four
	/// controls and widths 100 and 50, the first two show at those widths and the last two are
	/// deactivated.
	/// </summary>
	public void SetColumnWidths(List<float> Widths)
	{
		EnsureDefaults();
		
		for (int i = 0 ; i < Widths.Count ; i++)
		{
			if (i < CellWidthControls.Count)
			{
				CellWidthControls[i].gameObject.SetActive(true);
				CellWidthControls[i].preferredWidth = Widths[i];
			}
		}

		if (CellWidthControls.Count > Widths.Count)
		{
			for (int i = Widths.Count ; i < CellWidthControls.Count ; i++)
			{
				CellWidthControls[i].gameObject.SetActive(false);
			}
		}
	}
	
	public void SetCellText(string text, int index)
	{
		EnsureDefaults();
		
		if (index >= 0 && index < CellTexts.Count)
			CellTexts[index].text = text;
	}
}

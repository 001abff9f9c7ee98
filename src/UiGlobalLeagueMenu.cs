using System.Collections.Generic;
using UnityEngine;
using SelneRa;

/// <summary>
/// A league leaderboard list: one row (a copy of _ItemTemplate) per entry, in the order given.
/// When the ranks of the entries jump (the top of the board, then the rows around the player),
/// a separator row is put where the jump is; mRankSepartorIndex is its row index, -1 for none.
/// </summary>
public class UiGlobalLeagueMenu : MonoBehaviour
{
	public CGWidget _ItemTemplate;
	public CGWidget _SeparatorTemplate;
	public UIGrid _Grid;

	protected int mRankSepartorIndex = -1;

	private List<GameObject> mRows = new List<GameObject>();

	/// <summary>
	/// Replaces the rows with inEntries; with inShowSeparator a separator row goes where the
	/// ranks stop following each other.
	/// </summary>
	public void PopulateItems(List<LBEntry> inEntries, bool inShowSeparator)
	{
		ClearItems();
		mRankSepartorIndex = -1;

		if (inEntries == null || _ItemTemplate == null)
		{
			return;
		}

		if (inShowSeparator)
		{
			for (int i = 1; i < inEntries.Count; i++)
			{
				if (inEntries[i].rank > inEntries[i - 1].rank + 1)
				{
					mRankSepartorIndex = i;
					break;
				}
			}
		}

		Transform parent = _Grid != null ? _Grid.transform : transform;
		for (int i = 0; i < inEntries.Count; i++)
		{
			if (i == mRankSepartorIndex && _SeparatorTemplate != null)
			{
				GameObject separator = NGUITools.AddChild(parent.gameObject, _SeparatorTemplate.gameObject);
				separator.SetActive(true);
				mRows.Add(separator);
			}

			GameObject row = NGUITools.AddChild(parent.gameObject, _ItemTemplate.gameObject);
			row.name = "LBItem-" + i;
			row.SetActive(true);
			mRows.Add(row);
			UpdateLbItem(inEntries[i], row.GetComponent<CGWidget>());
		}

		if (_Grid != null)
		{
			_Grid.Reposition();
		}
	}

	/// <summary>
	/// Fills one row: rank, name and score on the row's label.
	/// </summary>
	protected virtual void UpdateLbItem(LBEntry lbEntry, CGWidget inWidget)
	{
		if (inWidget == null)
		{
			return;
		}

		string name = lbEntry.member_data != null ? lbEntry.member_data.name : lbEntry.member;
		string rank = lbEntry.rank >= 0 ? lbEntry.rank.ToString() : "-";
		inWidget.SetText(rank + ". " + name + "  " + lbEntry.score, true);
	}

	public void ClearItems()
	{
		for (int i = 0; i < mRows.Count; i++)
		{
			Destroy(mRows[i]);
		}
		mRows.Clear();
	}
}

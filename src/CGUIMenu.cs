using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling list that recycles its rows: only the rows that fit in the view (mItemsInMenu)
/// plus a buffer (_BufferItemsCount) are built from the template, whatever the number of entries
/// (mMaxItems). When the list scrolls, a row that has left the window of shown entries is given
/// the index of an entry that has come into it and SetNextItemInMenu fills it again.
/// Rows are laid out top-down, one grid cell (_Grid.cellHeight) apart.
/// </summary>
public class CGUIMenu : MonoBehaviour
{
	public UIGrid _Grid;
	public UIScrollView _ScrollView;

	/// <summary>
	/// The row object each AddTemplateWidget copies under the grid.
	/// </summary>
	public GameObject _TemplateWidget;

	/// <summary>
	/// How many rows fit in the view at once.
	/// </summary>
	public int _ItemsInMenu = 5;

	/// <summary>
	/// Extra rows built beyond those in view, so that a row is ready before it scrolls in.
	/// </summary>
	public int _BufferItemsCount = 2;

	/// <summary>
	/// The rows built since the last ClearMenu.
	/// </summary>
	protected List<CGWidget> mChildWidgets = new List<CGWidget>();

	/// <summary>
	/// Number of entries in the list.
	/// </summary>
	protected int mMaxItems = 0;

	protected int mItemsInMenu
	{
		get { return _ItemsInMenu; }
	}

	private bool mAwake = false;
	private float mScrollStart = 0f;

	/// <summary>
	/// Hides the template and notes where the scroll view starts. Safe to call more than once.
	/// </summary>
	protected virtual void Awake()
	{
		if (mAwake)
		{
			return;
		}
		mAwake = true;

		if (_TemplateWidget != null)
		{
			_TemplateWidget.SetActive(false);
		}
		if (_ScrollView != null)
		{
			mScrollStart = _ScrollView.transform.localPosition.y;
		}
	}

	/// <summary>
	/// Removes every row built so far.
	/// </summary>
	public void ClearMenu()
	{
		for (int i = 0; i < mChildWidgets.Count; i++)
		{
			if (mChildWidgets[i] != null)
			{
				NGUITools.Destroy(mChildWidgets[i].gameObject);
			}
		}
		mChildWidgets.Clear();
	}

	/// <summary>
	/// Builds one more row from the template under the grid, active and carrying the next index.
	/// </summary>
	protected GameObject AddTemplateWidget()
	{
		Awake();

		if (_TemplateWidget == null || _Grid == null)
		{
			return null;
		}

		GameObject lRow = NGUITools.AddChild(_Grid.gameObject, _TemplateWidget);
		lRow.SetActive(true);

		CGWidget lWidget = lRow.GetComponent<CGWidget>();
		if (lWidget != null)
		{
			lWidget.SetIndex(mChildWidgets.Count);
			mChildWidgets.Add(lWidget);
		}
		return lRow;
	}

	/// <summary>
	/// Places a recycled row at the line of its index and shows it, or hides it when the index
	/// is past the end of the list. Subclasses fill it with their entry after this.
	/// </summary>
	protected virtual void SetNextItemInMenu(CGWidget inWidget)
	{
		if (inWidget == null)
		{
			return;
		}

		int lIndex = inWidget.GetIndex();
		bool lInList = lIndex >= 0 && lIndex < mMaxItems;
		inWidget.gameObject.SetActive(lInList);

		if (lInList && _Grid != null)
		{
			inWidget.transform.localPosition = new Vector3(0f, -lIndex * _Grid.cellHeight, 0f);
		}
	}

	void LateUpdate()
	{
		int lRowCount = mChildWidgets.Count;
		if (_ScrollView == null || _Grid == null || lRowCount == 0 || mMaxItems <= lRowCount || _Grid.cellHeight <= 0f)
		{
			return;
		}

		// The scroll view moves up as the list scrolls; the first shown entry follows it, with
		// half the buffer kept above the view.
		float lScrolled = _ScrollView.transform.localPosition.y - mScrollStart;
		int lFirst = Mathf.FloorToInt(lScrolled / _Grid.cellHeight) - (_BufferItemsCount / 2);
		lFirst = Mathf.Clamp(lFirst, 0, mMaxItems - lRowCount);
		int lEnd = lFirst + lRowCount;

		bool[] lShown = new bool[lRowCount];
		List<CGWidget> lOutside = new List<CGWidget>();
		for (int i = 0; i < lRowCount; i++)
		{
			CGWidget lWidget = mChildWidgets[i];
			if (lWidget == null)
			{
				continue;
			}

			int lIndex = lWidget.GetIndex();
			if (lIndex >= lFirst && lIndex < lEnd && !lShown[lIndex - lFirst])
			{
				lShown[lIndex - lFirst] = true;
			}
			else
			{
				lOutside.Add(lWidget);
			}
		}

		int lNext = 0;
		foreach (CGWidget lWidget in lOutside)
		{
			while (lNext < lRowCount && lShown[lNext])
			{
				lNext++;
			}
			if (lNext >= lRowCount)
			{
				break;
			}

			lShown[lNext] = true;
			lWidget.SetIndex(lFirst + lNext);
			SetNextItemInMenu(lWidget);
		}
	}
}

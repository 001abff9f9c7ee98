/*
 * Builds one dialog page: for each subtitle and content pair in the data, it clones a template
 * under a grid or a table, then lays them out. With a grid, every cell is as tall as the tallest
 * content label plus _CellHeightOffset; a table repositions from its own children. The data is
 * kept so SetPageTitle can later put the page name into the title label, which DialogBoxBig does
 * for the page it shows.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogPage : MonoBehaviour 
{
    #region Inner Classes

    [System.Serializable]
    public class DialogPageData
    {
        [System.Serializable]
        public class DialogPageDisplayData
        {
            public string _SubTitle;
            public string _Content;

            public DialogPageDisplayData()
            {

            }

            public DialogPageDisplayData(string inSubTitle, string inContent)
            {
                _SubTitle = inSubTitle;
                _Content = inContent;
            }
        }

        public string _PageName;
        public List<DialogPageDisplayData> _DisplayData = new List<DialogPageDisplayData>();
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        public int _Index = 0;
    }
	#endregion

	#region Fields

	public DialogBoxTemplate _TemplatePrefab;

	public UIGrid _Page;
    public UITable _Table;
    public UILabel _MainTitleLabel;

    public float _CellHeightOffset                                              = 50f;

    private DialogPageData mCurrentDisplayData                                  = null;
	#endregion

	#region Custom Methods
    public void ShowDialogPage(DialogPageData inDisplayData, bool inShowPage = true)
    {
        mCurrentDisplayData                                                     = inDisplayData;
        float highestHeight                                                     = 0f;
        if (inDisplayData != null && inDisplayData._DisplayData.Count > 0)
        {
            for (int i = 0; i < inDisplayData._DisplayData.Count; i++)
            {
                // A grid takes precedence over a table when both are assigned.
                GameObject newTemplate                                          = NGUITools.AddChild(_Page != null ? _Page.gameObject : _Table.gameObject, _TemplatePrefab.gameObject);
                DialogBoxTemplate template                                      = newTemplate.GetComponent<DialogBoxTemplate>();
                template.UpdateDialogTemplate(inDisplayData._DisplayData[i]._SubTitle, inDisplayData._DisplayData[i]._Content);

                // Example: content heights of 120 and 80 with an offset of 50 give a cellHeight of
                // 170.
                if (highestHeight < template._Content.localSize.y)
                {
                    highestHeight                                               = template._Content.localSize.y;
                }
            }
        }

        // With null or empty data, highestHeight stays 0 and the cell height equals the offset
        // alone; DialogBoxBig passes inShowPage false.
        if (_Page != null)
        {
            _Page.gameObject.SetActive(inShowPage);
            _Page.cellHeight                                                    = highestHeight + _CellHeightOffset;
            _Page.Reposition();
        }
        else if (_Table != null)
        {
            _Table.gameObject.SetActive(inShowPage);
            _Table.Reposition();
        }
    }

    public void SetPageTitle()
    {
        // Without a page name, the title label is left as it was rather than hidden.
        if (mCurrentDisplayData != null && !string.IsNullOrEmpty(mCurrentDisplayData._PageName))
        {
            _MainTitleLabel.gameObject.SetActive(true);
            _MainTitleLabel.text                                                = mCurrentDisplayData._PageName;
        }
    }

    #endregion
}

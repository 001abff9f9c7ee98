/*
 * Fills a header label and a content label, hiding each label whose text is null or empty, and
 * resizes the content label's collider once after its next render.
 */
using UnityEngine;

public class DialogBoxTemplate : MonoBehaviour 
{
	#region Fields

	public UILabel _Header;
	public UILabel _Content;
	public UISprite _Divider;



	#endregion

	#region Custom Methods

	/// <summary>
	/// With both defaults, both labels are hidden.
	/// </summary>
	public void UpdateDialogTemplate(string inHeaderText = "", string inContent = "")
	{
		if (_Header != null)
		{
			bool show                                                               = !string.IsNullOrEmpty(inHeaderText);
			_Header.gameObject.SetActive(show);
			if (show)
				_Header.text                                                        = inHeaderText;
		}

		if (_Content != null)
		{
			bool show                                                               = !string.IsNullOrEmpty(inContent);
			_Content.gameObject.SetActive(show);
			if (show)
				_Content.text                                                       = inContent;

            // Activation and the render hook happen only when a content label is assigned; the
            // handler unsubscribes itself, so each update resizes the collider once, after the new
            // text has rendered.
            this.gameObject.SetActive(true);
            _Content.onRender += HandleOnContentRender;
        }
    }

    void HandleOnContentRender(Material mat)
    {
        _Content.onRender -= HandleOnContentRender;
        _Content.ResizeCollider();
    }

	#endregion
}

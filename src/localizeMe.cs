using UnityEngine;

/// <summary>
/// Sets the label from mLocalizeKey, or with no key, uses the label's current text as the key.
/// </summary>
public class localizeMe : MonoBehaviour {
	
	[SerializeField] private UILabel mLblToLocalize;
	[SerializeField] private string mLocalizeKey;

	public string pLocalizeKey
    {
        get { return mLocalizeKey; }
        set { mLocalizeKey = value; }
    }

	void Start () {
		Localization.onLocalize += OnLocalize;
		UpdateText();
	}
	
	void OnLocalize()
	{
		UpdateText();
	}
	
	void UpdateText()
	{
		if (mLblToLocalize != null) {
			if (!string.IsNullOrEmpty (mLocalizeKey)) {
				mLblToLocalize.text = Localization.Get (mLocalizeKey);
				
			} else {
				// After a first lookup the text is the translated value, so keep the
				// original text as the key for later language changes.
				mLocalizeKey = mLblToLocalize.text;
				mLblToLocalize.text = Localization.Get (mLocalizeKey);
			}
		}
	}

}

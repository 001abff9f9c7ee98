/*
 * One league row that takes its name, description, trophy sprite and arrow from its league number,
 * and plays a player animation after a one-second delay when it has one.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// This view manages each single entry in league popup.
/// </summary>
public class LeagueTemplate : CGWidget {
	#region Public Inspector Variables

    public UILabel _LeagueName;

    public UILabel _LeagueDescription;

    public UISprite _Trophy;

    public UISprite _Arrow;

    public GameObject _PlayerStatus;

    
    public Anim3D _PlayerAnimContainer;

    #endregion

    #region Public Methods

	/// <summary>
	/// index is 1-based and builds the keys, so 3 gives league_name_3 and sprite Shield3; the top
	/// row hides its arrow.
	/// </summary>
	public void Init(int index, bool isTop,bool enablePlayerIcon)
    {
        _LeagueName.text = Localization.Get("league_name_" + index).ToUpper();
        if(_LeagueDescription != null)
        {
            _LeagueDescription.text = Localization.Get("league_description_" + index);
        }
        _Trophy.spriteName = "Shield" + index; 
        _Arrow.gameObject.SetActive(!isTop);
        _PlayerStatus.SetActive(enablePlayerIcon);

        if(_PlayerAnimContainer != null)
            StartCoroutine(WaitAndStartAnim());

    }



    IEnumerator WaitAndStartAnim()
    {
        yield return new WaitForSeconds(1.0f);
        _PlayerAnimContainer.PlayDefaultAnim();
    }

    #endregion
}

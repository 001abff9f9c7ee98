/*
 * Each OnGUI pass shows the catalog's ToString text in a text area.
 */
using UnityEngine;

public class SerObjGUI : MonoBehaviour {

    // Use this for initialization
    void Awake ()
    {
    }
	
	void OnGUI ()
    {
        GUILayout.TextArea( LockerRoomLogic.articleCat.ToString() );   
	}
}

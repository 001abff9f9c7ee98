/*
 * An immediate-mode picker that dresses a Mannequin from the shared article catalog. Awake equips
 * the first shirt, shorts and shoes. Each OnGUI pass scales the GUI and draws a four-tab toolbar.
 * On the Shirts, Shorts or Shoes tab it also draws one button per catalog entry, and a click
 * assigns that entry to the mannequin. The Balls tab draws no list.
 */
using UnityEngine;
using System.Collections.Generic;


public class MannequinUI : MonoBehaviour
{
    int toolbar;
    public Mannequin mann;


    // Use this for initialization
    void Awake()
    {
        // Needs mann assigned and every catalog list non-empty before Awake, because index 0 of an
        // empty list throws.
        mann.shirt = LockerRoomLogic.articleCat.shirts[0];
        mann.shorts = LockerRoomLogic.articleCat.shorts[0];
        mann.shoes = LockerRoomLogic.articleCat.shoes[ 0 ];

    }

    void OnGUI()
    {
        Matrix4x4 matrixSave = GUI.matrix;

        // Both sides must exceed 1024 for 4x scaling: 1920×1080 scales by 4, while 1920×1000
        // scales by 2.
        if( Screen.width > 1024 && Screen.height > 1024 )
        {
            GUIUtility.ScaleAroundPivot( Vector2.one * 4, Vector2.zero );
        }
        else
        {
            GUIUtility.ScaleAroundPivot( Vector2.one * 2, Vector2.zero );
        }

        // Make a toolbar
        toolbar = GUILayout.Toolbar( toolbar, new string[] { "Balls", "Shirts", "Shorts", "Shoes" } );

        switch ( toolbar )
        {
            case 1:
                DrawCollection<Shirt>( LockerRoomLogic.articleCat.shirts, mann.shirt, ( Shirt c ) => { mann.shirt = c; } );
                break;
            case 2:
                DrawCollection<Shorts>( LockerRoomLogic.articleCat.shorts, mann.shorts, ( Shorts c ) => { mann.shorts = c; } );
                break;
            case 3:
                DrawCollection<Shoes>( LockerRoomLogic.articleCat.shoes, mann.shoes, ( Shoes c ) => { mann.shoes = c; } );
                break;
            default:
                break;
        }

        // Restoring the saved matrix keeps this scale from affecting GUI drawing that happens
        // later.
        GUI.matrix = matrixSave;
    }


    void DrawCollection<T>( List<T> list, T mA, System.Action<T> setter ) where T : AbstractArticle
    {
        for( int i = 0; i < list.Count; i++ )
        {
            // The button for the article now equipped is drawn disabled so it can't be picked
            // again. Enabled is reset after each button so the disabled state does not carry over
            // to later controls.
            GUI.enabled = mA != list[ i ];
            if( GUILayout.Button( list[ i ].name ) )
            {
                setter( list[ i ] );
            }
            GUI.enabled = true;
        }
    }
}

/*
 * Defines serializable clothing items that each receive a name and an integer ID when constructed,
 * plus a ScriptableObject that holds shirt and shorts lists and prints them. In both subclasses
 * shown, Apply stores the matching renderer taken from a Mannequin. SerObj's Add, Remove and
 * RemoveAt act on whichever list the caller passes, so the caller chooses between shirts and
 * shorts. ToString reads both lists.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public abstract class CustomObject  {
    [SerializeField]private string _name = string.Empty;
    [SerializeField]private int _id;

    public abstract void Apply( Mannequin mannequin );

    public CustomObject()
    {
        // Without a given name, the new Guid's string form becomes the name, so each item built
        // this way gets a distinct name.
        System.Guid id = System.Guid.NewGuid();

        _name = id.ToString();
        // The ID is the GetHashCode of the byte array that ToByteArray returns, so it is not a
        // value read from the Guid's bytes.
        _id = id.ToByteArray().GetHashCode();
        
    }

    public CustomObject(string n)
    {
        System.Guid id = System.Guid.NewGuid();
        _name = n;
        _id = id.ToByteArray().GetHashCode();

    }
    public string name { get { return this._name; } }
    public int ID { get { return this._id; } }
 
}

[System.Serializable]
public class ShirtObject : CustomObject	
{
    SkinnedMeshRenderer _renderer;//this is what we want to change for an item.

    public ShirtObject() : base() { }
    public ShirtObject( string n ) : base( n ) { }
    public override void Apply( Mannequin mannequin )
    {
        // Only stores the mannequin's shirtRenderer; calling Apply again replaces the stored
        // reference.
        _renderer = mannequin.shirtRenderer;
    }
}

[System.Serializable]
public class ShortsObject : CustomObject  
{
    SkinnedMeshRenderer _renderer; //this is what we want to change for an item.

    public ShortsObject() : base() { }
    public ShortsObject(string n) : base(n) { }
    public override void Apply( Mannequin mannequin )
    {
        _renderer = mannequin.shortsRenderer;
    }
}

public class SerObj : ScriptableObject
{
    public List<ShirtObject> shirts ;
    public List<ShortsObject> shorts ;

    
    public SerObj()
    {
        // Both lists start empty rather than null, so Add and ToString work on a freshly made
        // instance.
        this.shirts = new List<ShirtObject>();
        this.shorts = new List<ShortsObject>();
    }


    public T Add <T>( List<T> list, T item ) where T : CustomObject
    {
        // Returns the item it added so a caller can create, store and use it in one expression;
        // List.Add does not reject duplicates.
        list.Add( item );
        return item;
    }

    public void Remove<T>( List<T> list, T item ) where T : CustomObject
    {
        // Removes the first match and does nothing if the item is absent; CustomObject does not
        // override Equals, so matching is by reference.
        list.Remove( item );
    }

    public void RemoveAt<T>( List<T> list, int index ) where T : CustomObject
    {
        // Throws ArgumentOutOfRangeException when index is negative or not below Count.
        list.RemoveAt( index );
    }

    public override string ToString()
    {
        // Example: one shirt named A with ID 7 and no shorts yields the lines "[Shirts: 1] ", "A :
        // 7" and "[Shorts: 0] ".
        string S = string.Empty;
        S += "[Shirts: " + this.shirts.Count + "] \n";
        for( int i = 0; i < this.shirts.Count; i++ )
        {
            S += shirts[ i ].name + " : " + shirts[i].ID + "\n";
        }

        S += "[Shorts: " + this.shorts.Count + "] \n";
        for( int i = 0; i < this.shorts.Count; i++ )
        {
            S += shorts[ i ].name + " : " + shorts[i].ID + "\n";
        }
        return S;
    }
}

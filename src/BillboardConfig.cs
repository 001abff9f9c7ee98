/*
 * Asset listing billboard textures; RandomTexture picks one uniformly, so an empty array makes the
 * getter throw.
 */
using System;
using UnityEngine;

public class BillboardConfig : ScriptableObject
{
  public Texture2D[] textures;
  public bool oneAdAtATime = false;
  
  public Texture2D RandomTexture
  {
    get {return textures[UnityEngine.Random.Range(0,textures.Length)];}
  }
}

/*
 * Puts billboard textures on groups of renderers. FinishStarting copies the material at
 * materialIndex on each renderer, reorders the shared texture pattern, then gives each group its
 * next texture and raises OnStart. The pattern and its cursor are static, so every cycler draws
 * from the same sequence. Where one cycler stops, the next continues.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BillboardCycler : MonoBehaviour
{
  [Serializable]
  public class BillboardAdGroup
  {
    public Renderer[] billboards;
  }
  
  public string shaderTexName = "_MainTex";
  /// <summary>
  /// RandomEverytime picks a random pattern entry for each group. The other two modes step through
  /// the pattern in order. Only RandomRepeatingPattern reshuffles it in GeneratePattern.
  /// </summary>
  public enum Mode
  {
    RandomEverytime,
    RandomRepeatingPattern,
    PreconfigPattern
  }
  public Mode mode = Mode.RandomRepeatingPattern;
  
  public BillboardAdGroup[] billboardGroups;
  public int materialIndex;
  
  /// <summary>
  /// Static events pass the instance along, so one listener can track every cycler that starts or
  /// is destroyed.
  /// </summary>
  public static event Action<BillboardCycler> OnStart;
  public static event Action<BillboardCycler> OnDestroyed;
  
  void Start()
  {
  }
  
  private void FinishStarting()
  {
    foreach(var group in billboardGroups)
    {
      foreach(var billboard in group.billboards)
      {
        billboard.materials[materialIndex] = new Material(billboard.materials[materialIndex]);
      }
    }
    
    GeneratePattern();
    CycleBillboards();
    
    if (OnStart != null) OnStart(this);
  }
    
  void OnDestroy()
  {
    if (OnDestroyed != null) OnDestroyed(this);
  }
  
  /// <summary>
  /// Shuffles by drawing random entries without replacement into a new list. A pattern with zero or
  /// one entry is left as is.
  /// </summary>
  void GeneratePattern()
  {
    if (mode == Mode.RandomRepeatingPattern)
    {
      if (pattern.Count > 1)
      {
        List<Texture2D> newPattern = new List<Texture2D>();
        while (pattern.Count > 0)
        {
          int randomIndex = UnityEngine.Random.Range(0, pattern.Count);
          newPattern.Add(pattern[randomIndex]);
          pattern.RemoveAt(randomIndex);
        }
        pattern = newPattern;
      }
    }
  }
  
  /// <summary>
  /// Shared by all instances. It is incremented before it is read, so with three textures the
  /// indices go 1, 2, 0, 1, and with one texture always 0.
  /// </summary>
  static int lastIndex = 0;
  static List<Texture2D> pattern;
  public void CycleBillboards()
  {
    // Each group takes one texture, and every renderer in that group shows the same one.
    for (int i=0; i<billboardGroups.Length; i++)
    {
      Texture2D tex = GetNextTexture();
      
      for (int j=0; j<billboardGroups[i].billboards.Length; j++)
      {
        billboardGroups[i].billboards[j].materials[materialIndex].SetTexture(shaderTexName, tex);
      }
    }
  }
  
  private Texture2D GetNextTexture()
  {
    Texture2D tex;
    
    int nextIndex = GenerateNextIndex();
    tex = pattern[nextIndex];
    
    return tex;
  }
  
  private int GenerateNextIndex()
  {
    if (mode == Mode.RandomEverytime)
    {
      return UnityEngine.Random.Range(0,pattern.Count);
    }
    else
    {
      lastIndex++;
      if (lastIndex >= pattern.Count)
      {
        lastIndex = 0;
      }
      return lastIndex;
    }
  }
}

/*
 * Describes a ball article that is read from XML or built from a web-service item, and equips it
 * by loading its material asynchronously. Apply picks the mannequin's ball renderer and calls
 * Load. The load callback then removes any previous ball, puts the loaded material on both the
 * ball and ghost-ball renderers, sets the loaded flag and raises OnBallLoad. Remove reverses this
 * by emptying the renderer's materials and dropping the renderer.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]

public class BallData : AbstractArticle
{
    public const float _MaxSpeedRange = 100.0f;
    public const float _MaxCurlRange = 100.0f;
    public const float _MaxSpeedFactor = 34.0f;
    public const float _MinSpeedFactor = 8.0f;

    [XmlElement("SpeedFactor")]
    public float _SpeedFactor = 20;

    [XmlElement("RequiredCards")]
    public int _RequiredCards;

    public const float _MaxCurlValue = 1.8f;
    public const float _MinCurlFactor = 0.3f;

    /// <summary>
    /// This field is serialized under the element name CurlFactor, so the XML uses that name rather
    /// than the field's name. The value 1.33 stays when the element is absent.
    /// </summary>
    [XmlElement("CurlFactor")]
    public float _CurlAmount = 1.33f;

    public const float _MaxAccuracy = 100.0f;
    public const float _MinAccuracy = 0.0f;

    [XmlElement("Accuracy")]
    public float _Accuracy;

    [XmlElement("DefaultNumberOfRoundsOnUnlock")]
    public int _DefaultNumberOfRoundsOnUnlock = 0;

    [XmlElement("CostDetails")]
    public CostDetails _CostDetails = null;

    /// <summary>
    /// XmlSerializer needs this parameterless constructor to create instances before it fills the
    /// fields.
    /// </summary>
    public BallData() : base(string.Empty) { }

    public BallData(string name) : base(name) { }

    /// <summary>
    /// Only the male asset path is taken, and Load reads just that path.
    /// </summary>
    public BallData(BRADADEX.WebService.GameItem item)
    {
        ID = item._id;
        name = item.displayName;
        maleAssetPath = item.maleAssetId;
        previewImgId = item.previewImgId;
        itemSlot = item.slot;
        subCategory = item.subcategory;
        isShippedWithApp = true;
    }

    /// <summary>
    /// The event is static, so handlers hear about every ball's completed load and get the same
    /// array that was set on the renderers.
    /// </summary>
    public static event Action<Material[]> OnBallLoad;

    public override ArticleType slot
    {
        get { return ArticleType.Ball; }
    }

    #region Nested Class

   [Serializable]
    public class CostDetails
    {
        [XmlElement("Details")]
        public List<Details> _Details;

        [Serializable]
        public class Details
        {
            [XmlElement("Rounds")]
            public int _Rounds;

            [XmlElement("CurrencyType")]
            public CurrencyType _CurrencyType;

            [XmlElement("Cost")]
            public int _Cost;
        }
    }

    #endregion

    private Material material;

    private MeshRenderer modifiedComponent;

    private const string mBallsAssetBundleName = "balls/";
    private BallData oldBall;

    private bool mLoadedBall;
    public bool pLoadedBall
    {
        get { return mLoadedBall; }
    }

    /// <summary>
    /// The previous ball is kept until the new material arrives, so it stays visible in the
    /// meantime. The method returns this so callers can store it as the new current ball.
    /// </summary>
    public BallData Apply(BallData OldBall)
    {
        oldBall = OldBall;
        Apply();

        return this;
    }

    public override void Apply()
    {
        modifiedComponent = Mannequin.Instance._BallRenderer;
        Load();
    }

    public override void Remove()
    {
        Unload();
        modifiedComponent = null;
    }

    public override void Load()
    {

        string resourcePath = this.maleAssetPath;

        SelneRa.ResourceManager.Load(resourcePath, OnBallLoaded,
            SelneRa.ResourceManager.ResourceType.Object, null, baseURLPath: true, cache: false);

    }

    void OnBallLoaded(SelneRa.ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserData)
    {
        if (inEvent == SelneRa.ResourceEvent.COMPLETE)
        {
            // This is skipped when the same ball is re-applied, because removing it would clear
            // its own renderer.
            if (oldBall != null && oldBall != this)
            {
                oldBall.Remove();
                oldBall = null;
            }

            material = AssetBundleShaderFix.FixShader((Material)inObject);

            var materials = new Material[] { material };

            if (modifiedComponent != null)
            {
                modifiedComponent.materials = materials;
            }

            if (Mannequin.Instance.GhostBallRenderer != null)
            {
                Mannequin.Instance.GhostBallRenderer.materials = materials;
            }

            mLoadedBall = true;

            if (OnBallLoad != null)
            {
                OnBallLoad(materials);
            }
        }
        else if (inEvent == SelneRa.ResourceEvent.ERROR)
        {
            SelneRa.CGDebug.LogException("Failed to load ball at path " + inURL, SelneRa.CGDebug.Priority.High);
            // The flag is set on failure too, so pLoadedBall means the request finished, not that
            // a material is shown.
            mLoadedBall = true;
        }
    }

    public override void Unload()
    {
        // This expects the renderer that Apply set; Remove calls Unload before it nulls that
        // renderer.
        modifiedComponent.materials = new Material[0];

        material = null;
        mLoadedBall = false;
    }
}

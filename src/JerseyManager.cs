using UnityEngine;

/// <summary>
/// Keeps the jersey print (name, number and colour) and puts it on the shirt being worn. The print
/// is the shirt renderer's second material, the one Shirt keeps when it swaps the cloth; only its
/// colour is set here. The print is shared by every shirt that is dressed after it is set, so the
/// challengers' shirts take whatever was set last. SaveToDatabase stores the print in UserData.
/// </summary>
public class JerseyManager : Singleton<JerseyManager>
{
    /// <summary>
    /// The shirt the print goes on: the last one dressed or refreshed.
    /// </summary>
    public class JerseyLogic
    {
        Shirt mShirt;

        public Shirt pShirt
        {
            get { return mShirt; }
        }

        /// <summary>
        /// Makes inShirt the printed shirt and prints the current name, number and colour on it.
        /// </summary>
        public void JustRefresh(Shirt inShirt)
        {
            mShirt = inShirt;
            Refresh();
        }

        public void Refresh()
        {
            if (mShirt == null)
            {
                return;
            }

            SkinnedMeshRenderer renderer = mShirt.GetSkinnedMeshRenderer();
            if (renderer == null)
            {
                return;
            }

            Material[] materials = renderer.sharedMaterials;
            if (materials != null && materials.Length > 1 && materials[1] != null)
            {
                materials[1].color = GetColor(mJerseyColor);
            }
        }
    }

    static string mJerseyName = string.Empty;
    static string mJerseyNumber = "7";
    static CustomJerseyColor mJerseyColor = CustomJerseyColor.BLACK;
    static JerseyLogic mJerseyLogic = new JerseyLogic();

    public JerseyLogic jerseyLogic
    {
        get { return mJerseyLogic; }
    }

    public static string pJerseyName
    {
        get { return mJerseyName; }
    }

    public static string pJerseyNumber
    {
        get { return mJerseyNumber; }
    }

    public static CustomJerseyColor pJerseyColor
    {
        get { return mJerseyColor; }
    }

    void Awake()
    {
        RegisterSingleton(this);
    }

    public static void SetJerseyColor(CustomJerseyColor inColor)
    {
        mJerseyColor = inColor;
        mJerseyLogic.Refresh();
    }

    public static void UpdateJerseyName(string inName)
    {
        mJerseyName = inName != null ? inName : string.Empty;
        mJerseyLogic.Refresh();
    }

    public static void UpdateJerseyNumber(string inNumber)
    {
        mJerseyNumber = inNumber != null ? inNumber : string.Empty;
        mJerseyLogic.Refresh();
    }

    /// <summary>
    /// Prints the current jersey on inShirt.
    /// </summary>
    public static void SetJerseyTexture(Shirt inShirt)
    {
        if (inShirt == null)
        {
            return;
        }
        mJerseyLogic.JustRefresh(inShirt);
    }

    /// <summary>
    /// Sets the jersey's name, number and colour, then prints it on inShirt.
    /// </summary>
    public static void SetJerseyTextureWithData(Shirt inShirt, string inName, string inNumber, CustomJerseyColor inColor)
    {
        mJerseyName = inName != null ? inName : string.Empty;
        mJerseyNumber = inNumber != null ? inNumber : string.Empty;
        mJerseyColor = inColor;
        SetJerseyTexture(inShirt);
    }

    /// <summary>
    /// Stores the current name, number and colour in the player's data.
    /// </summary>
    public void SaveToDatabase()
    {
        if (PlayerIOManager.UserData != null)
        {
            PlayerIOManager.UserData.SetJersyInfo(mJerseyName, mJerseyNumber, mJerseyColor, null);
        }
    }

    /// <summary>
    /// The cloth colour of each jersey colour; the rainbow print keeps its own texture colours.
    /// </summary>
    public static Color GetColor(CustomJerseyColor inColor)
    {
        switch (inColor)
        {
            case CustomJerseyColor.BLACK:
                return Color.black;
            case CustomJerseyColor.YELLOW:
                return Color.yellow;
            case CustomJerseyColor.RED:
                return Color.red;
            case CustomJerseyColor.GREEN:
                return Color.green;
            case CustomJerseyColor.BLUE:
                return Color.blue;
            case CustomJerseyColor.PURPLE:
                return new Color(0.5f, 0f, 0.5f, 1f);
            default:
                return Color.white;
        }
    }
}

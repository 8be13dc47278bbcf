using UnityEngine;

/// <summary>
/// Main color bar controller shows the currentyl set color type color bar and handles interaction with them.
/// Note that both the complex and the simple color bar has an instance of this script used across the whole app.
/// </summary>
public class MainColorBarController : Singleton<MainColorBarController>
{
    #region Unity Editor data
    /// <summary>
    /// The simple color bar instance.
    /// </summary>
    [SerializeField]
    private GameObject simpleColorBar;

    /// <summary>
    /// The complex color bar instance.
    /// </summary>
    [SerializeField]
    private GameObject complexColorBar;
    #endregion

    #region Imperative shell functions
    /// <summary>
    /// Initialises the color bar.
    /// </summary>
    public void InitColorBar()
    {
        simpleColorBar.SetActive(!PersistiveSettings.UseComplexColorBar);
        complexColorBar.SetActive(PersistiveSettings.UseComplexColorBar);
    }

    /// <summary>
    /// Activates the rainbow tool.
    /// </summary>
    /// <param name="boolActive">If set to <c>true</c> use rainbow.</param>
    public void ActivateRainbowTool(bool boolActive)
    {
        if (PersistiveSettings.UseComplexColorBar)
        {
            Singleton<ComplexColorbar>.Instance.ActivateRainbowTool(boolActive);
        }
        else
        {
            Singleton<SimpleColorbar>.Instance.ActivateRainbowTool(boolActive);
        }
    }

    /// <summary>
    /// Resets the color bar.
    /// </summary>
    public void ResetColorBar()
    {
        if (PersistiveSettings.UseComplexColorBar)
        {
            Singleton<ComplexColorbar>.Instance.ResetColorBar();
        }
        else
        {
            Singleton<SimpleColorbar>.Instance.ResetColorBar();
        }
    }

    /// <summary>
    /// Rebuilds the color bar, should be called when entering an edit page.
    /// </summary>
    public void RebuildColorBar()
    {
        if (PersistiveSettings.UseComplexColorBar)
        {
            Singleton<ComplexColorbar>.Instance.RebuildColorBar();
        }
        else
        {
            Singleton<SimpleColorbar>.Instance.RebuildColorBar();
        }
    }

    /// <summary>
    /// Registers the color scroll position.
    /// </summary>
    public void RegisterColorScrollPosition()
    {
        if (!PersistiveSettings.UseComplexColorBar)
        {
            Singleton<SimpleColorbar>.Instance.RegisterColorScrollPosition();
        }
        else
        {
            Singleton<ComplexColorbar>.Instance.RegisterColorScrollPosition();
        }
    }

    /// <summary>
    /// Shows the color scroll example.
    /// </summary>
    public void ShowColorScrollExample()
    {
        if (!PersistiveSettings.UseComplexColorBar)
            StartCoroutine(Singleton<SimpleColorbar>.Instance.ShowColorScrollExample());
        else
            StartCoroutine(Singleton<ComplexColorbar>.Instance.ShowColorScrollExample());
    }

    /// <summary>
    /// Saves the color history.
    /// </summary>
    /// <param name="coloringPageName">Name of the coloring page.</param>
    public void SaveColorHistory(string coloringPageName)
    {
        if (PersistiveSettings.UseComplexColorBar)
        {
            Singleton<ComplexColorbar>.Instance.SaveColorHistory(coloringPageName);
        }
    }

    /// <summary>
    /// Loads the color hystory.
    /// </summary>
    /// <param name="coloringPageName">Name of the coloring page.</param>
    public void LoadColorHystory(string coloringPageName)
    {
        if (PersistiveSettings.UseComplexColorBar)
        {
            Singleton<ComplexColorbar>.Instance.LoadColorHystory(coloringPageName);
        }
    }
    #endregion
}

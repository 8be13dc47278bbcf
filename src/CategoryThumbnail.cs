/*
 * Shows one category button whose label is the localized category name and which, when clicked,
 * asks the coloring page index to open that category.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class CategoryThumbnail : MonoBehaviour
{
    [SerializeField]
    private string categoryName = null;

    /// <summary>
    /// Accessor for category name, also automaticly sets text field appropriatly
    /// to the name of the category, but localized.
    /// </summary>
    public string CategoryName
    {
        get{return  categoryName;}

        set
        {
            categoryName = value;

            string textToWrite;

            // The name is used as an I2 Localization term; when no translation exists, the raw
            // name is written instead.
            textField.text = I2.Loc.LocalizationManager.TryGetTranslation(value,out textToWrite) ? textToWrite : value;
        }
    }

    /// <summary>
    /// The text that gets set with the given category name.
    /// </summary>
    [SerializeField]
    private Text textField;



    /// <summary>
    /// This is called when the player clicks the button to open the category.
    /// opens the category in the coloring page index.
    /// </summary>
    public void OpenCategory()
    {
        InitColoringpageIndex.instance.OpenCategory(categoryName);   
    }
}

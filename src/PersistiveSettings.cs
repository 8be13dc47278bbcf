/*
 * Decides feature flags once per install and keeps each one in PlayerPrefs as 1 or 0, so the first
 * answer sticks even if the remote value changes later. For UseCategories and UseScheduledRelease,
 * the first read depends on install age: installs whose first start day is at or before a theme
 * threshold day get a theme-based value, and later installs get the value from
 * RemoteSettings.Settings. If the remote fetch has not loaded yet, the compiled RemoteDefinitions
 * defaults are what gets stored. Some getters add checks that run on every read and are never
 * stored.
 */
using UnityEngine;

public static class PersistiveSettings
{

    public static bool UseCategories
    {   /// Save when determined for correct logging in SettingsTheme
        /// True if there are more than 2 categories
        ///
        get
        {
            // Small screens return false before PlayerPrefs is touched, so no decision is stored
            // while the height is below the threshold.
            if (Screen.height < SettingsTheme.smallScreenHeight)
            {
                return false;
            }
            // The category count is checked on every read and is not stored. A stored 1 with only
            // 2 categories falls through, finds the key present and returns false.
            if (PlayerPrefs.GetInt("UseCategories") == 1 && SettingsTheme.ColoringPagesInCategory.Count > 2)
            {
                return true;
            }
            else if (!PlayerPrefs.HasKey("UseCategories"))
            {
                if (Singleton<DayTool>.Instance.FirstAppStartDay <= SettingsTheme.useCategoriesSteeredByRemoteSettingsAfterDay)
                {
                    WriteLog.Write(" App previously installed, use categories ");
                    // Only the theme setting is stored, but the return also needs more than 2
                    // categories. For example, theme true with 2 categories stores 1 and returns
                    // false.
                    PlayerPrefs.SetInt("UseCategories", SettingsTheme.UseCategories ? 1 : 0);
                    return SettingsTheme.UseCategories && SettingsTheme.ColoringPagesInCategory.Count > 2;
                }
                // Newer installs store the remote flag, and here too the count check applies only
                // to the returned value.
                PlayerPrefs.SetInt("UseCategories", (RemoteSettings.Settings.use_categories) ? 1 : 0);
                return RemoteSettings.Settings.use_categories && SettingsTheme.ColoringPagesInCategory.Count > 2;
            }
            else
            {
                return false;
            }
        }
    }

    public static bool UseScheduledRelease
    {
        get
        {

            if (PlayerPrefs.GetInt("UseScheduledRelease") == 1)
            {
                return true;
            }
            else if (!PlayerPrefs.HasKey("UseScheduledRelease"))
            {
                if (Singleton<DayTool>.Instance.FirstAppStartDay <= SettingsTheme.useCategoriesSteeredByRemoteSettingsAfterDay)
                {
                    // Older installs turn scheduled release on when there are more than 3 batches:
                    // 4 batches stores 1, 3 stores 0.
                    PlayerPrefs.SetInt("UseScheduledRelease", (SettingsTheme.ColoringPagesInBatch.Count > 3) ? 1 : 0);
                    return SettingsTheme.ColoringPagesInBatch.Count > 3;
                }

                PlayerPrefs.SetInt("UseScheduledRelease", (RemoteSettings.Settings.use_scheduled_release_of_pages) ? 1 : 0);
                return RemoteSettings.Settings.use_scheduled_release_of_pages;
            }
            else
            {
                return false;
            }
        }
    }

    public static bool UseDesignButtonOnIndex
    {   ///Always true for Mandala
        ///
        get
        {
            // This package returns before PlayerPrefs is touched, so no value is ever stored for
            // it.
            if(SettingsTheme.PackageName == "com.color.mandala")
            {
                return true;
            }
            if (PlayerPrefs.GetInt("UseDesignButtonOnIndex") == 1)
            {
                return true;
            }
            else if (!PlayerPrefs.HasKey("UseDesignButtonOnIndex"))
            {

                // There is no install-day check here, so the first read always takes the remote
                // value.
                PlayerPrefs.SetInt("UseDesignButtonOnIndex", (RemoteSettings.Settings.use_design_button_on_index) ? 1 : 0);
                return RemoteSettings.Settings.use_design_button_on_index;
            }
            else
            {
                return false;
            }
        }
    }

    public static bool UseComplexColorBar
    {
        ///Always true for Mandala
        get
        {
            // Same package check as UseDesignButtonOnIndex, so nothing is written to PlayerPrefs
            // for that package.
            if (SettingsTheme.PackageName == "com.color.mandala")
            {
                return true;
            }
            if (PlayerPrefs.GetInt("UseComplexColorBar") == 1)
            {
                return true;
            }
            else if (!PlayerPrefs.HasKey("UseComplexColorBar"))
            {

                PlayerPrefs.SetInt("UseComplexColorBar", (RemoteSettings.Settings.use_complex_colorbar) ? 1 : 0);
                return RemoteSettings.Settings.use_complex_colorbar;
            }
            else
            {
                return false;
            }
        }
    }
}

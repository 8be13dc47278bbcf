/*
 * Holds the compiled default values for the remotely controlled settings. RemoteSettings walks
 * these public fields by reflection and overwrites each one whose name exactly matches a remote
 * config key. Renaming a field therefore cuts its link to that key. Only long, string, bool and
 * double fields can be filled.
 */
using UnityEngine;

public class RemoteDefinitions
{
    public long start_delay = 2;
    public long start_freq = 2;
    /// <summary>
    /// 4 * 60 = 240 seconds.
    /// </summary>
    public long min_seconds_before_first_promoscreen = 4 * 60;
    public long min_seconds_between_promoscreens = 3 * 60;
    public long min_memory_for_review = 1000;
    public long min_screenheight_for_review = 1000;
    /// <summary>
    /// 2 * 60 + 30 = 150 seconds.
    /// </summary>
    public long seconds_before_first_video_ad = 2 * 60 + 30;
    public long seconds_between_interstitials = 120;
    public long hours_for_first_finish_notification = 24;
    /// <summary>
    /// 24 * 3 = 72 hours.
    /// </summary>
    public long hours_for_second_finish_notification = 24 * 3;


    public string analytics_services = "unity,facebook,firebase";
    public string analytics_mode = "max";
    public string popup_at_start = "none";
    public string popup_at_back_to_index = "Review";
    public string popup_at_app_close = "SpecificApp";
    public string popup_at_interstitial_close = "NoAdsPromo";
    public string popup_at_back_from_opened_ad = "NoAdsPromo";
    public string buttons_on_index = "review,iap";
    public string specific_app_packagename = "com.raldavel.animals";
    public string puzzle_package_name = "com.raldavel.jigsaw";
    public string store_mode = "AddsOnly";
    public string premium_store_mode_language_filter = "all";
    public bool use_push_notifications_for_finish = true;
    public bool use_push_notifications_for_new_pages = true;
    public bool use_categories = true;
    public bool use_scheduled_release_of_pages = true;
    public bool use_design_button_on_index = false;
    public bool use_complex_colorbar = true;
    public bool show_interstitials_before_coloringpage = true;

}

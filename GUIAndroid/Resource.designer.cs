#pragma warning disable 1591

namespace GUIAndroid
{
	public partial class Resource
	{
		public class Dimension
		{
			public const int abc_action_bar_content_inset_material = 2131427346;
			public const int abc_action_bar_content_inset_with_nav = 2131427347;
			public const int abc_action_bar_default_height_material = 2131427335;
			public const int abc_action_bar_default_padding_end_material = 2131427348;
			public const int abc_action_bar_default_padding_start_material = 2131427349;
			public const int abc_action_bar_elevation_material = 2131427351;
			public const int abc_action_bar_icon_vertical_padding_material = 2131427352;
			public const int abc_action_bar_overflow_padding_end_material = 2131427353;
			public const int abc_action_bar_overflow_padding_start_material = 2131427354;
			public const int abc_action_bar_progress_bar_size = 2131427336;
			public const int abc_action_bar_stacked_max_height = 2131427355;
			public const int abc_action_bar_stacked_tab_max_width = 2131427356;
			public const int abc_action_bar_subtitle_bottom_margin_material = 2131427357;
			public const int abc_action_bar_subtitle_top_margin_material = 2131427358;
			public const int abc_action_button_min_height_material = 2131427359;
			public const int abc_action_button_min_width_material = 2131427360;
			public const int abc_action_button_min_width_overflow_material = 2131427361;
			public const int abc_alert_dialog_button_bar_height = 2131427334;
			public const int abc_button_inset_horizontal_material = 2131427362;
			public const int abc_button_inset_vertical_material = 2131427363;
			public const int abc_button_padding_horizontal_material = 2131427364;
			public const int abc_button_padding_vertical_material = 2131427365;
			public const int abc_cascading_menus_min_smallest_width = 2131427366;
			public const int abc_config_prefDialogWidth = 2131427339;
			public const int abc_control_corner_material = 2131427367;
			public const int abc_control_inset_material = 2131427368;
			public const int abc_control_padding_material = 2131427369;
			public const int abc_dialog_fixed_height_major = 2131427340;
			public const int abc_dialog_fixed_height_minor = 2131427341;
			public const int abc_dialog_fixed_width_major = 2131427342;
			public const int abc_dialog_fixed_width_minor = 2131427343;
			public const int abc_dialog_list_padding_bottom_no_buttons = 2131427370;
			public const int abc_dialog_list_padding_top_no_title = 2131427371;
			public const int abc_dialog_min_width_major = 2131427344;
			public const int abc_dialog_min_width_minor = 2131427345;
			public const int abc_dialog_padding_material = 2131427372;
			public const int abc_dialog_padding_top_material = 2131427373;
			public const int abc_dialog_title_divider_material = 2131427374;
			public const int abc_disabled_alpha_material_dark = 2131427375;
			public const int abc_disabled_alpha_material_light = 2131427376;
			public const int abc_dropdownitem_icon_width = 2131427377;
			public const int abc_dropdownitem_text_padding_left = 2131427378;
			public const int abc_dropdownitem_text_padding_right = 2131427379;
			public const int abc_edit_text_inset_bottom_material = 2131427380;
			public const int abc_edit_text_inset_horizontal_material = 2131427381;
			public const int abc_edit_text_inset_top_material = 2131427382;
			public const int abc_floating_window_z = 2131427383;
			public const int abc_list_item_padding_horizontal_material = 2131427384;
			public const int abc_panel_menu_list_width = 2131427385;
			public const int abc_progress_bar_height_material = 2131427386;
			public const int abc_search_view_preferred_height = 2131427387;
			public const int abc_search_view_preferred_width = 2131427388;
			public const int abc_seekbar_track_background_height_material = 2131427389;
			public const int abc_seekbar_track_progress_height_material = 2131427390;
			public const int abc_select_dialog_padding_start_material = 2131427391;
			public const int abc_switch_padding = 2131427350;
			public const int abc_text_size_body_1_material = 2131427392;
			public const int abc_text_size_body_2_material = 2131427393;
			public const int abc_text_size_button_material = 2131427394;
			public const int abc_text_size_caption_material = 2131427395;
			public const int abc_text_size_display_1_material = 2131427396;
			public const int abc_text_size_display_2_material = 2131427397;
			public const int abc_text_size_display_3_material = 2131427398;
			public const int abc_text_size_display_4_material = 2131427399;
			public const int abc_text_size_headline_material = 2131427400;
			public const int abc_text_size_large_material = 2131427401;
			public const int abc_text_size_medium_material = 2131427402;
			public const int abc_text_size_menu_header_material = 2131427403;
			public const int abc_text_size_menu_material = 2131427404;
			public const int abc_text_size_small_material = 2131427405;
			public const int abc_text_size_subhead_material = 2131427406;
			public const int abc_text_size_subtitle_material_toolbar = 2131427337;
			public const int abc_text_size_title_material = 2131427407;
			public const int abc_text_size_title_material_toolbar = 2131427338;
			public const int calendar_day_headers_padding = 2131427483;
			public const int calendar_days_padding = 2131427484;
			public const int calendar_month_title_bottommargin = 2131427486;
			public const int calendar_month_topmargin = 2131427485;
			public const int calendar_text_big = 2131427487;
			public const int calendar_text_medium = 2131427488;
			public const int calendar_text_small = 2131427489;
			public const int compat_button_inset_horizontal_material = 2131427467;
			public const int compat_button_inset_vertical_material = 2131427468;
			public const int compat_button_padding_horizontal_material = 2131427469;
			public const int compat_button_padding_vertical_material = 2131427470;
			public const int compat_control_corner_material = 2131427471;
			public const int design_appbar_elevation = 2131427433;
			public const int design_bottom_navigation_active_item_max_width = 2131427434;
			public const int design_bottom_navigation_active_text_size = 2131427435;
			public const int design_bottom_navigation_elevation = 2131427436;
			public const int design_bottom_navigation_height = 2131427437;
			public const int design_bottom_navigation_item_max_width = 2131427438;
			public const int design_bottom_navigation_item_min_width = 2131427439;
			public const int design_bottom_navigation_margin = 2131427440;
			public const int design_bottom_navigation_shadow_height = 2131427441;
			public const int design_bottom_navigation_text_size = 2131427442;
			public const int design_bottom_sheet_modal_elevation = 2131427443;
			public const int design_bottom_sheet_peek_height_min = 2131427444;
			public const int design_fab_border_width = 2131427445;
			public const int design_fab_elevation = 2131427446;
			public const int design_fab_image_size = 2131427447;
			public const int design_fab_size_mini = 2131427448;
			public const int design_fab_size_normal = 2131427449;
			public const int design_fab_translation_z_pressed = 2131427450;
			public const int design_navigation_elevation = 2131427451;
			public const int design_navigation_icon_padding = 2131427452;
			public const int design_navigation_icon_size = 2131427453;
			public const int design_navigation_max_width = 2131427425;
			public const int design_navigation_padding_bottom = 2131427454;
			public const int design_navigation_separator_vertical_padding = 2131427455;
			public const int design_snackbar_action_inline_max_width = 2131427426;
			public const int design_snackbar_background_corner_radius = 2131427427;
			public const int design_snackbar_elevation = 2131427456;
			public const int design_snackbar_extra_spacing_horizontal = 2131427428;
			public const int design_snackbar_max_width = 2131427429;
			public const int design_snackbar_min_width = 2131427430;
			public const int design_snackbar_padding_horizontal = 2131427457;
			public const int design_snackbar_padding_vertical = 2131427458;
			public const int design_snackbar_padding_vertical_2lines = 2131427431;
			public const int design_snackbar_text_size = 2131427459;
			public const int design_tab_max_width = 2131427460;
			public const int design_tab_scrollable_min_width = 2131427432;
			public const int design_tab_text_size = 2131427461;
			public const int design_tab_text_size_2line = 2131427462;
			public const int disabled_alpha_material_dark = 2131427408;
			public const int disabled_alpha_material_light = 2131427409;
			public const int fastscroll_default_thickness = 2131427328;
			public const int fastscroll_margin = 2131427329;
			public const int fastscroll_minimum_range = 2131427330;
			public const int highlight_alpha_material_colored = 2131427410;
			public const int highlight_alpha_material_dark = 2131427411;
			public const int highlight_alpha_material_light = 2131427412;
			public const int hint_alpha_material_dark = 2131427413;
			public const int hint_alpha_material_light = 2131427414;
			public const int hint_pressed_alpha_material_dark = 2131427415;
			public const int hint_pressed_alpha_material_light = 2131427416;
			public const int item_touch_helper_max_drag_scroll_per_frame = 2131427331;
			public const int item_touch_helper_swipe_escape_max_velocity = 2131427332;
			public const int item_touch_helper_swipe_escape_velocity = 2131427333;
			public const int list_padding = 2131427491;
			public const int main_section_button_margins = 2131427497;
			public const int main_section_button_padding = 2131427498;
			public const int main_section_button_size = 2131427496;
			public const int main_section_title_size = 2131427499;
			public const int main_subection_button_padding = 2131427502;
			public const int main_subection_button_size = 2131427500;
			public const int main_subection_vertical_padding = 2131427503;
			public const int main_subsection_title_size = 2131427501;
			public const int notification_action_icon_size = 2131427472;
			public const int notification_action_text_size = 2131427473;
			public const int notification_big_circle_margin = 2131427474;
			public const int notification_content_margin_start = 2131427464;
			public const int notification_large_icon_height = 2131427475;
			public const int notification_large_icon_width = 2131427476;
			public const int notification_main_column_padding_top = 2131427465;
			public const int notification_media_narrow_margin = 2131427466;
			public const int notification_right_icon_size = 2131427477;
			public const int notification_right_side_padding_top = 2131427463;
			public const int notification_small_icon_background_padding = 2131427478;
			public const int notification_small_icon_size_as_large = 2131427479;
			public const int notification_subtext_size = 2131427480;
			public const int notification_top_pad = 2131427481;
			public const int notification_top_pad_large_text = 2131427482;
			public const int quick_return_bar_height = 2131427493;
			public const int shadow_width = 2131427492;
			public const int slidingmenu_offset = 2131427490;
			public const int toolbar_nav_padding = 2131427495;
			public const int toolbar_nav_width = 2131427494;
			public const int tooltip_corner_radius = 2131427417;
			public const int tooltip_horizontal_padding = 2131427418;
			public const int tooltip_margin = 2131427419;
			public const int tooltip_precise_anchor_extra_offset = 2131427420;
			public const int tooltip_precise_anchor_threshold = 2131427421;
			public const int tooltip_vertical_padding = 2131427422;
			public const int tooltip_y_offset_non_touch = 2131427423;
			public const int tooltip_y_offset_touch = 2131427424;

			static Dimension()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Dimension()
			{
			}
		}

		public class Drawable
		{
			// aapt resource value: 0x7f020000
			public const int abc_ab_share_pack_mtrl_alpha = 2130837504;

			// aapt resource value: 0x7f020001
			public const int abc_action_bar_item_background_material = 2130837505;

			// aapt resource value: 0x7f020002
			public const int abc_btn_borderless_material = 2130837506;

			// aapt resource value: 0x7f020003
			public const int abc_btn_check_material = 2130837507;

			// aapt resource value: 0x7f020004
			public const int abc_btn_check_to_on_mtrl_000 = 2130837508;

			// aapt resource value: 0x7f020005
			public const int abc_btn_check_to_on_mtrl_015 = 2130837509;

			// aapt resource value: 0x7f020006
			public const int abc_btn_colored_material = 2130837510;

			// aapt resource value: 0x7f020007
			public const int abc_btn_default_mtrl_shape = 2130837511;

			// aapt resource value: 0x7f020008
			public const int abc_btn_radio_material = 2130837512;

			// aapt resource value: 0x7f020009
			public const int abc_btn_radio_to_on_mtrl_000 = 2130837513;

			// aapt resource value: 0x7f02000a
			public const int abc_btn_radio_to_on_mtrl_015 = 2130837514;

			// aapt resource value: 0x7f02000b
			public const int abc_btn_switch_to_on_mtrl_00001 = 2130837515;

			// aapt resource value: 0x7f02000c
			public const int abc_btn_switch_to_on_mtrl_00012 = 2130837516;

			// aapt resource value: 0x7f02000d
			public const int abc_cab_background_internal_bg = 2130837517;

			// aapt resource value: 0x7f02000e
			public const int abc_cab_background_top_material = 2130837518;

			// aapt resource value: 0x7f02000f
			public const int abc_cab_background_top_mtrl_alpha = 2130837519;

			// aapt resource value: 0x7f020010
			public const int abc_control_background_material = 2130837520;

			// aapt resource value: 0x7f020011
			public const int abc_dialog_material_background = 2130837521;

			// aapt resource value: 0x7f020012
			public const int abc_edit_text_material = 2130837522;

			// aapt resource value: 0x7f020013
			public const int abc_ic_ab_back_material = 2130837523;

			// aapt resource value: 0x7f020014
			public const int abc_ic_arrow_drop_right_black_24dp = 2130837524;

			// aapt resource value: 0x7f020015
			public const int abc_ic_clear_material = 2130837525;

			// aapt resource value: 0x7f020016
			public const int abc_ic_commit_search_api_mtrl_alpha = 2130837526;

			// aapt resource value: 0x7f020017
			public const int abc_ic_go_search_api_material = 2130837527;

			// aapt resource value: 0x7f020018
			public const int abc_ic_menu_copy_mtrl_am_alpha = 2130837528;

			// aapt resource value: 0x7f020019
			public const int abc_ic_menu_cut_mtrl_alpha = 2130837529;

			// aapt resource value: 0x7f02001a
			public const int abc_ic_menu_overflow_material = 2130837530;

			// aapt resource value: 0x7f02001b
			public const int abc_ic_menu_paste_mtrl_am_alpha = 2130837531;

			// aapt resource value: 0x7f02001c
			public const int abc_ic_menu_selectall_mtrl_alpha = 2130837532;

			// aapt resource value: 0x7f02001d
			public const int abc_ic_menu_share_mtrl_alpha = 2130837533;

			// aapt resource value: 0x7f02001e
			public const int abc_ic_search_api_material = 2130837534;

			// aapt resource value: 0x7f02001f
			public const int abc_ic_star_black_16dp = 2130837535;

			// aapt resource value: 0x7f020020
			public const int abc_ic_star_black_36dp = 2130837536;

			// aapt resource value: 0x7f020021
			public const int abc_ic_star_black_48dp = 2130837537;

			// aapt resource value: 0x7f020022
			public const int abc_ic_star_half_black_16dp = 2130837538;

			// aapt resource value: 0x7f020023
			public const int abc_ic_star_half_black_36dp = 2130837539;

			// aapt resource value: 0x7f020024
			public const int abc_ic_star_half_black_48dp = 2130837540;

			// aapt resource value: 0x7f020025
			public const int abc_ic_voice_search_api_material = 2130837541;

			// aapt resource value: 0x7f020026
			public const int abc_item_background_holo_dark = 2130837542;

			// aapt resource value: 0x7f020027
			public const int abc_item_background_holo_light = 2130837543;

			// aapt resource value: 0x7f020028
			public const int abc_list_divider_mtrl_alpha = 2130837544;

			// aapt resource value: 0x7f020029
			public const int abc_list_focused_holo = 2130837545;

			// aapt resource value: 0x7f02002a
			public const int abc_list_longpressed_holo = 2130837546;

			// aapt resource value: 0x7f02002b
			public const int abc_list_pressed_holo_dark = 2130837547;

			// aapt resource value: 0x7f02002c
			public const int abc_list_pressed_holo_light = 2130837548;

			// aapt resource value: 0x7f02002d
			public const int abc_list_selector_background_transition_holo_dark = 2130837549;

			// aapt resource value: 0x7f02002e
			public const int abc_list_selector_background_transition_holo_light = 2130837550;

			// aapt resource value: 0x7f02002f
			public const int abc_list_selector_disabled_holo_dark = 2130837551;

			// aapt resource value: 0x7f020030
			public const int abc_list_selector_disabled_holo_light = 2130837552;

			// aapt resource value: 0x7f020031
			public const int abc_list_selector_holo_dark = 2130837553;

			// aapt resource value: 0x7f020032
			public const int abc_list_selector_holo_light = 2130837554;

			// aapt resource value: 0x7f020033
			public const int abc_menu_hardkey_panel_mtrl_mult = 2130837555;

			// aapt resource value: 0x7f020034
			public const int abc_popup_background_mtrl_mult = 2130837556;

			// aapt resource value: 0x7f020035
			public const int abc_ratingbar_indicator_material = 2130837557;

			// aapt resource value: 0x7f020036
			public const int abc_ratingbar_material = 2130837558;

			// aapt resource value: 0x7f020037
			public const int abc_ratingbar_small_material = 2130837559;

			// aapt resource value: 0x7f020038
			public const int abc_scrubber_control_off_mtrl_alpha = 2130837560;

			// aapt resource value: 0x7f020039
			public const int abc_scrubber_control_to_pressed_mtrl_000 = 2130837561;

			// aapt resource value: 0x7f02003a
			public const int abc_scrubber_control_to_pressed_mtrl_005 = 2130837562;

			// aapt resource value: 0x7f02003b
			public const int abc_scrubber_primary_mtrl_alpha = 2130837563;

			// aapt resource value: 0x7f02003c
			public const int abc_scrubber_track_mtrl_alpha = 2130837564;

			// aapt resource value: 0x7f02003d
			public const int abc_seekbar_thumb_material = 2130837565;

			// aapt resource value: 0x7f02003e
			public const int abc_seekbar_tick_mark_material = 2130837566;

			// aapt resource value: 0x7f02003f
			public const int abc_seekbar_track_material = 2130837567;

			// aapt resource value: 0x7f020040
			public const int abc_spinner_mtrl_am_alpha = 2130837568;

			// aapt resource value: 0x7f020041
			public const int abc_spinner_textfield_background_material = 2130837569;

			// aapt resource value: 0x7f020042
			public const int abc_switch_thumb_material = 2130837570;

			// aapt resource value: 0x7f020043
			public const int abc_switch_track_mtrl_alpha = 2130837571;

			// aapt resource value: 0x7f020044
			public const int abc_tab_indicator_material = 2130837572;

			// aapt resource value: 0x7f020045
			public const int abc_tab_indicator_mtrl_alpha = 2130837573;

			// aapt resource value: 0x7f020046
			public const int abc_text_cursor_material = 2130837574;

			// aapt resource value: 0x7f020047
			public const int abc_text_select_handle_left_mtrl_dark = 2130837575;

			// aapt resource value: 0x7f020048
			public const int abc_text_select_handle_left_mtrl_light = 2130837576;

			// aapt resource value: 0x7f020049
			public const int abc_text_select_handle_middle_mtrl_dark = 2130837577;

			// aapt resource value: 0x7f02004a
			public const int abc_text_select_handle_middle_mtrl_light = 2130837578;

			// aapt resource value: 0x7f02004b
			public const int abc_text_select_handle_right_mtrl_dark = 2130837579;

			// aapt resource value: 0x7f02004c
			public const int abc_text_select_handle_right_mtrl_light = 2130837580;

			// aapt resource value: 0x7f02004d
			public const int abc_textfield_activated_mtrl_alpha = 2130837581;

			// aapt resource value: 0x7f02004e
			public const int abc_textfield_default_mtrl_alpha = 2130837582;

			// aapt resource value: 0x7f02004f
			public const int abc_textfield_search_activated_mtrl_alpha = 2130837583;

			// aapt resource value: 0x7f020050
			public const int abc_textfield_search_default_mtrl_alpha = 2130837584;

			// aapt resource value: 0x7f020051
			public const int abc_textfield_search_material = 2130837585;

			// aapt resource value: 0x7f020052
			public const int abc_vector_test = 2130837586;

			// aapt resource value: 0x7f020053
			public const int about = 2130837587;

			// aapt resource value: 0x7f020054
			public const int action_menu = 2130837588;

			// aapt resource value: 0x7f020055
			public const int action_other = 2130837589;

			// aapt resource value: 0x7f020056
			public const int action_search = 2130837590;

			// aapt resource value: 0x7f020057
			public const int actual_bets = 2130837591;

			// aapt resource value: 0x7f020058
			public const int add_bet_selector = 2130837592;

			// aapt resource value: 0x7f020059
			public const int addtime_ico = 2130837593;

			// aapt resource value: 0x7f02005a
			public const int apptheme_progress_bg_holo_light = 2130837594;

			// aapt resource value: 0x7f02005b
			public const int apptheme_progress_horizontal_holo_light = 2130837595;

			// aapt resource value: 0x7f02005c
			public const int apptheme_progress_indeterminate_horizontal_holo_light = 2130837596;

			// aapt resource value: 0x7f02005d
			public const int apptheme_progress_primary_holo_light = 2130837597;

			// aapt resource value: 0x7f02005e
			public const int apptheme_progress_secondary_holo_light = 2130837598;

			// aapt resource value: 0x7f02005f
			public const int apptheme_progressbar_indeterminate_holo1 = 2130837599;

			// aapt resource value: 0x7f020060
			public const int apptheme_progressbar_indeterminate_holo2 = 2130837600;

			// aapt resource value: 0x7f020061
			public const int apptheme_progressbar_indeterminate_holo3 = 2130837601;

			// aapt resource value: 0x7f020062
			public const int apptheme_progressbar_indeterminate_holo4 = 2130837602;

			// aapt resource value: 0x7f020063
			public const int apptheme_progressbar_indeterminate_holo5 = 2130837603;

			// aapt resource value: 0x7f020064
			public const int avd_hide_password = 2130837604;

			// aapt resource value: 0x7f020179
			public const int avd_hide_password_1 = 2130837881;

			// aapt resource value: 0x7f02017a
			public const int avd_hide_password_2 = 2130837882;

			// aapt resource value: 0x7f02017b
			public const int avd_hide_password_3 = 2130837883;

			// aapt resource value: 0x7f020065
			public const int avd_show_password = 2130837605;

			// aapt resource value: 0x7f02017c
			public const int avd_show_password_1 = 2130837884;

			// aapt resource value: 0x7f02017d
			public const int avd_show_password_2 = 2130837885;

			// aapt resource value: 0x7f02017e
			public const int avd_show_password_3 = 2130837886;

			// aapt resource value: 0x7f020066
			public const int back_button = 2130837606;

			// aapt resource value: 0x7f020067
			public const int badge_circle = 2130837607;

			// aapt resource value: 0x7f020068
			public const int badge_circle_green = 2130837608;

			// aapt resource value: 0x7f020069
			public const int badge_rect = 2130837609;

			// aapt resource value: 0x7f02006a
			public const int balance_menu = 2130837610;

			// aapt resource value: 0x7f02006b
			public const int beeline_payment_logo = 2130837611;

			// aapt resource value: 0x7f02006c
			public const int bets = 2130837612;

			// aapt resource value: 0x7f02006d
			public const int bets_child_separator = 2130837613;

			// aapt resource value: 0x7f02006e
			public const int bg_main_menu_button = 2130837614;

			// aapt resource value: 0x7f02006f
			public const int bid = 2130837615;

			// aapt resource value: 0x7f020070
			public const int blue_button = 2130837616;

			// aapt resource value: 0x7f020071
			public const int blue_button_no_border = 2130837617;

			// aapt resource value: 0x7f020072
			public const int blue_button_no_border_rounded = 2130837618;

			// aapt resource value: 0x7f020073
			public const int blue_stroke_white_bg = 2130837619;

			// aapt resource value: 0x7f020074
			public const int border = 2130837620;

			// aapt resource value: 0x7f020075
			public const int bottom_dashes = 2130837621;

			// aapt resource value: 0x7f020076
			public const int bottom_stroke = 2130837622;

			// aapt resource value: 0x7f020077
			public const int btn_next_news = 2130837623;

			// aapt resource value: 0x7f020078
			public const int btn_next_news_click = 2130837624;

			// aapt resource value: 0x7f020079
			public const int btn_next_news_disable = 2130837625;

			// aapt resource value: 0x7f02007a
			public const int btn_prev_news = 2130837626;

			// aapt resource value: 0x7f02007b
			public const int btn_prev_news_click = 2130837627;

			// aapt resource value: 0x7f02007c
			public const int btn_prev_news_disable = 2130837628;

			// aapt resource value: 0x7f02007d
			public const int button = 2130837629;

			// aapt resource value: 0x7f02007e
			public const int buttons = 2130837630;

			// aapt resource value: 0x7f02007f
			public const int calculated_bets = 2130837631;

			// aapt resource value: 0x7f020080
			public const int calendar_bg_selector = 2130837632;

			// aapt resource value: 0x7f020081
			public const int cart = 2130837633;

			// aapt resource value: 0x7f020082
			public const int cart_empty = 2130837634;

			// aapt resource value: 0x7f020083
			public const int checkbox_checked = 2130837635;

			// aapt resource value: 0x7f020084
			public const int checkbox_checked_blk = 2130837636;

			// aapt resource value: 0x7f020085
			public const int checkbox_checked_top = 2130837637;

			// aapt resource value: 0x7f020086
			public const int checkbox_unchecked = 2130837638;

			// aapt resource value: 0x7f020087
			public const int checkbox_unchecked_blk = 2130837639;

			// aapt resource value: 0x7f020088
			public const int checkbox_unchecked_top = 2130837640;

			// aapt resource value: 0x7f020089
			public const int click_highlighted = 2130837641;

			// aapt resource value: 0x7f02008a
			public const int common_full_open_on_phone = 2130837642;

			// aapt resource value: 0x7f02008b
			public const int common_google_signin_btn_icon_dark = 2130837643;

			// aapt resource value: 0x7f02008c
			public const int common_google_signin_btn_icon_dark_focused = 2130837644;

			// aapt resource value: 0x7f02008d
			public const int common_google_signin_btn_icon_dark_normal = 2130837645;

			// aapt resource value: 0x7f02008e
			public const int common_google_signin_btn_icon_dark_normal_background = 2130837646;

			// aapt resource value: 0x7f02008f
			public const int common_google_signin_btn_icon_disabled = 2130837647;

			// aapt resource value: 0x7f020090
			public const int common_google_signin_btn_icon_light = 2130837648;

			// aapt resource value: 0x7f020091
			public const int common_google_signin_btn_icon_light_focused = 2130837649;

			// aapt resource value: 0x7f020092
			public const int common_google_signin_btn_icon_light_normal = 2130837650;

			// aapt resource value: 0x7f020093
			public const int common_google_signin_btn_icon_light_normal_background = 2130837651;

			// aapt resource value: 0x7f020094
			public const int common_google_signin_btn_text_dark = 2130837652;

			// aapt resource value: 0x7f020095
			public const int common_google_signin_btn_text_dark_focused = 2130837653;

			// aapt resource value: 0x7f020096
			public const int common_google_signin_btn_text_dark_normal = 2130837654;

			// aapt resource value: 0x7f020097
			public const int common_google_signin_btn_text_dark_normal_background = 2130837655;

			// aapt resource value: 0x7f020098
			public const int common_google_signin_btn_text_disabled = 2130837656;

			// aapt resource value: 0x7f020099
			public const int common_google_signin_btn_text_light = 2130837657;

			// aapt resource value: 0x7f02009a
			public const int common_google_signin_btn_text_light_focused = 2130837658;

			// aapt resource value: 0x7f02009b
			public const int common_google_signin_btn_text_light_normal = 2130837659;

			// aapt resource value: 0x7f02009c
			public const int common_google_signin_btn_text_light_normal_background = 2130837660;

			// aapt resource value: 0x7f02009d
			public const int container = 2130837661;

			// aapt resource value: 0x7f02009e
			public const int custom_checkbox = 2130837662;

			// aapt resource value: 0x7f02009f
			public const int custom_checkbox_centered = 2130837663;

			// aapt resource value: 0x7f0200a0
			public const int custom_checkbox_centered_black = 2130837664;

			// aapt resource value: 0x7f0200a1
			public const int date_button = 2130837665;

			// aapt resource value: 0x7f0200a2
			public const int date_button_text = 2130837666;

			// aapt resource value: 0x7f0200a3
			public const int default_sport_ico = 2130837667;

			// aapt resource value: 0x7f0200a4
			public const int default_sport_ico_large = 2130837668;

			// aapt resource value: 0x7f0200a5
			public const int design_bottom_navigation_item_background = 2130837669;

			// aapt resource value: 0x7f0200a6
			public const int design_fab_background = 2130837670;

			// aapt resource value: 0x7f0200a7
			public const int design_ic_visibility = 2130837671;

			// aapt resource value: 0x7f0200a8
			public const int design_ic_visibility_off = 2130837672;

			// aapt resource value: 0x7f0200a9
			public const int design_password_eye = 2130837673;

			// aapt resource value: 0x7f0200aa
			public const int design_snackbar_background = 2130837674;

			// aapt resource value: 0x7f0200ab
			public const int down_arr = 2130837675;

			// aapt resource value: 0x7f0200ac
			public const int down_arr_sized = 2130837676;

			// aapt resource value: 0x7f0200ad
			public const int drawer_shadow_dark = 2130837677;

			// aapt resource value: 0x7f0200ae
			public const int drawer_shadow_light = 2130837678;

			// aapt resource value: 0x7f0200af
			public const int empty_divider = 2130837679;

			// aapt resource value: 0x7f0200b0
			public const int en = 2130837680;

			// aapt resource value: 0x7f0200b1
			public const int even_clickable_row = 2130837681;

			// aapt resource value: 0x7f0200b2
			public const int event_data_red_selector = 2130837682;

			// aapt resource value: 0x7f0200b3
			public const int event_data_selector = 2130837683;

			// aapt resource value: 0x7f0200b4
			public const int event_title_selector = 2130837684;

			// aapt resource value: 0x7f0200b5
			public const int exit_app = 2130837685;

			// aapt resource value: 0x7f0200b6
			public const int exit_menu = 2130837686;

			// aapt resource value: 0x7f0200b7
			public const int fast_bet_ico = 2130837687;

			// aapt resource value: 0x7f0200b8
			public const int fast_bet_ico_inactive = 2130837688;

			// aapt resource value: 0x7f0200b9
			public const int fin_actions = 2130837689;

			// aapt resource value: 0x7f0200ba
			public const int first_scr_bets = 2130837690;

			// aapt resource value: 0x7f0200bb
			public const int first_scr_calendar = 2130837691;

			// aapt resource value: 0x7f0200bc
			public const int first_scr_help = 2130837692;

			// aapt resource value: 0x7f0200bd
			public const int first_scr_live_bets = 2130837693;

			// aapt resource value: 0x7f0200be
			public const int first_scr_live_calendar = 2130837694;

			// aapt resource value: 0x7f0200bf
			public const int first_scr_live_result = 2130837695;

			// aapt resource value: 0x7f0200c0
			public const int first_scr_news = 2130837696;

			// aapt resource value: 0x7f0200c1
			public const int first_scr_result = 2130837697;

			// aapt resource value: 0x7f0200c2
			public const int first_scr_results = 2130837698;

			// aapt resource value: 0x7f0200c3
			public const int first_scr_settings = 2130837699;

			// aapt resource value: 0x7f0200c4
			public const int first_scr_toto = 2130837700;

			// aapt resource value: 0x7f0200c5
			public const int googleg_disabled_color_18 = 2130837701;

			// aapt resource value: 0x7f0200c6
			public const int googleg_standard_color_18 = 2130837702;

			// aapt resource value: 0x7f0200c7
			public const int group_indicator = 2130837703;

			// aapt resource value: 0x7f0200c8
			public const int head_ptrn = 2130837704;

			// aapt resource value: 0x7f0200c9
			public const int hockeyapp_btn_background = 2130837705;

			// aapt resource value: 0x7f0200ca
			public const int ic_action_cancel = 2130837706;

			// aapt resource value: 0x7f0200cb
			public const int ic_action_collapse = 2130837707;

			// aapt resource value: 0x7f0200cc
			public const int ic_action_discard = 2130837708;

			// aapt resource value: 0x7f0200cd
			public const int ic_action_email = 2130837709;

			// aapt resource value: 0x7f0200ce
			public const int ic_action_event = 2130837710;

			// aapt resource value: 0x7f0200cf
			public const int ic_action_expand = 2130837711;

			// aapt resource value: 0x7f0200d0
			public const int ic_action_filter = 2130837712;

			// aapt resource value: 0x7f0200d1
			public const int ic_action_filter_disabled = 2130837713;

			// aapt resource value: 0x7f0200d2
			public const int ic_action_flash_off = 2130837714;

			// aapt resource value: 0x7f0200d3
			public const int ic_action_flash_on = 2130837715;

			// aapt resource value: 0x7f0200d4
			public const int ic_action_important = 2130837716;

			// aapt resource value: 0x7f0200d5
			public const int ic_action_new = 2130837717;

			// aapt resource value: 0x7f0200d6
			public const int ic_action_overflow = 2130837718;

			// aapt resource value: 0x7f0200d7
			public const int ic_action_person = 2130837719;

			// aapt resource value: 0x7f0200d8
			public const int ic_action_refresh = 2130837720;

			// aapt resource value: 0x7f0200d9
			public const int ic_action_remove = 2130837721;

			// aapt resource value: 0x7f0200da
			public const int ic_action_save = 2130837722;

			// aapt resource value: 0x7f0200db
			public const int ic_action_select_all = 2130837723;

			// aapt resource value: 0x7f0200dc
			public const int ic_action_settings = 2130837724;

			// aapt resource value: 0x7f0200dd
			public const int ic_action_warning = 2130837725;

			// aapt resource value: 0x7f0200de
			public const int ic_clock = 2130837726;

			// aapt resource value: 0x7f0200df
			public const int ic_download = 2130837727;

			// aapt resource value: 0x7f0200e0
			public const int ic_drawer = 2130837728;

			// aapt resource value: 0x7f0200e1
			public const int ic_open_in_new = 2130837729;

			// aapt resource value: 0x7f0200e2
			public const int ico_cart_btn = 2130837730;

			// aapt resource value: 0x7f0200e3
			public const int ico_live_cart_btn = 2130837731;

			// aapt resource value: 0x7f0200e4
			public const int ico_profile_btn = 2130837732;

			// aapt resource value: 0x7f0200e5
			public const int ico_sport_white_1 = 2130837733;

			// aapt resource value: 0x7f0200e6
			public const int ico_sport_white_10 = 2130837734;

			// aapt resource value: 0x7f0200e7
			public const int ico_sport_white_11 = 2130837735;

			// aapt resource value: 0x7f0200e8
			public const int ico_sport_white_12 = 2130837736;

			// aapt resource value: 0x7f0200e9
			public const int ico_sport_white_13 = 2130837737;

			// aapt resource value: 0x7f0200ea
			public const int ico_sport_white_14 = 2130837738;

			// aapt resource value: 0x7f0200eb
			public const int ico_sport_white_15 = 2130837739;

			// aapt resource value: 0x7f0200ec
			public const int ico_sport_white_16 = 2130837740;

			// aapt resource value: 0x7f0200ed
			public const int ico_sport_white_17 = 2130837741;

			// aapt resource value: 0x7f0200ee
			public const int ico_sport_white_18 = 2130837742;

			// aapt resource value: 0x7f0200ef
			public const int ico_sport_white_19 = 2130837743;

			// aapt resource value: 0x7f0200f0
			public const int ico_sport_white_2 = 2130837744;

			// aapt resource value: 0x7f0200f1
			public const int ico_sport_white_20 = 2130837745;

			// aapt resource value: 0x7f0200f2
			public const int ico_sport_white_21 = 2130837746;

			// aapt resource value: 0x7f0200f3
			public const int ico_sport_white_23 = 2130837747;

			// aapt resource value: 0x7f0200f4
			public const int ico_sport_white_24 = 2130837748;

			// aapt resource value: 0x7f0200f5
			public const int ico_sport_white_26 = 2130837749;

			// aapt resource value: 0x7f0200f6
			public const int ico_sport_white_3 = 2130837750;

			// aapt resource value: 0x7f0200f7
			public const int ico_sport_white_34 = 2130837751;

			// aapt resource value: 0x7f0200f8
			public const int ico_sport_white_35 = 2130837752;

			// aapt resource value: 0x7f0200f9
			public const int ico_sport_white_36 = 2130837753;

			// aapt resource value: 0x7f0200fa
			public const int ico_sport_white_37 = 2130837754;

			// aapt resource value: 0x7f0200fb
			public const int ico_sport_white_38 = 2130837755;

			// aapt resource value: 0x7f0200fc
			public const int ico_sport_white_39 = 2130837756;

			// aapt resource value: 0x7f0200fd
			public const int ico_sport_white_4 = 2130837757;

			// aapt resource value: 0x7f0200fe
			public const int ico_sport_white_40 = 2130837758;

			// aapt resource value: 0x7f0200ff
			public const int ico_sport_white_41 = 2130837759;

			// aapt resource value: 0x7f020100
			public const int ico_sport_white_42 = 2130837760;

			// aapt resource value: 0x7f020101
			public const int ico_sport_white_43 = 2130837761;

			// aapt resource value: 0x7f020102
			public const int ico_sport_white_44 = 2130837762;

			// aapt resource value: 0x7f020103
			public const int ico_sport_white_45 = 2130837763;

			// aapt resource value: 0x7f020104
			public const int ico_sport_white_46 = 2130837764;

			// aapt resource value: 0x7f020105
			public const int ico_sport_white_47 = 2130837765;

			// aapt resource value: 0x7f020106
			public const int ico_sport_white_48 = 2130837766;

			// aapt resource value: 0x7f020107
			public const int ico_sport_white_49 = 2130837767;

			// aapt resource value: 0x7f020108
			public const int ico_sport_white_5 = 2130837768;

			// aapt resource value: 0x7f020109
			public const int ico_sport_white_50 = 2130837769;

			// aapt resource value: 0x7f02010a
			public const int ico_sport_white_51 = 2130837770;

			// aapt resource value: 0x7f02010b
			public const int ico_sport_white_52 = 2130837771;

			// aapt resource value: 0x7f02010c
			public const int ico_sport_white_53 = 2130837772;

			// aapt resource value: 0x7f02010d
			public const int ico_sport_white_54 = 2130837773;

			// aapt resource value: 0x7f02010e
			public const int ico_sport_white_55 = 2130837774;

			// aapt resource value: 0x7f02010f
			public const int ico_sport_white_56 = 2130837775;

			// aapt resource value: 0x7f020110
			public const int ico_sport_white_57 = 2130837776;

			// aapt resource value: 0x7f020111
			public const int ico_sport_white_58 = 2130837777;

			// aapt resource value: 0x7f020112
			public const int ico_sport_white_59 = 2130837778;

			// aapt resource value: 0x7f020113
			public const int ico_sport_white_6 = 2130837779;

			// aapt resource value: 0x7f020114
			public const int ico_sport_white_60 = 2130837780;

			// aapt resource value: 0x7f020115
			public const int ico_sport_white_61 = 2130837781;

			// aapt resource value: 0x7f020116
			public const int ico_sport_white_62 = 2130837782;

			// aapt resource value: 0x7f020117
			public const int ico_sport_white_63 = 2130837783;

			// aapt resource value: 0x7f020118
			public const int ico_sport_white_65 = 2130837784;

			// aapt resource value: 0x7f020119
			public const int ico_sport_white_66 = 2130837785;

			// aapt resource value: 0x7f02011a
			public const int ico_sport_white_67 = 2130837786;

			// aapt resource value: 0x7f02011b
			public const int ico_sport_white_68 = 2130837787;

			// aapt resource value: 0x7f02011c
			public const int ico_sport_white_69 = 2130837788;

			// aapt resource value: 0x7f02011d
			public const int ico_sport_white_7 = 2130837789;

			// aapt resource value: 0x7f02011e
			public const int ico_sport_white_70 = 2130837790;

			// aapt resource value: 0x7f02011f
			public const int ico_sport_white_71 = 2130837791;

			// aapt resource value: 0x7f020120
			public const int ico_sport_white_72 = 2130837792;

			// aapt resource value: 0x7f020121
			public const int ico_sport_white_73 = 2130837793;

			// aapt resource value: 0x7f020122
			public const int ico_sport_white_74 = 2130837794;

			// aapt resource value: 0x7f020123
			public const int ico_sport_white_75 = 2130837795;

			// aapt resource value: 0x7f020124
			public const int ico_sport_white_8 = 2130837796;

			// aapt resource value: 0x7f020125
			public const int ico_sport_white_9 = 2130837797;

			// aapt resource value: 0x7f020126
			public const int items_count = 2130837798;

			// aapt resource value: 0x7f020127
			public const int launcher_logo_beltetra = 2130837799;

			// aapt resource value: 0x7f020128
			public const int launcher_logo_beltetra_no_back = 2130837800;

			// aapt resource value: 0x7f020129
			public const int left_dashes = 2130837801;

			// aapt resource value: 0x7f02012a
			public const int left_stroke = 2130837802;

			// aapt resource value: 0x7f02012b
			public const int lightblue_stroke = 2130837803;

			// aapt resource value: 0x7f02012c
			public const int list_arrow = 2130837804;

			// aapt resource value: 0x7f02012d
			public const int list_selector = 2130837805;

			// aapt resource value: 0x7f02012e
			public const int list_view_dashes = 2130837806;

			// aapt resource value: 0x7f02012f
			public const int live_bets = 2130837807;

			// aapt resource value: 0x7f020130
			public const int live_calendar = 2130837808;

			// aapt resource value: 0x7f020131
			public const int live_cart = 2130837809;

			// aapt resource value: 0x7f020132
			public const int live_help = 2130837810;

			// aapt resource value: 0x7f020133
			public const int live_results = 2130837811;

			// aapt resource value: 0x7f020134
			public const int live_scores_text_selector = 2130837812;

			// aapt resource value: 0x7f020135
			public const int loss_bet_bg = 2130837813;

			// aapt resource value: 0x7f020136
			public const int main_badge = 2130837814;

			// aapt resource value: 0x7f020137
			public const int main_button = 2130837815;

			// aapt resource value: 0x7f020138
			public const int main_live_badge = 2130837816;

			// aapt resource value: 0x7f020139
			public const int main_news_button = 2130837817;

			// aapt resource value: 0x7f02013a
			public const int main_next_news_button = 2130837818;

			// aapt resource value: 0x7f02013b
			public const int main_prev_news_button = 2130837819;

			// aapt resource value: 0x7f02013c
			public const int main_sub_button = 2130837820;

			// aapt resource value: 0x7f02013d
			public const int megaphone_payment_logo = 2130837821;

			// aapt resource value: 0x7f02013e
			public const int messange_ico = 2130837822;

			// aapt resource value: 0x7f02013f
			public const int moneyback_bet_bg = 2130837823;

			// aapt resource value: 0x7f020140
			public const int mts_payment_logo = 2130837824;

			// aapt resource value: 0x7f020141
			public const int navigation_empty_icon = 2130837825;

			// aapt resource value: 0x7f020142
			public const int notification_action_background = 2130837826;

			// aapt resource value: 0x7f020143
			public const int notification_bg = 2130837827;

			// aapt resource value: 0x7f020144
			public const int notification_bg_low = 2130837828;

			// aapt resource value: 0x7f020145
			public const int notification_bg_low_normal = 2130837829;

			// aapt resource value: 0x7f020146
			public const int notification_bg_low_pressed = 2130837830;

			// aapt resource value: 0x7f020147
			public const int notification_bg_normal = 2130837831;

			// aapt resource value: 0x7f020148
			public const int notification_bg_normal_pressed = 2130837832;

			// aapt resource value: 0x7f020149
			public const int notification_icon_background = 2130837833;

			// aapt resource value: 0x7f020177
			public const int notification_template_icon_bg = 2130837879;

			// aapt resource value: 0x7f020178
			public const int notification_template_icon_low_bg = 2130837880;

			// aapt resource value: 0x7f02014a
			public const int notification_tile_bg = 2130837834;

			// aapt resource value: 0x7f02014b
			public const int notify_panel_notification_icon_bg = 2130837835;

			// aapt resource value: 0x7f02014c
			public const int odd_clickable_row = 2130837836;

			// aapt resource value: 0x7f02014d
			public const int odinars_only_bg = 2130837837;

			// aapt resource value: 0x7f02014e
			public const int only_single_ico = 2130837838;

			// aapt resource value: 0x7f02014f
			public const int page_buttons = 2130837839;

			// aapt resource value: 0x7f020150
			public const int pay_systems = 2130837840;

			// aapt resource value: 0x7f020151
			public const int payment_add = 2130837841;

			// aapt resource value: 0x7f020152
			public const int payment_out = 2130837842;

			// aapt resource value: 0x7f020153
			public const int payment_rem = 2130837843;

			// aapt resource value: 0x7f020154
			public const int pays_history = 2130837844;

			// aapt resource value: 0x7f020155
			public const int pps = 2130837845;

			// aapt resource value: 0x7f020156
			public const int profile_menu = 2130837846;

			// aapt resource value: 0x7f020157
			public const int results = 2130837847;

			// aapt resource value: 0x7f020158
			public const int selector = 2130837848;

			// aapt resource value: 0x7f020159
			public const int settings = 2130837849;

			// aapt resource value: 0x7f02015a
			public const int shadow = 2130837850;

			// aapt resource value: 0x7f02015b
			public const int shadow_inverted = 2130837851;

			// aapt resource value: 0x7f02015c
			public const int stat_icon = 2130837852;

			// aapt resource value: 0x7f02015d
			public const int stats = 2130837853;

			// aapt resource value: 0x7f02015e
			public const int tab_background_select = 2130837854;

			// aapt resource value: 0x7f02015f
			public const int text_selector = 2130837855;

			// aapt resource value: 0x7f020160
			public const int text_selector_darkblue = 2130837856;

			// aapt resource value: 0x7f020161
			public const int tiled_background = 2130837857;

			// aapt resource value: 0x7f020162
			public const int tooltip_frame_dark = 2130837858;

			// aapt resource value: 0x7f020163
			public const int tooltip_frame_light = 2130837859;

			// aapt resource value: 0x7f020164
			public const int top_cart_ico = 2130837860;

			// aapt resource value: 0x7f020165
			public const int top_collapseall_ico = 2130837861;

			// aapt resource value: 0x7f020166
			public const int top_dashes = 2130837862;

			// aapt resource value: 0x7f020167
			public const int top_expandall_ico = 2130837863;

			// aapt resource value: 0x7f020168
			public const int top_filter_ico = 2130837864;

			// aapt resource value: 0x7f020169
			public const int top_filter_ico_inactive = 2130837865;

			// aapt resource value: 0x7f02016a
			public const int top_live_cart_ico = 2130837866;

			// aapt resource value: 0x7f02016b
			public const int top_menu_lng_en = 2130837867;

			// aapt resource value: 0x7f02016c
			public const int top_menu_lng_mk = 2130837868;

			// aapt resource value: 0x7f02016d
			public const int top_menu_lng_ru = 2130837869;

			// aapt resource value: 0x7f02016e
			public const int top_refresh_ico = 2130837870;

			// aapt resource value: 0x7f02016f
			public const int top_thin_stroke = 2130837871;

			// aapt resource value: 0x7f020170
			public const int top_verticaldots_ico = 2130837872;

			// aapt resource value: 0x7f020171
			public const int toto = 2130837873;

			// aapt resource value: 0x7f020172
			public const int toto_random = 2130837874;

			// aapt resource value: 0x7f020173
			public const int up_arr = 2130837875;

			// aapt resource value: 0x7f020174
			public const int up_arr_sized = 2130837876;

			// aapt resource value: 0x7f020175
			public const int white_bg_bottom_dashes = 2130837877;

			// aapt resource value: 0x7f020176
			public const int win_bet_bg = 2130837878;

			public const int ClosedCouponOutcomeEvenRowBackgroundShape = 2130837887;
			public const int ClosedCouponOutcomeOddRowBackgroundShape = 2130837888;
			public const int EventItem = 2130837889;
			public const int EventItem_darker = 2130837890;
			public const int ExpandableListDarkBackground = 2130837891;
			public const int ExpandableListLightBackground = 2130837892;
			public const int ListEvenBackGroundColor = 2130837893;
			public const int ListItemColor1 = 2130837894;
			public const int ListItemColor2 = 2130837895;
			public const int ListNewsOddBackGroundColor = 2130837896;
			public const int LosingCoupon = 2130837897;
			public const int PartialWinningCoupon = 2130837898;
			public const int SportType0 = 2130837899;
			public const int Sport_Undefined = 2130837900;
			public const int WinningCoupon = 2130837901;
			public const int _s26_OtherBck = 2130837902;
			public const int actionbar_calendar = 2130837903;
			public const int baseline_done_24 = 2130837904;
			public const int bc_small_icon = 2130837905;
			public const int bet_menu_selector = 2130837906;
			public const int bg_list_item_dark = 2130837907;
			public const int bg_list_item_light = 2130837908;
			public const int bl_odd_selected = 2130837909;
			public const int blackgradient = 2130837910;
			public const int calendar_colored = 2130837911;
			public const int calendar_white = 2130837912;
			public const int cart_white_24dp = 2130837913;
			public const int cell_background = 2130837914;
			public const int cell_border = 2130837915;
			public const int close = 2130837916;
			public const int container1 = 2130837917;
			public const int container2 = 2130837918;
			public const int cup_icon_24dp = 2130837919;
			public const int defaultsport = 2130837920;
			public const int dev_bubbles = 2130837921;
			public const int dev_eye_off = 2130837922;
			public const int dev_eye_off_in_text = 2130837923;
			public const int dev_ribbon = 2130837924;
			public const int dev_scores_by_match = 2130837925;
			public const int divider = 2130837926;
			public const int drawer_shadow = 2130837927;
			public const int dve_scores_eye = 2130837928;
			public const int empty_won_tickets_hint = 2130837929;
			public const int eventDarkBG = 2130837930;
			public const int eventLightBG = 2130837931;
			public const int expandable_listview_row_selector = 2130837932;
			public const int expandable_listview_row_selector_dark = 2130837933;
			public const int graygradient = 2130837934;
			public const int greengradient = 2130837935;
			public const int grey_menu_misho = 2130837936;
			public const int gridlistitemselector = 2130837937;
			public const int gridlistitemselector_grey = 2130837938;
			public const int iDropButtonActive_Arrow = 2130837939;
			public const int iDropButton_Arrow = 2130837940;
			public const int ic_action_cart = 2130837941;
			public const int ic_action_select = 2130837942;
			public const int ic_actionbar_close = 2130837943;
			public const int ic_cart = 2130837944;
			public const int ic_filter = 2130837945;
			public const int ic_filter_active = 2130837946;
			public const int ic_filter_off = 2130837947;
			public const int ic_filter_on = 2130837948;
			public const int ic_filter_selected = 2130837949;
			public const int ic_menu_flame = 2130837950;
			public const int ic_menu_flameselected = 2130837951;
			public const int ic_stat_hybrid = 2130837952;
			public const int ic_white_filter_list_black_24dp = 2130837953;
			public const int ic_white_filter_list_black_24dp_active = 2130837954;
			public const int ic_white_flash_off_black_24dp = 2130837955;
			public const int ic_white_flash_on_black_24dp = 2130837956;
			public const int icon_about = 2130837957;
			public const int icon_calendar = 2130837958;
			public const int icon_cashin_white = 2130837959;
			public const int icon_cashout_white = 2130837960;
			public const int icon_exit = 2130837961;
			public const int icon_helpdesk = 2130837962;
			public const int icon_list_white = 2130837963;
			public const int icon_location = 2130837964;
			public const int icon_menu_notification = 2130837965;
			public const int icon_mncalendar = 2130837966;
			public const int icon_mnline = 2130837967;
			public const int icon_mnmytoto = 2130837968;
			public const int icon_mnscores = 2130837969;
			public const int icon_other = 2130837970;
			public const int icon_rules_with_star_white = 2130837971;
			public const int icon_scores = 2130837972;
			public const int list_body_shadow_bg_gray = 2130837973;
			public const int no_flag = 2130837974;
			public const int notification_close_icon = 2130837975;
			public const int notification_install_icon = 2130837976;
			public const int open = 2130837977;
			public const int profile_notif = 2130837978;
			public const int shadow_above = 2130837979;
			public const int shop_assistant_pressed = 2130837980;
			public const int shopping_cart = 2130837981;
			public const int shopping_ticket_grey_background = 2130837982;
			public const int shopping_ticket_white_background = 2130837983;
			public const int sport3 = 2130837984;
			public const int sport_default_icon = 2130837985;
			public const int table_row_back_v2_even_rect = 2130837986;
			public const int table_row_back_v2_odd_rect = 2130837987;
			public const int template_body_bg_shadows = 2130837988;
			public const int toolbar_cart_icon = 2130837989;
			public const int toto_exit = 2130837990;
			public const int tournaments_offers_listview_separator = 2130837991;
			public const int white_menu_misho = 2130837992;
			public const int yellowgradient = 2130837993;

			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Drawable()
			{
			}
		}

		public class Animation
		{
			public const int Slide_in_shake = 2130968576;
			public const int Slide_out_shake = 2130968577;
			public const int abc_fade_in = 2130968578;
			public const int abc_fade_out = 2130968579;
			public const int activity_back_in = 2130968580;
			public const int activity_back_out = 2130968581;
			public const int activity_close_enter_left = 2130968582;
			public const int activity_close_exit_right = 2130968583;
			public const int activity_fading_in = 2130968584;
			public const int activity_fading_out = 2130968585;
			public const int activity_open_enter_right = 2130968586;
			public const int activity_open_exit_left = 2130968587;
			public const int animSlideInLeft = 2130968588;
			public const int animSlideOutLeft = 2130968589;
			public const int anim_bcscreen_back_hide = 2130968590;
			public const int anim_bcscreen_back_show = 2130968591;
			public const int anim_bcscreen_hide = 2130968592;
			public const int anim_bcscreen_show = 2130968593;
			public const int anim_hold = 2130968594;
			public const int anim_no_animation = 2130968595;
			public const int anim_rotate_indefinitely_halfsecondperturn = 2130968596;
			public const int anim_slide_in_left = 2130968597;
			public const int anim_slide_in_request = 2130968598;
			public const int anim_slide_in_up = 2130968599;
			public const int anim_slide_out_down = 2130968600;
			public const int anim_slide_out_left = 2130968601;
			public const int anim_slide_out_request = 2130968602;
			public const int anim_slide_right = 2130968603;
			public const int clockwise = 2130968604;
			public const int close_main = 2130968605;
			public const int copyservershutohide = 2130968606;
			public const int enter_from_top = 2130968607;
			public const int exit_to_bottom = 2130968608;
			public const int exit_to_top = 2130968609;
			public const int fadein = 2130968610;
			public const int fadeout = 2130968611;
			public const int left_slide_out = 2130968612;
			public const int lefttoright = 2130968613;
			public const int my_anim = 2130968614;
			public const int my_anim_fadeout = 2130968615;
			public const int open_next = 2130968616;
			public const int right_slide_in = 2130968617;
			public const int rotation = 2130968618;
			public const int slide_enter_to_left = 2130968619;
			public const int slide_exit_to_left = 2130968620;
			public const int slide_in_left = 2130968621;
			public const int slide_in_right = 2130968622;
			public const int slide_out_left = 2130968623;
			public const int slide_out_right = 2130968624;
			public const int slide_to_down = 2130968625;
			public const int slide_to_up = 2130968626;
		}

		public class Animator
		{
			public const int fade_in = 2131034112;
			public const int fade_out = 2131034113;
		}

		public class Array
		{
			public const int history_time_filter_options = 2131099648;
			public const int peak_hour_filters_bet = 2131099649;
			public const int timefilter_champrs_entries = 2131099650;
		}

		public class Color
		{
			public const int bet_sport_max_win_black = 2131361792;
			public const int black = 2131361793;
			public const int clrStoped = 2131361794;
			public const int clrWhite = 2131361795;
			public const int dark_gray = 2131361796;
			public const int dark_green = 2131361797;
			public const int dark_yellow = 2131361798;
			public const int default_white = 2131361799;
			public const int live_scores_green_light = 2131361800;
			public const int live_scores_red_light = 2131361801;
			public const int loss = 2131361802;
			public const int money_back = 2131361803;
			public const int payment_group_back = 2131361804;
			public const int primaryColor = 2131361805;
			public const int red = 2131361806;
			public const int refresher_scheme1 = 2131361807;
			public const int refresher_scheme2 = 2131361808;
			public const int refresher_scheme3 = 2131361809;
			public const int refresher_scheme4 = 2131361810;
			public const int text_lightBlue = 2131361811;
			public const int event_values_background = 2131361904;
			public const int text_lightGray = 2131361812;
			public const int win = 2131361813;
		}

		public class Mipmap
		{
			public const int light_rowselector = 2131558400;
			public const int transparent_rowselector = 2131558401;
		}

		public class Style
		{
			public const int VIPAdd = 2131623936;
			public const int VIPRemove = 2131623937;
		}

		public class Transition
		{
			public const int pull_up_from_bottom = 2131689472;
			public const int push_down_from_top = 2131689473;
		}

		public class Xml
		{
			public const int file_paths = 2131755009;
			public const int Preferences = 2131755008;
		}
	}
}

#pragma warning restore 1591

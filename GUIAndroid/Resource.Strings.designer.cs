#pragma warning disable 1591

namespace GUIAndroid {
	
	
	public partial class Resource {
		public partial class String {
			public const int AboutTitle = 2131231075;
			
			public const int Account = 2131230869;
			
			public const int AccountAuthorization = 2131230881;
			
			public const int AccountHistory = 2131230875;
			
			public const int ActiveBets = 2131230877;
			
			public const int Amount = 2131231091;
			
			public const int AskToClearLiveCart = 2131230887;
			
			public const int Autologin = 2131231183;
			
			public const int BasketTitle = 2131230874;
			
			public const int BetsChampionshipsTitle = 2131231074;
			
			public const int BetsEventValuesTitle = 2131231072;
			
			public const int BetsEventsListTitle = 2131231070;
			
			public const int BetsSportTypesTitle = 2131231066;
			
			public const int BetsTitle = 2131231071;
			
			public const int CalculatedBets = 2131230876;
			
			public const int Cash = 2131230880;
			
			public const int CassesTitle = 2131231017;
			
			public const int CouponeNumber = 2131231081;
			
			public const int DECLINED = 2131231229;
			
			public const int Deposit = 2131230879;
			
			public const int DoLogin = 2131230882;
			
			public const int DrawerClose = 2131231087;
			
			public const int DrawerOpen = 2131231086;
			
			public const int Email = 2131230871;
			
			public const int EmptyBetsChampionshipsReceived = 2131231101;
			
			public const int EmptyBetsEventsReceived = 2131231102;
			
			public const int EmptyBetsSportTypesReceived = 2131231100;
			
			public const int EmptyLiveScoreDataReceived = 2131231096;
			
			public const int EmptyScoreDataReceived = 2131231095;
			
			public const int EventsNotFound = 2131231079;
			
			public const int ForgotPassword = 2131230885;
			
			public const int HelpdeskTitle = 2131231292;
			
			public const int LiveBetsEventValuesTitle = 2131231073;
			
			public const int LiveBetsEventsListTitle = 2131231068;
			
			public const int LiveBetsSportTypesTitle = 2131231067;
			
			public const int LiveBetsTitle = 2131231069;
			
			public const int LiveScoresTitle = 2131231048;
			
			public const int Login = 2131230870;
			
			public const int MinutesShort = 2131231076;
			
			public const int Next = 2131231065;
			
			public const int NoResultsMatchingFilter = 2131231202;
			
			public const int Notifications = 2131231062;
			
			public const int OperationNumber = 2131231080;
			
			public const int OperationType = 2131231083;
			
			public const int PENDING = 2131231230;
			
			public const int Password = 2131230884;
			
			public const int Prev = 2131231214;
			
			public const int Register = 2131230886;
			
			public const int RulesTitle = 2131231018;
			
			public const int Score = 2131231077;
			
			public const int ScoresTitle = 2131231049;
			
			public const int SetDateForScores = 2131231088;
			
			public const int Settings = 2131231078;
			
			public const int Show = 2131231180;
			
			public const int Show_notifications = 2131231063;
			
			public const int State = 2131231092;
			
			public const int Sum = 2131231090;
			
			public const int Time = 2131231082;
			
			public const int Type = 2131231093;
			
			public const int Username = 2131230883;
			
			public const int VIP = 2131230950;
			
			public const int Withdraw = 2131230878;
			
			public const int abc_action_bar_home_description = 2131230739;
			
			public const int abc_action_bar_up_description = 2131230740;
			
			public const int abc_action_menu_overflow_description = 2131230741;
			
			public const int abc_action_mode_done = 2131230742;
			
			public const int abc_activity_chooser_view_see_all = 2131230743;
			
			public const int abc_activitychooserview_choose_application = 2131230744;
			
			public const int abc_capital_off = 2131230745;
			
			public const int abc_capital_on = 2131230746;
			
			public const int abc_font_family_body_1_material = 2131230757;
			
			public const int abc_font_family_body_2_material = 2131230758;
			
			public const int abc_font_family_button_material = 2131230759;
			
			public const int abc_font_family_caption_material = 2131230760;
			
			public const int abc_font_family_display_1_material = 2131230761;
			
			public const int abc_font_family_display_2_material = 2131230762;
			
			public const int abc_font_family_display_3_material = 2131230763;
			
			public const int abc_font_family_display_4_material = 2131230764;
			
			public const int abc_font_family_headline_material = 2131230765;
			
			public const int abc_font_family_menu_material = 2131230766;
			
			public const int abc_font_family_subhead_material = 2131230767;
			
			public const int abc_font_family_title_material = 2131230768;
			
			public const int abc_search_hint = 2131230747;
			
			public const int abc_searchview_description_clear = 2131230748;
			
			public const int abc_searchview_description_query = 2131230749;
			
			public const int abc_searchview_description_search = 2131230750;
			
			public const int abc_searchview_description_submit = 2131230751;
			
			public const int abc_searchview_description_voice = 2131230752;
			
			public const int abc_shareactionprovider_share_with = 2131230753;
			
			public const int abc_shareactionprovider_share_with_application = 2131230754;
			
			public const int abc_toolbar_collapse_description = 2131230755;
			
			public const int accessibleBalance = 2131230900;
			
			public const int accountDepositType = 2131230927;
			
			public const int accountInfo = 2131231130;
			
			public const int accountIsBlocked = 2131231173;
			
			public const int accountNr = 2131231179;
			
			public const int accountNumber = 2131231151;
			
			public const int accountWithdrawType = 2131230928;
			
			public const int addingBetToCart = 2131230914;
			
			public const int after = 2131230946;
			
			public const int agree_coeff_increase_summary = 2131230956;
			
			public const int agree_coeff_increase_title = 2131230955;
			
			public const int all_events = 2131231339;
			
			public const int all_news = 2131231340;
			
			public const int alreadyLive = 2131231171;
			
			public const int apiCallProblem = 2131231217;
			
			public const int app_name = 2131230782;
			
			public const int appbar_scrolling_view_behavior = 2131230769;
			
			public const int applicationError = 2131231219;
			
			public const int applicationExit = 2131231208;
			
			public const int applicationLanguage = 2131231336;
			
			public const int applicationMajorUpdateIsRequired = 2131231220;
			
			public const int applicationUpdateIsAvailable = 2131231157;
			
			public const int apply = 2131230999;
			
			public const int apply_new_settings = 2131231002;
			
			public const int areYouSureToMakeQuickBet = 2131230929;
			
			public const int askToClearCart = 2131230905;
			
			public const int attention = 2131230988;
			
			public const int authorizationError = 2131231166;
			
			public const int authorizationFromThisAppIsProhibited = 2131231224;
			
			public const int authorizationNeeded = 2131231189;
			
			public const int authorization_btn_title = 2131231099;
			
			public const int authorizing = 2131231167;
			
			public const int available = 2131231132;
			
			public const int availableBalance = 2131230918;
			
			public const int balance = 2131230912;
			
			public const int balanceExeeded = 2131230898;
			
			public const int basket_btn_title = 2131231053;
			
			public const int belCurrencyIsNotAvailable = 2131230936;
			
			public const int bet = 2131231123;
			
			public const int betActionsIsUnavailable = 2131231117;
			
			public const int betAddedToCartTemplate = 2131230892;
			
			public const int betForThisEventIsAlreadyInCart = 2131230907;
			
			public const int betInCartIsReplaced = 2131230902;
			
			public const int betInCartIsReplacedTemplate = 2131230903;
			
			public const int betIsCancelled = 2131230904;
			
			public const int betIsNotAllowedDueToPassportInfo = 2131231116;
			
			public const int betIsRemoved = 2131231228;
			
			public const int betMark = 2131231286;
			
			public const int betNumber = 2131231033;
			
			public const int betSum = 2131231182;
			
			public const int betSumAndBetsCount = 2131231287;
			
			public const int betType = 2131231203;
			
			public const int bet_added_to_basket = 2131230872;
			
			public const int beltetraNotification = 2131230939;
			
			public const int beltetraSeversAreUnavailable = 2131231248;
			
			public const int bets = 2131231272;
			
			public const int betsAccepted = 2131231266;
			
			public const int betsCnt = 2131231282;
			
			public const int betsCountLessThan14 = 2131231278;
			
			public const int bets_btn_title = 2131231044;
			
			public const int bettingIsFinished = 2131231163;
			
			public const int bettingIsSuspended = 2131231159;
			
			public const int bettingIsWaitingForEventPause = 2131231164;
			
			public const int bonus = 2131231135;
			
			public const int bonus_percent_format = 2131230958;
			
			public const int bottom_sheet_behavior = 2131230770;
			
			public const int calcualtedBets = 2131231129;
			
			public const int calcualtedBetsListIsEmpty = 2131231128;
			
			public const int callingForOperator = 2131231306;
			
			public const int cancel = 2131231000;
			
			public const int canceled = 2131231137;
			
			public const int cart = 2131230893;
			
			public const int cartCheckouted = 2131230910;
			
			public const int cartIsAlreadyCheckouted = 2131230931;
			
			public const int cartIsCheckouted = 2131230899;
			
			public const int cartIsEmpty = 2131230890;
			
			public const int cartIsOutdated = 2131230930;
			
			public const int cart_checkout_preferences = 2131230954;
			
			public const int championship = 2131231140;
			
			public const int character_counter_pattern = 2131230771;
			
			public const int checkForUpdates = 2131231254;
			
			public const int checkout = 2131231032;
			
			public const int checkoutFailed = 2131230901;
			
			public const int checkoutVIP = 2131231231;
			
			public const int checkout_completed = 2131230977;
			
			public const int checkout_in_progress = 2131230974;
			
			public const int checkout_in_progress_title = 2131230975;
			
			public const int clear = 2131231105;
			
			public const int clearCartAfterCheckout = 2131230913;
			
			public const int clearingCart = 2131230916;
			
			public const int closeHelpdeskDislogAsk = 2131231314;
			
			public const int coeff = 2131231221;
			
			public const int coefficient = 2131231124;
			
			public const int collapse_all_btn_title = 2131231098;
			
			public const int commission = 2131231019;
			
			public const int common_google_play_services_enable_button = 2131230722;
			
			public const int common_google_play_services_enable_text = 2131230723;
			
			public const int common_google_play_services_enable_title = 2131230724;
			
			public const int common_google_play_services_install_button = 2131230725;
			
			public const int common_google_play_services_install_text = 2131230726;
			
			public const int common_google_play_services_install_title = 2131230727;
			
			public const int common_google_play_services_notification_ticker = 2131230728;
			
			public const int common_google_play_services_unknown_issue = 2131230721;
			
			public const int common_google_play_services_unsupported_text = 2131230729;
			
			public const int common_google_play_services_update_button = 2131230730;
			
			public const int common_google_play_services_update_text = 2131230731;
			
			public const int common_google_play_services_update_title = 2131230732;
			
			public const int common_google_play_services_updating_text = 2131230733;
			
			public const int common_google_play_services_wear_update_text = 2131230734;
			
			public const int common_open_on_phone = 2131230735;
			
			public const int common_signin_button_text = 2131230736;
			
			public const int common_signin_button_text_long = 2131230737;
			
			public const int completeCheckout = 2131231194;
			
			public const int completeVipCheckout = 2131231232;
			
			public const int completed = 2131231136;
			
			public const int completed_count = 2131230973;
			
			public const int confirmLogoutAction = 2131230957;
			
			public const int connectionPreferences = 2131231330;
			
			public const int countryPrefix = 2131231243;
			
			public const int crash_dialog_message = 2131231258;
			
			public const int crash_dialog_negative_button = 2131231259;
			
			public const int crash_dialog_positive_button = 2131231260;
			
			public const int crash_dialog_title = 2131231261;
			
			public const int createDepositRequest = 2131231035;
			
			public const int createWithdrawRequest = 2131231036;
			
			public const int create_paypass = 2131230990;
			
			public const int created_count = 2131230978;
			
			public const int creatingDeposit = 2131231239;
			
			public const int creatingWithdraw = 2131231240;
			
			public const int cupis_state_deposit_needed = 2131231016;
			
			public const int cupis_state_identification = 2131231015;
			
			public const int cupis_state_identification_wait = 2131231014;
			
			public const int cupis_state_not_verified = 2131231011;
			
			public const int cupis_state_preliminary_verified = 2131231012;
			
			public const int cupis_state_verification_ok = 2131231013;
			
			public const int currentBets = 2131230897;
			
			public const int currentBetsListIsEmpty = 2131231120;
			
			public const int currentTotos = 2131231264;
			
			public const int dataBetsRefreshPeriodSummary = 2131231310;
			
			public const int dataBetsRefreshPeriodTitle = 2131231308;
			
			public const int dataRefreshPreferences = 2131231307;
			
			public const int dataScoresRefreshPeriodSummary = 2131231311;
			
			public const int dataScoresRefreshPeriodTitle = 2131231309;
			
			public const int data_display_preferences = 2131231345;
			
			public const int date = 2131231089;
			
			public const int dateChanged = 2131231170;
			
			public const int day_name_format = 2131230778;
			
			public const int depositIsSuccessfullyRequested = 2131231039;
			
			public const int description = 2131231094;
			
			public const int deselect_all_btn_title = 2131231084;
			
			public const int details = 2131230987;
			
			public const int dialogHistoryWillBeSentAtFollowingEmail = 2131231323;
			
			public const int do_not_ask_more = 2131230983;
			
			public const int do_not_show_more = 2131230989;
			
			public const int downloadNewVersionAsk = 2131231158;
			
			public const int downloading = 2131231156;
			
			public const int drawing = 2131231269;
			
			public const int emptyCart = 2131230911;
			
			public const int ended = 2131231107;
			
			public const int error = 2131231178;
			
			public const int errorAddingBetToCart = 2131230906;
			
			public const int errorCode = 2131231252;
			
			public const int errorDownloadingUpdate = 2131231262;
			
			public const int errorListingCalculatedBets = 2131231150;
			
			public const int errorListingCart = 2131230891;
			
			public const int errorListingCurrentBets = 2131231149;
			
			public const int errorListingMessages = 2131231304;
			
			public const int errorListingOperations = 2131231148;
			
			public const int errorListingWithdrawals = 2131231147;
			
			public const int errorMakingQuickBet = 2131230925;
			
			public const int errorMakingRequest = 2131230944;
			
			public const int errorReceiveingPaymentSystems = 2131231249;
			
			public const int errorReceivingAccountInfo = 2131231199;
			
			public const int errorReceivingTotoBets = 2131231268;
			
			public const int errorReceivingTotos = 2131231267;
			
			public const int errorRefreshingChampionships = 2131231184;
			
			public const int errorRefreshingEventCoefficients = 2131231185;
			
			public const int errorRefreshingLiveScores = 2131231204;
			
			public const int errorRefreshingStatistics = 2131231316;
			
			public const int errorSendingHistory = 2131231326;
			
			public const int errorSendingMessage = 2131231303;
			
			public const int error_calling_operators = 2131231291;
			
			public const int error_checking_for_update = 2131230970;
			
			public const int error_incorrect_data_specified_msg = 2131231210;
			
			public const int error_loading_segments = 2131231342;
			
			public const int error_paypass_create = 2131230996;
			
			public const int error_paypass_reset = 2131230995;
			
			public const int error_refresh_events_msg = 2131231059;
			
			public const int error_refresh_events_msg_no_data = 2131231060;
			
			public const int error_refresh_operations_msg = 2131231061;
			
			public const int error_refresh_scores_msg = 2131231054;
			
			public const int error_refresh_scores_msg_bad_data = 2131231055;
			
			public const int error_refresh_scores_msg_no_data = 2131231056;
			
			public const int error_refresh_sport_types_msg = 2131231057;
			
			public const int error_refresh_sport_types_msg_no_data = 2131231058;
			
			public const int errors_count = 2131230972;
			
			public const int @event = 2131231122;
			
			public const int eventBeginDateFilter = 2131231212;
			
			public const int eventDate = 2131231121;
			
			public const int eventHasBegan = 2131231172;
			
			public const int event_already_started = 2131231335;
			
			public const int eventsCnt = 2131231281;
			
			public const int eventsList = 2131231195;
			
			public const int exit = 2131230961;
			
			public const int exitApplicationAsk = 2131231155;
			
			public const int expand_all_btn_title = 2131231097;
			
			public const int expired = 2131231235;
			
			public const int express = 2131231143;
			
			public const int fcm_fallback_notification_channel_label = 2131230738;
			
			public const int filterSportTypesMenu = 2131231064;
			
			public const int filter_btn_title = 2131231052;
			
			public const int forPayoff = 2131231127;
			
			public const int fullVersionDescription = 2131231290;
			
			public const int full_date_format = 2131230781;
			
			public const int generalError = 2131231153;
			
			public const int generalProblem = 2131231218;
			
			public const int go_to_basket = 2131230873;
			
			public const int guestAccountActionIsForbidden = 2131231279;
			
			public const int hasDependentEvents = 2131231253;
			
			public const int help = 2131231206;
			
			public const int help_btn_title = 2131231188;
			
			public const int helpdeskMessageIsAvailable = 2131231318;
			
			public const int hide = 2131230943;
			
			public const int historySuccessfullySent = 2131231325;
			
			public const int hockeyapp_crash_dialog_app_name_fallback = 2131230783;
			
			public const int hockeyapp_crash_dialog_message = 2131230784;
			
			public const int hockeyapp_crash_dialog_negative_button = 2131230785;
			
			public const int hockeyapp_crash_dialog_neutral_button = 2131230786;
			
			public const int hockeyapp_crash_dialog_positive_button = 2131230787;
			
			public const int hockeyapp_crash_dialog_title = 2131230788;
			
			public const int hockeyapp_dialog_error_message = 2131230789;
			
			public const int hockeyapp_dialog_error_title = 2131230790;
			
			public const int hockeyapp_dialog_positive_button = 2131230791;
			
			public const int hockeyapp_download_failed_dialog_message = 2131230792;
			
			public const int hockeyapp_download_failed_dialog_negative_button = 2131230793;
			
			public const int hockeyapp_download_failed_dialog_positive_button = 2131230794;
			
			public const int hockeyapp_download_failed_dialog_title = 2131230795;
			
			public const int hockeyapp_error_install_form_unknown_sources_disabled = 2131230796;
			
			public const int hockeyapp_error_no_external_storage_permission = 2131230797;
			
			public const int hockeyapp_error_no_network_message = 2131230798;
			
			public const int hockeyapp_expiry_info_text = 2131230799;
			
			public const int hockeyapp_expiry_info_title = 2131230800;
			
			public const int hockeyapp_feedback_attach_file = 2131230801;
			
			public const int hockeyapp_feedback_attach_picture = 2131230802;
			
			public const int hockeyapp_feedback_attachment_added = 2131230803;
			
			public const int hockeyapp_feedback_attachment_button_text = 2131230804;
			
			public const int hockeyapp_feedback_attachment_error = 2131230805;
			
			public const int hockeyapp_feedback_attachment_loading = 2131230806;
			
			public const int hockeyapp_feedback_attachment_remove_description = 2131230807;
			
			public const int hockeyapp_feedback_attachment_removed = 2131230808;
			
			public const int hockeyapp_feedback_email_hint = 2131230809;
			
			public const int hockeyapp_feedback_email_hint_required = 2131230810;
			
			public const int hockeyapp_feedback_fetching_feedback_text = 2131230811;
			
			public const int hockeyapp_feedback_last_updated_text = 2131230812;
			
			public const int hockeyapp_feedback_max_attachments_allowed = 2131230813;
			
			public const int hockeyapp_feedback_message_hint = 2131230814;
			
			public const int hockeyapp_feedback_message_hint_required = 2131230815;
			
			public const int hockeyapp_feedback_name_hint = 2131230816;
			
			public const int hockeyapp_feedback_name_hint_required = 2131230817;
			
			public const int hockeyapp_feedback_new_answer_notification_message = 2131230818;
			
			public const int hockeyapp_feedback_notification_channel = 2131230867;
			
			public const int hockeyapp_feedback_notification_title = 2131230819;
			
			public const int hockeyapp_feedback_refresh_button_text = 2131230820;
			
			public const int hockeyapp_feedback_response_button_text = 2131230821;
			
			public const int hockeyapp_feedback_screenshot_fail = 2131230822;
			
			public const int hockeyapp_feedback_screenshot_notification_message = 2131230823;
			
			public const int hockeyapp_feedback_select_file = 2131230824;
			
			public const int hockeyapp_feedback_select_picture = 2131230825;
			
			public const int hockeyapp_feedback_send_button_text = 2131230826;
			
			public const int hockeyapp_feedback_send_generic_error = 2131230827;
			
			public const int hockeyapp_feedback_send_network_error = 2131230828;
			
			public const int hockeyapp_feedback_sending_feedback_text = 2131230829;
			
			public const int hockeyapp_feedback_sent_toast = 2131230830;
			
			public const int hockeyapp_feedback_subject_hint = 2131230831;
			
			public const int hockeyapp_feedback_subject_hint_required = 2131230832;
			
			public const int hockeyapp_feedback_title = 2131230833;
			
			public const int hockeyapp_feedback_validate_email_empty = 2131230834;
			
			public const int hockeyapp_feedback_validate_email_error = 2131230835;
			
			public const int hockeyapp_feedback_validate_name_error = 2131230836;
			
			public const int hockeyapp_feedback_validate_subject_error = 2131230837;
			
			public const int hockeyapp_feedback_validate_text_error = 2131230838;
			
			public const int hockeyapp_login_email_hint_required = 2131230839;
			
			public const int hockeyapp_login_headline_text = 2131230840;
			
			public const int hockeyapp_login_headline_text_email_only = 2131230841;
			
			public const int hockeyapp_login_login_button_text = 2131230842;
			
			public const int hockeyapp_login_missing_credentials_toast = 2131230843;
			
			public const int hockeyapp_login_password_hint_required = 2131230844;
			
			public const int hockeyapp_paint_dialog_message = 2131230845;
			
			public const int hockeyapp_paint_dialog_negative_button = 2131230846;
			
			public const int hockeyapp_paint_dialog_neutral_button = 2131230847;
			
			public const int hockeyapp_paint_dialog_positive_button = 2131230848;
			
			public const int hockeyapp_paint_indicator_toast = 2131230849;
			
			public const int hockeyapp_paint_menu_clear = 2131230850;
			
			public const int hockeyapp_paint_menu_save = 2131230851;
			
			public const int hockeyapp_paint_menu_undo = 2131230852;
			
			public const int hockeyapp_update_already_installed = 2131230853;
			
			public const int hockeyapp_update_button = 2131230854;
			
			public const int hockeyapp_update_dialog_message = 2131230855;
			
			public const int hockeyapp_update_dialog_negative_button = 2131230856;
			
			public const int hockeyapp_update_dialog_positive_button = 2131230857;
			
			public const int hockeyapp_update_dialog_title = 2131230858;
			
			public const int hockeyapp_update_loading = 2131230859;
			
			public const int hockeyapp_update_mandatory_toast = 2131230860;
			
			public const int hockeyapp_update_newest_version = 2131230861;
			
			public const int hockeyapp_update_no_info = 2131230862;
			
			public const int hockeyapp_update_restore = 2131230863;
			
			public const int hockeyapp_update_title = 2131230864;
			
			public const int hockeyapp_update_unknown_size = 2131230865;
			
			public const int hockeyapp_update_version = 2131230866;
			
			public const int hockeyapp_update_version_details_label = 2131230868;
			
			public const int homeScreen = 2131231227;
			
			public const int iAgreeWithAnRules = 2131230923;
			
			public const int income = 2131231138;
			
			public const int incorrectDataSpecified = 2131231176;
			
			public const int incorrectServerReply = 2131231215;
			
			public const int inputEmailForHistorySending = 2131231322;
			
			public const int inputMessageHere = 2131231302;
			
			public const int input_sms = 2131231022;
			
			public const int install = 2131230960;
			
			public const int internetConnectionIsUnavailable = 2131231197;
			
			public const int invalid_date = 2131230779;
			
			public const int itemsCheckoutErrors = 2131231175;
			
			public const int jackpot = 2131230933;
			
			public const int jackpotAndPool = 2131231265;
			
			public const int keepLogin = 2131231225;
			
			public const int keep_screen_on = 2131231328;
			
			public const int later = 2131230962;
			
			public const int leaveYourMessage = 2131231294;
			
			public const int leaveYourMessageDescription = 2131231295;
			
			public const int library_name = 2131230720;
			
			public const int lineChanges = 2131231113;
			
			public const int lite_version_btn_title = 2131231289;
			
			public const int live = 2131231146;
			
			public const int liveBet = 2131231110;
			
			public const int liveCalendar = 2131231211;
			
			public const int liveCart = 2131230888;
			
			public const int livebets_btn_title = 2131231046;
			
			public const int livescores_btn_title = 2131231047;
			
			public const int loading = 2131231333;
			
			public const int loading_events = 2131231043;
			
			public const int loading_scores = 2131231041;
			
			public const int loading_segments = 2131231344;
			
			public const int loading_sport_types = 2131231042;
			
			public const int login = 2131231131;
			
			public const int logout = 2131230894;
			
			public const int longTerm = 2131231201;
			
			public const int makingCartCheckout = 2131230917;
			
			public const int makingQuickBet = 2131230926;
			
			public const int makingTotoCheckout = 2131231276;
			
			public const int making_registration = 2131230984;
			
			public const int making_request = 2131230966;
			
			public const int maximum = 2131230963;
			
			public const int maximumBet = 2131230889;
			
			public const int messageCategory = 2131231293;
			
			public const int minimalDeposit = 2131231037;
			
			public const int minimalWithdraw = 2131231038;
			
			public const int minimum = 2131231273;
			
			public const int minimumBet = 2131230919;
			
			public const int minuteSymbol = 2131231236;
			
			public const int month_name_format = 2131230780;
			
			public const int month_selection = 2131231337;
			
			public const int na = 2131231193;
			
			public const int navigate_to_live = 2131231334;
			
			public const int networkTroubles = 2131231216;
			
			public const int news_btn_title = 2131231187;
			
			public const int next = 2131230986;
			
			public const int no = 2131231251;
			
			public const int noData = 2131231209;
			
			public const int noDepositPaymentSystemsAvailable = 2131231246;
			
			public const int noSum = 2131231111;
			
			public const int noTotoBetsAvailable = 2131231271;
			
			public const int noTotosAvailable = 2131231270;
			
			public const int noWithdrawPaymentSystemsAvailable = 2131231247;
			
			public const int no_changes_needed = 2131231005;
			
			public const int no_write_permissions = 2131231006;
			
			public const int notEnoughItemsForExpress = 2131230908;
			
			public const int notEnoughItemsForSystem = 2131230909;
			
			public const int notInLineAnymore = 2131230959;
			
			public const int notLessThan = 2131230949;
			
			public const int notMoreMaxVip = 2131231312;
			
			public const int notificationPreferences = 2131231319;
			
			public const int notification_sound = 2131231320;
			
			public const int nr = 2131231245;
			
			public const int number = 2131231141;
			
			public const int odinar = 2131231161;
			
			public const int odinars_only = 2131231317;
			
			public const int odinars_only_event_prevent_cart_checkout = 2131230971;
			
			public const int offlineMessageIsSent = 2131231305;
			
			public const int ok = 2131231181;
			
			public const int online = 2131231106;
			
			public const int onlyOrdinarIsAllowed = 2131231160;
			
			public const int operations = 2131230896;
			
			public const int operationsListIsEmpty = 2131231118;
			
			public const int operatorsUnavailable = 2131231300;
			
			public const int operatorsUnavailableDescription = 2131231301;
			
			public const int ordinar = 2131231142;
			
			public const int ordinarOnly = 2131231115;
			
			public const int outcome = 2131231139;
			
			public const int overalCoefficient = 2131231103;
			
			public const int password_toggle_content_description = 2131230772;
			
			public const int path_password_eye = 2131230773;
			
			public const int path_password_eye_mask_strike_through = 2131230774;
			
			public const int path_password_eye_mask_visible = 2131230775;
			
			public const int path_password_strike_through = 2131230776;
			
			public const int paymentGateway = 2131230951;
			
			public const int paypass = 2131230938;
			
			public const int paypass_create_in_progress = 2131230993;
			
			public const int paypass_reset_completed = 2131230994;
			
			public const int paypass_reset_confirmation = 2131230997;
			
			public const int paypass_reset_in_progress = 2131230992;
			
			public const int pending = 2131231234;
			
			public const int phoneNumber = 2131231244;
			
			public const int pleaseWait = 2131231168;
			
			public const int please_check_current_bets_list = 2131230980;
			
			public const int pool = 2131230934;
			
			public const int poolDistributionByEvents = 2131231284;
			
			public const int potWin = 2131231222;
			
			public const int potentialWin = 2131231034;
			
			public const int potential_won = 2131231020;
			
			public const int previousTotos = 2131231275;
			
			public const int previous_version_is_found = 2131230981;
			
			public const int prizeDistribution = 2131231283;
			
			public const int quickBet = 2131230932;
			
			public const int quickBetDescription = 2131230922;
			
			public const int quickBetModeIsActive = 2131230920;
			
			public const int quickBetModeIsDisabled = 2131230921;
			
			public const int random_choice = 2131230935;
			
			public const int readed = 2131230941;
			
			public const int refresh_btn_title = 2131231051;
			
			public const int registration = 2131230985;
			
			public const int registration_completed = 2131230998;
			
			public const int regular = 2131231200;
			
			public const int removeingBetFromCart = 2131230915;
			
			public const int requestHistory = 2131231313;
			
			public const int requestTimeouted = 2131231198;
			
			public const int requested = 2131231134;
			
			public const int reset_paypass = 2131230991;
			
			public const int result = 2131231125;
			
			public const int retry = 2131231256;
			
			public const int rules = 2131231238;
			
			public const int rur = 2131231126;
			
			public const int scores_btn_title = 2131231045;
			
			public const int screenPreferences = 2131231327;
			
			public const int search = 2131231324;
			
			public const int search_menu_title = 2131230756;
			
			public const int segment_category = 2131231023;
			
			public const int segment_value_summary = 2131231025;
			
			public const int segment_value_title = 2131231024;
			
			public const int selectDate = 2131231213;
			
			public const int selectSportTypes = 2131231152;
			
			public const int selectSystemType = 2131231191;
			
			public const int select_all_btn_title = 2131231085;
			
			public const int select_application_segment_description = 2131231343;
			
			public const int select_at_least_one_item_for_each_event = 2131230940;
			
			public const int selectedDepositType = 2131231241;
			
			public const int selectedWithdrawType = 2131231242;
			
			public const int send = 2131231299;
			
			public const int sendErrorReport = 2131231162;
			
			public const int settingQuickBetModeParams = 2131230924;
			
			public const int settings = 2131231205;
			
			public const int settings_btn_title = 2131231050;
			
			public const int settings_update = 2131231001;
			
			public const int settings_update_failure = 2131231004;
			
			public const int settings_were_succesfully_updated = 2131231003;
			
			public const int show_events_period = 2131231346;
			
			public const int show_events_period_summary = 2131231347;
			
			public const int statistics = 2131231315;
			
			public const int status_bar_notification_info_overflow = 2131230777;
			
			public const int suggest_tor_usage = 2131231348;
			
			public const int sum = 2131231104;
			
			public const int sumOverflow = 2131231114;
			
			public const int sumUnderflow = 2131231112;
			
			public const int suspended = 2131231169;
			
			public const int system = 2131231145;
			
			public const int systemSumOverflow = 2131231174;
			
			public const int systemType = 2131231190;
			
			public const int tax = 2131231008;
			
			public const int technicalError = 2131231280;
			
			public const int thereIsNoUnreadedNotifications = 2131230942;
			
			public const int timeSpanFormat = 2131230947;
			
			public const int to_cupis = 2131231021;
			
			public const int to_deposit_amount = 2131230967;
			
			public const int to_withdraw_amount = 2131230968;
			
			public const int tor_failure = 2131231352;
			
			public const int tor_install_description = 2131231349;
			
			public const int tor_install_title = 2131231350;
			
			public const int tor_is_starting = 2131231351;
			
			public const int tor_success = 2131231353;
			
			public const int total = 2131231133;
			
			public const int total_amount = 2131230969;
			
			public const int total_sum = 2131231009;
			
			public const int toto = 2131231144;
			
			public const int totoRules = 2131231274;
			
			public const int toto_1_football = 2131231026;
			
			public const int toto_1_hockey = 2131231029;
			
			public const int toto_2_football = 2131231027;
			
			public const int toto_2_hockey = 2131231030;
			
			public const int toto_3_football = 2131231028;
			
			public const int toto_3_hockey = 2131231031;
			
			public const int toto_btn_title = 2131231186;
			
			public const int transactionRules = 2131230948;
			
			public const int tryAgain = 2131231237;
			
			public const int tryAgainLater = 2131230945;
			
			public const int type = 2131231109;
			
			public const int unable_to_check_status = 2131230979;
			
			public const int unable_to_create_payment_form = 2131230964;
			
			public const int unable_to_create_registration_form = 2131230965;
			
			public const int uninstall_previous_version_ask = 2131230982;
			
			public const int unreaded_helpdesk_messages = 2131231341;
			
			public const int updateDownloadIsInterruptedByUser = 2131231263;
			
			public const int update_available = 2131231338;
			
			public const int useKeepScreenOn = 2131231329;
			
			public const int useSoundWhenNotificationArrives = 2131231321;
			
			public const int useTor = 2131231355;
			
			public const int useWebsocket = 2131231332;
			
			public const int use_tor = 2131231354;
			
			public const int use_websocket = 2131231331;
			
			public const int variantsCount = 2131231192;
			
			public const int vars = 2131231277;
			
			public const int version = 2131231226;
			
			public const int versionIsCurrent = 2131231255;
			
			public const int versionIsOutdated = 2131231257;
			
			public const int vip_checkout = 2131231007;
			
			public const int vip_is_awaiting_for_accept = 2131230976;
			
			public const int waitForPreviousReqCompletion = 2131231177;
			
			public const int welcomeToBeltetra = 2131231108;
			
			public const int withdrawIsSuccessfullyRequested = 2131231040;
			
			public const int withdrawalListIsEmpty = 2131231119;
			
			public const int withdrawal_sum = 2131231010;
			
			public const int withdrawals = 2131230895;
			
			public const int won = 2131230937;
			
			public const int wonBets = 2131231285;
			
			public const int wonBetsCountAndPercentage = 2131231288;
			
			public const int wrongLoginOrPassword = 2131231165;
			
			public const int wrongSumValueSpecified = 2131231207;
			
			public const int yandexMoney = 2131230953;
			
			public const int yandexMoneyId = 2131230952;
			
			public const int yes = 2131231250;
			
			public const int yourAccountIsBlocked = 2131231223;
			
			public const int yourBetIsAccepted = 2131231196;
			
			public const int yourBetsIsAccepted = 2131231154;
			
			public const int yourBidIsAwaitingForAccept = 2131231233;
			
			public const int yourEmail = 2131231297;
			
			public const int yourName = 2131231296;
			
			public const int yourQuestion = 2131231298;
			
			public const int AccountInfoMenu = 2131231356;
			public const int AccountOperations = 2131231357;
			public const int AdditionalScoresLabel = 2131231358;
			public const int AllChampionshipsHiddenNotifyText = 2131231359;
			public const int AuthorizationTitle = 2131231360;
			public const int BalanceMaxRegion = 2131231361;
			public const int BetActivityProgressDialogMessage = 2131231362;
			public const int BetActivityProgressDialogTitle = 2131231363;
			public const int BetAddedToCartFormat = 2131231364;
			public const int BetAdvice = 2131231365;
			public const int BetBonus = 2131231366;
			public const int BetGreaterThanMaxBetString = 2131231367;
			public const int BetLessThanMinBetString = 2131231368;
			public const int BetTransaction = 2131231369;
			public const int Bets_CouldNotUpdateEventsHint = 2131231370;
			public const int Bets_GoToLiveEventHint = 2131231371;
			public const int CPayment_CommissionFormat = 2131231372;
			public const int Cancel = 2131231373;
			public const int CaptionCompletedTotoDistribution = 2131231374;
			public const int CaptionTotoColumnDrawOthers = 2131231375;
			public const int CaptionTotoColumnDrawSoccer = 2131231376;
			public const int CaptionTotoColumnLoseOthers = 2131231377;
			public const int CaptionTotoColumnLoseSoccer = 2131231378;
			public const int CaptionTotoColumnWinOthers = 2131231379;
			public const int CaptionTotoColumnWinSoccer = 2131231380;
			public const int CaptionTotoEventNumber = 2131231381;
			public const int CaptionTotoTipDateTimeFormat = 2131231382;
			public const int Code = 2131231383;
			public const int Commission = 2131231384;
			public const int CommonBetSingle = 2131231385;
			public const int Common_ErrorWhenDownloadingDataTitle = 2131231386;
			public const int CompletedToto = 2131231387;
			public const int Confirm = 2131231388;
			public const int DataRetrievalProblem = 2131231389;
			public const int DialogCancelButton = 2131231390;
			public const int ERROR_HEADER_GENERAL_DOWNLOAD_DATA = 2131231391;
			public const int ErrorExecutingOperationTitle = 2131231392;
			public const int ErrorReporting = 2131231393;
			public const int ErrorTitle = 2131231394;
			public const int EuroBetPromptFormat = 2131231395;
			public const int EventTimeMinuteName = 2131231396;
			public const int ExceptionTitle = 2131231397;
			public const int FailedToCallServerFailedConnection = 2131231398;
			public const int FailedToCallServerFailedDNSResolve = 2131231399;
			public const int FailedToLoadData = 2131231400;
			public const int FootballString = 2131231401;
			public const int GA_Action_DateSelect = 2131231402;
			public const int GA_Action_SportSelect = 2131231403;
			public const int General_Failure = 2131231404;
			public const int GoogleAnalytics_HelpdeskOnlineMessage = 2131231405;
			public const int HasErrorsWhileLoading = 2131231406;
			public const int Helpdesk_NewMessage_Error = 2131231407;
			public const int IFilterableByBeDate_NotImplementedException = 2131231408;
			public const int IntermediateScoresLabel = 2131231409;
			public const int LBL_OptionsHeader = 2131231410;
			public const int LIveBets_Finished = 2131231411;
			public const int LessThenTenNumberFormat = 2131231412;
			public const int LiveBetsEventAdditionalPeriodTimeFormat = 2131231413;
			public const int LiveBetsEventDateTimeFormat = 2131231414;
			public const int LiveBetsEventsListScreenNoLiveBets = 2131231415;
			public const int LiveBets_BetsSuspended = 2131231416;
			public const int LiveBets_MatchDelayed = 2131231417;
			public const int LiveEventsHelpOnError = 2131231418;
			public const int Loading = 2131231419;
			public const int Loc_TextError = 2131231420;
			public const int MatchesUnavailable = 2131231421;
			public const int MinBetSum = 2131231422;
			public const int MinuteShort = 2131231423;
			public const int NetworkExceptionTitle = 2131231424;
			public const int NoAvailableLiveBets = 2131231425;
			public const int NoConnection = 2131231426;
			public const int NoDataFound = 2131231427;
			public const int NoEventsMessage = 2131231428;
			public const int NoInternetCompletedTotoScreen = 2131231429;
			public const int NoInternetConnectionException = 2131231430;
			public const int NoItemsToShow = 2131231431;
			public const int NoMatchesFound = 2131231432;
			public const int NoStr = 2131231433;
			public const int OK = 2131231434;
			public const int OnAttachException = 2131231435;
			public const int OperationsLoadError = 2131231436;
			public const int ParsingExceptionTitle = 2131231437;
			public const int PasswordIsNotCorrect = 2131231438;
			public const int PasswordOutdated = 2131231439;
			public const int PriceInfo = 2131231440;
			public const int QuickBetConfirmationButtonNo = 2131231441;
			public const int QuickBetConfirmationButtonYes = 2131231442;
			public const int QuickBetConfirmationText = 2131231443;
			public const int QuickBetConfirmationTitle = 2131231444;
			public const int Requisites_AmountWithoutFee = 2131231445;
			public const int Retry = 2131231446;
			public const int SelectDate = 2131231447;
			public const int ShortDateAndTimeString = 2131231448;
			public const int ShowCart = 2131231449;
			public const int SportEventBettingStatus_WaitingForEventPauseText = 2131231450;
			public const int Sports = 2131231451;
			public const int Text_EmptyChampionships = 2131231452;
			public const int Text_NoEvents = 2131231453;
			public const int Toast_Supernova = 2131231454;
			public const int TryRefreshAgainLater = 2131231455;
			public const int UnknownExceptionTitle = 2131231456;
			public const int VIPBetMakeVIP = 2131231457;
			public const int VIPBetRemoveVIP = 2131231458;
			public const int Withdrawal_Status_Canceled = 2131231459;
			public const int Withdrawal_Status_Completed = 2131231460;
			public const int Withdrawal_Status_Expired = 2131231461;
			public const int Withdrawal_Status_Pending = 2131231462;
			public const int WrongLoginOrPassword = 2131231463;
			public const int YesStr = 2131231464;
			public const int activeordinarbets = 2131231465;
			public const int alert_not_success_upd = 2131231466;
			public const int alert_server_not_accept = 2131231467;
			public const int alert_success_upd = 2131231468;
			public const int allbetsarenotselected = 2131231469;
			public const int amount = 2131231470;
			public const int amount_wager = 2131231471;
			public const int analytics_screen_live_bets = 2131231472;
			public const int application_title = 2131231473;
			public const int arg_f_kfname_height_anim = 2131231474;
			public const int arg_f_kfname_height_close = 2131231475;
			public const int back_menu_info = 2131231476;
			public const int bonus_account = 2131231477;
			public const int btnCheckout = 2131231478;
			public const int btn_Logout = 2131231479;
			public const int btn_place_bet = 2131231480;
			public const int btn_yes = 2131231481;
			public const int cache_live_sports = 2131231482;
			public const int call_operator_error = 2131231483;
			public const int cartCheckoutParameterErrorTitle = 2131231484;
			public const int cartCheckoutRefreshingConnectionDetails = 2131231485;
			public const int cartCheckoutRefreshingConnectionTitle = 2131231486;
			public const int cartCheckoutRefreshingErrorTitle = 2131231487;
			public const int cart_btn_express = 2131231488;
			public const int cart_btn_odinars = 2131231489;
			public const int cart_btn_systems = 2131231490;
			public const int cart_edit_checkout_checkout_completed_bets_counter = 2131231491;
			public const int cart_edit_checkout_checkout_completed_check_winnings_rub = 2131231492;
			public const int cart_edit_checkout_checkout_currency_label = 2131231493;
			public const int cart_edit_checkout_date_check_done_items_counter = 2131231494;
			public const int cart_edit_checkout_invalid_bet_count = 2131231495;
			public const int cart_edit_checkout_invalid_bet_count_details = 2131231496;
			public const int cart_edit_checkout_items_process_label = 2131231497;
			public const int cart_edit_checkout_title_check_completed = 2131231498;
			public const int cart_edit_checkout_title_checkout_completed = 2131231499;
			public const int cart_express_info = 2131231500;
			public const int cart_menu_title = 2131231501;
			public const int cart_multiple_bets = 2131231502;
			public const int cart_wallet_main = 2131231503;
			public const int checked_sport_ids = 2131231504;
			public const int checkout_99000_hybrid_cart = 2131231505;
			public const int checkout_99000_hybrid_cart_details = 2131231506;
			public const int checkout_hybrid_cart_type = 2131231507;
			public const int checkout_hybrid_success_dialog = 2131231508;
			public const int checkout_progress_title = 2131231509;
			public const int checkout_quick_bet_error = 2131231510;
			public const int checkout_success_hybrid_cart_title = 2131231511;
			public const int clearCartMessage = 2131231512;
			public const int close = 2131231513;
			public const int comission = 2131231514;
			public const int commonHours = 2131231515;
			public const int commonLoading = 2131231516;
			public const int commonServerTimeOutDetails = 2131231517;
			public const int commonTooManyOps = 2131231518;
			public const int commonTooManyOpsDetails = 2131231519;
			public const int commonTooManyOpsDetails1 = 2131231520;
			public const int common_form_poker_tournaments_list_date_cancel = 2131231521;
			public const int common_later = 2131231522;
			public const int common_no = 2131231523;
			public const int common_old_version_dialog_do_not_show_again = 2131231524;
			public const int common_old_version_dialog_text = 2131231525;
			public const int common_old_version_dialog_title = 2131231526;
			public const int common_please_wait = 2131231527;
			public const int common_stop = 2131231528;
			public const int common_wait_sending_waytt = 2131231529;
			public const int common_yes = 2131231530;
			public const int connectionError = 2131231531;
			public const int could_not_load_messages = 2131231532;
			public const int could_not_send_message = 2131231533;
			public const int couponnumber = 2131231534;
			public const int dateTitle = 2131231535;
			public const int deposit_to = 2131231536;
			public const int deposit_request_has_been_created = 2131231761;
			public const int dialogCancelExit = 2131231537;
			public const int dialogSendAgain = 2131231538;
			public const int dialogYesExit = 2131231539;
			public const int emailMessage = 2131231540;
			public const int emailTitle = 2131231541;
			public const int emptyCartMessage = 2131231542;
			public const int emptyNotificationsText = 2131231543;
			public const int emptyOptionalEventsSelectionFilter = 2131231544;
			public const int enter_bid = 2131231545;
			public const int err_HoPuntata = 2131231546;
			public const int errorData = 2131231547;
			public const int error_InternetConnection = 2131231548;
			public const int error_cannot_download_file = 2131231549;
			public const int error_common = 2131231550;
			public const int error_form_loading = 2131231551;
			public const int error_loading_data_message = 2131231552;
			public const int error_title = 2131231553;
			public const int events_list_empty_description = 2131231554;
			public const int events_list_empty_description_movetohistory = 2131231555;
			public const int exit_menu = 2131231556;
			public const int financesNoPaymentForm = 2131231557;
			public const int financesTitle = 2131231558;
			public const int financesWithdrawTitle = 2131231559;
			public const int financesWithdrawalRequest = 2131231560;
			public const int find_tote = 2131231561;
			public const int forgot_password = 2131231562;
			public const int fulltext_search_date_set = 2131231563;
			public const int generic_error = 2131231564;
			public const int gryvnya = 2131231565;
			public const int host_error = 2131231566;
			public const int inactiveBranchError = 2131231567;
			public const int input_limit = 2131231568;
			public const int input_limit_lo = 2131231569;
			public const int kurus_symbol = 2131231570;
			public const int limit_both_values = 2131231571;
			public const int limit_minimum_value = 2131231572;
			public const int line_menu_icon_title = 2131231573;
			public const int live_autorefresh_key = 2131231574;
			public const int live_bets_inactvie_no_event = 2131231575;
			public const int live_bets_label = 2131231576;
			public const int live_calendar_menu_icon_title = 2131231577;
			public const int live_menu_icon_title = 2131231578;
			public const int live_scores_menu_icon_title = 2131231579;
			public const int log_autorefreshing_live_sport_types_screen = 2131231580;
			public const int log_livebets_list_screen_resumed = 2131231581;
			public const int log_livebets_list_screen_saving_state = 2131231582;
			public const int log_optionmenu_item_selected_navigation_to_cart_from_live_sport_types = 2131231583;
			public const int log_refresh_action_from_live_sport_types_screen = 2131231584;
			public const int mailNotSended = 2131231585;
			public const int mailSended = 2131231586;
			public const int mandatory_update_title = 2131231587;
			public const int market_header_all = 2131231588;
			public const int match_text = 2131231589;
			public const int maximum_bet = 2131231590;
			public const int min_bet = 2131231591;
			public const int msg_Paypass_Reset_Complete = 2131231592;
			public const int msg_Paypass_Reset_Later = 2131231593;
			public const int msg_Paypass_Warning_Title = 2131231594;
			public const int msg_channel_name_for_sport_5 = 2131231595;
			public const int msg_game_day_for_sport_1 = 2131231596;
			public const int msg_game_day_for_sport_5 = 2131231597;
			public const int msg_hint_for_deBickAccount = 2131231598;
			public const int msg_minute_for_sport_1 = 2131231599;
			public const int msg_minute_for_sport_5 = 2131231600;
			public const int msg_phone_toto_didnt_contain_event = 2131231601;
			public const int msg_phone_toto_is_empty = 2131231602;
			public const int msg_toto_account_screen_title = 2131231603;
			public const int msg_toto_betting_disabled_for_this_toto = 2131231604;
			public const int msg_toto_calculation_error = 2131231605;
			public const int msg_toto_currency_is_not_available = 2131231606;
			public const int msg_toto_jackpot = 2131231607;
			public const int msg_toto_name_in_the_current_list_for_sport_1 = 2131231608;
			public const int msg_toto_name_in_the_current_list_for_sport_5 = 2131231609;
			public const int msg_toto_this_value_not_available = 2131231610;
			public const int msg_toto_too_few_choosen_events = 2131231611;
			public const int msg_totoconnect_balance_does_not_match = 2131231612;
			public const int my_total_menu_icon_title = 2131231613;
			public const int network_error_check_internet_connection = 2131231614;
			public const int no_events_found_short = 2131231615;
			public const int no_system_available = 2131231616;
			public const int nodata = 2131231617;
			public const int nodata_offline = 2131231618;
			public const int nodata_offline_withfilter = 2131231619;
			public const int nonmandatory_update_availible = 2131231620;
			public const int notification_cancel = 2131231621;
			public const int notification_install = 2131231622;
			public const int notification_update_available_msg = 2131231623;
			public const int notification_update_available_msg_2 = 2131231624;
			public const int okButton = 2131231625;
			public const int payment_deposit_success = 2131231626;
			public const int payment_loading = 2131231627;
			public const int paypassCreate = 2131231628;
			public const int paypassCreateOnGoing = 2131231629;
			public const int paypassHasBeenReset = 2131231630;
			public const int paypassReset = 2131231631;
			public const int please_wait = 2131231632;
			public const int please_wait_label = 2131231633;
			public const int price_input_title = 2131231634;
			public const int prize = 2131231635;
			public const int registration_label = 2131231636;
			public const int registration_success = 2131231637;
			public const int registration_title = 2131231638;
			public const int res_0x7f02007f_abc_action_bar_home_description = 2131231639;
			public const int resetPaypass = 2131231640;
			public const int resetPaypassConfirmation = 2131231641;
			public const int scores_menu_icon_title = 2131231642;
			public const int select_date = 2131231643;
			public const int settings_live_scores_autorefresh_default_interval = 2131231644;
			public const int settings_live_scores_autorefresh_key_interval = 2131231645;
			public const int slidingMenuTitleStats = 2131231646;
			public const int sms_success = 2131231647;
			public const int sport_types_load_error = 2131231648;
			public const int stake_bonus = 2131231649;
			public const int start_menu = 2131231650;
			public const int str_servicefailed = 2131231651;
			public const int str_sportlistisempty = 2131231652;
			public const int success = 2131231653;
			public const int system_checkout = 2131231654;
			public const int takeOffDialog = 2131231655;
			public const int time = 2131231656;
			public const int total_toto_jackpot_name = 2131231657;
			public const int toto_bet_id = 2131231658;
			public const int toto_variants = 2131231659;
			public const int txt_AboutScreen_Header = 2131231660;
			public const int txt_AccountInfo_User_NotCompleteRegistration = 2131231661;
			public const int txt_AccountInfo_User_NotCompleteRegistration_By_AllReasons = 2131231662;
			public const int txt_AccountInfo_User_NotCompleteRegistration_By_Casher = 2131231663;
			public const int txt_AccountInfo_User_NotCompleteRegistration_By_Cupis = 2131231664;
			public const int txt_AccountInfo_User_NotCompleteRegistration_NotUse = 2131231665;
			public const int txt_AccountInfo_User_NotCompleteRegistration_Preliminary = 2131231666;
			public const int txt_AddControl_Early_Label = 2131231667;
			public const int txt_AppName = 2131231668;
			public const int txt_BetsScreen_Header = 2131231669;
			public const int txt_Cancel = 2131231670;
			public const int txt_CurrentBets_Header = 2131231671;
			public const int txt_Current_Version = 2131231672;
			public const int txt_Dialog_Btn_Ok = 2131231673;
			public const int txt_Dialog_Btn_Resethost = 2131231674;
			public const int txt_Dialog_Update_InProgress = 2131231675;
			public const int txt_HelpdeskScreen_Header = 2131231676;
			public const int txt_Language_Select = 2131231677;
			public const int txt_LiveBetsScreen_Header = 2131231678;
			public const int txt_LiveEventsCalendarScreen_Header = 2131231679;
			public const int txt_LiveScoresScreen_Header = 2131231680;
			public const int txt_MenuAction_AppExit = 2131231681;
			public const int txt_MenuCategory_Account_Deposits = 2131231682;
			public const int txt_MenuCategory_Account_History = 2131231683;
			public const int txt_MenuCategory_Account_Withdraw = 2131231684;
			public const int txt_MenuCategory_Account_Withdrawals = 2131231685;
			public const int txt_MenuCategory_Calculated_Bets = 2131231686;
			public const int txt_MenuCategory_Cart = 2131231687;
			public const int txt_MenuCategory_Casses_List = 2131231688;
			public const int txt_MenuCategory_Notifications = 2131231689;
			public const int txt_MenuCategory_Rules = 2131231690;
			public const int txt_MenuCategory_Scores = 2131231691;
			public const int txt_Menu_CurrentTototalisators = 2131231692;
			public const int txt_RulesScreen_Header = 2131231693;
			public const int txt_User_Balance_Header = 2131231694;
			public const int txt_bet_type_bet = 2131231695;
			public const int txt_bet_type_bonus = 2131231696;
			public const int txt_bet_type_won = 2131231697;
			public const int txt_complex_checkout = 2131231698;
			public const int txt_error_incorrect_value = 2131231699;
			public const int txt_error_too_high_sum = 2131231700;
			public const int unable_to_get_data = 2131231701;
			public const int unknown = 2131231702;
			public const int update_dialog_fail_permission = 2131231703;
			public const int update_download_canceled = 2131231704;
			public const int update_downloading = 2131231705;
			public const int update_not_downloaded_no_updates_available = 2131231706;
			public const int update_notification_dialog = 2131231707;
			public const int v2_activity_title = 2131231708;
			public const int vip_bet_limit_exceeded_text = 2131231709;
			public const int wait_while_processing = 2131231710;
			public const int withdraw_request_created_title = 2131231711;
			public const int withdraw_request_status_default = 2131231712;

			public const int transparent = 2131231713;
			
			static String() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591

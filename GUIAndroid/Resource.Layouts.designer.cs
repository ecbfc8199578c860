#pragma warning disable 1591

namespace GUIAndroid
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource
    {
        public partial class Layout
        {
            
            // aapt resource value: 0x7f030000
            public const int abc_action_bar_title_item = 2130903040;
            
            // aapt resource value: 0x7f030001
            public const int abc_action_bar_up_container = 2130903041;
            
            // aapt resource value: 0x7f030002
            public const int abc_action_menu_item_layout = 2130903042;
            
            // aapt resource value: 0x7f030003
            public const int abc_action_menu_layout = 2130903043;
            
            // aapt resource value: 0x7f030004
            public const int abc_action_mode_bar = 2130903044;
            
            // aapt resource value: 0x7f030005
            public const int abc_action_mode_close_item_material = 2130903045;
            
            // aapt resource value: 0x7f030006
            public const int abc_activity_chooser_view = 2130903046;
            
            // aapt resource value: 0x7f030007
            public const int abc_activity_chooser_view_list_item = 2130903047;
            
            // aapt resource value: 0x7f030008
            public const int abc_alert_dialog_button_bar_material = 2130903048;
            
            // aapt resource value: 0x7f030009
            public const int abc_alert_dialog_material = 2130903049;
            
            // aapt resource value: 0x7f03000a
            public const int abc_alert_dialog_title_material = 2130903050;
            
            // aapt resource value: 0x7f03000b
            public const int abc_dialog_title_material = 2130903051;
            
            // aapt resource value: 0x7f03000c
            public const int abc_expanded_menu_layout = 2130903052;
            
            // aapt resource value: 0x7f03000d
            public const int abc_list_menu_item_checkbox = 2130903053;
            
            // aapt resource value: 0x7f03000e
            public const int abc_list_menu_item_icon = 2130903054;
            
            // aapt resource value: 0x7f03000f
            public const int abc_list_menu_item_layout = 2130903055;
            
            // aapt resource value: 0x7f030010
            public const int abc_list_menu_item_radio = 2130903056;
            
            // aapt resource value: 0x7f030011
            public const int abc_popup_menu_header_item_layout = 2130903057;
            
            // aapt resource value: 0x7f030012
            public const int abc_popup_menu_item_layout = 2130903058;
            
            // aapt resource value: 0x7f030013
            public const int abc_screen_content_include = 2130903059;
            
            // aapt resource value: 0x7f030014
            public const int abc_screen_simple = 2130903060;
            
            // aapt resource value: 0x7f030015
            public const int abc_screen_simple_overlay_action_mode = 2130903061;
            
            // aapt resource value: 0x7f030016
            public const int abc_screen_toolbar = 2130903062;
            
            // aapt resource value: 0x7f030017
            public const int abc_search_dropdown_item_icons_2line = 2130903063;
            
            // aapt resource value: 0x7f030018
            public const int abc_search_view = 2130903064;
            
            // aapt resource value: 0x7f030019
            public const int abc_select_dialog_material = 2130903065;
            
            // aapt resource value: 0x7f03001a
            public const int AccountCalculatedBetItem = 2130903066;
            
            // aapt resource value: 0x7f03001b
            public const int AccountCalculatedBets = 2130903067;
            
            // aapt resource value: 0x7f03001c
            public const int AccountCurrentBetEventItem = 2130903068;
            
            // aapt resource value: 0x7f03001d
            public const int AccountCurrentBetItem = 2130903069;
            
            // aapt resource value: 0x7f03001e
            public const int AccountCurrentBets = 2130903070;
            
            // aapt resource value: 0x7f03001f
            public const int AccountHistoryOperations = 2130903071;
            
            // aapt resource value: 0x7f030020
            public const int AccountHistoryOperationsItem = 2130903072;
            
            // aapt resource value: 0x7f030021
            public const int AccountHistoryWithdrawalItem = 2130903073;
            
            // aapt resource value: 0x7f030022
            public const int AccountHistoryWithdrawals = 2130903074;
            
            // aapt resource value: 0x7f030023
            public const int AccountInfo = 2130903075;
            
            // aapt resource value: 0x7f030024
            public const int AdditionalTime = 2130903076;
            
            // aapt resource value: 0x7f030025
            public const int Authorization = 2130903077;
            
            // aapt resource value: 0x7f030026
            public const int AuthorizationFragment = 2130903078;
            
            // aapt resource value: 0x7f030027
            public const int AvailableBalanceHeader = 2130903079;
            
            // aapt resource value: 0x7f030028
            public const int BetsChampionshipsSelect = 2130903080;
            
            // aapt resource value: 0x7f030029
            public const int BetsChampionshipsSelectBak = 2130903081;
            
            // aapt resource value: 0x7f03002a
            public const int BetsChampionshipsSelectFragment = 2130903082;
            
            // aapt resource value: 0x7f03002b
            public const int BetsCoefficientItem = 2130903083;
            
            // aapt resource value: 0x7f03002c
            public const int BetsCoefficientLabelOnlyItem = 2130903084;
            
            // aapt resource value: 0x7f03002d
            public const int BetsContainer = 2130903085;
            
            // aapt resource value: 0x7f03002e
            public const int BetsEventsList = 2130903086;
            
            // aapt resource value: 0x7f03002f
            public const int BetsEventsListFragment = 2130903087;
            
            // aapt resource value: 0x7f030030
            public const int BetsEventValues = 2130903088;
            
            // aapt resource value: 0x7f030031
            public const int BetsEventValuesFragment = 2130903089;
            
            // aapt resource value: 0x7f030032
            public const int BetsEventValueType = 2130903090;
            
            // aapt resource value: 0x7f030033
            public const int BetsGroup = 2130903091;
            
            // aapt resource value: 0x7f030034
            public const int BetsRow = 2130903092;
            
            // aapt resource value: 0x7f030035
            public const int BetsSportTypes = 2130903093;
            
            // aapt resource value: 0x7f030036
            public const int BetsSportTypesBak = 2130903094;
            
            // aapt resource value: 0x7f030037
            public const int BetsSportTypesFragment = 2130903095;
            
            // aapt resource value: 0x7f030038
            public const int CalculatedBetsDateItem = 2130903096;
            
            // aapt resource value: 0x7f030039
            public const int CalendarEventItem = 2130903097;
            
            // aapt resource value: 0x7f03003a
            public const int CalendarEventsList = 2130903098;
            
            // aapt resource value: 0x7f03003b
            public const int CalendarEventsScreen = 2130903099;
            
            // aapt resource value: 0x7f03003c
            public const int CallingForOperator = 2130903100;
            
            // aapt resource value: 0x7f03003d
            public const int CartCheckoutCompleted = 2130903101;
            
            // aapt resource value: 0x7f03003e
            public const int CartEditCheckout = 2130903102;
            
            // aapt resource value: 0x7f03003f
            public const int CartEventCheckoutedItem = 2130903103;
            
            // aapt resource value: 0x7f030040
            public const int CartEventItem = 2130903104;
            
            // aapt resource value: 0x7f030041
            public const int CartListItems = 2130903105;
            
            // aapt resource value: 0x7f030042
            public const int CartOdinarEventItem = 2130903106;
            
            // aapt resource value: 0x7f030043
            public const int CartSystemCheckoutedItem = 2130903107;
            
            // aapt resource value: 0x7f030044
            public const int Cashboxes = 2130903108;
            
            // aapt resource value: 0x7f030045
            public const int CashboxItem = 2130903109;
            
            // aapt resource value: 0x7f030046
            public const int CityItem = 2130903110;
            
            // aapt resource value: 0x7f030047
            public const int CommonDepositForm = 2130903111;
            
            // aapt resource value: 0x7f030048
            public const int CommonFormInputError = 2130903112;
            
            // aapt resource value: 0x7f030049
            public const int CommonFormInputHint = 2130903113;
            
            // aapt resource value: 0x7f03004a
            public const int CommonFormRow = 2130903114;
            
            // aapt resource value: 0x7f03004b
            public const int CommonFormRowAmountInput = 2130903115;
            
            // aapt resource value: 0x7f03004c
            public const int CommonFormRowButton = 2130903116;
            
            // aapt resource value: 0x7f03004d
            public const int CommonFormRowCaptchaInput = 2130903117;
            
            // aapt resource value: 0x7f03004e
            public const int CommonFormRowCheckbox = 2130903118;
            
            // aapt resource value: 0x7f03004f
            public const int CommonFormRowItems = 2130903119;
            
            // aapt resource value: 0x7f030050
            public const int CommonFormRowLabel = 2130903120;
            
            // aapt resource value: 0x7f030051
            public const int CommonFormRowNumberInput = 2130903121;
            
            // aapt resource value: 0x7f030052
            public const int CommonFormRowPhoneInput = 2130903122;
            
            // aapt resource value: 0x7f030053
            public const int CommonFormRowSelectInput = 2130903123;
            
            // aapt resource value: 0x7f030054
            public const int CommonFormRowTextInput = 2130903124;
            
            // aapt resource value: 0x7f030055
            public const int CommonWithdrawForm = 2130903125;
            
            // aapt resource value: 0x7f030056
            public const int CompletedTotoBetItem = 2130903126;
            
            // aapt resource value: 0x7f030057
            public const int CompletedTotoDistribution = 2130903127;
            
            // aapt resource value: 0x7f030058
            public const int CompletedTotoSelect = 2130903128;
            
            // aapt resource value: 0x7f030059
            public const int CompletedTotoWonBets = 2130903129;
            
            // aapt resource value: 0x7f03005a
            public const int Console = 2130903130;
            
            // aapt resource value: 0x7f03005b
            public const int counter = 2130903131;
            
            // aapt resource value: 0x7f03005c
            public const int custom_spinner_collapsed = 2130903132;
            
            // aapt resource value: 0x7f03005d
            public const int custom_spinner_collapsed_black = 2130903133;
            
            // aapt resource value: 0x7f03005e
            public const int custom_spinner_dropdown = 2130903134;
            
            // aapt resource value: 0x7f03005f
            public const int DateSelect = 2130903135;
            
            // aapt resource value: 0x7f030060
            public const int day = 2130903136;
            
            // aapt resource value: 0x7f030061
            public const int DepositTypeSelect = 2130903137;
            
            // aapt resource value: 0x7f030062
            public const int design_bottom_navigation_item = 2130903138;
            
            // aapt resource value: 0x7f030063
            public const int design_bottom_sheet_dialog = 2130903139;
            
            // aapt resource value: 0x7f030064
            public const int design_layout_snackbar = 2130903140;
            
            // aapt resource value: 0x7f030065
            public const int design_layout_snackbar_include = 2130903141;
            
            // aapt resource value: 0x7f030066
            public const int design_layout_tab_icon = 2130903142;
            
            // aapt resource value: 0x7f030067
            public const int design_layout_tab_text = 2130903143;
            
            // aapt resource value: 0x7f030068
            public const int design_menu_item_action_area = 2130903144;
            
            // aapt resource value: 0x7f030069
            public const int design_navigation_item = 2130903145;
            
            // aapt resource value: 0x7f03006a
            public const int design_navigation_item_header = 2130903146;
            
            // aapt resource value: 0x7f03006b
            public const int design_navigation_item_separator = 2130903147;
            
            // aapt resource value: 0x7f03006c
            public const int design_navigation_item_subheader = 2130903148;
            
            // aapt resource value: 0x7f03006d
            public const int design_navigation_menu = 2130903149;
            
            // aapt resource value: 0x7f03006e
            public const int design_navigation_menu_item = 2130903150;
            
            // aapt resource value: 0x7f03006f
            public const int design_text_input_password_icon = 2130903151;
            
            // aapt resource value: 0x7f030070
            public const int DrawerListItem = 2130903152;
            
            // aapt resource value: 0x7f030071
            public const int DrawerListSubitem = 2130903153;
            
            // aapt resource value: 0x7f030072
            public const int ElementSelectorFilter = 2130903154;
            
            // aapt resource value: 0x7f030073
            public const int ElementSelectorNavigator = 2130903155;
            
            // aapt resource value: 0x7f030074
            public const int ElementSelectorNavigatorWithIcon = 2130903156;
            
            // aapt resource value: 0x7f030075
            public const int EventCalendarGroup = 2130903157;
            
            // aapt resource value: 0x7f030076
            public const int EventItem = 2130903158;
            
            // aapt resource value: 0x7f030077
            public const int EventStatistics = 2130903159;
            
            // aapt resource value: 0x7f030078
            public const int ExpressFragmentLayout = 2130903160;
            
            // aapt resource value: 0x7f030079
            public const int FilterBeginDate = 2130903161;
            
            // aapt resource value: 0x7f03007a
            public const int FilterSportItem = 2130903162;
            
            // aapt resource value: 0x7f03007b
            public const int FilterSportTypes = 2130903163;
            
            // aapt resource value: 0x7f03007c
            public const int FilterVisualGroups = 2130903164;
            
            // aapt resource value: 0x7f03007d
            public const int ForgotPassword = 2130903165;
            
            // aapt resource value: 0x7f03007e
            public const int fragment_quick_return = 2130903166;
            
            // aapt resource value: 0x7f03007f
            public const int Helpdesk = 2130903167;
            
            // aapt resource value: 0x7f030080
            public const int HelpdeskMessageItem = 2130903168;
            
            // aapt resource value: 0x7f030081
            public const int HelpdeskOfflineMessage = 2130903169;
            
            // aapt resource value: 0x7f030082
            public const int HelpdeskOnlineAuthorization = 2130903170;
            
            // aapt resource value: 0x7f030083
            public const int HelpdeskOnlineMessages = 2130903171;
            
            // aapt resource value: 0x7f030084
            public const int HelpdeskUserBanned = 2130903172;
            
            // aapt resource value: 0x7f030085
            public const int HintMessage = 2130903173;
            
            // aapt resource value: 0x7f030086
            public const int hockeyapp_activity_expiry_info = 2130903174;
            
            // aapt resource value: 0x7f030087
            public const int hockeyapp_activity_feedback = 2130903175;
            
            // aapt resource value: 0x7f030088
            public const int hockeyapp_activity_login = 2130903176;
            
            // aapt resource value: 0x7f030089
            public const int hockeyapp_fragment_update = 2130903177;
            
            // aapt resource value: 0x7f03008a
            public const int hockeyapp_view_feedback_message = 2130903178;
            
            // aapt resource value: 0x7f03008b
            public const int icon_with_counter = 2130903179;
            
            // aapt resource value: 0x7f03008c
            public const int LanguageSelectItem = 2130903180;
            
            // aapt resource value: 0x7f03008d
            public const int ListLayout = 2130903181;
            
            // aapt resource value: 0x7f03008e
            public const int LiveBets = 2130903182;
            
            // aapt resource value: 0x7f03008f
            public const int LiveBetsEventItem = 2130903183;
            
            // aapt resource value: 0x7f030090
            public const int LiveBetsEventValues = 2130903184;
            
            // aapt resource value: 0x7f030091
            public const int LiveBetsEventValuesFragment = 2130903185;
            
            // aapt resource value: 0x7f030092
            public const int LiveScores = 2130903186;
            
            // aapt resource value: 0x7f030093
            public const int LiveScoresEventItem = 2130903187;
            
            // aapt resource value: 0x7f030094
            public const int LiveScoresEventsList = 2130903188;
            
            // aapt resource value: 0x7f030095
            public const int LiveScoresScreen = 2130903189;
            
            // aapt resource value: 0x7f030096
            public const int LoadingIndicator = 2130903190;
            
            // aapt resource value: 0x7f030097
            public const int Main = 2130903191;
            
            // aapt resource value: 0x7f030098
            public const int Main_Bak = 2130903192;
            
            // aapt resource value: 0x7f030099
            public const int main_section_with_counter = 2130903193;
            
            // aapt resource value: 0x7f03009a
            public const int main_subsection = 2130903194;
            
            // aapt resource value: 0x7f03009b
            public const int MainFooter = 2130903195;
            
            // aapt resource value: 0x7f03009c
            public const int MainScreenMenuItem = 2130903196;
            
            // aapt resource value: 0x7f03009d
            public const int MakeDepositRequested = 2130903197;
            
            // aapt resource value: 0x7f03009e
            public const int MakeWithdrawRequested = 2130903198;
            
            // aapt resource value: 0x7f03009f
            public const int MobileDeposit = 2130903199;
            
            // aapt resource value: 0x7f0300a0
            public const int MobileWithdraw = 2130903200;
            
            // aapt resource value: 0x7f0300a1
            public const int month = 2130903201;
            
            // aapt resource value: 0x7f0300a2
            public const int MonthYearDialog = 2130903202;
            
            // aapt resource value: 0x7f0300a3
            public const int MonthYearPicker = 2130903203;
            
            // aapt resource value: 0x7f0300a4
            public const int notification_action = 2130903204;
            
            // aapt resource value: 0x7f0300a5
            public const int notification_action_tombstone = 2130903205;
            
            // aapt resource value: 0x7f0300a6
            public const int notification_media_action = 2130903206;
            
            // aapt resource value: 0x7f0300a7
            public const int notification_media_cancel_action = 2130903207;
            
            // aapt resource value: 0x7f0300a8
            public const int notification_template_big_media = 2130903208;
            
            // aapt resource value: 0x7f0300a9
            public const int notification_template_big_media_custom = 2130903209;
            
            // aapt resource value: 0x7f0300aa
            public const int notification_template_big_media_narrow = 2130903210;
            
            // aapt resource value: 0x7f0300ab
            public const int notification_template_big_media_narrow_custom = 2130903211;
            
            // aapt resource value: 0x7f0300ac
            public const int notification_template_custom_big = 2130903212;
            
            // aapt resource value: 0x7f0300ad
            public const int notification_template_icon_group = 2130903213;
            
            // aapt resource value: 0x7f0300ae
            public const int notification_template_lines_media = 2130903214;
            
            // aapt resource value: 0x7f0300af
            public const int notification_template_media = 2130903215;
            
            // aapt resource value: 0x7f0300b0
            public const int notification_template_media_custom = 2130903216;
            
            // aapt resource value: 0x7f0300b1
            public const int notification_template_part_chronometer = 2130903217;
            
            // aapt resource value: 0x7f0300b2
            public const int notification_template_part_time = 2130903218;
            
            // aapt resource value: 0x7f0300b3
            public const int Notifications = 2130903219;
            
            // aapt resource value: 0x7f0300b4
            public const int NotificationsItem = 2130903220;
            
            // aapt resource value: 0x7f0300b5
            public const int OdinarsFragmentLayout = 2130903221;
            
            // aapt resource value: 0x7f0300b6
            public const int OfflineBetsEventItem = 2130903222;
            
            // aapt resource value: 0x7f0300b7
            public const int OfflineMessageIsSent = 2130903223;
            
            // aapt resource value: 0x7f0300b8
            public const int OfflineScoresEventItem = 2130903224;
            
            // aapt resource value: 0x7f0300b9
            public const int page_spinner = 2130903225;
            
            // aapt resource value: 0x7f0300ba
            public const int pagination = 2130903226;
            
            // aapt resource value: 0x7f0300bb
            public const int PaymentSystemListItem = 2130903227;
            
            // aapt resource value: 0x7f0300bc
            public const int PoolDistributionDialog = 2130903228;
            
            // aapt resource value: 0x7f0300bd
            public const int Preferences = 2130903229;
            
            // aapt resource value: 0x7f0300be
            public const int QiwiDeposit = 2130903230;
            
            // aapt resource value: 0x7f0300bf
            public const int QiwiWithdraw = 2130903231;
            
            // aapt resource value: 0x7f0300c0
            public const int QuickBetInfoDialog = 2130903232;
            
            // aapt resource value: 0x7f0300c1
            public const int QuickReturn = 2130903233;
            
            // aapt resource value: 0x7f0300c2
            public const int RadioElementSelectorFilter = 2130903234;
            
            // aapt resource value: 0x7f0300c3
            public const int refresh_menuitem = 2130903235;
            
            // aapt resource value: 0x7f0300c4
            public const int RegistrationFragment = 2130903236;
            
            // aapt resource value: 0x7f0300c5
            public const int RequestError = 2130903237;
            
            // aapt resource value: 0x7f0300c6
            public const int rotating_image = 2130903238;
            
            // aapt resource value: 0x7f0300c7
            public const int Scores = 2130903239;
            
            // aapt resource value: 0x7f0300c8
            public const int ScoresEventsList = 2130903240;
            
            // aapt resource value: 0x7f0300c9
            public const int ScoresScreen = 2130903241;
            
            // aapt resource value: 0x7f0300ca
            public const int ScoresSportItem = 2130903242;
            
            // aapt resource value: 0x7f0300cb
            public const int SegmentSelection = 2130903243;
            
            // aapt resource value: 0x7f0300cc
            public const int select_dialog_item_material = 2130903244;
            
            // aapt resource value: 0x7f0300cd
            public const int select_dialog_multichoice_material = 2130903245;
            
            // aapt resource value: 0x7f0300ce
            public const int select_dialog_singlechoice_material = 2130903246;
            
            // aapt resource value: 0x7f0300cf
            public const int sliding_menu = 2130903247;
            
            // aapt resource value: 0x7f0300d0
            public const int slidingmenumain = 2130903248;
            
            // aapt resource value: 0x7f0300d1
            public const int SlidingMenuTop = 2130903249;
            
            // aapt resource value: 0x7f0300d2
            public const int SourcesUpdate = 2130903250;
            
            // aapt resource value: 0x7f0300d3
            public const int SportItem = 2130903251;
            
            // aapt resource value: 0x7f0300d4
            public const int Statistics = 2130903252;
            
            // aapt resource value: 0x7f0300d5
            public const int support_simple_spinner_dropdown_item = 2130903253;
            
            // aapt resource value: 0x7f0300d6
            public const int SystemsFragmentLayout = 2130903254;
            
            // aapt resource value: 0x7f0300d7
            public const int Test = 2130903255;
            
            // aapt resource value: 0x7f0300d8
            public const int tooltip = 2130903256;
            
            // aapt resource value: 0x7f0300d9
            public const int top_icon_with_counter = 2130903257;
            
            // aapt resource value: 0x7f0300da
            public const int TotoBetItem = 2130903258;
            
            // aapt resource value: 0x7f0300db
            public const int TotoCheckoutCompleted = 2130903259;
            
            // aapt resource value: 0x7f0300dc
            public const int TotoCheckoutedBetItem = 2130903260;
            
            // aapt resource value: 0x7f0300dd
            public const int TotoItemsSelect = 2130903261;
            
            // aapt resource value: 0x7f0300de
            public const int TotoListItem = 2130903262;
            
            // aapt resource value: 0x7f0300df
            public const int TotoSelect = 2130903263;
            
            // aapt resource value: 0x7f0300e0
            public const int TotoWinListItem = 2130903264;
            
            // aapt resource value: 0x7f0300e1
            public const int TotoWonBetDetails = 2130903265;
            
            // aapt resource value: 0x7f0300e2
            public const int TotoWonBetGeneral = 2130903266;
            
            // aapt resource value: 0x7f0300e3
            public const int VideoPopup = 2130903267;
            
            // aapt resource value: 0x7f0300e4
            public const int WebGateway = 2130903268;
            
            // aapt resource value: 0x7f0300e5
            public const int week = 2130903269;
            
            // aapt resource value: 0x7f0300e6
            public const int WithdrawTypeSelect = 2130903270;
            
            // aapt resource value: 0x7f0300e7
            public const int YandexDeposit = 2130903271;
            
            // aapt resource value: 0x7f0300e8
            public const int YandexWithdraw = 2130903272;
            
            public const int AccountOperations = 2130903273;
            public const int ActivityTotoItems = 2130903274;
            public const int AppHeader = 2130903275;
            public const int AuthorizationScreen = 2130903276;
            public const int AvailableTimeItem = 2130903277;
            public const int BackgroundSliding = 2130903278;
            public const int CalcualtedBets = 2130903279;
            public const int CalendarMenu = 2130903280;
            public const int CartActionButton = 2130903281;
            public const int CartCheckoutedItemLayout = 2130903282;
            public const int CartItemLayout = 2130903283;
            public const int CartMain = 2130903284;
            public const int CashboxesActivity = 2130903285;
            public const int ChampionshipFilterItemLayout = 2130903286;
            public const int ChampionshipsListRow = 2130903287;
            public const int ClosedCouponTotoChampBetRowLayout = 2130903288;
            public const int ClosedCouponTotoChampRowLayout = 2130903289;
            public const int ClosedCouponTotoWinRowLayout = 2130903290;
            public const int CoefficientsContainerView = 2130903291;
            public const int CoefficientsGroupView = 2130903292;
            public const int CoefficientsLayout = 2130903293;
            public const int CoefficientsParamsContainer = 2130903294;
            public const int CoefficientsTeamLayout = 2130903295;
            public const int CommonSearchDateFilterItemLayout = 2130903296;
            public const int CommonWebFragmentLayout = 2130903297;
            public const int CompletedTotoDistributionLayout = 2130903298;
            public const int CurrentBets = 2130903299;
            public const int DateSelectFormNew = 2130903300;
            public const int Empty = 2130903301;
            public const int EventFilterByBeginDate = 2130903302;
            public const int EventListItem = 2130903303;
            public const int Events = 2130903304;
            public const int EventsExpandableListFragment = 2130903305;
            public const int ExpandableListItem = 2130903306;
            public const int FilterByBeginDateLayout = 2130903307;
            public const int FilterByBetTypeFragment = 2130903308;
            public const int FilterBySportType = 2130903309;
            public const int ForgotPasswordFragment = 2130903310;
            public const int FragmentChampionships = 2130903311;
            public const int FragmentHelpdeskOnline = 2130903312;
            public const int FragmentSportTypes = 2130903313;
            public const int FragmentTabsActivity = 2130903314;
            public const int GenericSlidingMenu = 2130903315;
            public const int GroupList = 2130903316;
            public const int HelpDeskOffline = 2130903317;
            public const int HelpDeskOfflineMessageIsSent = 2130903318;
            public const int HelpdeskScreenRightMenuView = 2130903319;
            public const int HelpdeskScreenView = 2130903320;
            public const int IconExpandableMenuItem = 2130903321;
            public const int IconExpandableSubMenuItem = 2130903322;
            public const int LC_Events = 2130903323;
            public const int LiveBetsSportTypesScreen = 2130903324;
            public const int LiveEventSelect = 2130903325;
            public const int LiveOurGamesSeventhViewItem = 2130903326;
            public const int LiveSportTypeSelect = 2130903327;
            public const int MainMenuItem = 2130903328;
            public const int MainScreen = 2130903329;
            public const int Menu = 2130903330;
            public const int MenuLeft = 2130903331;
            public const int MonthYearChooser = 2130903332;
            public const int OfflineEventExpandableListTopItem = 2130903333;
            public const int PaymentSystemsInfoView = 2130903334;
            public const int PreMatch_SportView = 2130903335;
            public const int PrizeDistributionLayout = 2130903336;
            public const int RefreshLayout = 2130903337;
            public const int RowCheckoutedChildLayout = 2130903338;
            public const int RowCheckoutedLayout = 2130903339;
            public const int RowItem_HelpdeskMessage = 2130903340;
            public const int RowTotoWonBetsChildLayout = 2130903341;
            public const int RowTotoWonBetsLayout = 2130903342;
            public const int Screen_Fragment = 2130903343;
            public const int Screen_FragmentMenu = 2130903344;
            public const int Scrollable_Empty_Layout = 2130903345;
            public const int SlidingMenu = 2130903346;
            public const int SlidingMenuBets = 2130903347;
            public const int SlidingMenuBetsEvent = 2130903348;
            public const int SlidingMenuContainerForStatistics = 2130903349;
            public const int SlidingMenuListLayout = 2130903350;
            public const int Sliding_MenuLeftView = 2130903351;
            public const int SpinnerDropdownItem = 2130903352;
            public const int SpinnerItem = 2130903353;
            public const int SportFilterItemLayout = 2130903354;
            public const int SportTypeCheckboxListItem = 2130903355;
            public const int SportTypesListRow = 2130903356;
            public const int TopMenu = 2130903357;
            public const int TotoCheckoutComplated = 2130903358;
            public const int TransactionLayout = 2130903359;
            public const int UserBlockedFragment = 2130903360;
            public const int WebView_Fragment = 2130903361;
            public const int WithdrawSystemSelectLayout = 2130903362;
            public const int WithdrawSystemSelectLayoutAuthorized = 2130903363;
            public const int action_refresh = 2130903364;
            public const int activity_sources = 2130903365;
            public const int base_sliding_menu_activity = 2130903366;
            public const int betgroupcalculated = 2130903367;
            public const int calcualtedrowbet = 2130903368;
            public const int calendar_events_layout = 2130903369;
            public const int calendarlist_item = 2130903370;
            public const int cart_action_item = 2130903371;
            public const int cart_express = 2130903372;
            public const int charredline = 2130903373;
            public const int checkbox_list_item = 2130903374;
            public const int commonform_button = 2130903375;
            public const int commonform_captcha = 2130903376;
            public const int commonform_check = 2130903377;
            public const int commonform_input = 2130903378;
            public const int commonform_input_amount = 2130903379;
            public const int commonform_input_number = 2130903380;
            public const int commonform_input_phone = 2130903381;
            public const int commonform_input_select = 2130903382;
            public const int commonform_label = 2130903383;
            public const int commonform_row = 2130903384;
            public const int complete_toto_win_bets_content = 2130903385;
            public const int completed_toto_wins_details_screen = 2130903386;
            public const int content_error = 2130903387;
            public const int deposit_request_created = 2130903388;
            public const int fragment_call_for_operator_helpdesk = 2130903389;
            public const int fragment_cart_opened_odinars = 2130903390;
            public const int fragment_cart_opened_systems = 2130903391;
            public const int fragment_container = 2130903392;
            public const int generic_sliding_menu = 2130903393;
            public const int helpdeskonlinemessages = 2130903394;
            public const int item_cart_edit = 2130903395;
            public const int layRegistrationFragment = 2130903396;
            public const int menu_item_shop_bag = 2130903397;
            public const int menu_layout = 2130903398;
            public const int msg_QuickBet = 2130903399;
            public const int mycarticon = 2130903400;
            public const int notification = 2130903401;
            public const int onLiveEventsListItem = 2130903402;
            public const int operationItemsForListView = 2130903403;
            public const int payment_row_child_sport_event = 2130903404;
            public const int payment_row_group = 2130903405;
            public const int prize_distribution_item = 2130903406;
            public const int row_cashbox = 2130903407;
            public const int row_country = 2130903408;
            public const int screen_common_cart_checkout_completed = 2130903409;
            public const int screen_helpdesk = 2130903410;
            public const int screen_open_fragment = 2130903411;
            public const int shoppingCheckoutButton = 2130903412;
            public const int sliding_menu_container = 2130903413;
            public const int sliding_menu_handle = 2130903414;
            public const int sliding_menu_info = 2130903415;
            public const int sliding_menu_my_account_screen = 2130903416;
            public const int sliding_menu_side = 2130903417;
            public const int source = 2130903418;
            public const int spinner_common = 2130903419;
            public const int sport_submenu_phone = 2130903420;
            public const int sports = 2130903421;
            public const int tWithList = 2130903422;
            public const int toolbar_menu_item_notification = 2130903423;
            public const int toto_bet_item = 2130903424;
            public const int toto_list_item = 2130903425;
            public const int toto_parent = 2130903426;
            public const int withdraw_request_created = 2130903427;
            public const int withdrawalsItemsForListView = 2130903428;

            static Layout()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout()
            {
            }
        }
        
        public partial class Menu
        {
            
            // aapt resource value: 0x7f110000
            public const int Authorization = 2131820544;
            
            // aapt resource value: 0x7f110001
            public const int Bets = 2131820545;
            
            // aapt resource value: 0x7f110002
            public const int BetsChampionships = 2131820546;
            
            // aapt resource value: 0x7f110003
            public const int BetsCheckable = 2131820547;
            
            // aapt resource value: 0x7f110004
            public const int BetsFoldable = 2131820548;
            
            // aapt resource value: 0x7f110005
            public const int BetsSportType = 2131820549;
            
            // aapt resource value: 0x7f110006
            public const int Cart = 2131820550;
            
            // aapt resource value: 0x7f110007
            public const int CompletedTotoBets = 2131820551;
            
            // aapt resource value: 0x7f110008
            public const int Console = 2131820552;
            
            // aapt resource value: 0x7f110009
            public const int CurrentBets = 2131820553;
            
            // aapt resource value: 0x7f11000a
            public const int CurrentTotoBets = 2131820554;
            
            // aapt resource value: 0x7f11000b
            public const int Deposit = 2131820555;
            
            // aapt resource value: 0x7f11000c
            public const int DepositDetails = 2131820556;
            
            // aapt resource value: 0x7f11000d
            public const int EventsCalendar = 2131820557;
            
            // aapt resource value: 0x7f11000e
            public const int EventsCalendarList = 2131820558;
            
            // aapt resource value: 0x7f11000f
            public const int EventStatistics = 2131820559;
            
            // aapt resource value: 0x7f110010
            public const int Helpdesk = 2131820560;
            
            // aapt resource value: 0x7f110011
            public const int HelpdeskCallOperators = 2131820561;
            
            // aapt resource value: 0x7f110012
            public const int HelpdeskOnlineMessages = 2131820562;
            
            // aapt resource value: 0x7f110013
            public const int LiveBets = 2131820563;
            
            // aapt resource value: 0x7f110014
            public const int Main = 2131820564;
            
            // aapt resource value: 0x7f110015
            public const int Operations = 2131820565;
            
            // aapt resource value: 0x7f110016
            public const int Scores = 2131820566;
            
            // aapt resource value: 0x7f110017
            public const int SportTypesFilter = 2131820567;
            
            // aapt resource value: 0x7f110018
            public const int SportTypesFilterFragment = 2131820568;
            
            // aapt resource value: 0x7f110019
            public const int Statistics = 2131820569;
            
            // aapt resource value: 0x7f11001a
            public const int Toto = 2131820570;
            
            // aapt resource value: 0x7f11001b
            public const int Withdrawals = 2131820571;
            
            // aapt resource value: 0x7f11001c
            public const int WithdrawDetails = 2131820572;
            
            public const int AuthorizationOptions = 2131820573;
            public const int CommonWebForm_Menu = 2131820574;
            public const int CurrentTotoItemsMenu = 2131820575;
            public const int EventsListMenu = 2131820576;
            public const int LiveEventsCalendarMenu = 2131820577;
            public const int MainMenu = 2131820578;
            public const int MarksFilter = 2131820579;
            public const int Menu_Peripheral = 2131820580;
            public const int RefreshMenu = 2131820581;
            public const int SportTypesSelectionMenu = 2131820582;
            public const int ToolbarMenu = 2131820583;
            public const int TypesOptionsMenu = 2131820584;
            public const int WithdrawSystemSelect = 2131820585;
            public const int cart_menu = 2131820586;
            public const int checkbox_list_fragment_menu = 2131820587;
            public const int deposit_form_menu = 2131820588;
            public const int event_list_menu_items = 2131820589;
            public const int events = 2131820590;
            public const int events_expandable_list = 2131820591;
            public const int fragment_refresh = 2131820592;
            public const int items = 2131820593;
            public const int items_refreshable = 2131820594;
            public const int main_menu = 2131820595;
            public const int menu_calcbets_container = 2131820596;
            public const int menu_live_bets_sport_types = 2131820597;
            public const int menu_live_event = 2131820598;
            public const int onlinemessageshelpdesklist = 2131820599;
            public const int overflow = 2131820600;
            public const int personal_cabinet_current_bets = 2131820601;
            public const int refresh = 2131820602;
            public const int refresh_item = 2131820603;
            public const int refresh_menu = 2131820604;
            public const int refreshmenu = 2131820605;

            static Menu()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Menu()
            {
            }
        }
        
        public partial class Raw
        {
            
            // aapt resource value: 0x7f070000
            public const int new_user = 2131165184;
            
            static Raw()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Raw()
            {
            }
        }
    }
}
#pragma warning restore 1591

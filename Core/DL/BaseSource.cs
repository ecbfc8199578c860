using Core.BL;
using SQLite;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using System.Threading;
using Newtonsoft.Json;
using Core.Utils;
using WebSocket4Net;
using System.Net.Security;

namespace Core.DL
{
	public partial class BaseSource
	{
		/// <summary>
		/// Служебная переменная - единственный объект в приложении, инкапсулирующий в себе **ресурсно-независимые** *методы работы с сервером*
		/// </summary>
		private static BaseSource _baseSourceSingleton;
		/// <summary>
		/// JSON запрос типа GET для **проверки серверов** (суффикс путь)
		/// </summary>
		private const string SERVER_CHECK_REQUEST_URL = "/_server_check";

		/// <summary>
		/// Правила форматирования чисел
		/// <para>Десятичная запятая</para>
		/// </summary>
		public static readonly NumberFormatInfo DOUBLE_FORMAT = new NumberFormatInfo();

		private static readonly string ConfigValueA;
		private static readonly string ConfigValueB;
		private static readonly string ConfigValueC;

		/// <summary>
		/// Интервал проверки источников
		/// </summary>
		public const int SourcesCheckInterval = 15 * 60 * 1000; // 15 минут

		/// <summary>
		/// Событие для запроса отображения одного (модального, поэтому без указателя на другое (предыдущее) сообщение) окна коммуникации с пользователем
		/// </summary>
		private static ModalUserMessageEventHandler MODAL_USER_MESSAGE_EVENT = IgnoreModalUserMessage;
		/// <summary>
		/// Признак доступности выполнения запроса
		/// </summary>
		protected bool IsAvailable = true;

		/// <summary>
		/// Check for testings
		/// </summary>
		public static bool TEST = false;
		/// <summary>
		/// Check for testings service sends us answer
		/// </summary>
		protected static string TestString;
		private const int REQ_TYPE_ANY = 3;

		private static readonly object clientSettingsLock = new object();
		private static SemaphoreSlim IpSemaphore = new SemaphoreSlim(0, 1);
		private static SemaphoreSlim IpWsSemaphore = new SemaphoreSlim(0, 1);
		private static int ConnectCompletedCounter = 0;
		private static int ConnectCanceledCounter = 0;
		private static object IpLocker1 = new object();
		private static CoreWebsocketServer WsMaxResponseTimeSrv = null;
		private static object IpLocker2 = new object();
		private static int ServerId = 0;
		private static bool WsStarted = false;

		public const string SERVER_IP_TAG = "<SERVER_IP>";
		public const string BASE_URL = "https://" + SERVER_IP_TAG + "/d"; // full base url
		internal const string BASE_IP_URL = BASE_URL + SERVER_CHECK_REQUEST_URL; // full IP check url

		/// <summary>
		/// Служебная переменная - прокси для исходящих соединений
		/// </summary>
		private static WebProxy _webProxy;

		private static string randomCartPassword;
		/// <summary>
		/// Seed
		/// </summary>
		private static string encSeed;
		private static string ivString;

		/// <summary>
		/// Служебная переменная - объект для шифрования данных в качестве защиты получаемых/передаваемых данных
		/// </summary>
		public static DataCipher configCihper;

		/// <summary>
		/// Can be set in sessioncheck request
		/// </summary>
		public static bool CanUseWebSocket;
		/// <summary>
		/// Служебная переменная - ключ шифрования
		/// </summary>
		private static string appKey;

		protected static IWebProxy torProxy;

		/// <summary>
		/// Predifined start multiple bets request event (for inheritance)
		/// </summary>
		private static EventHandler StartMultipleBetsRequestEvent;
		/// <summary>
		/// Predifined end multiple bets request event (for inheritance)
		/// </summary>
		private static EventHandler EndMultipleBetsRequestEvent;

		/// <summary>
		/// Predifined confirm single code event (for inheritance)
		/// </summary>
		private static EventHandler ConfirmCodeEvent;
		/// <summary>
		/// Predifined confirm multiple codes event (for inheritance)
		/// </summary>
		private static EventHandler ConfrimCodesEvent;

		/// <summary>
		/// Обработчик сообщений WS
		/// </summary>
		private static WebSocketMessageReceivedEventHandler webSocketMessageReceivedHandler = IgnoreRawDataReceived;
		/// <summary>
		/// Обработчик коннекта WS
		/// </summary>
		private static WebSocketEventHandler webSocketConnectionSetHandler = IgnoreConnectionSet;
		/// <summary>
		/// Обработчик дисконнекта WS
		/// </summary>
		private static WebSocketEventHandler webSocketConnectionLostHandler = IgnoreConnectionLost;

		/// <summary>
		/// HTTP-клиент для запросов к серверам.
		/// </summary>
		private static HttpClient apiClient;
		private static HttpClientHandler apiClientHandler;

		/// <summary>
		/// Token identifying user session
		/// </summary>
		private static string token;

		/// <summary>
		/// CUD EventHandler, implenchted from CUD
		/// </summary>
		private static EventHandler<CudEventArgs> cudValueReceivedHandler = IgnoreCud;

		/// <summary>
		/// CUD flag determines whether it is in service or not
		/// </summary>
		private static bool CudReceiverStart = false;

		private static SemaphoreSlim cudSync = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Представление последнего запроса, переданного в таймер (для запроса после потери точки доступа)
		/// </summary>
		private static string LastRequest;

		#region Специфичное

		#region Ход и управление ипотоков

		/// <summary>
		/// Минимальное время задержки
		/// </summary>
		private const long MIN_TIME = 5;
		/// <summary>
		/// Максимальное время задержки
		/// </summary>
		private const long MAX_TIME = 40;
		/// <summary>
		/// Таймер для повторных запросов на устройствах с OnDeviceSleepFunctionality
		/// </summary>
		private static System.Timers.Timer _waitForRefreshTimer;
		/// <summary>
		/// Таймер для повторных запросов на устройствах с OnDeviceSleepFunctionality
		/// </summary>
		private static System.Timers.Timer _waitForRefreshIpTimer;
		/// <summary>
		/// Таймер для повторного коннекта на websockets
		/// </summary>
		private static System.Timers.Timer _waitForRefreshIpWsTimer;
		#endregion //Ход и управление ипотоков

		#region WebSockets
		/// <summary>
		///  Соединение для live-ставок.
		/// </summary>
		public static WebSocket4Net.WebSocket LiveBetsWebSocketInstance;
		/// <summary>
		///  Соединение для линейных ставок.
		/// </summary>
		public static WebSocket4Net.WebSocket LineBetsWebSocketInstance;
		/// <summary>
		///  Соединение для live-результатов.
		/// </summary>
		public static WebSocket4Net.WebSocket LiveScoresWebSocketInstance;

		#region Статус Роутера
		// Статусы роутера.
		static Dictionary<WebSocketType, long> INSTANCES_STATUS;

		// Пароли сессий.
		static Dictionary<WebSocketType, string> INSTANCES_SESSION_KEY;

		// Семафор статуса роутера
		private static SemaphoreSlim routerStatusSemaphore;

		private static CancellationTokenSource tokenSource;

		#endregion //Статус Роутера

		// Статус подтверждения соединения с сервером.
		private static long CONN_STATUS_FLAG;
		private static object ConnSatusLocker;

		/// <summary>
		/// Флаг для обработки первых сообщений из Live Bets Web Socket
		/// </summary>
		public static bool LiveBetsWsMessageReceived = false;
		/// <summary>
		/// Флаг для обработки первых сообщений из Live Scores Web Socket
		/// </summary>
		public static bool LiveScoresWsMessageReceived = false;
		/// <summary>
		/// Флаг для обработки первых сообщений из Line Bets Web Socket
		/// </summary>
		public static bool LineBetsWsMessageReceived = false;
		#endregion  //WebSockets

		#region Таймауты
		/// <summary>
		/// Обработчик обновления верхнего меню
		/// </summary>
		static EventHandler LineToolbarUpdatedHandler;

		/// <summary>
		/// Блокер на время выполнения смены сервера для WebSocket.
		/// </summary>
		static bool ServerCheckLocker;

		#endregion  //Таймауты

		/// <summary>
		/// Активирует режим сквозной транзакции
		/// </summary>
		public static bool TransactionFlow = true;

		/// <summary>
		/// Максимальное допустимое значение свойства размера полученного сообщения
		/// </summary>
		public static int MaxReceivedMessageSize = 65536 * 512;
		/// <summary>
		/// Значение по умолчанию максимального размера буфера, используемого для передачи байтовых или "потоковых" сообщений
		/// </summary>
		public static int MaxBufferSize = 65536 * 512;

		/// <summary>
		/// Тайм-аут, указывающий, как долго будет продолжаться операция Receive перед истечением времени ожидания.
		/// </summary>
		public static TimeSpan ReceiveTimeout = TimeSpan.FromMinutes(30);
		/// <summary>
		/// Получает или задает данные о времени ожидания для отправки операции этого привязки.
		/// </summary>
		public static TimeSpan SendTimeout = TimeSpan.FromMinutes(30);

		/// <summary>
		/// При декодировании текста для xml-сериализации получает или задает ограничение на размер внутреннего кэша имен элементов xml, который разделяет модуль декодирования бинарного формата сообщений между сеансами.
		/// </summary>
		public static int MaxBufferPoolSize = 5242880;

		/// <summary>
		/// Получает или задает максимальную глубину на Xml-документы, полученные или отправленные в сообщениях.
		/// </summary>
		public static int MaxDepth = 1283456;
		/// <summary>
		/// Получает или задает максимально допустимую длину содержимого для сообщения, созданного кодировщиком XML.
		/// </summary>
		public static int MaxStringContentLength = 1283456;
		/// <summary>
		/// Получает или задает максимально допустимую длину массива в сообщениях.
		/// </summary>
		public static int MaxArrayLength = 1283456;
		/// <summary>
		/// Сообщений, полученных или отправлены XmlReader. Получает или задает максимальный разрешенный байт считывает за один раз
		/// </summary>
		public static int MaxBytesPerRead = 1283456;
		/// <summary>
		/// Получает или задает максимальное код число допустимых символов, которые XmlReader можно кэшировать для каждого сообщения
		/// </summary>
		public static int MaxNameTableCharCount = 1283456;
		/// <summary>
		/// При записи в XML-текст получает или задает тайм-аут для блокирующих операций записи с текстом.
		/// </summary>
		public static TimeSpan OperationTimeout = TimeSpan.FromMinutes(30);

		/// <summary>
		/// Если установлено значение true, канал считается невыделенным и не требующим пересоздания в случае возникновения исключения во время связи или по истечении заданного времени ожидания.
		/// </summary>
		public static bool RecreateChannel = true;

		/// <summary>
		/// Таймаут проверки доступности соединения.
		/// </summary>
		public static int ChannelIsFreeCheckTimeout = 1000;

		#endregion //Специфичное


		#region Реквест параметры
		public static string API_METHOD_RESET_PAYPASS; //Параметры сброса платежного пароля
		public static string API_METHOD_GET_PAYPASS;
		public static string API_METHOD_CHECK_PAYPASS_STATUS;
		public static string API_METHOD_REFRESH_CAPTURE;
		public static string API_METHOD_GET_TOURNAMENT_GRID;
		public static string API_METHOD_GET_SOURCES; //Параметры источников
		public static string API_METHOD_GET_LIVE_CHECKOUT_STATUS; //Параметры завершения линейного пари
		public static string API_METHOD_GET_OFFLINE_CHECKOUT_STATUS; //Параметры завершения офлайн пари
		public static string API_METHOD_GET_ADDITIONAL_MENU_PAGE; //Параметры запроса страницы дополнительного меню
		public static string API_METHOD_GET_ADDITIONAL_MENU_CONTENT; //Параметры запроса внесения дополнительного меню в контайнеры
		public static string API_METHOD_GET_OPERATIONS; //Параметры запроса Операций
		public static string API_METHOD_GET_WITHDRAWALS; //Параметры запроса Выплат
		public static string API_METHOD_GET_CURRENT_BETS; //Параметры запроса ставок
		public static string API_METHOD_GET_CALCULATED_BETS; //Параметры запроса расчетных ставок
		public static string API_METHOD_CANCEL_WITHDRAWAL; //Параметры запроса отмены выплаты
		public static string API_METHOD_GET_URL_FOR_CUPIS; //Параметры запроса Фискализации
		public static string API_METHOD_RENEW_TOKEN; //Параметры обновления токена
		public static string API_METHOD_GET_ACCOUNT_INFO; //Параметры запроса информации Лицевого Счета
		public static string API_METHOD_GET_ACCOUNT_DETAILS; //Параметры запроса детализации баланса ЛС
		public static string API_METHOD_GET_ACCOUNT_DOC_DETAILS; //Параметры запроса детализации документа ЛС
		public static string API_METHOD_CHECK_VIDEO_TRANSLATION_AVAILABILITY; //Параметры проверки доступности видео трансляций
		public static string API_METHOD_CHECK_VIDEO_TRANSLATION_STATE; //Параметры проверки состояния видео трансляций
		public static string API_METHOD_LIVE_SPORT_TYPES; //Параметры запроса линйных видов спорта
		public static string API_METHOD_LIVE_EVENTS; //Параметры запроса линейных событий
		public static string API_METHOD_LIVE_EVENTS_DETAILED; //Параметры запроса линейного события
		public static string API_METHOD_LIVE_FUTURE_EVENTS_LIST; //Параметры запроса линейных игр на которые можно ставить
		public static string API_METHOD_TOTO_BETS_LIST; //Параметры запроса ставок ТОТО
		public static string API_METHOD_TOTO_CHECKOUT; //Параметры запроса на подтверждения ставок ТОТО
		public static string API_METHOD_TOTO_WIN_BETS; //Параметры запроса выйгрышных ставок ТОТО
		public static string API_METHOD_TOTO_BETS; //Параметры запроса ставок ТОТО
		public static string API_METHOD_TOTOS_ARCHIVE_LIST; //Параметры запроса списка завершенных ТОТО
		public static string API_METHOD_TOTOS_CURRENT_LIST; //Параметры запроса списка текущих ТОТО
		public static string API_METHOD_ADD_LIVECART_ITEM; //Параметры запроса на добавление пари в линейную корзину
		public static string API_METHOD_REMOVE_LIVECART_ITEM; //Параметры запроса на удаления пари из линийной корзины
		public static string API_METHOD_CLEAR_LIVECART; //Параметры запроса на очистку линейной корзины
		public static string API_METHOD_MAKE_QUICK_BET; //Параметры сделать быструю ставку
		public static string API_METHOD_CHECKOUT_CART; //Параметры оформления корзины
		public static string API_METHOD_CHECKOUT_LIVECART; //Параметры оформления линейной корзины
		public static string API_METHOD_LIST_LIVECART; //Параметры запроса списка линейных пари
		public static string API_METHOD_REMOVE_CART_ITEM; //Параметры запроса на удаления пари из корзины
		public static string API_METHOD_CLEAR_CART; //Параметры запроса на очистку корзины
		public static string API_METHOD_ADD_CART_ITEM; //Параметры запроса на добавление пари в корзину
		public static string API_METHOD_LIST_CART_ITEMS; //Параметры запроса списка
		public static string API_METHOD_CHECKLIST_CART; //Параметры запроса проверки списка корзины
		public static string API_METHOD_GET_LIVECART_ITEM_SYMBOLS; //Параметры запроса обновления списка символов в линейной корзине
		public static string API_METHOD_GET_NOTIFICATIONS; //Параметры запроса обновления списка нотификаций
		public static string API_METHOD_MARK_NOTIFICATION_READED; //Параметры запроса отметки нотификации прочитанной
		public static string API_METHOD_GET_SCORES; //Параметры запроса расчетных событий
		public static string API_METHOD_GET_LIVESCORES; //Параметры запроса линейного результата матча верхнее меню
		public static string API_METHOD_GET_EVENT_STATS; //Параметры запроса статистики пари
		public static string API_METHOD_GET_EVENT_STATS_PAGE; //Параметры запроса страницы статистики
		public static string API_METHOD_GET_SERVER_TIME; //Параметры запроса времени сервера
		public static string API_METHOD_GET_TOKEN; //Параметры запроса получения токена
		public static string API_METHOD_GET_USER_SETTINGS; //Параметры запроса получения настроек приложения
		public static string API_METHOD_GET_UPDATE_INFO; //Параметры запроса получения информации обновления
		public static string API_METHOD_OFFLINE_SPORT_TYPES; //Параметры запроса списка видов спорта и кол-во событий офлайн
		public static string API_METHOD_OFFLINE_CHAMPIONSHIPS; //Параметры запроса списка чемпионатов офлайн
		public static string API_METHOD_OFFLINE_EVENTS_DETAILED; //Параметры запроса списка событий офлайн
		public static string API_METHOD_OFFLINE_EXTRAS; //Параметры запроса списка расширений
		public static string API_METHOD_GET_CART_ITEM_SYMBOLS; //Параметры запроса обновления списка символом в офлайн корзине
		public static string API_METHOD_GET_AVAILABLE_WITHDRAW_SYSTEMS; //Параметры запроса списка доступных платежных систем для вывода средств
		public static string API_METHOD_GET_AVAILABLE_DEPOSIT_SYSTEMS; //Параметры запроса списка доступных платежных систем для пополнения
		public static string API_METHOD_GET_WITHDRAW_PAYMENT_FORM; //Параметры запроса страницы с переадресацией на стороннюю платежку с формой на вывод средств
		public static string API_METHOD_GET_DEPOSIT_PAYMENT_FORM; //Параметры запроса страницы с переадресацией на стороннюю платежку с формой на ввод средств
		public static string API_METHOD_MAKE_WITHDRAW; //Параметры запроса вывода средств на локальном (указанном) счету
		public static string API_METHOD_MAKE_DEPOSIT; //Параметры запроса пополнения счета
		public static string API_METHOD_UPDATE_USER_SETTINGS; //Параметры запроса обновления настроек пользователя
		public static string API_METHOD_GET_SEGMENTS; //Параметры запроса разделов доп. меню
		public static string API_METHOD_CHACK_PAYPASS_STATUS; //Параметры запроса статуса платежного пароля
		public static string API_METHOD_GET_CASSES_LIST; //params for GetCassesList
		public static string API_METHOD_ADD_HYBRID_CART; //Параметры запроса на добавления в гибридную корзину
		public static string API_METHOD_LIST_HYBRID_CART; //Параметры запроса списка гибридной корзины
		public static string API_METHOD_CHECKOUT_HYBRID_CART; //Параметры запроса оформления гибридной корзины
		public static string API_METHOD_QUICK_HYBRID_CART; //Параметры запроса быстрой ставки гибридной корзины
		#endregion //Реквест параметры


		/// <summary>
		/// IP сервера
		/// </summary>
		private static List<string> CoreIPAddresses;
		/// <summary>
		/// IP core serverов
		/// </summary>
		private static List<CoreServer> CoreServers;
		/// <summary>
		///  IP core websocketов
		/// </summary>
		private static List<CoreWebsocketServer> CoreWebsocketIPAddresses;

		private const string EmptyConstA = null;
		private const string EmptyConstB = null;

		/// <summary>
		/// Get static instance of current type
		/// </summary>
		/// <returns></returns>
		public static BaseSource GetInstance() { // Static singleton getter
			return _me;
		}

		/// <summary>
		/// Единственный экземпляр
		/// </summary>
		protected static BaseSource _me
		{
			get
			{
				return _baseSourceSingleton;
			}
			set
			{
				_baseSourceSingleton = value;
			}
		}

		#region Service/Int/Frame methods

		/// <summary>
		/// Проверка серверного сертификата для `ServicePointManager.ServerCertificateValidationCallback`
		/// </summary>
		private static bool ValidateServerCertficates(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors) {
			return (policyErrors & ~SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.None;
		}

		/// <summary>
		/// Event for this instance to inform subscribers about modal user message requests
		/// </summary>
		public static event ModalUserMessageEventHandler ModalUserMessageEvent
		{ // Modal User Message internal call event
			add
			{
				ModalUserMessageEventHandler prevHandler;
				ModalUserMessageEventHandler curHandler = MODAL_USER_MESSAGE_EVENT;
				do
				{
					prevHandler = curHandler;
					ModalUserMessageEventHandler newHandler = (ModalUserMessageEventHandler)Delegate.Combine(prevHandler, value);
					curHandler = Interlocked.CompareExchange(ref MODAL_USER_MESSAGE_EVENT, newHandler, prevHandler);
				} while (curHandler != prevHandler);
			}
			remove
			{
				ModalUserMessageEventHandler prevHandler;
				ModalUserMessageEventHandler curHandler = MODAL_USER_MESSAGE_EVENT;
				do
				{
					prevHandler = curHandler;
					ModalUserMessageEventHandler newHandler = (ModalUserMessageEventHandler)Delegate.Remove(prevHandler, value);
					curHandler = Interlocked.CompareExchange(ref MODAL_USER_MESSAGE_EVENT, newHandler, prevHandler);
				} while (curHandler != prevHandler);
			}
		}

		/// <summary>
		/// Indicates that an available check take place now, make sure to release this mutual execution with ReleaseIsAvailable()
		/// </summary>
		public virtual bool CheckIsAvailable(int RequsetType, CancellationToken ExternalToken, out CancellationToken InternalToken)
		{
			InternalToken = ExternalToken;
			return IsAvailable;
		}

		/// <summary>
		/// Indicates that an available check operation started
		/// </summary>
		/// <param name="RequsetType"></param>
		public virtual void LockAvailable(int RequsetType)
		{
		}

		/// <summary>
		/// Indicates that an available check operation stoped
		/// </summary>
		/// <param name="RequsetType"></param>
		public virtual void ReleaseIsAvailable(int RequsetType)
		{
			IsAvailable = true;
		}

		#endregion // Service/Int/Frame methods

		#region API

		/// <summary>
		/// IP серверов
		/// </summary>
		public static CoreServer[] CoreIPs
		{
			get
			{
				return CoreServers.ToArray();
			}
			set
			{
				lock (CoreServers)
				{
					if (value.Count() < 1)
					{
						throw new InvalidDataException("Core IP array cannot be null or empty");
					}

					foreach (CoreServer val in value)
					{
						if (Uri.CheckHostName(val.Ip) != UriHostNameType.IPv4 && Uri.CheckHostName(val.Ip) != UriHostNameType.Dns)
						{
							throw new InvalidDataException("Core IP expect to be `IPv4 || Dns`");
						}
					}
					CoreServers = ShuffleIps(new List<CommonCoreServer>(value)).Cast<CoreServer>().ToList();

					lock (IpLocker1)
					{
						ConnectCompletedCounter = 0;
					}
				}
			}
		}

		/// <summary>
		/// WebSocketserver IP addresses
		/// </summary>
		public static CoreWebsocketServer[] CoreWebsocketIPs
		{
			get
			{
				return CoreWebsocketIPAddresses.ToArray();
			}
			set
			{
				if (value.Count() < 1)
				{
					throw new InvalidDataException("Core IP array cannot be null or empty");
				}

				foreach (var val in value)
				{
					if (Uri.CheckHostName(val.Ip) != UriHostNameType.IPv4 && Uri.CheckHostName(val.Ip) != UriHostNameType.Dns)
					{
						throw new InvalidDataException("Core IP expect to be `IPv4 || Dns`");
					}
				}
				CoreWebsocketIPAddresses = ShuffleIps(value).Cast<CoreWebsocketServer>().ToList();

				lock (IpLocker1)
				{
					ConnectCanceledCounter = 0;
				}
			}
		}

		/// <summary>
		/// Correct source base URL's
		/// </summary>
		public static string[] CoreSources {
			get {
				return CoreIPAddresses.ToArray();
			}
			set {
				if (value.Count() < 1) {
					throw new InvalidDataException("Core source array cannot be null or empty");
				}

				for (int i = 0; i < value.Length; i++) {
					if (!Uri.TryCreate(value[i], UriKind.Absolute, out Uri uriResult)
							|| !(uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps)) {
						throw new InvalidDataException("Source Base URL expects string `http(s)://server.example/d`");
					}
				}
				CoreIPAddresses = new List<string>(value);
			}
		}

		/// <summary>
		/// Core IP refresh URL
		/// </summary>
		public static string BaseUrl {
			get {
				return BASE_IP_URL;
			}
		}

		#endregion //API

		/// <summary>
		/// Web Proxy object to use in any Core (HTTP/WS) outgoing call
		/// </summary>
		public static WebProxy WebProxy {
			get {
				return _webProxy;
			}
			set {
				lock (clientSettingsLock) {
					if (_webProxy != value) {
						_webProxy = value;
						ResetProxy(torProxy, false);
					}
				}
			}
		}
	}
}

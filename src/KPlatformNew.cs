/*
 * Bridges game code to Android platform services: Google Play sign-in and achievements, in-app
 * billing, Yodo1 rewarded video, OBB expansion checks, and a native Java class for VIP, payment
 * and licence calls. Each request API hands its Action<int, object> to CallbackLinkCheck, which
 * stores it in CallbackDic under a ProtocolEnum key. The result comes back later through the
 * private Callback, either from an SDK event handler, from the native side's JSON message to the
 * public Callback(string), or at once in the editor. Callback then invokes the stored action and
 * removes the entry. Init runs once from the first instance's Awake; it creates _AndroidJC and
 * subscribes the handlers that every later request depends on. A result of 0 means success; 1,
 * PurchaseCancel or VideoEmpty mark the other outcomes.
 */
using DG.Tweening;
using SA.Common.Pattern;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Weltavex {
	public class KPlatformNew : MonoBehaviour {
		// 支付取消
		public const int PurchaseCancel = 13579;

		// 广告空
		public const int VideoEmpty = 24680;

		// 广告取消
		public const int VideoCancel = 391215;

		// yomob sdk 广告id
		private const string _YomobSceneID = "YOMOB_SCENE_ID";

		/// <summary>
		/// These values are the keys of CallbackDic and the "protocol" numbers in native messages.
		/// Members after an explicit value count up by one, so Logout is 11, Purchase is 21,
		/// CheckLicense is 23 and DownloadData is 44.
		/// </summary>
		public enum ProtocolEnum {
			Login = 10,
			Logout,
			QueryVIP,
			PurchaseVIP,
			QueryProduct = 20,
			Purchase,
			RestoreProducts,
			CheckLicense,
			VideoAD = 30,
			LoadAchievements = 40,
			CompleteAchievement,
			RevealAchievement,
			UploadData,
			DownloadData,
		}

		/// <summary>
		/// AchievementEnumToId turns these into Google Play achievement ids. The values are not
		/// contiguous, and any value without a case maps to null.
		/// </summary>
		public enum AchievementEnum {
			Void = 0,
			Tunnel = 1,
			Deepsea = 2,
			Peace = 8,
			Curtain = 9,
		}

		/// <summary>
		/// PurchaseVIP sets this after its first native purchase request, and every later
		/// PurchaseVIP call becomes a QueryVIP instead.
		/// </summary>
		public static bool IQIYIPurchasedFlag = false;

		/// <summary>
		/// Holds at most one pending callback per protocol; Callback removes an entry once it has
		/// been invoked.
		/// </summary>
		private static Dictionary<ProtocolEnum, Action<int, object>> CallbackDic = new Dictionary<ProtocolEnum, Action<int, object>>();
		private static AndroidJavaClass _AndroidJC;
		private static KPlatformNew _Instance;

		/// <summary>
		/// IQIYIVIPDataParse only ever sets this to true; within this class only the property
		/// setter can set it back to false.
		/// </summary>
		private static bool _IQIYIVIPFlag;
		/// <summary>
		/// Set once an achievement load succeeds; it stops OnGooglePlayConnected from loading
		/// achievements again on later connections.
		/// </summary>
		private static bool _LoadAchievementsFlag;

		private static string _UnityADGPID = "UNITY_ADS_ANDROID_GAME_ID";
		private static string _UnityADIOSID = "UNITY_ADS_IOS_GAME_ID";

		/// <summary>
		/// Parses a JSON message whose "protocol" and "result" fields are read as strings and
		/// converted to ints; a protocol of 13, for example, is cast to CheckLicense. Messages for
		/// a protocol with no pending entry are dropped, and the "data" table becomes the payload.
		/// </summary>
		public void Callback(string msg) {
			var msgTable = KJson.ToJsonTable(msg);
			var protocol = (KPlatformNew.ProtocolEnum)KUtils.ToInt(KUtils.GetString(msgTable, "protocol", null));
			if (CallbackDic.ContainsKey(protocol)) {
				var result = KUtils.ToInt(KUtils.GetString(msgTable, "result", null));
				Callback(protocol, result, KUtils.GetTable(msgTable, "data"));
			}
		}

		#region UnityFuncs

		/// <summary>
		/// The first instance survives scene loads and runs Init exactly once; any later copy
		/// destroys itself, so the SDK handlers are never subscribed twice.
		/// </summary>
		private void Awake() {
			if (_Instance == null) {
				_Instance = this;
				DontDestroyOnLoad(gameObject);
				Init();
			}
			else
				Destroy(gameObject);
		}

		#endregion


		#region Propertys

		public static bool IQIYIVIPFlag {
			get {
				return _IQIYIVIPFlag;
			}
			set {
				_IQIYIVIPFlag = value;
			}
		}

		public static bool LoadAchievementsFlag {
			get {
				return _LoadAchievementsFlag;
			}
		}

		/// <summary>
		/// Reads the live connection state each time rather than caching a login result.
		/// </summary>
		public static bool LoginFlag {
			get {
				return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
			}
		}

		public static bool ObbDownloadFlag = false;

		#endregion

		private static IGooglePlayObbDownloader _Downloader;

		#region Apis

		/// <summary>
		/// In the editor it reports 0 at once; on a device the native class answers later through
		/// Callback(string).
		/// </summary>
		public static void CheckLicense(Action<int, object> callback) {
			if (CallbackLinkCheck(ProtocolEnum.CheckLicense, callback)) {
				Debug.LogError("CheckLicense");
				if (Application.isEditor) {
					Callback(ProtocolEnum.CheckLicense, 0, null);
				}
				else {
					_AndroidJC.CallStatic("CheckLicense");
				}
			}
		}

		/// <summary>
		/// A ready-made callback for CheckLicense that quits the application on any nonzero code.
		/// </summary>
		public static void CheckLicenseCB(int code, object obj) {
			Debug.LogError("CheckLicenseCB: " + code);
			if (code != 0) {
				Application.Quit();
			}
		}

		/// <summary>
		/// Only queries whether a video is ready; the answer is discarded.
		/// </summary>
		public static void CheckVideoAD() {
			Yodo1U3dAds.VideoIsReady();
		}

		/// <summary>
		/// Does nothing when the achievement is not found or is already unlocked, and reveals a
		/// hidden one first. For an incremental achievement only a positive difference is sent:
		/// currStep 5 with 3 steps done increments by 2, while currStep 2 sends nothing. Any other
		/// achievement is unlocked whatever currStep is.
		/// </summary>
		public static void CompleteAchievement(AchievementEnum achievement, int currStep = 0) {
			string googleAchievementId = AchievementEnumToId(achievement);
			var gpa = GooglePlayManager.Instance.GetAchievement(googleAchievementId);
			if (gpa != null && gpa.State != GPAchievementState.STATE_UNLOCKED) {
				if (gpa.State == GPAchievementState.STATE_HIDDEN)
					GooglePlayManager.Instance.RevealAchievementById(googleAchievementId);
				if (gpa.Type == GPAchievementType.TYPE_INCREMENTAL) {
					int stepDelta = currStep - gpa.CurrentSteps;
					if (stepDelta > 0)
						GooglePlayManager.Instance.IncrementAchievementById(googleAchievementId, stepDelta);
				}
				else
					GooglePlayManager.Instance.UnlockAchievementById(googleAchievementId);
			}
		}

		/// <summary>
		/// Calls getClassName on the current activity through raw JNI; any exception is logged and
		/// an empty string is returned.
		/// </summary>
		public static string GetClassName() {
			string retStr = string.Empty;
			try {
				using (AndroidJavaClass curUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (AndroidJavaObject currActivity = curUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
						System.IntPtr jcClass = AndroidJNI.FindClass("android/content/ContextWrapper");
						System.IntPtr jmMethod = AndroidJNIHelper.GetMethodID(jcClass, "getClassName", "()Ljava/lang/String;");
						retStr = AndroidJNI.CallStringMethod(currActivity.GetRawObject(), jmMethod, new jvalue[] { });
						Debug.LogError("GetClassName: " + retStr);
					}
				}
			}
			catch (Exception ex) {
				Debug.Log(ex.ToString());
			}
			return retStr;
		}

		/// <summary>
		/// Same JNI pattern as GetClassName but calls getPackageName; InternalGetPersistentDataPath
		/// uses the result.
		/// </summary>
		public static string GetPackageName() {
			string retStr = string.Empty;
			try {
				using (AndroidJavaClass curUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (AndroidJavaObject currActivity = curUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
						System.IntPtr jcClass = AndroidJNI.FindClass("android/content/ContextWrapper");
						System.IntPtr jmMethod = AndroidJNIHelper.GetMethodID(jcClass, "getPackageName", "()Ljava/lang/String;");
						retStr = AndroidJNI.CallStringMethod(currActivity.GetRawObject(), jmMethod, new jvalue[] { });
					}
				}
			}
			catch (Exception ex) {
				Debug.Log(ex.ToString());
			}
			return retStr;
		}

		/// <summary>
		/// Reads PackageInfo.versionCode for the running package. There is no try/catch here, so
		/// JNI exceptions reach the caller, and each using declaration disposes its Java object
		/// when the method returns.
		/// </summary>
		public static int GetVersionCode() {
			using AndroidJavaClass curUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			using AndroidJavaObject currActivity = curUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			using AndroidJavaObject pm = currActivity.Call<AndroidJavaObject>("getPackageManager");
			string packageName = currActivity.Call<string>("getPackageName");
			using AndroidJavaObject pi = pm.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);

			return pi.Get<int>("versionCode");
		}

		/// <summary>
		/// Appends "/Android/data/&lt;package&gt;/files" to the external storage root, so a root of
		/// "/storage/emulated/0" and package "a.b" give
		/// "/storage/emulated/0/Android/data/a.b/files". Any exception leaves the result empty.
		/// </summary>
		public static string InternalGetPersistentDataPath() {
			string retStr = string.Empty;
			try {
				var envClass = AndroidJNI.FindClass("android/os/Environment");
				var getMethodID = AndroidJNIHelper.GetMethodID(envClass, "getExternalStorageDirectory", "()Ljava/io/File;", true);
				var externalFile = AndroidJNI.CallStaticObjectMethod(envClass, getMethodID, new jvalue[] { });

				var fileClass = AndroidJNI.FindClass("java/io/File");
				var getPathMethodID = AndroidJNIHelper.GetMethodID(fileClass, "getAbsolutePath", "()Ljava/lang/String;");
				retStr = AndroidJNI.CallStringMethod(externalFile, getPathMethodID, new jvalue[] { });
				if (retStr != null) {
					retStr = retStr + "/Android/data/" + GetPackageName() + "/files";
				}
				else {
					retStr = string.Empty;
				}
			}
			catch (Exception ex) {
				Debug.Log(ex.ToString());
			}
			return retStr;
		}

		/// <summary>
		/// After a successful login it chains into QueryVIP, and IQIYIQueryVIPCB parses the reply.
		/// </summary>
		public static void IQIYILoginCB(int code, object obj) {
			if (code == 0) {
				QueryVIP(IQIYIQueryVIPCB);
			}
		}

		/// <summary>
		/// The payload counts as VIP when "is_game_vip" is 1 or "type" is "1". The method returns
		/// the shared flag, not just this payload's verdict, so a flag that is already true stays
		/// true. A null payload returns false and leaves the flag alone.
		/// </summary>
		public static bool IQIYIVIPDataParse(object obj) {
			if (obj != null) {
				try {
					var table = obj as Hashtable;
					Debug.LogError("GameVIP: " + (KUtils.GetInt(table, "is_game_vip", 0) == 1) + " VIP: " + KUtils.GetString(table, "type", null));
					if (KUtils.GetInt(table, "is_game_vip", 0) == 1 || KUtils.GetString(table, "type", null) == "1") {
						_IQIYIVIPFlag = true;
					}
				}
				catch (Exception ex) {
					Debug.LogException(ex);
				}
			} else
				return false;

			return _IQIYIVIPFlag;
		}

		/// <summary>
		/// Removing the handler before adding it keeps exactly one subscription, however often this
		/// is called; the handler unsubscribes itself after a successful load.
		/// </summary>
		public static void LoadAchievements() {
			GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;
			GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
			GooglePlayManager.Instance.LoadAchievements();
		}

		/// <summary>
		/// On a device the outcome arrives through OnGooglePlayConnected, which reports 0 for
		/// success and 1 for failure.
		/// </summary>
		public static void Login(Action<int, object> callback) {
			if (CallbackLinkCheck(ProtocolEnum.Login, callback)) {
				if (Application.isEditor) {
					Callback(ProtocolEnum.Login, 0, null);
				} else {
					GooglePlayConnection.Instance.Connect();
				}
			}
		}

		public static void Logout() {
			GooglePlayConnection.Instance.Disconnect();
		}

	

		/// <summary>
		/// Unlike the other request methods there is no editor branch; the outcome comes from
		/// OnProductPurchased.
		/// </summary>
		public static void Purchase(string id, Action<int, object> callback) {
			if (CallbackLinkCheck(ProtocolEnum.Purchase, callback)) {
					AndroidInAppPurchaseManager.Client.Purchase(id);
			}
		}

		/// <summary>
		/// The first call sends the native purchase and reports 0 to the caller straight away,
		/// without waiting for a native reply. Later calls show the indicator and pass the caller's
		/// callback to QueryVIP, so that caller receives the query result instead.
		/// </summary>
		public static void PurchaseVIP(Action<int, object> callback) {
			if (IQIYIPurchasedFlag) {
				KLog.LogError("QueryVIP");
				IndicatorWidget.Instance.Open();
				QueryVIP(callback);
			}
			else if (CallbackLinkCheck(ProtocolEnum.PurchaseVIP, callback)) {
				KLog.LogError("PurchaseVIP");
				if (!Application.isEditor) {
					_AndroidJC.CallStatic("PurchaseVIP");
				}
				IQIYIPurchasedFlag = true;
				Callback(ProtocolEnum.PurchaseVIP, 0, null);
			}
		}

		/// <summary>
		/// PurchaseWX, PurchaseZFB and Purchase share the ProtocolEnum.Purchase slot, so a new
		/// request replaces whichever callback is still pending. The native call receives the
		/// product id and "0".
		/// </summary>
		public static void PurchaseWX(string id, Action<int, object> callback) {
			if (CallbackLinkCheck(ProtocolEnum.Purchase, callback)) {
				if (Application.isEditor) {
					Callback(ProtocolEnum.Purchase, 0, null);
				}
				else {
					_AndroidJC.CallStatic("PurchaseWX", id, "0");
				}
			}
		}

		public static void PurchaseZFB(string id, Action<int, object> callback) {
			if (CallbackLinkCheck(ProtocolEnum.Purchase, callback)) {
				if (Application.isEditor) {
					Callback(ProtocolEnum.Purchase, 0, null);
				}
				else {
					_AndroidJC.CallStatic("PurchaseZFB", id, "0");
				}
			}
		}

		/// <summary>
		/// In the editor it reports 0 with no payload; on a device the native reply goes through
		/// Callback(string) and carries its data table.
		/// </summary>
		public static void QueryVIP(Action<int, object> callback) {
			if (CallbackLinkCheck(ProtocolEnum.QueryVIP, callback)) {
				if (Application.isEditor) {
					Callback(ProtocolEnum.QueryVIP, 0, null);
				}
				else {
					_AndroidJC.CallStatic("QueryVIP");
				}
			}
		}

		public static void RestoreProducts(Action<int, object> callback) {
		}

		public static void ShowAchievements() {
			GooglePlayManager.Instance.ShowAchievementsUI();
		}

		/// <summary>
		/// Logs the text as well as showing it, so editor runs still leave a trace.
		/// </summary>
		public static void Toast(string str) {
			Debug.Log(str);
			AndroidToast.ShowToastNotification(str, AndroidToast.LENGTH_LONG);
		}

		public static void TryPlayEnd() {
			if (Application.isEditor) {
				Debug.Log("TryPlayEnd");
			}
			else {
				_AndroidJC.CallStatic("TryPlayEnd");
			}
		}

		/// <summary>
		/// When a video is ready, OnYodo1ADCB delivers the outcome later; otherwise VideoEmpty is
		/// reported at once and the pending entry is used up.
		/// </summary>
		public static void VideoAD(Action<int, object> callback) {
			if (CallbackLinkCheck(ProtocolEnum.VideoAD, callback)) {
				if (Yodo1U3dAds.VideoIsReady()) {

					Yodo1U3dAds.ShowVideo();
				
				}

				else {

					Callback(ProtocolEnum.VideoAD, VideoEmpty, null);

				}

				
			}
		}

		#endregion

		#region PrivateFuncs

		private static string AchievementEnumToId(AchievementEnum achEnum) {
			switch (achEnum) {
				case AchievementEnum.Void:
					return "ACHIEVEMENT_ID_VOID";
				case AchievementEnum.Tunnel:
					return "ACHIEVEMENT_ID_TUNNEL";
				case AchievementEnum.Deepsea:
					return "ACHIEVEMENT_ID_DEEPSEA";
				case AchievementEnum.Peace:
					return "ACHIEVEMENT_ID_PEACE";
				case AchievementEnum.Curtain:
					return "ACHIEVEMENT_ID_CURTAIN";
			}
			return null;
		}

		/// <summary>
		/// Invokes the stored action with the result and payload, then removes it, so each
		/// registration fires at most once. Results that have no entry are only logged.
		/// </summary>
		private static void Callback(ProtocolEnum protocol, int result, object obj) {
			KLog.Log("Callback " + protocol.ToString() + ";" + result);
			if (CallbackDic.ContainsKey(protocol)) {
				if (CallbackDic[protocol] != null) {
					CallbackDic[protocol](result, obj);
					CallbackDic.Remove(protocol);
				}
			}
		}

		/// <summary>
		/// When a callback is already pending it logs the conflict and overwrites it, so the
		/// earlier caller never hears back. Otherwise it adds only non-null callbacks. It returns
		/// true on every path, so each caller's request branch always runs.
		/// </summary>
		private static bool CallbackLinkCheck(ProtocolEnum protocol, Action<int, object> callback) {
			if (CallbackDic.ContainsKey(protocol)) {
				KLog.LogError("调用冲突" + protocol);
				CallbackDic[protocol] = callback;
				return true;
			}
			else {
				if (callback != null) {
					CallbackDic.Add(protocol, callback);
				}
			}
			return true;
		}

		/// <summary>
		/// The public key is set here before ObbCheck copies it into the downloader, and the
		/// product is added before the billing client connects. Every handler is subscribed before
		/// its Connect call, so no early result is missed. The startup Google Play connect also
		/// reaches OnGooglePlayConnected, which feeds any pending Login callback.
		/// </summary>
		private static void Init() {
			_AndroidJC = new AndroidJavaClass("com.weltavex.fly.KPlatform");
			AndroidNativeSettings.Instance.base64EncodedPublicKey = "GOOGLE_PLAY_LICENSE_PUBLIC_KEY";

			#region iapandgpgs
			AndroidInAppPurchaseManager.Client.AddProduct("com.weltavex.fly.zen6");


			AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
			AndroidInAppPurchaseManager.Client.Connect();

			GooglePlayConnection.ActionConnectionResultReceived += OnGooglePlayConnected;
			GooglePlayConnection.ActionConnectionStateChanged += OnGooglePlayStateChanged;


			GooglePlayManager.ActionAchievementUpdated += OnAchievementUpdated;
			GooglePlayConnection.Instance.Connect();
			#endregion

			#region Yodo1ads
			Yodo1U3dSDK.setRewardVideoDelegate(OnYodo1ADCB);
			Yodo1U3dSDK.setRewardVideoDelegate(OnYodo1ADCB);
			#endregion

			#region OBB
			ObbCheck();
			#endregion
		}

		/// <summary>
		/// Parses only when the query succeeded and returned a payload.
		/// </summary>
		private static void IQIYIQueryVIPCB(int code, object obj) {
			Debug.LogError("IQIYIQueryVIPCB: " + code + obj);
			if (code == 0 && obj != null) {
				IQIYIVIPDataParse(obj);
			}
		}

		/// <summary>
		/// The error text is ignored: a finished video reports 0, anything else reports 1.
		/// </summary>
		private static void OnYodo1ADCB(bool finished, string error) {
			if (finished) {
				Callback(ProtocolEnum.VideoAD, 0, null);
			}
			else {

				Callback(ProtocolEnum.VideoAD, 1, null);

			}
		}

		private static void RestoreCB(WSimpleBundle bundle) {
			if (CallbackDic.ContainsKey(ProtocolEnum.RestoreProducts)) {
				Callback(ProtocolEnum.RestoreProducts, 1, null);
			}
		}

		/// <summary>
		/// Looks only in the top level of the main OBB directory for
		/// "main.&lt;versionCode&gt;.com.weltavex.loner.obb", so version code 7 needs
		/// "main.7.com.weltavex.loner.obb". It relies on _Downloader, which ObbCheck assigns only
		/// outside the editor.
		/// </summary>
		public static bool ObbExistCheck() {
			string obbPath = _Downloader.GetMainOBBPath();
			if (obbPath != null) {
				string[] strFiles = System.IO.Directory.GetFiles(obbPath, "main." + KPlatformNew.GetVersionCode() + ".com.weltavex.loner.obb", System.IO.SearchOption.TopDirectoryOnly);
				if (strFiles != null && strFiles.Length > 0) {
					KLog.Log("Obb Exist");
					return true;
				}
			}
			KLog.Log("Obb dosen't Exist");
			return false;
		}

		private static void DebugAchievements() {
			foreach (GPAchievement ach in GooglePlayManager.Instance.Achievements) {
				KLog.Log("DebugAchi: " + ach.Name + "; " + ach.State + "; " + ach.CurrentSteps + "/" + ach.TotalSteps);
			}
		}

		/// <summary>
		/// When the file is missing it either shows a toast, if the downloader is unavailable or
		/// has no expansion path, or starts FetchOBB and sets ObbDownloadFlag.
		/// </summary>
		private static void ObbCheck() {
			if (Application.isEditor) {
				return;
			}

			_Downloader = GooglePlayObbDownloadManager.GetGooglePlayObbDownloader();
			_Downloader.PublicKey = AndroidNativeSettings.Instance.base64EncodedPublicKey;
			bool obbExist = ObbExistCheck();
			if (!obbExist) {
				if (!GooglePlayObbDownloadManager.IsDownloaderAvailable() ||
					_Downloader.GetExpansionFilePath() == null) {
					Toast("Can't download or support obb, please quit");
				}
				else {
					Debug.Log("Downloading obb");

					_Downloader.FetchOBB();

					ObbDownloadFlag = true;
				}
			}
		}

		/// <summary>
		/// On failure the handler stays subscribed, so the next load result comes here too. On
		/// success it unsubscribes, sets the flag and lets PiecesManager check achievement steps.
		/// </summary>
		private static void OnAchievementsLoaded(GooglePlayResult result) {
			if (result.IsSucceeded) {
				GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;
				_LoadAchievementsFlag = true;
				PiecesManager.CheckAchievementsStep();
			}
			KLog.Log("OnAchievementsLoaded: " + result.Response.ToString() + " " + result.Message);
			DebugAchievements();
		}

		private static void OnAchievementUpdated(GP_AchievementResult result) {
			KLog.Log("OnAchievementUpdated: " + result.Response.ToString() + " " + result.Message);
			DebugAchievements();
		}

		/// <summary>
		/// Runs once; after a successful setup it requests product details, which
		/// OnRetrieveProductsFinished handles.
		/// </summary>
		private static void OnBillingConnected(BillingResult result) {
			AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
			if (result.IsSuccess) {
				AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinished;
				AndroidInAppPurchaseManager.Client.RetrieveProducDetails();

			}
			KLog.Log("OnBillingConnected: " + result.Response.ToString() + " " + result.Message);
		}

		/// <summary>
		/// Convert.ToInt32(!IsSuccess) gives 0 on success and 1 on failure, and the connection code
		/// goes along as a string payload. Achievements load on every connection until one load
		/// succeeds.
		/// </summary>
		private static void OnGooglePlayConnected(GooglePlayConnectionResult result) {
			Callback(ProtocolEnum.Login, System.Convert.ToInt32(!result.IsSuccess), result.code.ToString());
			if (!_LoadAchievementsFlag) {
				LoadAchievements();
			}
			KLog.Log("OnGooglePlayConnected: " + result.IsSuccess + ";" + result.code.ToString());
		}

		private static void OnGooglePlayStateChanged(GPConnectionState state) {
			KLog.Log("OnGooglePlayStateChanged: " + state.ToString());
		}

		private static void OnProductConsumed(BillingResult result) {
		}

		/// <summary>
		/// The result is 0 or 1 as in OnGooglePlayConnected, replaced by PurchaseCancel for a
		/// canceled purchase. It reaches whichever purchase request holds the shared slot.
		/// </summary>
		private static void OnProductPurchased(BillingResult result) {
			int sta = System.Convert.ToInt32(!result.IsSuccess);
			if (result.Purchase.State == GooglePurchaseState.Canceled) {
				sta = KPlatformNew.PurchaseCancel;
			}
			Callback(ProtocolEnum.Purchase, sta, result.Message.ToString());
			KLog.Log("OnProductPurchased: " + result.Response.ToString() + " " + result.Message);
		}

		/// <summary>
		/// Runs once. It sets ZenUnlockFlag when the inventory owns the product added in Init but
		/// never clears it, then copies that product's localized price and currency code into
		/// ZenWidget.
		/// </summary>
		private static void OnRetrieveProductsFinished(BillingResult result) {
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinished;
			if (result.IsSuccess) {
				if (!GameManager.ZenUnlockFlag && AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased("com.weltavex.fly.zen6")) {
					GameManager.ZenUnlockFlag = true;
				}

				ZenWidget.Price = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails("com.weltavex.fly.zen6").LocalizedPrice;

				ZenWidget.Currency = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails("com.weltavex.fly.zen6").PriceCurrencyCode;
			}
			KLog.Log("OnRetrieveProductsFinished: " + result.Response.ToString() + " " + result.Message);
		}

		#endregion
	}

}

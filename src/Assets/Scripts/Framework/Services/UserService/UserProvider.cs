using UnityEngine;
using System;

namespace Assets.Scripts.Framework.Services.UserService
{
    /// <summary>
    /// UserProvider
    /// </summary>
    public class UserProvider : Provider, User
    {

        /// <summary>
        /// UserID 키
        /// </summary>
        private const string USERSERVICE_USERID_KEY = "userService_UserId";
        /// <summary>
        /// 사용자 ID
        /// </summary>
        private string userId;
        /// <summary>
        /// 중복 사용자 IDs
        /// </summary>
        private string[] DUPLICATE_USER_IDS = new string[]{
            "521214d453fe36d20ac094dec9916bbd",
            "96f2cbfab1b962d5721757202247f467",
            "68428b8a9b0bbd6069b6b78f1c257cff",
            "84600b593e33be66f7312f0e37ff60a3",
            "a86963b0f656565e58669df92620c3b7",
            "5cb18ab72db2dc5208ee2293251a952a",
            "f5a8a305f03bc7b43b1c3e96dbcccca3",
            "76154376fdd861aed165cf137a5bd496",
            "2184a736e08f96e0b20eca1545599ba0",
            "dcfcd07e645d245babe887e5e2daa016",
            "d523543c61281c1cfc8c2dc9e2281959",
            "4a0fd5f6cc4ffed58ce35275fe2a787f",
            "8c411c875e8e709245ddc1d5dc855a01",
            "bd414fe096a3e2d73a0405935d66ab43",
            "49d1ffd58806298b7cb27b384d181906",
            "99df3ae893559a1d189dc94216e32442",
            "b5ca5269900010bc3cc4a779ece0048d",
            "04973a97c55a70c1edf52beeb8632a92",
            "038aee206688c9d0848fb4c320382e3b",
            "86865880fe43c93ea062151b47a82b21",
            "bcb16d52b9fe08fb64dcd9c59ce35ddf",
            "a0456b4c5871339fb72176a683c87c2f",
            "9b147e621229bebaa779c3dd93616562",
            "4423dde12ad7f7cd885c316508357043",
            "3285a606cc9ef98e8fb3778701a4afe3",
            "91e7debe19925e854a554176657e612f",
            "05abfac283ad5fb7a9a9300889312791",
            "0e7bde8026696514b4210f89c6fe3942",
            "b240d2315d20b601f04cd81b2a87faee",
            "9deb61136f43c403ea3bd6bb1f72bfda",
            "df50bdea4f3b0f42f0468205dc113378",
            "9048ca21737bebab8a97400e514b5fde",
            "a9eccfe656c0b9ef8f37d04ea4189e5f",
            "60952a359392a4f1251836056de06172",
            "7da8a5b216e868636b382a7b9756a4e6"
            };

        public UserProvider()
        {

        }

        /// <summary>
        /// Awake
        /// </summary>
        public void Awake()
        {
            // 사용자 ID를 확인하자.   
            userId = ServiceLocator.GetDB().GetString(USERSERVICE_USERID_KEY, string.Empty);

            if (userId == string.Empty)
            {
                // 사용자 ID가 없다면 생성
                userId = GenerateUserId();

                // 로컬 DB에 저장
                ServiceLocator.GetDB().SetString(USERSERVICE_USERID_KEY, userId, false);
            }
            
            Debug.Log(">>>>>> USER ID " + userId);
        }

        /// <summary>
        /// Start
        /// </summary>
        public void Start()
        {

        }

        /// <summary>
        /// Destroy
        /// </summary>
        public void Destroy()
        {

        }

        public string GetUserID()
        {
            return userId;
        }

        public String GetIDFA()
        {
            #if UNITY_EDITOR
            return "sm-j727a_23_nmf26x_f727aubs5cugac";
            #elif UNITY_IOS
            return GetiOSIDFA();
            #elif UNITY_ANDROID
            return GetAndroidIDFA();
            #else
            return string.Empty;
            #endif
        }

        string GetiOSIDFA()
        {
            return string.Empty;
        }

        string GetAndroidIDFA()
        {
            try
            {
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaClass clientClass = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
                                                                           AndroidJavaObject adInfo = clientClass.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
                string advertisingId = adInfo.Call<string>("getId").ToString();
                bool isLimitAdTrackEnabled = adInfo.Call<bool>("isLimitAdTrackingEnabled");
                if (!isLimitAdTrackEnabled)
                {
                    return advertisingId;
                }

            }
            catch(System.Exception e)
            {
                Debug.LogError("[UserProvider] Error getting Android IDFA: " + e.Message);
                return string.Empty;
            }

            return string.Empty;
        }




        private string GenerateUserId()
        {
            /// Android Agent_Util javascript 참고.

            // Android ID 생성.\
            // Android는 맥 어드레스를 사용할 수 없으니, 구글의 Library Bridge 를 이용해서 ID를 가져옴.
            // 기기를 초기화 하기 전까지는 재사용이 가능한 ID
            // 이외에 IMEI 등의 컴퓨터 ID도 있지만, Android 6.0 이 이후에 호출 권한 이슈로 쓰기 힘듬.
            // https://developer.android.com/training/articles/user-data-ids.html
            string androidIdText = null;
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass Utils = new AndroidJavaClass("com.brataren.utilitylibrary.Utilities");
            androidIdText = Utils.CallStatic<string>("GetAndroidID", currentActivity);
            
            if(androidIdText == null || androidIdText == string.Empty)
            {
                // Android ID 가 반환되지 않는 경우는 GUID 를 생성해서 사용
                androidIdText = Guid.NewGuid().ToString();
            }

            // iOS Id 해쉬값으로 통일
            string hashIdText = MD5Tool.CalculateMD5Hash(androidIdText);

            // 특정 계정(ID 가 GUID인데 동기화 받으려고 시도하는 유저)
            if (System.Array.IndexOf(DUPLICATE_USER_IDS, hashIdText) > -1)
            {
                // 다시 한번 새로운 Guid 를 생성해서 계정 ID 를 만든다.
                string guidText = System.Guid.NewGuid().ToString();
                hashIdText = MD5Tool.CalculateMD5Hash(guidText);
                return hashIdText;
            }
            else 
            {
                return hashIdText;
            }
            
        }


  
    }
}

/*
 * Runs the game's calls to Kii server code from one persistent MonoBehaviour singleton and feeds
 * the replies back into the client-side managers. A typical public coroutine builds a JsonObject
 * argument, often adds the pending changes gathered by AppendServerUpdateData, and takes a fresh
 * id from GetNextServerCallId. It then runs CoServerCall, which logs in if needed, waits for the
 * callback and stores a CServerResult under that id; the caller collects it with PopServerResult.
 * When nothing was stored or the call failed, the coroutine stops with its public ...Result flag
 * still false, which is what polling UI code reads. Replies whose returnedValue text contains an
 * expected key are applied, mostly through CUserInfo.UpdateUserInfo. The class also keeps an
 * estimated server clock, shows and hides a network-error panel, and runs a blocking ServerSave
 * when the app pauses or quits.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;
using JsonOrg;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Linq;
using SAO;
using System.Net.NetworkInformation;

public class CServerManager : MonoBehaviour  {

    public enum eError
    {
        eNone,
        eTimeout,
        eServerError,
    }

    public eError eLastError;
    public string LastError;

    /// <summary>
    /// Outcome of one CoServerCall. result is true only when the callback arrived without an
    /// exception. timeout is set when the wait ran out first. joResult is the server code's
    /// ReturnedValue, whose "returnedValue" field the callers read. error holds the exception
    /// passed to the callback.
    /// </summary>
    public struct CServerResult
    {
        public bool result;
        public bool timeout;
        public JsonObject joResult;
        public Exception error;
    }

    /// <summary>
    /// Finished results waiting to be collected, keyed by call id. CoServerCall adds one entry per
    /// completed call and PopServerResult removes it, so each result is read once. Dictionary.Add
    /// throws if an id is still present.
    /// </summary>
    private Dictionary<int, CServerResult> m_mapServerResult;
    private static CServerManager m_Instance = null;
    /// <summary>
    /// Pre-incremented before use, so the first id handed out is 1.
    /// </summary>
    private int m_iNextServerCallId = 0;
    /// <summary>
    /// Estimated server time. CoTimeCalc adds 60000 per 60 s, so the unit is milliseconds, which
    /// matches the /1000/60 in GetSlotCoolMin.
    /// </summary>
    public long m_ServerTime = 0;
    /// <summary>
    /// Static ring of 64 result slots cycled by GetServerResult.
    /// </summary>
    private static CServerResult[] m_ServerResult = new CServerResult[64];

    /// <summary>
    /// Only the first constructed instance registers itself and creates the result map. Any later
    /// instance returns early, and its m_mapServerResult stays null.
    /// </summary>
    private CServerManager()
    {
        if (null != m_Instance)
        {
            return;
        }

        m_Instance = this;
        m_mapServerResult = new Dictionary<int, CServerResult>();
    }

    /// <summary>
    /// Lazily builds the singleton. A new GameObject gets this component, whose constructor also
    /// sets m_Instance. The object is renamed and kept across scene loads with DontDestroyOnLoad,
    /// and the Kii connection is started right after creation.
    /// </summary>
    public static CServerManager Instance
    {
        get
        {
            if (null == m_Instance)
            {
                var obj = new GameObject();
                m_Instance = obj.AddComponent<CServerManager>();

                obj.name = "(singleton) " + typeof(CServerManager).ToString();
                DontDestroyOnLoad(obj);

                CServerConnect.KiiServerConnect();
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Callers take one id per CoServerCall so their results don't collide in m_mapServerResult.
    /// Ids only repeat after the int wraps past int.MaxValue.
    /// </summary>
    public int GetNextServerCallId()
    {
        return ++m_iNextServerCallId;
    }

    /// <summary>
    /// Sets the clock from a server timestamp and starts a minute ticker. Each call starts one more
    /// CoTimeCalc loop while earlier loops keep running, so after two calls the clock gains 120000
    /// every 60 s.
    /// </summary>
    public void TimeCalc(long serverTime)
    {
        m_ServerTime = serverTime;

        StartCoroutine(CoTimeCalc());
    }

    /// <summary>
    /// Runs until the component's coroutines stop or it is destroyed. The clock moves in
    /// whole-minute jumps, so between ticks it lags real time by up to 60 s.
    /// </summary>
    private IEnumerator CoTimeCalc()
    {
        while (true)
        {
            yield return new WaitForSeconds(60f);

            m_ServerTime += 60000;
        }
    }

    /// <summary>
    /// Returns the whole minutes elapsed since SlotTime, using truncating integer division. With
    /// m_ServerTime 1,000,000 and SlotTime 820,000, the difference of 180,000 becomes 180 and then
    /// 3. A SlotTime later than the clock gives zero or a negative value.
    /// </summary>
    public long GetSlotCoolMin(long SlotTime)
    {
        return (m_ServerTime - SlotTime) / 1000 / 60;
    }

    /// <summary>
    /// Cached scene lookups for the error panel. kiiServerError is used only to check whether a
    /// panel clone already exists.
    /// </summary>
    GameObject kiiServerError = null;
    GameObject m_UIRoot = null;
    CGameStartManager m_gsm = null;

    /// <summary>
    /// Creates the network-error panel only if no NetworkErrorPanel(Clone) is in the scene, so
    /// repeated calls don't stack panels. The panel is parented under the "UI Root" object, placed
    /// 800 units above centre and slid down to 0 in 0.35 s with an overshooting ease.
    /// </summary>
    public void ServerErrorPanelShow()
    {
        kiiServerError = GameObject.Find("NetworkErrorPanel(Clone)");
        m_UIRoot = GameObject.Find("UI Root");

        if (null == kiiServerError)
        {
            Debug.Log("kiiServerErrorPanel Create");
            string kiiServerErrorPanel = "Prefabs/NetworkErrorPanel";
            // errorOBJ is assigned only on this path. A panel that already existed is not picked
            // up, so ServerErrorPanelClose acts only on panels created here.
            errorOBJ = Instantiate(Resources.Load(kiiServerErrorPanel)) as GameObject;
            errorOBJ.transform.parent = m_UIRoot.transform;
            errorOBJ.transform.localScale = new Vector3(1f, 1f, 1f);
            errorOBJ.transform.localPosition = new Vector3(0, 800f, 0);
            errorOBJ.SetActive(true);
            // BringForward raises the panel's NGUI depth so it draws over the current UI.
            NGUITools.BringForward(errorOBJ);
            LeanTween.moveLocalY(errorOBJ, 0, 0.35f).setEase(LeanTweenType.easeOutBack);

            

        }
    }

    GameObject errorOBJ = null;

    /// <summary>
    /// Slides the panel back up to 800 in 0.25 s and destroys it after 1 s, which leaves the tween
    /// time to finish. errorOBJ keeps its reference afterwards.
    /// </summary>
    public void ServerErrorPanelClose()
    {
        if(null != errorOBJ)
        {
            LeanTween.moveLocalY(errorOBJ, 800, 0.25f).setEase(LeanTweenType.easeInBack);
            Destroy(errorOBJ, 1f);
        }


    }

    /// <summary>
    /// OnItemUpgrade is true while CoItemUpgrade runs and is cleared on each exit path, so callers
    /// can poll it. ItemUpgradeResult and ItemUpgradeError describe the last finished run.
    /// </summary>
    public bool OnItemUpgrade = false;
    public bool ItemUpgradeResult = false;
    public string ItemUpgradeError = string.Empty;
    /// <summary>
    /// Sends the selected inventory item to the ItemUpgrade20150826 server code together with
    /// pending update data. A reply containing UserInfo is applied to CUserInfo.
    /// </summary>
    public IEnumerator CoItemUpgrade(int iSelectedItemIndex, int iMode = 0)
    {
        OnItemUpgrade = true;
        ItemUpgradeResult = false;
        ItemUpgradeError = string.Empty;

        // 타겟 아이템 찾기
        CUserItem selectedItem;
        // An index with no item ends the run with the local error "Invaild Item Index" and makes
        // no server call.
        selectedItem = CInventory.Instance.GetUserItem(iSelectedItemIndex);
        if (selectedItem == null)
        {
            ItemUpgradeError = "Invaild Item Index";
            OnItemUpgrade = false;

            yield break;
        }

        string serverFunc = "ItemUpgrade20150826";
        JsonObject joArg = new JsonObject();
        // A non-zero iMode is written into identified only for the serialized copy. Afterwards
        // identified is set to 0, not back to its previous value.
        if(iMode != 0)
            selectedItem.identified = iMode;

        // The item goes as a JSON string inside the argument, not as a nested object.
        string itemStr = JsonConvert.SerializeObject(selectedItem);

        joArg.Put("item", itemStr);

        if (iMode != 0)
            selectedItem.identified = 0;

        AppendServerUpdateData(ref joArg);
        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));

        CServerResult serverResult;
        // No stored result means CoServerCall stopped early, for example on a failed login or a
        // missing entry. A failed or timed-out call reaches the next check instead. Both paths
        // leave ItemUpgradeError empty.
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            OnItemUpgrade = false;
            yield break;
        }

        if (false == serverResult.result)
        {
            OnItemUpgrade = false;
            yield break;
        }

        // A refusal comes back as a plain text instead of the user info.
        string strResult = serverResult.joResult.GetString("returnedValue");
        if (false == strResult.Contains("UserInfo"))
        {
            ItemUpgradeError = strResult;
            OnItemUpgrade = false;
            yield break;
        }

        // returnedValue is read again as an object and replaces joResult before it is handed to
        // UpdateUserInfo.
        serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
        CUserInfo.Instance.UpdateUserInfo(serverResult.joResult);

        ItemUpgradeResult = true;
        OnItemUpgrade = false;
    }

    /// <summary>
    /// Runs the version check, the asset bundle setup and a full DoUpdate strictly in sequence, so
    /// the bundle URLs that CoRefreshVersion assigns are in place before CoInitManager starts.
    /// Later steps run even when an earlier one failed, so check HasVersion and DoUpdateResult
    /// afterwards.
    /// </summary>
    public IEnumerator CoRefreshServer()
    {
        yield return StartCoroutine(CServerManager.Instance.CoRefreshVersion());
        yield return StartCoroutine(CAssetBundleManager.Instance.CoInitManager());       
        yield return StartCoroutine(CServerManager.Instance.CoDoUpdate());
    }
    /// <summary>
    /// Both are filled from the dataVersion block of a DataVersionCheck reply.
    /// </summary>
    public string strVersion = string.Empty;
    public int iMaintenance = 0;

    /// <summary>
    /// HasVersion is set when a version reply was applied. TimeoutVersion is set when a reply
    /// arrived without UserInfo, and nothing in this class resets it to false.
    /// </summary>
    public bool HasVersion = false;

    public bool TimeoutVersion = false;
    /// <summary>
    /// Holds the whole returnedValue object of the last applied DataVersionCheck or IDCreate reply.
    /// Until then, CoRefreshVersion sets it to the empty argument object it sends.
    /// </summary>
    public JsonObject gameStartJson;

    /// <summary>
    /// Makes sure the Kii connection is up, waiting up to 300 × 0.1 s ≈ 30 s, then calls
    /// DataVersionCheck with an empty argument. On a reply containing UserInfo it stores the start
    /// data, the version, the maintenance value and five asset bundle URLs.
    /// </summary>
    public IEnumerator CoRefreshVersion()
    {        
        HasVersion = false;

        if (false == CServerConnect.IsKiiConnected())
        {
            CServerConnect.KiiServerConnect();

            int i = 0;
            while (i < 300)
            {
                if (CServerConnect.IsKiiConnected())
                {
                    break;
                }

                yield return new WaitForSeconds(0.1f);
                i++;
            }

            // If the connection is still down after the wait, the coroutine ends with HasVersion
            // false and TimeoutVersion unchanged.
            if (!CServerConnect.IsKiiConnected())
            {
                yield break;
            }
        }

        string serverFunc = "DataVersionCheck";
        int iServerCallId = GetNextServerCallId();
        gameStartJson = new JsonObject();
        
        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, gameStartJson));

        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        // Retries once, and only when the failure carries an exception whose message contains "Bad
        // request". Reusing iServerCallId is allowed because PopServerResult already removed the
        // first result.
        if (serverResult.result == false && null != serverResult.error && serverResult.error.Message.Contains("Bad request"))
        {
            yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, gameStartJson));
            if (false == PopServerResult(iServerCallId, out serverResult))
            {
                yield break;
            }
        }

        Debug.Log("serverResult.result : " + serverResult.result);
        if (false == serverResult.result)
        {
            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");
        if (true == strResult.Contains("UserInfo"))
        {
            serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
            gameStartJson = serverResult.joResult;
            serverResult.joResult = serverResult.joResult.GetJsonObject("dataVersion");
            Instance.strVersion = serverResult.joResult.GetString("Version");
            // Maintenance arrives as a string. int.Parse throws on non-numeric text, which stops
            // the coroutine before HasVersion is set.
            Instance.iMaintenance = int.Parse(serverResult.joResult.GetString("Maintenance"));
            // These URLs are static fields of CAssetBundleManager, so they are shared by all code
            // that reads them.
            CAssetBundleManager.BundleAndroidURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("Android");
            CAssetBundleManager.BundleLobbyURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("lobbydata");
            CAssetBundleManager.BundleCostumedataURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("costumedata");
            CAssetBundleManager.BundleItemdataURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("itemdata");            
            CAssetBundleManager.BundleGamedataURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("gamedata");
            
            HasVersion = true;
        }

        // Reached with HasVersion false only after a successful reply without UserInfo. The early
        // exits above leave TimeoutVersion untouched.
        if (false == HasVersion)
        {
            TimeoutVersion = true;
        }

    }

    /// <summary>
    /// This coroutine only clears KiiGuestLoginResult. It never sets it true or writes
    /// KiiGuestLoginError.
    /// </summary>
    public bool KiiGuestLoginResult = false;
    public string KiiGuestLoginError = string.Empty;
    /// <summary>
    /// Handles the DataVersionCheck request and reply like CoRefreshVersion, but without the
    /// connection wait, the Bad request retry or the Maintenance value. HasVersion is not cleared
    /// first, so a true value from an earlier check stays.
    /// </summary>
    public IEnumerator KiiGuestLogin()
    {
        KiiGuestLoginResult = false;

        JsonObject joArg = new JsonObject();

        string serverFunc = "DataVersionCheck";

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));

        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");

        if (true == strResult.Contains("UserInfo"))
        {
            serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
            gameStartJson = serverResult.joResult;
            serverResult.joResult = serverResult.joResult.GetJsonObject("dataVersion");
            Instance.strVersion = serverResult.joResult.GetString("Version");

            CAssetBundleManager.BundleAndroidURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("Android");
            CAssetBundleManager.BundleLobbyURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("lobbydata");
            CAssetBundleManager.BundleCostumedataURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("costumedata");
            CAssetBundleManager.BundleItemdataURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("itemdata");
            CAssetBundleManager.BundleGamedataURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("gamedata");

            HasVersion = true;
        }

        if (false == HasVersion)
        {
            TimeoutVersion = true;
        }
    }

    /// <summary>
    /// KiiIDCreate clears KiiIDCreateResult but never sets it or KiiIDCreateError.
    /// </summary>
    public bool KiiIDCreateResult = false;
    public string KiiIDCreateError = string.Empty;
    /// <summary>
    /// Calls IDCreate with the local user's id and handles the reply like KiiGuestLogin. A UserInfo
    /// reply fills the start data, version and bundle URLs; any other successful reply sets
    /// TimeoutVersion.
    /// </summary>
    public IEnumerator KiiIDCreate()
    {
        KiiIDCreateResult = false;


        JsonObject joArg = new JsonObject();
        joArg.Put("id", KakaoLocalUser.Instance.userId);

        string serverFunc = "IDCreate";

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));

        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");     


        if (true == strResult.Contains("UserInfo"))
        {
            serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
            gameStartJson = serverResult.joResult;
            serverResult.joResult = serverResult.joResult.GetJsonObject("dataVersion");
            Instance.strVersion = serverResult.joResult.GetString("Version");

            CAssetBundleManager.BundleAndroidURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("Android");
            CAssetBundleManager.BundleLobbyURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("lobbydata");
            CAssetBundleManager.BundleCostumedataURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("costumedata");
            CAssetBundleManager.BundleItemdataURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("itemdata");
            CAssetBundleManager.BundleGamedataURL = serverResult.joResult.GetJsonObject("AssetBundle").GetString("gamedata");
            
            HasVersion = true;
        }

        if (false == HasVersion)
        {
            TimeoutVersion = true;
        }
    }

    #region DoServerCall

    /// <summary>
    /// Position in m_ServerResult, advanced before each read.
    /// </summary>
    int iServerResult_Index = 0;
    /// <summary>
    /// Pre-increments and wraps at 64. Index 63 becomes 64, is reset to 0, and slot 0 is returned;
    /// the very first call returns slot 1. CServerResult is a struct, so the caller gets a copy,
    /// and writing to that copy does not change the array.
    /// </summary>
    CServerResult GetServerResult()
    {
        if (64 <= ++iServerResult_Index)
            iServerResult_Index = 0;

        return m_ServerResult[iServerResult_Index];
    }

    
    /// <summary>
    /// Fire-and-forget variant that dispatches the server code and returns at once. true means the
    /// call was sent, not that it succeeded. The callback only logs an error, and nothing is stored
    /// in m_mapServerResult.
    /// </summary>
    bool DoServerCall(string ServerFunc, JsonObject rawArg)
    {
        if (null == KiiUser.CurrentUser)
        {           
            return false;
        }

        var entry = Kii.ServerCodeEntry(ServerFunc);

        KiiServerCodeEntryArgument arg = null;

        if (null == rawArg)
        {
            Debug.Log("rawArg == null");
            return false;
        }

        arg = KiiServerCodeEntryArgument.NewArgument(rawArg);
        entry.Execute(arg, (retEntry, args, result, e) =>
        {
            if (null != e)
            {
                Debug.Log(e.Message);
                return;
            }

            return;
        });

        return true;
    }
    /// <summary>
    /// Core request path. It logs in first if there is no current Kii user, then sends rawArg to
    /// the named server code. It polls every 0.1 s until the callback clears IsOnServerCall and
    /// finally stores the outcome under iCallId. Each early exit (failed login, login wait timeout,
    /// null entry, null rawArg) stores nothing, which callers see as PopServerResult returning
    /// false.
    /// </summary>
    IEnumerator CoServerCall(int iCallId, string ServerFunc, JsonObject rawArg)
    {
        Debug.Log("CoServerCall : ServerFunc=" + ServerFunc);

        if (null == KiiUser.CurrentUser)
        {
            yield return StartCoroutine(CServerKiiLogin.Instance.CoLogin());
            if (false == CServerKiiLogin.Instance.IsLogined)
            {
                Debug.Log("Network Error: CServerKiiLogin.Instance.CoLogin() : !CServerKiiLogin.Instance.IsLogined");
                yield break;
            }
        }


        // Covers the case where CoLogin returned with IsLogined true but CurrentUser is still
        // null. The loop then exits on its first check, because it rechecks IsLogined, not
        // CurrentUser.
        if (null == KiiUser.CurrentUser)
        {
            int i = 0;
            while (i < 300)
            {
                if (CServerKiiLogin.Instance.IsLogined)
                {
                    break;
                }

                yield return new WaitForSeconds(0.1f);
                i++;
            }

            if (false == CServerKiiLogin.Instance.IsLogined)
            {
                Debug.Log("Network Error: Timeout : !CServerKiiLogin.Instance.IsLogined");
                yield break;
            }
        }

        Debug.Log("KiiUser.CurrentUser.ID=" + KiiUser.CurrentUser.ID);

        // The callback writes into this local through the closure. The polling loop below sees
        // those writes because both share the same captured variable.
        CServerResult serverResult = GetServerResult();
        serverResult.result = false;

        var entry = Kii.ServerCodeEntry(ServerFunc);
        if (null == entry)
        {
            Debug.Log("CoServerCall : entry == null");
            yield break;
        }

        KiiServerCodeEntryArgument arg = null;

        if (null == rawArg)
        {
            Debug.Log("CoServerCall : rawArg == null");
            yield break;
        }

        arg = KiiServerCodeEntryArgument.NewArgument(rawArg);
        Debug.Log("CoServerCall : rawArg : " + rawArg.ToString());

        {
            // Cleared by the callback or by the catch; the loop below waits on it.
            bool IsOnServerCall = true;
            try
            {
                // The callback records either the exception or ReturnedValue. Both paths clear
                // IsOnServerCall to end the wait.
                entry.Execute(arg, (retEntry, args, result, e) =>
                {
                    

                    if (null != e)
                    {
                        Debug.Log("CoServerCall : Error=" + e.Message);
                        serverResult.error = e;
                        serverResult.result = false;
                        IsOnServerCall = false;

                        return;
                    }

                    serverResult.joResult = result.ReturnedValue;

                    Debug.Log(serverResult.joResult.ToString());

                    serverResult.result = true;
                    IsOnServerCall = false;
                });
            }
            catch
            {
                // An exception thrown by Execute itself, rather than passed to the callback,
                // counts as a failed call and ends the wait at once.
                Debug.Log("CoServerCall : Catch");
                serverResult.result = false;
                IsOnServerCall = false;
            }

            {
                // 900 polls of 0.1 s bound the wait to roughly 90 s. WaitForSeconds uses scaled
                // game time, so Time.timeScale stretches or shrinks it.
                int i = 0;
                while (i < 900)
                {
                    if (false == IsOnServerCall)
                    {
                        break;
                    }

                    yield return new WaitForSeconds(0.1f);
                    i++;
                }
            }

            // Still waiting means the callback never arrived, so the result is stored as failed
            // with timeout set. The struct is copied into m_mapServerResult when added. A callback
            // arriving later changes only the local copy, which the caller never sees.
            if(true == IsOnServerCall)
            {
                Debug.Log("CoServerCall : Timeout");
                serverResult.result = false;
                serverResult.timeout = true;
            }
        }

        // Add Result
        m_mapServerResult.Add(iCallId, serverResult);
    }

    
    /// <summary>
    /// Takes the result for an id and removes it, so a second pop of the same id returns false. It
    /// also returns false when CoServerCall stored nothing for that id.
    /// </summary>
    bool PopServerResult(int iServerCallId, out CServerResult serverResult)
    {
        if(false == m_mapServerResult.TryGetValue(iServerCallId, out serverResult))
        {
            return false;
        }

        m_mapServerResult.Remove(iServerCallId);

        return true;
    }

    #endregion //DoServerCall
    
    /// <summary>
    /// ConsumeDiamondError is not reset when a new run starts, so it may still hold text from an
    /// earlier failed reply.
    /// </summary>
    public bool ConsumeDiamondResult = false;
    public string ConsumeDiamondError = string.Empty;
    /// <summary>
    /// Sends the caller's joArg, extended with pending update data, to the Consume server code. A
    /// reply containing UserInfo updates CUserInfo; any other reply text becomes
    /// ConsumeDiamondError. This coroutine does not call ClearServerUpdateData.
    /// </summary>
    public IEnumerator CoConsumeDiamond(JsonObject joArg)
    {
        ConsumeDiamondResult = false;

        string serverFunc = "Consume";

        AppendServerUpdateData(ref joArg);

        int iServerCallId = GetNextServerCallId();
        
        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));


        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");

        if (true == strResult.Contains("UserInfo"))
        {
            serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
            CUserInfo.Instance.UpdateUserInfo(serverResult.joResult);
            ConsumeDiamondResult = true;
        }
        else
        {
            ConsumeDiamondError = strResult;
        }
    }

    public bool PurchaseGoldResult = false;
    public string PurchaseGoldError = string.Empty;
    /// <summary>
    /// Buys iCount units of gold through GoldPurchase, with PurchaseName fixed to "gold".
    /// </summary>
    public IEnumerator CoPurchaseGold(int iCount)
    {
        PurchaseGoldResult = false;

        string serverFunc = "GoldPurchase";

        JsonObject joArg = new JsonObject();
        joArg.Put("PurchaseName", "gold");
        joArg.Put("PurchaseCount", iCount);

        {
            AppendServerUpdateData(ref joArg);
        }

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));


        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");
        // Pending data went out with this request, so it is cleared as soon as the reply text is
        // read, whether or not that text reports success.
        ClearServerUpdateData();

        if (true == strResult.Contains("UserInfo"))
        {
            serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
            CUserInfo.Instance.UpdateUserInfo(serverResult.joResult);
            PurchaseGoldResult = true;
        }
        else
        {
            PurchaseGoldError = strResult;
        }
    }

    public bool PurchaseBoosterResult = false;
    public string PurchaseBoosterError = string.Empty;
    /// <summary>
    /// Same flow as CoPurchaseGold, but sends the caller's purchase name and commodity to
    /// InstantPurchase.
    /// </summary>
    public IEnumerator CoPurchaseBooster(string strPurchaseName, string strCommodity)
    {
        PurchaseBoosterResult = false;

        string serverFunc = "InstantPurchase";

        JsonObject joArg = new JsonObject();
        joArg.Put("PurchaseName", strPurchaseName);
        joArg.Put("Commodity", strCommodity);

        {
            AppendServerUpdateData(ref joArg);
        }

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));


        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");
        ClearServerUpdateData();

        if (true == strResult.Contains("UserInfo"))
        {
            serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
            CUserInfo.Instance.UpdateUserInfo(serverResult.joResult);
            PurchaseBoosterResult = true;
        }
        else
        {
            PurchaseBoosterError = strResult;
        }
    }

    public bool PurchaseTreasureBoxResult = false;
    public string PurchaseTreasureBoxError = string.Empty;
    /// <summary>
    /// The item the box produced; set only on success.
    /// </summary>
    public CUserItem PurchaseTreasureBoxItem;
    public IEnumerator CoPurchaseTreasureBox(int iId)
    {
        PurchaseTreasureBoxResult = false;

        string serverFunc = "TreasureBoxPurchase";

        JsonObject joArg = new JsonObject();
        joArg.Put("itemId", iId);

        {
            AppendServerUpdateData(ref joArg);
        }

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));


        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");
        ClearServerUpdateData();

        // Success is recognised by the treasureBoxresult key in the reply text. The item inside it
        // is itself a JSON string and is deserialised into a CUserItem.
        if (true == strResult.Contains("treasureBoxresult"))
        {
            serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
            PurchaseTreasureBoxItem = JsonConvert.DeserializeObject<CUserItem>(
                serverResult.joResult.GetString("treasureBoxresult"));
            CUserInfo.Instance.UpdateUserInfo(serverResult.joResult);
            PurchaseTreasureBoxResult = true;
        }
        else if (string.Compare(strResult, "gold shortage") == 0)
        {
            // The two shortage errors come from exact text matches. Any other reply text becomes
            // the generic "error".
            PurchaseTreasureBoxError = "gold shortage";
        }
        else if (string.Compare(strResult, "diamond shortage") == 0)
        {
            PurchaseTreasureBoxError = "diamond shortage";
        }
        else
        {
            PurchaseTreasureBoxError = "error";
        }
    }



    public bool PurchaseCostumeResult = false;
    public string PurchaseCostumeError = string.Empty;
    /// <summary>
    /// Buys a costume by id through CostumePurchase. Success is detected by costumeInfo in the
    /// reply text.
    /// </summary>
    public IEnumerator CoPurchaseCostume(int iId)
    {
        PurchaseCostumeResult = false;

        string serverFunc = "CostumePurchase";

        JsonObject joArg = new JsonObject();
        joArg.Put("CostumeId", iId);

        {
            AppendServerUpdateData(ref joArg);
        }

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));


        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");
        ClearServerUpdateData();

        if (true == strResult.Contains("costumeInfo"))
        {
            serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
            CUserInfo.Instance.UpdateUserInfo(serverResult.joResult);
            PurchaseCostumeResult = true;
        }
        else if (string.Compare(strResult, "gold shortage") == 0)
        {
            // Only the two exact shortage texts set an error. Any other reply leaves
            // PurchaseCostumeError as it was and PurchaseCostumeResult false.
            PurchaseCostumeError = "gold shortage";
        }
        else if (string.Compare(strResult, "diamond shortage") == 0)
        {
            PurchaseCostumeError = "diamond shortage";
        }
    }
    

    public bool RetryLevelResult = false;
    /// <summary>
    /// Calls RetryLevel with an empty argument and no pending data. RetryLevelResult becomes true
    /// when the reply text contains "success"; no local state is updated.
    /// </summary>
    public IEnumerator CoRetryLevel()
    {
        RetryLevelResult = false;

        string serverFunc = "RetryLevel";

        JsonObject joArg = new JsonObject();

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));


        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");
        
        if (true == strResult.Contains("success"))
        {
            RetryLevelResult = true;
        }
    }

    public bool GetFriendDataResult = false;
    /// <summary>
    /// Runs GetFriendData with the caller's argument. The returnedValue object goes into
    /// CFriendManager's m_FoundFriendInfo instead of being applied to the local user.
    /// </summary>
    public IEnumerator CoGetFriendData(JsonObject joArg)
    {
        GetFriendDataResult = false;

        string serverFunc = "GetFriendData";

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));

        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            Debug.Log("CoGetFriendData : !PopServerResult");

            yield break;
        }

        if (false == serverResult.result)
        {
            Debug.Log("CoGetFriendData : false == serverResult.result");

            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");        
        if (true == strResult.Contains("UserInfo"))
        {
            Debug.Log("CoGetFriendData : strResult.Contains(UserInfo) : Start");
            CFriendManager.Instance.m_FoundFriendInfo = serverResult.joResult.GetJsonObject("returnedValue");
            GetFriendDataResult = true;
            Debug.Log("CoGetFriendData : strResult.Contains(UserInfo) : End");
        }        
    }

    public bool KakaoPseudoUserLinkResult = false;
    /// <summary>
    /// Calls the pseudo-user link server code with the caller's argument. On a UserInfo reply, the
    /// returned object goes to CFriendManager.m_FoundFriendInfo as in CoGetFriendData. A "Linked
    /// Fail" reply, like any other, leaves the result flag false.
    /// </summary>
    public IEnumerator CoKakaoPseudoUserLink(JsonObject joArg)
    {
        KakaoPseudoUserLinkResult = false;

        string serverFunc = "PseudoUserKakaoLink";

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));

        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");
        
        if (true == strResult.Contains("UserInfo"))
        {
            CFriendManager.Instance.m_FoundFriendInfo = serverResult.joResult.GetJsonObject("returnedValue");
            KakaoPseudoUserLinkResult = true;
        }
        else if( strResult.Contains( "Linked Fail" ) )
        {
        }
    }

    public bool PurchaseHeartResult = false;
    /// <summary>
    /// Calls HeartPurchase with only pending update data as its argument, and applies a UserInfo
    /// reply to CUserInfo.
    /// </summary>
    public IEnumerator CoPurchaseHeart()
    {
        PurchaseHeartResult = false;

        string serverFunc = "HeartPurchase";

        JsonObject joArg = new JsonObject();

        {
            AppendServerUpdateData(ref joArg);
        }

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));


        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");
        ClearServerUpdateData();

        if (true == strResult.Contains("UserInfo"))
        {
            serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
            CUserInfo.Instance.UpdateUserInfo(serverResult.joResult);
            PurchaseHeartResult = true;
        }
    }

    public bool OpenSlotResult = false;
    public string OpenSlotError = string.Empty;
    /// <summary>
    /// Opens slot iSlotNo of type iType. A reply with SlotInfo is applied to CUserInfo; any other
    /// reply text becomes OpenSlotError.
    /// </summary>
    public IEnumerator CoOpenSlot(int iType, int iSlotNo)
    {
        OpenSlotResult = false;

        string serverFunc = "OpenSlot";

        JsonObject joArg = new JsonObject();
        joArg.Put("iType", iType);
        joArg.Put("slotNum", iSlotNo);

        {
            AppendServerUpdateData(ref joArg);
        }

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));


        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");
        ClearServerUpdateData();

        if (true == strResult.Contains("SlotInfo"))
        {
            serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
            CUserInfo.Instance.UpdateUserInfo(serverResult.joResult);
            OpenSlotResult = true;
        }
        else
        {
            OpenSlotError = strResult;
        }
    }

    /// <summary>
    /// CoDoUpdate does not write IsOnDoUpdate; only DoUpdateResult reflects its outcome.
    /// </summary>
    public bool IsOnDoUpdate = false;
    public bool DoUpdateResult = false;
    /// <summary>
    /// Sends the inventory's pending item and tool-slot changes, each serialised as a JSON string,
    /// plus all other pending data to DoUpdate. Unlike most calls it does not look for a key in the
    /// reply text. It reads returnedValue as an object directly, clears pending data and applies
    /// the reply.
    /// </summary>
    public IEnumerator CoDoUpdate()
    {
        DoUpdateResult = false;
        Debug.Log("CServerManager : CoDoUpdate");

        // Update ItemData
        string strUserItemData = JsonConvert.SerializeObject(CInventory.Instance.m_UpdateUserItemData);
        string strToolSlotData = JsonConvert.SerializeObject(CInventory.Instance.m_UpdateToolSlotData);

        JsonObject joUpdate = new JsonObject();
        joUpdate.Put("ItemData", strUserItemData);
        joUpdate.Put("ToolSlot", strToolSlotData);

        AppendServerUpdateData(ref joUpdate);

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, "DoUpdate", joUpdate));

        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            yield break;
        }
        serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
        ClearServerUpdateData();
        CUserInfo.Instance.UpdateUserInfo(serverResult.joResult);


        DoUpdateResult = true;
    }

    public bool IsOnDoGameStartUpdate = false;
    public bool DoGameStartUpdateResult = false;
    /// <summary>
    /// Like CoDoUpdate, but sends only the item and tool-slot data to DoGameStartUpdate, without
    /// AppendServerUpdateData, and does not clear pending data afterwards.
    /// </summary>
    public IEnumerator CoDoGameStartUpdate()
    {
        DoGameStartUpdateResult = false;

        Debug.Log("CServerManager : CoDoGameStartUpdate");

        // Update ItemData
        string strUserItemData = JsonConvert.SerializeObject(CInventory.Instance.m_UpdateUserItemData);
        string strToolSlotData = JsonConvert.SerializeObject(CInventory.Instance.m_UpdateToolSlotData);

        JsonObject joUpdate = new JsonObject();
        joUpdate.Put("ItemData", strUserItemData);
        joUpdate.Put("ToolSlot", strToolSlotData);

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, "DoGameStartUpdate", joUpdate));

        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            Debug.Log("CServerManager : CoDoGameStartUpdate : !PopServerResult");
            yield break;
        }

        if (false == serverResult.result)
        {
            Debug.Log("CServerManager : CoDoGameStartUpdate : false == serverResult.result");
            yield break;
        }

        serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
        CUserInfo.Instance.UpdateUserInfo(serverResult.joResult);


        DoGameStartUpdateResult = true;
    }
    public bool StartLevelResult = false;
    /// <summary>
    /// StartLevelError is only ever set to "Heart Empty" here and is not reset at the start of a
    /// run.
    /// </summary>
    public string StartLevelError = string.Empty;
    /// <summary>
    /// Starts level CUserInfo.LevelNo on the server through LevelStart20150826.
    /// </summary>
    public IEnumerator CoStartLevel()
    {
        StartLevelResult = false;

        Debug.Log("CServerManager : CoStartLevel");

        
        JsonObject joUpdate = new JsonObject();

        // UseInstantItemSet runs before the pending data is gathered, so whatever it records is
        // included in this request.
        CInventory.Instance.UseInstantItemSet();
        AppendServerUpdateData(ref joUpdate);

        // LevelNo is put after the appended data; JsonObject.Put replaces any existing key with
        // the same name.
        joUpdate.Put("LevelNo", CUserInfo.Instance.LevelNo);

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, "LevelStart20150826", joUpdate));

        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            // The error text is only checked for a Kii cloud exception and logged;
            // StartLevelResult stays false.
            string err = (null != serverResult.error) ? serverResult.error.ToString() : string.Empty;
            Debug.Log(err);

            err = err.ToLower();
            int iIndex = err.IndexOf("cloudexception");
            if (-1 < iIndex)
            {
                Debug.Log("Cloud Exception : Server");
            }

            yield break;
        }
        try
        {
            string strResult = serverResult.joResult.GetString("returnedValue");
            // A "Heart Empty" reply ends the run with that error. ClearServerUpdateData is not
            // reached, so the pending data is kept.
            if (true == strResult.Contains("Heart Empty"))
            {

                StartLevelError = "Heart Empty";
                yield break;
            }

            serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
            CUserInfo.Instance.UpdateUserInfo(serverResult.joResult);
            StartLevelResult = true;

            ClearServerUpdateData();
        }
        catch
        {
            // Any exception while reading or applying the reply is logged and swallowed.
            Debug.Log("CoStartLevel : Error");
        }




    }




    public bool LevelCompleteResult = false;
    /// <summary>
    /// Reports a finished level to LevelComplete. It first records the completion locally in
    /// CompleteLevelNo and m_mapLevelCompleteInfo, so those stay even if the call fails. It then
    /// sends score, stars, gold, exp, moves and a generated item list along with pending data, and
    /// stores the deserialised CLevelCompleteRes on success.
    /// </summary>
    public IEnumerator CoLevelComplete(CLevelCompleteInfo info)
    {
        LevelCompleteResult = false;

        {
            CUserInfo.Instance.CompleteLevelNo = info.levelNo;
        }

        // set items
        List<CUserItem> items = new List<CUserItem>();
        // Builds info.itemCount items, all with itemId 11. Only the first gets itemRank set to the
        // level's itemId, and only when that id is non-zero. For itemCount 3 and level itemId 5,
        // the ranks are 5, default, default. An itemCount of 0 or less sends an empty list.
        if (0 < info.itemCount)
        {
            // 요구 아이템 우선
            int iItemId = CLevelManager.Instance.m_LevelData.itemId;

            int itemIndex = 0;

            while (itemIndex < info.itemCount)
            {
                CUserItem item = new CUserItem();
                item.itemId = 11;

                if (iItemId != 0)
                {
                    item.itemRank = iItemId;
                    iItemId = 0;
                }

                items.Add(item);

                itemIndex++;
            }
        }

        JsonObject rawArg = new JsonObject();
        AppendServerUpdateData(ref rawArg);

        string strItems = JsonConvert.SerializeObject(items);
        Debug.Log("strItems=" + strItems);

        rawArg.Put("levelId", info.levelNo);
        rawArg.Put("score", info.score);
        rawArg.Put("stars", info.starCount);
        rawArg.Put("gold", info.gold);
        rawArg.Put("items", strItems);
        rawArg.Put("LevelExp", info.exp);
        rawArg.Put("move", info.move);


        Debug.Log("ContainsKey : " + CUserInfo.Instance.m_mapLevelCompleteInfo.ContainsKey(info.levelNo));
        // Replaces any earlier entry for this level, so the map holds the latest info per level.
        if (CUserInfo.Instance.m_mapLevelCompleteInfo.ContainsKey(info.levelNo))
        {
            CUserInfo.Instance.m_mapLevelCompleteInfo.Remove(info.levelNo);
            CUserInfo.Instance.m_mapLevelCompleteInfo.Add(info.levelNo, info);

        }
        else
        {
            CUserInfo.Instance.m_mapLevelCompleteInfo.Add(info.levelNo, info);
        }

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, "LevelComplete", rawArg));


        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            yield break;
        }

        if (false == serverResult.result)
        {
            yield break;
        }

        serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
        // resultLevelComplete is a JSON string inside returnedValue. It is deserialised separately
        // before the whole object is applied to CUserInfo.
        CLevelManager.Instance.m_LevelCompleteRes = JsonConvert.DeserializeObject<CLevelCompleteRes>(
            serverResult.joResult.GetString("resultLevelComplete"));

        CUserInfo.Instance.UpdateUserInfo(serverResult.joResult);

        ClearServerUpdateData();

        LevelCompleteResult = true;
    }

    /// <summary>
    /// These are instance fields reset at each start, so two sends running at once share them.
    /// </summary>
    private bool CoHeartMessageResult = false;
    private int CoHeartMessageTryCount = 0;
    /// <summary>
    /// Sends a heart message to strFriendName through RankHeartSendButtonClicked. SendContents is
    /// "Heart" followed by strMode, so strMode "A" gives "HeartA".
    /// </summary>
    public IEnumerator CoHeartMessage(string strFriendName, string strMode)
    {
        CoHeartMessageResult = false;
        CoHeartMessageTryCount = 0;
        // Retries once, after 3 s. The loop ends on a "success" reply, when no result was stored
        // for the call, or when the retry is used up.
        while (true)
        {
            Debug.Log(string.Format("CoHeartMessage : Id={0}, Mode={1}, TryCount={2}", strFriendName, strMode, CoHeartMessageTryCount));

            JsonObject joUpdate = new JsonObject();
            joUpdate.Put("FriendUserName", strFriendName);
            joUpdate.Put("SendContents", "Heart" + strMode);
            // Pending data is appended again on each attempt, so a retry carries whatever is
            // pending at that moment.
            AppendServerUpdateData(ref joUpdate);

            int iServerCallId = GetNextServerCallId();

            yield return StartCoroutine(CoServerCall(iServerCallId, "RankHeartSendButtonClicked", joUpdate));

            CServerResult serverResult;
            if (false == PopServerResult(iServerCallId, out serverResult))
            {
                yield break;
            }
            // A failed call is only logged; control falls through to the retry decision.
            if (false == serverResult.result)
            {
                string err = (null != serverResult.error) ? serverResult.error.ToString() : string.Empty;
                Debug.Log(err);

                err = err.ToLower();
                int iIndex = err.IndexOf("cloudexception");
                if (-1 < iIndex)
                {
                    Debug.Log("Cloud Exception : Server");
                }
            }
            else
            {
                try
                {
                    string strResult = serverResult.joResult.GetString("returnedValue");

                    // Pending data went with this request; it is cleared on any reply read here.
                    ClearServerUpdateData();

                    if (true == strResult.Contains("success"))
                    {
                        CoHeartMessageResult = true;
                        yield break;
                    }
                }
                catch{ }
            }

            if (false == CoHeartMessageResult)
            {
                // TryCount 0 passes this test and becomes 1 before the wait. On the next failure 0
                // >= 1 is false, and the loop breaks.
                if (0 >= CoHeartMessageTryCount)
                {
                    Debug.Log("CoHeartMessage : Retry=" + CoHeartMessageTryCount);
                    CoHeartMessageTryCount++;
                    yield return new WaitForSeconds(3f); // 3초 대기
                    continue;
                }
            }

            break;
        }
    }


    /// <summary>
    /// Saves pending data synchronously before quitting. It then cancels all scheduled
    /// notifications before scheduling new ones, so only the freshly scheduled set remains.
    /// </summary>
    void OnApplicationQuit()
    {
        ServerSave();

        UTNotifications.Manager.Instance.CancelAllNotifications();
        CPushManager.Instance.ScheduleNotification();

        Debug.Log("OnApplicationQuit");
    }

    /// <summary>
    /// Asks each manager to add its pending changes to jo, in fixed order, and returns true when jo
    /// has any key afterwards. Keys the caller put in beforehand count too, so an argument holding
    /// CouponName returns true even with nothing pending. With an empty jo and nothing pending it
    /// returns b_return, which is false unless the caller passed true.
    /// </summary>
    public bool AppendServerUpdateData(ref JsonObject jo, bool b_return = false)
    {
        CUserInfo.Instance.AppendServerUpdateData(ref jo);
        CInventory.Instance.AppendServerUpdateData(ref jo);
        CInventory.Instance.AppendServerBooster(ref jo);
        CCostumeManager.Instance.AppendServerUpdateData(ref jo);
        CAdvManager.Instance.AppendServerUpdateData(ref jo);
        CFriendManager.Instance.AppendServerUpdateData(ref jo);

        Debug.Log("joUpdate.Length () : " + jo.Length());
        if(0 < jo.Length())
        {
            b_return = true;
        }
        

        return b_return;
    }
    /// <summary>
    /// Clears the pending changes of the listed managers. In this class it is called only after a
    /// reply was read, so a request that got no reply keeps its data for the next one.
    /// </summary>
    public void ClearServerUpdateData()
    {
        CUserInfo.Instance.ClearServerUpdateData();
        CInventory.Instance.ClearServerUpdateData();
        CCostumeManager.Instance.ClearServerUpdateData();
        CAdvManager.Instance.ClearServerUpdateData();
        CFriendManager.Instance.ClearServerUpdateData();
    }

    /// <summary>
    /// Sends pending data to ServerSave only when AppendServerUpdateData found any. Execute without
    /// a callback returns the result directly, so the request finishes before this method returns.
    /// The reply values are read but not used, any exception is swallowed, and pending data is not
    /// cleared here.
    /// </summary>
    public void ServerSave()
    {
        JsonObject joUpdate = new JsonObject();

        if (true == AppendServerUpdateData(ref joUpdate))
        {
            var entry = Kii.ServerCodeEntry ("ServerSave");
            try {
                var serverArgs = KiiServerCodeEntryArgument.NewArgument (joUpdate);
                var retObj = entry.Execute (serverArgs);

                //성공
                var retVal = retObj.ReturnedValue;
                var retstr = retVal.GetString ("returnedValue");
                var usedSteps = retObj.ExecutedSteps;
            } catch {
                //문제 발생
            }
        }
    }

    /// <summary>
    /// Runs the same blocking ServerSave each time Unity invokes this pause message.
    /// </summary>
    void OnApplicationPause()
    {
        ServerSave();
        Debug.Log("OnApplicationPause");
    }

    public bool m_bOnCheckCoupon = false;
    public bool CheckCouponResult = false;
    public string CheckCouponError = string.Empty;
    /// <summary>
    /// m_bOnCheckCoupon drops a second coupon check started while one is running, and is cleared on
    /// each normal exit. A UserInfo reply is applied to CUserInfo; other reply text becomes
    /// CheckCouponError, which is not reset between runs.
    /// </summary>
    public IEnumerator CoCheckCoupon(string strCoupon)
    {
        if (m_bOnCheckCoupon)
            yield break;

        m_bOnCheckCoupon = true;
        CheckCouponResult = false;

        string serverFunc = "CouponCheck";

        JsonObject joArg = new JsonObject();
        joArg.Put("CouponName", strCoupon);

        AppendServerUpdateData(ref joArg);

        int iServerCallId = GetNextServerCallId();

        yield return StartCoroutine(CoServerCall(iServerCallId, serverFunc, joArg));


        CServerResult serverResult;
        if (false == PopServerResult(iServerCallId, out serverResult))
        {
            m_bOnCheckCoupon = false;
            yield break;
        }

        if (false == serverResult.result)
        {
            m_bOnCheckCoupon = false;
            yield break;
        }

        string strResult = serverResult.joResult.GetString("returnedValue");
        ClearServerUpdateData();

        if (true == strResult.Contains("UserInfo"))
        {
            serverResult.joResult = serverResult.joResult.GetJsonObject("returnedValue");
            CUserInfo.Instance.UpdateUserInfo(serverResult.joResult);
            CheckCouponResult = true;
        }
        else
        {
            CheckCouponError = strResult;
        }

        m_bOnCheckCoupon = false;
    }



}

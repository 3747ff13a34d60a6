/*
 * Runs in-app purchases through native functions linked into the player, and verifies receipts
 * with Apple's receipt verification service. Load builds a table of three products keyed by
 * PayType and restores the Advert and Speed purchase flags from PlayerPrefs. Buy and Restore pass
 * a product key to the native side. ProvideContent takes a receipt string and verifies it, trying
 * production first and then sandbox. It then matches the returned product id against the table,
 * records the purchase and raises Callback with a PayResult. CancleBuy and NoRestoreProduct only
 * raise the matching PayResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

/// <summary>
/// 数据对象
/// </summary>
public class IAPData
{
    #region Public Fields

    /// <summary>
    /// 购买的key
    /// </summary>
    public string _key;

    /// <summary>
    /// 价格
    /// </summary>
    public double _rmb;

    /// <summary>
    /// 状态
    /// </summary>
    public int _flag;

    #endregion


    #region Public Methods

    /// <summary>
    /// 构造函数
    /// </summary>
    public IAPData(string key, double rmb)
    {
        // A flag of 0 means not purchased. IsPay counts any value above 0 as paid.
        _flag                       = 0;
        _key                        = key;
        _rmb                        = rmb;
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    public IAPData(string key, double rmb, int flag)
    {
        _key                        = key;
        _rmb                        = rmb;
        _flag                       = flag;
    }

    #endregion

}

/// <summary>
/// 支付结果
/// </summary>
public class IAPResult
{
    /// <summary>
    /// ParseResponse fills these fields by searching the verification reply text. ProvideContent
    /// uses strProductId to find the product, and ParseResponse rejects the reply when iStatus is
    /// nonzero.
    /// </summary>
    public string purchaseDate;
    public string strBid;
    public string strProductId;
    public string strTransactionId;
    public int iQuantity;
    public int iStatus;
    public byte isProduct;
}

/// <summary>
/// 支付控制
/// </summary>
public class IAPControl : MonoBehaviour
{
    #region Dlls

    /// <summary>
    /// "__Internal" binds these declarations to native functions linked statically into the player
    /// binary, not to a separate library.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void InitIAPManager();

    [DllImport("__Internal")]
    private static extern bool IsProductAvailable();

    [DllImport("__Internal")]
    private static extern void RequstProductInfo(string s);

    [DllImport("__Internal")]
    private static extern void BuyProduct(string s);

    [DllImport("__Internal")]
    private static extern void RestoreProduct(string s);

    [DllImport("__Internal")]
    private static extern void FinishDeal(string s);
    #endregion

    #region Private Fields

    /// <summary>
    /// The table is built once in Load. Indexing it with a PayType that has no entry, such as All,
    /// throws KeyNotFoundException.
    /// </summary>
    private Dictionary<PayType, IAPData> _iap_datas;

    /// <summary>
    /// These PlayerPrefs keys hold 1 once Advert or Speed has been bought. Load reads them with a
    /// default of 0.
    /// </summary>
    private const string AdvertKey      = "AdvertFlag";
    private const string SpeedKey       = "SpeedFlag";

    #endregion


    #region Public Events

    public event PayCallback Callback;

    #endregion

    #region Private  Methods

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        // Load runs before InitIAPManager, so the product table exists before any purchase call
        // can index it.
        Load();

        InitIAPManager();
    }

    /// <summary>
    /// 加载
    /// </summary>
    private void Load()
    {
        Dictionary<PayType, IAPData> dict  = new Dictionary<PayType, IAPData>();
        // All three products are priced at 6. Seek's flag is fixed at 0 and never persisted, so
        // IsPay(Seek) stays false even after a successful purchase.
        dict.Add(PayType.Advert,            new IAPData("com.jalmeto.yxzm1.advert",   6,PlayerPrefs.GetInt(AdvertKey,0)));
        dict.Add(PayType.Speed,             new IAPData("com.jalmeto.yxzm1.speed",    6,PlayerPrefs.GetInt(SpeedKey, 0)));
        dict.Add(PayType.Seek,              new IAPData("com.jalmeto.yxzm1.seek",     6,0));

        _iap_datas                          = dict;
    }

    /// <summary>
    /// 回调
    /// </summary>
    private void DoCallback(PayResult type)
    {
        // When no handler is subscribed, the result is dropped instead of throwing.
        if (Callback != null)
        {
            Callback(type);
        }
    }
    #endregion


    #region Public Methods

    /// <summary>
    /// 该功能是否已支付
    /// </summary>
    public bool IsPay(PayType type)
    {
        return _iap_datas[type]._flag > 0;
    }

    /// <summary>
    /// 购买
    /// </summary>
    public void Buy(PayType type)
    {
        BuyProduct(_iap_datas[type]._key);
    }

    /// <summary>
    /// 恢复购买
    /// </summary>
    public void Restore(PayType type)
    {
        RestoreProduct(_iap_datas[type]._key);
    }

    /// <summary>
    /// 确认支付
    /// </summary>
    public void ProvideContent(string s)
    {
        // CheckIAP returns null when neither verification endpoint yields a parsed reply with
        // status 0, and that is reported as BuyError.
        IAPResult result = CheckIAP(s);
        if (result == null)
        {
            DoCallback(PayResult.BuyError);
            return;
        }

        IAPData iap = null;
        // All serves only as a placeholder here. The iap null check below is what detects a
        // product id that matched no entry.
        PayType type = PayType.All;
        foreach (var v in _iap_datas)
        {
            // This is a linear scan of the three entries, and the first entry whose key equals the
            // verified product id wins.
            if (v.Value._key == result.strProductId)
            {
                type    = v.Key;
                iap     = v.Value;
                break;
            }
        }
        if (iap == null)
        {
            DoCallback(PayResult.BuyError);
            return;
        }

        switch (type)
        {
            case PayType.Advert:
                // The flag is set both in memory and in PlayerPrefs. Save flushes it to disk, so
                // IsPay stays true after a restart.
                _iap_datas[type]._flag      = 1;
                PlayerPrefs.SetInt(AdvertKey, 1);
                PlayerPrefs.Save();
                DoCallback(PayResult.AdvertSuccess);
                break;
            case PayType.Speed:
                _iap_datas[type]._flag      = 1;
                PlayerPrefs.SetInt(SpeedKey, 1);
                PlayerPrefs.Save();
                DoCallback(PayResult.SpeedSuccess);
                break;
            // Seek only raises its callback. Nothing is stored, so each purchase has to be handled
            // by the subscriber.
            case PayType.Seek:
                DoCallback(PayResult.SeekSuccess);
                break;
        }
    }

    /// <summary>
    /// The string argument is ignored, and only a CancelBuy result is raised.
    /// </summary>
    public void CancleBuy(string s)
    {
        DoCallback(PayResult.CancelBuy);
    }

    public void CommitBuy(string s)
    {

    }

    public void RetoreBuy(string s)
    {

    }

    public void UpdateBuy(string s)
    {

    }

    public void NoRestoreProduct()
    {
        DoCallback(PayResult.NoRestore);
    }
    #endregion

    #region Nest Methods

    /// <summary>
    /// 验证支付结果
    /// </summary>
    /// <param name="provideContent"></param>
    private IAPResult CheckIAP(string provideContent)
    {
        // The receipt is wrapped as {"receipt-data":"<s>"} and sent unchanged to both endpoints.
        string postData             = "{\"receipt-data\":\""+ provideContent+"\"}";
        string receiptResponse      = string.Empty;
        //首先和苹果APP Store正式服务器交互
        receiptResponse             = HttpPost("https://buy.itunes.apple.com/verifyReceipt", postData);
        IAPResult result            = ParseResponse(receiptResponse);
        // A null result, from any parse failure or a nonzero status, sends the same receipt to the
        // sandbox endpoint. The sandbox result is returned whatever it is.
        if (result == null)
        {
            receiptResponse         = HttpPost("https://sandbox.itunes.apple.com/verifyReceipt", postData);
            result                  = ParseResponse(receiptResponse);
        }

        return result;
    }

    /// <summary>
    /// Http请求
    /// </summary>
    /// <param name="strUrl"></param>
    /// <param name="strData"></param>
    /// <returns></returns>
    private string HttpPost(string strUrl, string strData = "")
    {
        // Any exception leaves the result as an empty string. ParseResponse then returns null for
        // it, which makes CheckIAP move on to the sandbox endpoint or fail.
        string strResult = string.Empty;
        try
        {
            HttpWebRequest request      = (HttpWebRequest)WebRequest.Create(strUrl);
            request.Method              = "POST";
            request.ContentType         = "application/json;charset=UTF-8";
            string myPostData           = strData;
            byte[] byteArray            = Encoding.UTF8.GetBytes(myPostData);

            // ContentLength is the UTF-8 byte count, not the character count, and it must be set
            // before the request stream is written.
            request.ContentLength       = byteArray.Length;
            System.IO.Stream stream     = request.GetRequestStream();
            stream.Write(byteArray, 0, byteArray.Length);
            stream.Close();

            HttpWebResponse response    = (HttpWebResponse)request.GetResponse();
            Stream streamResponse       = response.GetResponseStream();
            StreamReader streamReader   = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8"));
            strResult                   = streamReader.ReadToEnd();
            streamReader.Close();
            streamResponse.Close();
        }
        catch (Exception exp)
        {

        }
        return strResult;
    }

    /// <summary>
    /// 解析返回
    /// </summary>
    private IAPResult ParseResponse(string strResponse)
    {
        // Fields are pulled out by text search, not by JSON parsing. Each value runs from the end
        // of its key prefix up to the next double quote. Example: …"product_id":"p.x"… gives
        // strProductId "p.x". Any exception, from Substring or number conversion, is caught and
        // returns null.
        try
        {
            IAPResult result    = new IAPResult();
            int start           = 0;
            int end             = 0;
            string findStr      = "\"purchase_date\":\"";
            start               = strResponse.IndexOf(findStr, 0);
            start               += findStr.Length;
            end                 = strResponse.IndexOf("\"", start);
            if (start != -1 && end != -1)
            {
                result.purchaseDate = strResponse.Substring(start, end - start);
            }
            else
            {
                return null;
            }

            findStr             = "\"bid\":\"";
            start               = strResponse.IndexOf(findStr, 0);
            start               += findStr.Length;
            end                 = strResponse.IndexOf("\"", start);
            if (start != -1 && end != -1)
            {
                result.strBid   = strResponse.Substring(start, end - start);
            }
            else
            {
                return null;
            }

            findStr             = "\"product_id\":\"";
            start               = strResponse.IndexOf(findStr, 0);
            start               += findStr.Length;
            end                 = strResponse.IndexOf("\"", start);
            if (start != -1 && end != -1)
            {
                result.strProductId = strResponse.Substring(start, end - start);
            }
            else
            {
                return null;
            }

            findStr             = "\"original_transaction_id\":\"";
            // The search for "transaction_id" starts just past where "original_transaction_id" was
            // found. That picks the transaction_id that follows it, because the prefix searched
            // for begins with a quote and so cannot match inside the longer key.
            start               = strResponse.IndexOf(findStr, 0);
            findStr             = "\"transaction_id\":\"";
            start               = strResponse.IndexOf(findStr, start + 1);
            start               += findStr.Length;
            end                 = strResponse.IndexOf("\"", start);
            if (start != -1 && end != -1)
            {
                result.strTransactionId = strResponse.Substring(start, end - start);
            }
            else
            {
                return null;
            }

            // Quantity is expected as a quoted string, for example "quantity":"1" gives 1.
            findStr             = "\"quantity\":\"";
            start               = strResponse.IndexOf(findStr, 0);
            start               += findStr.Length;
            end                 = strResponse.IndexOf("\"", start);
            if (start != -1 && end != -1)
            {
                result.iQuantity = Convert.ToInt32(strResponse.Substring(start, end - start));
            }
            else
            {
                return null;
            }

            // Status is unquoted and read up to the next closing brace, for example "status":0}
            // gives 0.
            findStr             = "\"status\":";
            start               = strResponse.IndexOf(findStr, 0);
            start               += findStr.Length;
            end                 = strResponse.IndexOf("}", start);
            if (start != -1 && end != -1)
            {
                result.iStatus  = Convert.ToInt32(strResponse.Substring(start, end - start));
            }
            else
            {
                return null;
            }

            // Any nonzero status rejects the reply, which makes CheckIAP fall back to the sandbox
            // endpoint.
            if (result.iStatus != 0)
            {
                return null;
            }

            return result;
        }
        catch (Exception exp)
        {
            return null;
        }
    }

    #endregion
}

/*
 * Wraps the TGSDK rewarded-ad service for one scene. Awake initializes the SDK and routes its show
 * and reward callbacks into two public delegates, Start preloads ads, IsReady asks whether the
 * scene can show an ad, and ShowAD displays it. Callers set OnAdSucceeded or OnAdFail before
 * showing, and either may stay null.
 */
using Together;
using UnityEngine;

public class AD : MonoBehaviour
{
    private const string APP_ID = "YOUR_APP_ID";
    private const string SCENE_ID = "YOUR_SCENE_ID";

    public ADResultCallback OnAdSucceeded { get; set; }
    public ADResultCallback OnAdFail { get; set; }
    public delegate void ADResultCallback();

    /// <summary>
    /// Asks the SDK on every read, so the answer follows the current preload state.
    /// </summary>
    public bool IsReady {
        get { return TGSDK.CouldShowAd(SCENE_ID); }
    }

    private void Awake()
    {
        //初始化游戏开启ad
        TGSDK.Initialize(APP_ID);
        // Show and reward failures both go to OnAdFail; only a granted reward calls OnAdSucceeded.
        TGSDK.AdShowFailedCallback = delegate (string error)
        {
            ADFail();
        };
        TGSDK.AdRewardSuccessCallback = ret =>
        {
            ADSuccess();
        };
        TGSDK.AdRewardFailedCallback = ret =>
        {
            ADFail();
        };
    }

    private void Start()
    {
        //预加载广告
         TGSDK.PreloadAd();
       
    }

    public void ShowAD()
    {
        //游戏中显示广告
         TGSDK.ShowAd(SCENE_ID);
      
    }

    #region ADCallback

    void ADSuccess()
    {
        //领取奖励
        if (OnAdSucceeded != null)
        {
            OnAdSucceeded();
        }
    }

    //广告场馆失败
    void ADFail()
    {

        //失败逻辑处理代码
        if (OnAdFail != null)
        {
            OnAdFail();
        }

    }
    #endregion
}

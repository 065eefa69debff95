// Stand-in for the VoodooSauce ads, consent and cross-promotion SDK: no ad is shown, callbacks answer at once.
using System;

public static class VoodooSauce
{
    public static bool CrossPromoShown;
    public static bool GdprApplies = true;

    public static void HideCrossPromo()
    {
        CrossPromoShown = false;
    }

    public static void ShowCrossPromo()
    {
        CrossPromoShown = true;
    }

    public static void ShowCrossPromo(Action onShown, Action onFailed)
    {
        CrossPromoShown = true;
    }

    public static void ShowInterstitial(Action onClosed)
    {
        onClosed?.Invoke();
    }

    public static bool IsRewardedVideoAvailable() => true;

    /// <summary>The video counts as watched.</summary>
    public static void ShowRewardedVideo(Action<bool> onComplete)
    {
        onComplete?.Invoke(true);
    }

    public static bool IsPremium() => false;

    public static void RequestGdprApplicability(Action<bool> callback)
    {
        callback?.Invoke(GdprApplies);
    }
}

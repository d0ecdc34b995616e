/*
 * Holds one instance per plugin, created lazily on the first read of its property and returned on
 * every later read. Five properties (common, GameCenter, privetor, FenretosIAP, thirdparty)
 * construct a ForAndroid subclass and store it in a field of the base type. The other three
 * (chartboost, facebook, security) construct their declared class directly.
 * PluginsCallback.Install calls Init on six of them through these properties, so that first read
 * is also what creates them.
 */
using UnityEngine;


public static class Plugins {

    public static PluginsChartboost chartboost {
        get {
            if (chartboost_ == null)
            {
                chartboost_ = new PluginsChartboost();
            }
            return chartboost_;
        }
    }
    static PluginsChartboost chartboost_ = null;


    /// <summary>
    /// PluginsCallback.instance reads common.callbackName, so this instance can already exist
    /// before Install runs.
    /// </summary>
    public static PluginsCommon common {
        get {
            if (common_ == null)
            {
                common_ = new PluginsCommonForAndroid();
            }
            return common_;
        }
    }
    static PluginsCommon common_ = null;


    public static PluginsFacebook facebook {
        get {
            if (facebook_ == null) {
                facebook_ = new PluginsFacebook();
            }
            return facebook_;
        }
    }
    static PluginsFacebook facebook_ = null;


    public static PluginsGameCenter GameCenter
    {
        get
        {
            if (mGameCenter == null) {
        		mGameCenter = new PluginsGameCenterForAndroid();
			}
        	return mGameCenter;
        }
    }
    static PluginsGameCenter mGameCenter;


    public static PluginsPrivetor privetor {
        get {
            if (privetor_ == null)
            {
                privetor_ = new PluginsPrivetorForAndroid();
            }
            return privetor_;
        }
    }
    static PluginsPrivetor privetor_ = null;


    public static PluginFenretoIAP FenretosIAP {
        get {
            if (mFenretosIAP == null) {
                mFenretosIAP = new PluginsFenretoIAPforAndroid();
            }
            return mFenretosIAP;
        }
    }
    static PluginFenretoIAP mFenretosIAP;


    public static PluginsNetmableSecurity security
    {
        get
        {
            // Without braces only the assignment depends on the null check, and the return runs on
            // every call.
            if (mFenretoSecurity == null)
            mFenretoSecurity = new PluginsNetmableSecurity();
            return mFenretoSecurity;
        }
    }
    static PluginsNetmableSecurity mFenretoSecurity;		


    public static PluginsThirdParty thirdparty {
        get {
            if (thirdparty_ == null) {
                thirdparty_ = new PluginsThirdPartyForAndroid();
            }
            return thirdparty_;
        }
    }
    static PluginsThirdParty thirdparty_ = null;
    
}

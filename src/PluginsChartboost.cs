/*
 * Starts the Chartboost binding in Init, which also shows an interstitial at once. Init subscribes
 * to PluginsCallback's static update, pause and disable delegates. The binding then receives
 * Escape presses, pause changes and a destroy call from that component's lifecycle.
 */
using UnityEngine;


public class PluginsChartboost {

    private bool ChartboostEscapeFlag_ = false;

    public bool ChartboostEscapeFlag {
        get {
            return ChartboostEscapeFlag_;
        }
    }
    

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init() {
        Chartboost.CBBinding.init("CHARTBOOST_APP_ID", "CHARTBOOST_APP_SIGNATURE");

        PluginsCallback.onUpdateProc += OnUpdateProc;
        PluginsCallback.onApplicationPauseProc += OnAppicationPauseProc;	
        PluginsCallback.onDisableProc += OnDisableProc;

        ShowInterstitial();
    }
    

    public void ShowInterstitial() {
        Chartboost.CBBinding.showInterstitial(null);
    }
    
    

    void OnUpdateProc() {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            // Stores whether the binding handled the Escape release, exposed through
            // ChartboostEscapeFlag. The value changes only on frames where that key is released.
            ChartboostEscapeFlag_ = Chartboost.CBBinding.onBackPressed();
        }
    }

    void OnAppicationPauseProc(bool paused) {
        Chartboost.CBBinding.pause(paused); // Support Chartboost Pause feature
    }

    void OnDisableProc() {
        Chartboost.CBBinding.destroy();
    }
}

/*
 * Tears down the current level before another loads. It destroys every root object except the
 * given base object and a fixed set of manager and plugin objects, clears lightmaps, unloads
 * unused assets and forces a garbage collection. LoadLevel and LoadLevelAdditive run this cleanup
 * first. LoadTitleLevel also destroys the chat UI and the asset bundle manager and clears the
 * connected flag before loading the logo scene.
 */
using UnityEngine;

public class LevelLoaderUtil {
	private static void DestroyMobBase() {
		GameObject mobBase = GameObject.Find("mobBase");

		if( null != mobBase )
			Object.Destroy( mobBase );
	}

	public static void DestroyLevelObjects(GameObject baseObject) {
		DestroyMobBase();

		GameObject[] gameObjects = Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		foreach (GameObject gameObject in gameObjects)
		{
			// Only root objects are checked, since destroying a root also destroys its children.
			if (null == gameObject.transform.parent &&
				baseObject != gameObject)
			{
				if (gameObject.name == "UnityFacebookSDKPlugin") continue;
				if (null != ChatUI.instance && gameObject == ChatUI.instance.gameObject) continue;
				if (SingletonMono<AssetBundleMgr>.IsCreated() && gameObject == SingletonMono<AssetBundleMgr>.Instance.gameObject) continue;
				if (PluginsCallback.IsCreated() && gameObject == PluginsCallback.instance.gameObject) continue;
				if (SingletonMono<AccountManager>.IsCreated() && gameObject == SingletonMono<AccountManager>.Instance.gameObject) continue;
				if (SingletonMono<PrivetorThirdPartyManager>.IsCreated() && gameObject == SingletonMono<PrivetorThirdPartyManager>.Instance.gameObject) continue;
				if (null != Chartboost.CBManager.instance && gameObject == Chartboost.CBManager.instance.gameObject) continue;
				if (null != OtherLevelsAndroidProxy.instance && gameObject == OtherLevelsAndroidProxy.instance.gameObject) continue;
				if (gameObject == GCM.receiver) continue;

				Object.Destroy(gameObject);
			}
		}

		AnimationSignalUtil.instance = null;

		ResetLightmapSettings();

		Resources.UnloadUnusedAssets();
		System.GC.Collect( 0, System.GCCollectionMode.Forced );
		System.GC.WaitForPendingFinalizers();
	}

	private static void ResetLightmapSettings() {
		LightmapSettings.lightmapsMode = LightmapsMode.Single;

		LightmapData[] data = LightmapSettings.lightmaps;
		// Resizing the copied array to zero and assigning it back empties the scene's lightmap
		// list.
		System.Array.Resize( ref data, 0 );
		LightmapSettings.lightmaps = data;	
	}

	public static void LoadLevel(string levelName) {
		DestroyLevelObjects(null);
		Application.LoadLevel(levelName);

		Resources.UnloadUnusedAssets();
		System.GC.Collect( 0, System.GCCollectionMode.Forced );
		System.GC.WaitForPendingFinalizers();
	}

	public static void LoadLevelAdditive(string levelName, GameObject baseObject = null) {
		DestroyLevelObjects(baseObject);
		Application.LoadLevelAdditive(levelName);
	}

	public static void LoadTitleLevel() {
		// DestroyLevelObjects skips these objects, so the title reload has to destroy them
		// explicitly.
		if (null != ChatUI.instance) Object.Destroy(ChatUI.instance.gameObject);

		if (SingletonMono<AssetBundleMgr>.IsCreated()) Object.Destroy(SingletonMono<AssetBundleMgr>.Instance.gameObject);

		SharedData.isConnected = false;
		LoadLevel("logo");
	}
}

/*
 * Splash scene controller: it sets up security, frame rate, graphics options and plugin callbacks,
 * plays the splash sound, and loads the title scene two seconds after Start.
 */
using UnityEngine;

public class LogoMain : MonoBehaviour
{
	void Awake()
	{
		Plugins.security.Init ();
		Application.targetFrameRate = 60;
	}

	// Use this for initialization
	void Start ()
	{
		ConfigUI.initGraphicSetting();
		ConfigUI.ResetOptions();

		if (PluginsCallback.IsCreated() == false)
			PluginsCallback.instance.Install ();

		PrivetorThirdPartyManager manager = SingletonMono<PrivetorThirdPartyManager>.Instance;


		Input.multiTouchEnabled = false;

		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb ("Splash Screen");

		Invoke("LoadLevel", 2.0f);

		GetComponent<AudioSource>().Play();
	}
	
	void LoadLevel()
	{
		Application.LoadLevel("title");	
	}
}

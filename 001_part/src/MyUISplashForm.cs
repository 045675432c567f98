/*
 * Shows a splash screen, then waits for the main expansion file and loads the next scene. Start
 * runs as a coroutine: it waits for the UI system and builds a full-screen backdrop, two logos
 * stacked at one spot and a title and author caption chosen by the device language. It then hands
 * off to showSplashScreen, which cross-fades the logos and may raise the quality level on devices
 * with more memory. splitLoadingLogic then finds or requests the main OBB file, and loadLevel
 * polls for it, loads it and switches scene. The fields written in Start are read by the later
 * coroutines and freed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MyUISplashForm : MonoBehaviour
{

	private UIButton mSplashButton;
	private UIButton mLogoButton1;
	private UIButton mLogoButton2;
	private UITextInstance mTitleCaption;
	private UITextInstance mAuthorCaption;
	private UIToolkit mTutorialUiToolkit;
	private UIToolkit mMainUiToolkit;
	private UIText mTextCreator;
	private const int MAIN_Z = 5;
	private const string APP_NAME_FRENCH = "Natural Born Soldier";
	private const string APP_NAME_ENGLISH = "Natural Born Soldier";
	private const string APP_NAME_SPANISH = "Natural Born Soldier";
	private const string APP_NAME_GERMAN = "Natural Born Soldier";
	private const string APP_NAME_ITALIAN = "Natural Born Soldier";
	private const string APP_NAME_PORTUGUESE = "Natural Born Soldier";
	private const string APP_NAME_DUTCH = "Natural Born Soldier";
	private const string AUTHOR_NAME_EN = "by Alex Sample";
	private const string AUTHOR_NAME_FR = "par Alex Sample";
	private const string AUTHOR_NAME_SP = "por Alex Sample";
	private const string AUTHOR_NAME_DE = "von Alex Sample";
	private const string AUTHOR_NAME_IT = "di Alex Sample";
	private const string AUTHOR_NAME_NL = "door Alex Sample";
	private const string AUTHOR_NAME_BR = "por Alex Sample";
	private string expPath;

	Dictionary<string, string> mAppNameLocalized = new Dictionary<string, string>();
	Dictionary<string, string> mMyNameLocalized = new Dictionary<string, string>();
	/// <summary>
	/// Scene opened by loadLevel, but only after the main OBB file has loaded without error.
	/// </summary>
	private string nextScene = "bootloader";
	
	IEnumerator Start()
	{
		// Keeps the UISplash object alive across the Application.LoadLevel call at the end of
		// loadLevel.
		DontDestroyOnLoad(GameObject.Find("UISplash"));
		// The toolkits and UI.width/UI.height read below are only used once UI.InitDone turns
		// true.
		while(!UI.InitDone)
			yield return null;
		

		mTutorialUiToolkit = GameObject.Find ("UIToolkit_tutorial_splash").GetComponent<UIToolkit>();
		mMainUiToolkit = GameObject.Find ("UIToolkit_game_splash").GetComponent<UIToolkit>();

		mTextCreator = new UIText(mMainUiToolkit, "at2x","at.png");

		mSplashButton = UIButton.create(mTutorialUiToolkit, "splash_landscape.png", "splash_landscape.png", 0, 0, MAIN_Z);



		// Whichever axis has the smaller image-to-screen ratio is set to the screen size. The
		// other axis is scaled by (2 - ratio) and clamped so it is never smaller than the screen.
		// For example, a height ratio of 0.8 gives a height of 1.2 times the image height.
		float levelRatioH = mSplashButton.height/UI.height;
		float levelRatioW = mSplashButton.width/UI.width;
		if(levelRatioH < levelRatioW)
		{
			float splashHeight = UI.height;
			float splashWidth = (((1.0f-levelRatioH)+1.0f)*mSplashButton.width);
			if(splashWidth < UI.width)
				splashWidth = UI.width;
			mSplashButton.setSize(splashWidth, splashHeight);
		}
		else
		{
			float splashWidth = UI.width;
			float splashHeight = (((1.0f-levelRatioW)+1.0f)*mSplashButton.height);
			if(splashHeight < UI.height)
				splashHeight = UI.height;
			mSplashButton.setSize(splashWidth, splashHeight);
		}


		// Both logos sit at the same spot one layer in front of the backdrop; the second starts
		// fully transparent so showSplashScreen can fade it in.
		mLogoButton1 = UIButton.create(mTutorialUiToolkit, "NBS_logo_clean_splash.png", "NBS_logo_clean_splash.png", 0, 0, MAIN_Z - 1);
		mLogoButton2 = UIButton.create(mTutorialUiToolkit, "NBS_logo_splash.png", "NBS_logo_splash.png", 0, 0, MAIN_Z - 1);
		mLogoButton1.positionFromTopLeft(0.12f, 0.08f);
		mLogoButton2.positionFromTopLeft(0.12f, 0.08f);
		mLogoButton2.setAlpha(0.0f);
	
		mSplashButton.positionFromCenter(0,0f);

		mAppNameLocalized.Add("French",     APP_NAME_FRENCH);
		mAppNameLocalized.Add("English",    APP_NAME_ENGLISH);
		mAppNameLocalized.Add("Spanish",    APP_NAME_SPANISH);
		mAppNameLocalized.Add("Italian",    APP_NAME_ITALIAN);
		mAppNameLocalized.Add("German",     APP_NAME_GERMAN);
		mAppNameLocalized.Add("Dutch",    	APP_NAME_DUTCH);
		mAppNameLocalized.Add("Portuguese", APP_NAME_PORTUGUESE);
		
		mMyNameLocalized.Add("French",      AUTHOR_NAME_FR);
		mMyNameLocalized.Add("English",     AUTHOR_NAME_EN);
		mMyNameLocalized.Add("Spanish",     AUTHOR_NAME_SP);
		mMyNameLocalized.Add("Italian",     AUTHOR_NAME_IT);
		mMyNameLocalized.Add("German",      AUTHOR_NAME_DE);
		mMyNameLocalized.Add("Dutch",     	AUTHOR_NAME_NL);
		mMyNameLocalized.Add("Portuguese",  AUTHOR_NAME_BR);
		
		String appName = APP_NAME_ENGLISH;
		string authorName = AUTHOR_NAME_EN;
		
		// Only the title dictionary is checked, so both dictionaries must keep the same keys or
		// the author lookup throws. Languages not listed keep the English texts.
		if (mAppNameLocalized.ContainsKey(Application.systemLanguage.ToString()))
		{
			appName = mAppNameLocalized[Application.systemLanguage.ToString()];
			authorName = mMyNameLocalized[Application.systemLanguage.ToString()];
		}
		
		Color textColor = new Color(0.0f, 0.0f, 0.0f);
		Color textContourColor = new Color(1.0f, 1.0f, 1.0f);
		
		mTitleCaption = mTextCreator.addTextInstance(appName, 0, 0, 0.85f, MAIN_Z - 1, textColor, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mTitleCaption.positionFromTopLeft(0.08f, 0.08f);
	
		mAuthorCaption = mTextCreator.addTextInstance(authorName, 0, 0, 0.45f, MAIN_Z -1, textContourColor, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mAuthorCaption.positionFromBottomRight(0.03f, 0.04f);
		
		StartCoroutine(showSplashScreen());
	}
	
	
	/// <summary>
	/// Releases every widget made in Start and frees the textures of both toolkits.
	/// </summary>
	void OnDestroy()
	{
		mSplashButton.destroy(); mSplashButton = null;
		mTitleCaption.destroy(); mTitleCaption = null;
		mAuthorCaption.destroy(); mAuthorCaption = null;
		mLogoButton1.destroy(); mLogoButton1 = null;
		mLogoButton2.destroy(); mLogoButton2 = null;
		mTutorialUiToolkit.freeTextures(); mTutorialUiToolkit = null;
		mMainUiToolkit.freeTextures(); mMainUiToolkit = null;
	}
	
	
	
	
	
	
	IEnumerator showSplashScreen()
	{
		float alpha = 1.0f;
		float animationDuration = 2.0f;
		// Runs until alpha drops below zero (about 100 steps of 0.01) or 2 seconds of fixed time
		// pass, whichever comes first. Each step fades the first logo out and the second in by the
		// same amount.
		while(animationDuration >0.0f && alpha > 0.0f)
		{
			mLogoButton1.setAlpha(alpha);
			mLogoButton2.setAlpha(1.0f - alpha);
			alpha -= 0.01f;
			animationDuration -= Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
		
		// 1500 MB or more raises the quality level by one; 2000 MB or more raises it by two.
		if(SystemInfo.systemMemorySize >= 1500)
		{
			int increment = 1;
			if(SystemInfo.systemMemorySize >= 2000)
			{
				increment = 2;
			}
			
			Debug.LogWarning("(ZALSATOR) High memory device detected, increasing texture quality. --> " + SystemInfo.systemMemorySize);
			
			int currentValue = QualitySettings.GetQualityLevel();
			QualitySettings.SetQualityLevel(currentValue + increment, true);
			
			float maxWait = 1.0f;
			// Waits until the new level takes effect, but no more than about one second of frame
			// time, so the splash cannot hang if the level never changes.
			while(QualitySettings.GetQualityLevel() == currentValue && maxWait > 0f)
			{
				maxWait -= Time.deltaTime;
				yield return null;
			}
		}
		
		splitLoadingLogic();
		yield return null;
	}
	
	void splitLoadingLogic()
	{
		expPath = GooglePlayDownloader.GetExpansionFilePath();
		// An empty expansion path falls back to the app's persistent data folder, with a trailing
		// slash added.
		if (string.IsNullOrEmpty (expPath)) {
				expPath = Application.persistentDataPath + "/" ;
				Debug.LogWarning ("SDCard not available, falling back on internal app storage: " + expPath);

		}
		string mainPath = GooglePlayDownloader.GetMainOBBPath (expPath);
		string patchPath = GooglePlayDownloader.GetPatchOBBPath (expPath);

		Debug.Log ("expPath = " + expPath);

		Debug.Log ("Main = " + mainPath);
		Debug.Log ("Patch = " + patchPath);

		// Both branches start loadLevel; a missing main file first triggers FetchOBB, and
		// loadLevel then waits for it to appear.
		if (!string.IsNullOrEmpty (mainPath))
				StartCoroutine (loadLevel ());
		else {
				Debug.Log ("GooglePlayDownloader.FetchOBB: BEFORE!");
				GooglePlayDownloader.FetchOBB ();
				Debug.Log ("GooglePlayDownloader.FetchOBB: AFTER!");
				StartCoroutine (loadLevel ());
		}
	}




	
	protected IEnumerator loadLevel()
	{
		Debug.Log ("loadLevel(): BEGIN");

		string mainPath = null;
		// Always waits half a second before the first check, then keeps polling every half second
		// with no limit until a main OBB path exists.
		do  {
			yield return new WaitForSeconds(0.5f);	
			mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			Debug.Log ("loadLevel(loop): mainPath --> " + mainPath);
		} while(string.IsNullOrEmpty(mainPath));




		

		Debug.Log ("loadLevel(): mainPath --> " + mainPath);

		string uri = "file://" + mainPath;
		Debug.Log ("downloading --> " + uri);
		WWW www = WWW.LoadFromCacheOrDownload (uri, 0);
		yield return www;
		// On an error the failure is only logged and the splash screen stays up.
		if (www.error != null) {
			Debug.Log ("wwww error "+ www.error);
		} else {
			Application.LoadLevel(nextScene);
		}
	}


}

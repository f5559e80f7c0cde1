/*
 * Provides a lazily created singleton that shows and hides a loading screen prefab loaded from
 * Resources and placed under the scene object named Canvas. Instance creates a persistent holder
 * object on first access, showLoading builds the screen on demand, and hideLoading only acts once
 * it exists.
 */
using UnityEngine;

public class LoadingManager : MonoBehaviour {

	/**
	 Class
	 */
	private static LoadingManager instance;

	/**
	 Loading
	 */
	public GameObject loadingScreen;
	
	// Use this for initialization
	void Start () {
	
	}

	public static LoadingManager Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject o = new GameObject("_loadingScreen");
				instance = o.AddComponent<LoadingManager>();
				// Keeps the holder across scene loads, so later calls return this same component.
				DontDestroyOnLoad(instance);
			}
			return instance;
		}
	}

	public void createLoadingScreen(){
		if (loadingScreen == null) {
			GameObject parentCanvas = GameObject.Find ("Canvas");
			// Without a Canvas nothing is created and showLoading then shows nothing.
			if (parentCanvas != null) {
				loadingScreen =  Instantiate(Resources.Load("LoadingScreen")) as GameObject;
				loadingScreen.transform.parent = parentCanvas.transform;
			}
		}
	}

	public void showLoading(){
		if (loadingScreen == null) {
			this.createLoadingScreen();
		}
		// Checked again because creation is skipped when no Canvas exists.
		if (loadingScreen != null) {
			loadingScreen.SetActive (true);
		}
	}

	public void hideLoading(){
		if (loadingScreen != null)
			loadingScreen.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}



}

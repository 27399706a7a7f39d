/*
 * A singleton component that boots the framework and carries the app's settings. The first read of
 * Instance, Started or any system accessor, or a call to Launch, instantiates the "App" prefab
 * from Resources and keeps it across scene loads. DoInit then runs at once: it calls Common.Init,
 * registers every SystemBase found on the object and its children, and may jump to
 * updateSceneName. DoStart follows as a coroutine: it prepares the systems one by one in
 * registration order, sets started and loads startSceneName. Scene changes pass through
 * TryChangeScene, which skips the pending or current scene name, and can be routed through a
 * "loading" scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Framework{
// 应用
public class App : BaseScript{
	/// <summary>
	/// Set before the prefab is instantiated, so Instance won't call Launch again during launch; it
	/// is never reset, so afterwards Instance just returns whatever instance holds.
	/// </summary>
	private static bool launched = false;
	private static App instance = null;
	/// <summary>
	/// Becomes true only after PrepareSystems has finished; AddSystem reads it to decide whether a
	/// new system must be prepared right away.
	/// </summary>
	protected bool started = false; 
	protected string curSceneName = null;
	/// <summary>
	/// Name of the scene being loaded; it blocks repeat requests for that name until the load code
	/// clears it.
	/// </summary>
	protected string changeSceneName = null;

	public static App Instance{
		get{
			if(!launched){
				Launch();
			}
			return instance;
		}
	}

	public static bool Started{
		get{
			// Reading this launches the App if it has not been launched yet.
			return Instance ? Instance.started : false;
		}
	}

	/// <summary>
	/// Needs a prefab named "App" under Resources with an App component on its root; a second call
	/// only logs a warning and returns the existing instance.
	/// </summary>
	public static App Launch(){
		if (!instance){
			launched = true;
			print("app launching.");
			GameObject prefab = Resources.Load("App") as GameObject;
			GameObject go = Instantiate(prefab);
			go.name = "App";
			DontDestroyOnLoad(go);
			instance = go.GetComponent<App>();
			instance.DoLaunch();
		}else{
			Debug.LogWarning("app launched.");
		}
		return instance;
	}

	/// <summary>
	/// Polls at each end of frame, so another coroutine can yield this to wait until every system
	/// has been prepared.
	/// </summary>
	static public IEnumerator WaitStart(){
		while(!Started){
			yield return new WaitForEndOfFrame ();
		}
	}

	void DoLaunch(){
		this.DoInit ();
		// DoInit finishes before the first step of DoStart, so all systems are registered before
		// any is prepared.
		StartCoroutine (DoStart ());
	}

	// 所有脚本都已Awake
	protected virtual void DoInit(){
		Common.Init ();

		this.InitSystems ();

        // A non-empty updateSceneName is loaded directly during init, and DoStart then skips
        // startSceneName; testOpenScene suppresses both, so the open scene stays.
        if (!testOpenScene && updateSceneName.Length > 0){            
            ChangeScene(updateSceneName, false);
        }

        print("app inited.");
		Common.EmitEvent ("app_init");
	}

	// 所有脚本都已Start，可能显示Loading界面
	protected virtual IEnumerator DoStart(){
		yield return PrepareSystems ();

		// Set before StartScene, so the first scene loads with all systems already prepared.
		started = true;
		if (!testOpenScene && updateSceneName.Length == 0){
			StartScene ();            
        }

		print("app started.");
		Common.EmitEvent ("app_start");
	}


	public static void StartScene(){
        if (!Instance.testOpenScene && Instance.startSceneName.Length > 0){
            ChangeScene(Instance.startSceneName, false);
        }
    }

    /// <summary>
    /// With loading true, the target goes to LoadingScene and "loading" is loaded instead, e.g.
    /// ChangeScene("game") loads "loading" with "game" as its parameter; with false the target is
    /// loaded directly.
    /// </summary>
    public static void ChangeScene(string name, bool loading = true){
		if(loading){
            LoadingScene.SetLoadingParam(name);
			Instance.TryChangeScene ("loading");
		}else{
			Instance.TryChangeScene (name);
		}		
	}

    /// <summary>
    /// In the loading case the caller resumes only after LoadingScene.WaitLoading has also
    /// finished.
    /// </summary>
    public static IEnumerator ChangeSceneAsync(string name, bool loading = true)
    {
        if (loading)
        {
            LoadingScene.SetLoadingParam(name);
            yield return Instance.TryChangeSceneAsync("loading");
            yield return LoadingScene.WaitLoading();
        }
        else
        {
            yield return Instance.TryChangeSceneAsync(name);
        }
    }
    
	protected void TryChangeScene(string name){
		// A name equal to the pending or current scene is logged and ignored, so repeated requests
		// don't restart a load.
		if(name != changeSceneName && name != curSceneName){
			changeSceneName = name;
			_ChangeScene (name);
		}else{
			log (string.Format("the scene [{0}] has been changed before.", name));
		}	
	}

    protected IEnumerator TryChangeSceneAsync(string name)
    {
        if (name != changeSceneName && name != curSceneName)
        {
            changeSceneName = name;
            yield return _ChangeSceneAsync(name);
        }
        else
        {
            log(string.Format("the scene [{0}] has been changed before.", name));
        }
    }

    protected virtual void _ChangeScene(string name){
		SceneManager.LoadScene(name);
		// Cleared right after the call, so the same name can be requested again once this returns.
		changeSceneName = null;
	}

    protected virtual IEnumerator _ChangeSceneAsync(string name)
    {
		// changeSceneName stays set until the async load completes, which blocks duplicate
		// requests meanwhile.
		yield return SceneManager.LoadSceneAsync(name);
		changeSceneName = null;
    }

	protected override void Remove(){
		base.Remove ();
    }
    
    protected override void UpdateLogic(){
		base.UpdateLogic ();

		// Broadcast after the base logic on every logic update; FixedUpdateLogic does the same
		// with "app_fixedUpdate".
		Common.EmitEvent ("app_update");
    }

    protected override void FixedUpdateLogic()
    {
        base.FixedUpdateLogic();

        Common.EmitEvent("app_fixedUpdate");
    }

    #region 系统管理
    /// <summary>
    /// The component goes onto the App object itself, where the static accessors look for it.
    /// </summary>
    public T AddSystem<T>(string name = "") where T : SystemBase
	{
		T s = this.gameObject.AddComponent<T> ();
		this.AddSystem (s, name);
		return s;
	}

	/// <summary>
	/// An empty name becomes the type name without its namespace, e.g. Framework.SoundSystem gives
	/// "SoundSystem", which GetSystem then matches. Systems added after start are prepared at once;
	/// earlier ones wait for PrepareSystems.
	/// </summary>
	public void AddSystem(SystemBase s, string name = "")
	{
		if(name.Length==0)
		{
			name = s.GetType ().ToShortString ();
		}
		s.Name = name;
		systems.Add (s);

		if(started){
			// 新添加直接Prepare
			StartCoroutine(s.Prepare ());
		}
	}

	/// <summary>
	/// Unprepare runs only if Prepare has completed; after Destroy, a cached accessor field tests
	/// false and is looked up again.
	/// </summary>
	public void RemoveSystem(SystemBase s)
	{
		if(s.Prepared){
			s.Unprepare ();
		}
		systems.Remove (s);
		Destroy (s);
	}

	/// <summary>
	/// Linear search that returns the first system with that Name; AddSystem does not reject
	/// duplicate names.
	/// </summary>
	public SystemBase GetSystem(string name)
	{
		for (int i = 0, c = systems.Count; i < c; i++)
		{
			SystemBase system = systems [i];
            if (system.Name == name) return system;
		}
		return null;
	}

	protected virtual void InitSystems(){
		// Includes components on the App object itself as well as its active children; this local
		// hides the systems field.
		SystemBase[] systems = GetComponentsInChildren<SystemBase> ();
		for (int i = 0; i < systems.Length; i++)
		{
			this.AddSystem (systems [i]);
		}
	}

	protected virtual IEnumerator PrepareSystems()
	{
		// Count is read again on each pass, so systems added during preparation (while started is
		// still false) are prepared by this loop too.
		for (int i = 0; i < systems.Count; i++)
		{
			SystemBase s = systems [i];
			Common.WatchStart ();
			yield return s.Prepare ();
			double ms = Common.WatchStop ();
			print (string.Format("{0} prepare ok in {1} ms.", s.GetType().ToShortString(), ms));
		}
	}

	protected List<SystemBase> systems = new List<SystemBase>();
	#endregion
    
	#region 公共
	/// <summary>
	/// testOpenScene keeps whichever scene is open: neither updateSceneName nor startSceneName is
	/// loaded.
	/// </summary>
	[HeaderAttribute("Develop")]
    public bool testOpenScene = false;
    public string updateSceneName = null;
    public string startSceneName = null;
    #endregion

    #region 发布
    [HeaderAttribute("Publish")]
	public string companyName = "examplestudio";

    public string appleDeveloperTeamID = "YOUR_APPLE_TEAM_ID";

    public string cameraUsageDescription = "use camera";

    public string keyaliasPass = "YOUR_KEYALIAS_PASSWORD";
	public string keystorePass = "YOUR_KEYSTORE_PASSWORD";
	public string scriptingDefineSymbols = string.Empty;
	public string iosAppId = "YOUR_IOS_APP_ID";
    #endregion

    #region 应用
    [HeaderAttribute("App")]
    public Vector2 designSize = new Vector2(1280f, 720f);
    public ResolutionPolicy resolutionPolicy = ResolutionPolicy.ShowAll;
    public SystemLanguage[] supportedLanguages = new SystemLanguage[]{ SystemLanguage.English, SystemLanguage.ChineseSimplified };
    #endregion

    #region 系统
    /// <summary>
    /// Each accessor caches the component found on the App object on first use and repeats the
    /// lookup while the cache tests false, e.g. when that system is missing; reading any accessor
    /// launches the App.
    /// </summary>
    static AssetSystem assetSystem = null;
	public static AssetSystem Asset{
		get{
			if(!assetSystem){
				assetSystem = App.Instance.GetComponent<AssetSystem> ();
			}
			return assetSystem;
		}
	}

	static ConfigSystem configSystem = null;
	public static ConfigSystem Config{
		get{
			if(!configSystem){
				configSystem = App.Instance.GetComponent<ConfigSystem> ();
			}
			return configSystem;
		}
	}

	static NetSystem netSystem = null;
	public static NetSystem Net{
		get{
			if(!netSystem){
				netSystem = App.Instance.GetComponent<NetSystem> ();
			}
			return netSystem;
		}
	}

	static SDKSystem sdkSystem = null;
	public static SDKSystem SDK{
		get{
			if(!sdkSystem){
				sdkSystem = App.Instance.GetComponent<SDKSystem> ();
			}
			return sdkSystem;
		}
	}
    
	static SoundSystem soundSystem = null;
	public static SoundSystem Sound{
		get{
			if(!soundSystem){
				soundSystem = App.Instance.GetComponent<SoundSystem> ();
			}
			return soundSystem;
		}
	}
    
    static UISystem uiSystem = null;
	public static UISystem UI{
		get{
			if(!uiSystem){
				uiSystem = App.Instance.GetComponent<UISystem> ();
			}
			return uiSystem;
		}
	}
    
    static DataSystem dataSystem = null;
	public static DataSystem Data{
		get{
			if(!dataSystem){
				dataSystem = App.Instance.GetComponent<DataSystem> ();
			}
			return dataSystem;
		}
	}
	#endregion
}	// App
}	// Framework

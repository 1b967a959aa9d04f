/*
 * Runs the front-end menu as a set of panels, each with an Inspector-assigned root object, "show"
 * and "hide" behaviour arrays, and colliders. A public entry method sets `state`, turns off the UI
 * camera and starts a coroutine. The coroutine turns off the old panel's colliders and enables its
 * hide behaviours, waits, then enables the next panel's show behaviours, and finally turns on the
 * new colliders and the camera. `state` decides which coroutine `Back` runs and whether `Update`
 * writes loading text. `www` is set by the asset bundle load event and read by `Update` to show
 * download progress until a load ends.
 */
using System.Collections;
using UnityEngine;

public class MenuController : MonoBehaviour
{
    public string  iTunesURL;
    public string  androidAppPackageName;
    public string  nextLevel;
    /// <summary>
    /// Passed as the first argument to `EtceteraAndroid.askForReview` at the end of `LaunchMenu`.
    /// </summary>
    public int     launchCountBeforeRate = 3;
    public UICamera uiCamera;

    /// <summary>
    /// Activates the main, new-game, loading, options and help roots and hides the leaderboard
    /// button. The multiplayer, armory, developer and PlayHaven roots are not touched here.
    /// </summary>
    void Awake()
    {
        mainRoot.SetActive(true);
        newGameRoot.SetActive(true);
        loadingRoot.SetActive(true);
        optionsRoot.SetActive(true);
        helpRoot.SetActive(true);
        leaderboardButton.SetActive(false);
    }

    public Behaviour    titleShowBehaviour;

    public GameObject   mainRoot;
    public Behaviour[]  mainMenuHideBehaviours;
    public Behaviour[]  mainMenuShowBehaviours;

    public GameObject   newGameRoot;
    public UILabel      newGameGenerationLabel;
    public Behaviour[]  newGameHideBehaviours;
    public Behaviour[]  newGameShowBehaviours;

    public GameObject   multiplayerRoot;
    public Lobby        lobby;
    public Behaviour[]  multiplayerMenuHideBehaviours;
    public Behaviour[]  multiplayerMenuShowBehaviours;
    public GameObject   multiplayerItemPanel;
    public GameObject   multiplayerScrollbar;

    public GameObject               armoryRoot;
    public ArmoryStoreManager       armoryStoreManager;
    public Behaviour[]              armoryMenuHideBehaviours;
    public Behaviour[]              armoryMenuShowBehaviours;
    public GameObject               armoryItemPanel;
    public GameObject               armoryScrollbar;

    public GameObject               optionsRoot;
    public GameObject               leaderboardButton;
    public GUITexture               joystickReferenceTexture;
    public Behaviour[]              optionsMenuHideBehaviours;
    public Behaviour[]              optionsMenuShowBehaviours;

    public GameObject               helpRoot;
    public Behaviour[]              helpMenuHideBehaviours;
    public Behaviour[]              helpMenuShowBehaviours;

    public GameObject               developerRoot;
    public Behaviour[]              developerShowBehaviours;
    public Behaviour[]              developerHideBehaviours;
    public Behaviour[]              playhavenShowBehaviours;
    public Behaviour[]              playhavenHideBehaviours;
    public GameObject               debugButton;

    public GameObject               playHavenRoot;
    public GameObject               playHavenBackRoot;
    public UILabel                  phTokenLabel;
    public UILabel                  phSecretLabel;
    public Textfield                phTokenTextfield;
    public Textfield                phSecretTextfield;

    public GameObject               loadingRoot;
    public Behaviour[]              loadingShowBehaviours;
    public UILabel                  loadingLabel;
    public UILabel                  loadingProgressLabel;

    /// <summary>
    /// `state` starts at Launching, the first value, until `LaunchMenu` sets Main. `Back` has no
    /// case for Launching, Main or Loading.
    /// </summary>
    public enum State
    {
        Launching, Main, Armory, Options, Help, Loading, Developer, PlayHaven, Lobby
    }
    private State       state;
    /// <summary>
    /// Holds the download reported by the asset bundle manager. `LoadGame` and `_LoadPlayHaven` set
    /// it back to null once their bundle load finishes.
    /// </summary>
    private WWW         www;
    private bool        showingIntro;

    public bool IsShowingIntro
    {
        get { return showingIntro; }
    }

    /// <summary>
    /// With an intro, the generation label's current text is the format string, so "GEN {0}" with
    /// generation 4 becomes "GEN 4". That branch leaves `state` unchanged and only shows the
    /// new-game panel. The game itself starts later through `StartNewGame`.
    /// </summary>
    public void Play(bool showIntro, int generation)
    {
        showingIntro = showIntro;

        if(showIntro)
        {
            newGameGenerationLabel.text = string.Format(newGameGenerationLabel.text, generation);
            StartCoroutine(_ShowPlayIntro());
        }
        else
        {
            state = State.Loading;
            StartCoroutine(_Play(false));
        }
    }

    /// <summary>
    /// Runs `_Play(true)`, which hides the new-game panel shown by the intro rather than the main
    /// panel.
    /// </summary>
    public void StartNewGame()
    {
        state = State.Loading;
        StartCoroutine(_Play(true));
    }

    /// <summary>
    /// The stored PlayHaven keys are read, falling back to the manager's Android defaults, and the
    /// textfield handlers are hooked only when a manager instance exists. The menu launch sequence
    /// starts either way.
    /// </summary>
    void Start()
    {
        PlayHavenManager phm = PlayHavenManager.instance;
        if(phm)
        {
            string  token  = PlayerPrefs.GetString("ph-token",  phm.tokenAndroid);
            string  secret = PlayerPrefs.GetString("ph-secret", phm.secretAndroid);

            phTokenTextfield.OnTextfieldChanged  += HandlePhTokenTextfieldOnTextfieldChanged;
            phSecretTextfield.OnTextfieldChanged += HandlePhSecretTextfieldOnTextfieldChanged;

            phTokenLabel.text  = token;
            phSecretLabel.text = secret;
        }

        StartCoroutine(LaunchMenu());
    }

    /// <summary>
    /// `GetComponentsInChildren` includes `parent` itself. Every menu coroutine calls this to block
    /// clicks on a panel while it animates and to allow them once it has settled.
    /// </summary>
    void EnableColliders(GameObject parent, bool enable)
    {
        Collider[] colliders = parent.GetComponentsInChildren<Collider>();
        foreach(Collider collider in colliders)
        {
            collider.enabled = enable;
        }
    }

    /// <summary>
    /// Stores the new token and sends it to the manager together with the manager's current Android
    /// secret.
    /// </summary>
    void HandlePhTokenTextfieldOnTextfieldChanged(string value)
    {
        PlayerPrefs.SetString("ph-token", value);
        PlayHavenManager phm = PlayHavenManager.instance;
        phm.SetKeys(value, phm.secretAndroid);
    }

    /// <summary>
    /// Mirror of the token handler: stores the new secret and pairs it with the manager's current
    /// Android token.
    /// </summary>
    void HandlePhSecretTextfieldOnTextfieldChanged(string value)
    {
        PlayerPrefs.SetString("ph-secret", value);
        PlayHavenManager phm = PlayHavenManager.instance;
        phm.SetKeys(phm.tokenAndroid, value);
    }

    /// <summary>
    /// Intro timeline: the title behaviour is enabled at 1 s and the other main-menu show
    /// behaviours at 3 s, with `state` set to Main. Camera and main-panel colliders come on at 3.75
    /// s, and only after that is the review prompt requested.
    /// </summary>
    IEnumerator LaunchMenu()
    {
        yield return new WaitForSeconds(1.0f);

        titleShowBehaviour.enabled = true;

        yield return new WaitForSeconds(2.0f);

        // Skips the title behaviour because it was already enabled at the 1 s mark.
        foreach(Behaviour element in mainMenuShowBehaviours)
        {
            if(element != titleShowBehaviour)
            {
                element.enabled = true;
            }
        }

        state = State.Main;

        yield return new WaitForSeconds(0.75f);

        uiCamera.enabled = true;
        EnableColliders(mainRoot, true);

        EtceteraAndroid.askForReview(launchCountBeforeRate, 1, 1, "Rate Sol Runner!", "Please let us know how much you love the game so that we can make improvements!", androidAppPackageName, false);
    }

    public void ShowLoadingIndicator()
    {
        StartCoroutine(_ShowLoadingIndicator());
    }

    public void PrepareToLoadMultiplayerGame()
    {
        StartCoroutine(_PrepareToLoadMultiplayerGame());
    }

    /// <summary>
    /// Hides the multiplayer panel and, after 0.5 s, hides the lobby and shows the loading panel.
    /// `state` is not set to Loading here, so `Update` does not write download text during this
    /// path.
    /// </summary>
    IEnumerator _PrepareToLoadMultiplayerGame()
    {
        foreach(Behaviour element in multiplayerMenuHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        lobby.Show(false, false);
        ShowLoadingIndicator();
    }

    /// <summary>
    /// Resets both loading labels before the loading panel is shown. The trailing 1 s wait has no
    /// work after it.
    /// </summary>
    IEnumerator _ShowLoadingIndicator()
    {
        loadingProgressLabel.text = string.Empty;
        loadingLabel.text         = "LOADING";

        foreach(Behaviour element in loadingShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// The camera is switched off before dispatching, so for Launching, Main or Loading it stays
    /// off because no coroutine runs to turn it back on.
    /// </summary>
    public void Back()
    {
        uiCamera.enabled = false;

        switch(state)
        {
        case State.Options:
            StartCoroutine(_BackFromOptions());
            break;

        case State.Help:
            StartCoroutine(_BackFromHelp());
            break;

        case State.Armory:
            StartCoroutine(_BackFromArmory());
            break;

        case State.Developer:
            StartCoroutine(_BackFromDeveloper());
            break;

        case State.PlayHaven:
            StartCoroutine(_BackFromPlayHavenMenu());
            break;

        case State.Lobby:
            StartCoroutine(_BackFromLobby());
            break;
        }
    }

    /// <summary>
    /// Opening the armory follows the shared panel pattern, with `armoryStoreManager.Show(true)`
    /// once the panel has settled.
    /// </summary>
    public void Armory()
    {
        state            = State.Armory;
        uiCamera.enabled = false;

        StartCoroutine(_Armory());
    }

    IEnumerator _Armory()
    {
        // Main colliders go off before the hide behaviours start, so no button can be pressed
        // mid-transition.
        EnableColliders(mainRoot, false);

        foreach(Behaviour element in mainMenuHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        // Armory colliders come on before the 0.75 s show wait. The camera stays off until the
        // end, so input is still held back until then.
        EnableColliders(armoryRoot, true);

        foreach(Behaviour element in armoryMenuShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.75f);

        armoryStoreManager.Show(true);
        uiCamera.enabled = true;
    }

    /// <summary>
    /// Reverses `_Armory`. The store manager is hidden only after the main panel is back and its
    /// colliders are on.
    /// </summary>
    IEnumerator _BackFromArmory()
    {
        EnableColliders(armoryRoot, false);

        foreach(Behaviour element in armoryMenuHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        foreach(Behaviour element in mainMenuShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.75f);

        EnableColliders(mainRoot, true);

        armoryStoreManager.Show(false);
        uiCamera.enabled = true;
    }

    void OnArmoryHideComplete()
    {
    }

    /// <summary>
    /// Hides the main panel and shows the new-game panel, enabling its colliders after 1.5 s. The
    /// camera is left as it was, since `Play` does not turn it off.
    /// </summary>
    IEnumerator _ShowPlayIntro()
    {
        EnableColliders(mainRoot, false);

        foreach(Behaviour element in mainMenuHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        foreach(Behaviour element in newGameShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(1.0f);

        EnableColliders(newGameRoot, true);
    }

    /// <summary>
    /// Used both from the main menu (`newGame` false) and from the new-game panel (`newGame` true).
    /// It picks which panel to hide, shows the loading panel 0.5 s later, waits 1 s, and then waits
    /// for `LoadGame` to finish.
    /// </summary>
    IEnumerator _Play(bool newGame)
    {
        loadingProgressLabel.text = string.Empty;
        loadingLabel.text         = "LOADING";

        uiCamera.enabled = false;

        if(newGame)
        {
            EnableColliders(newGameRoot, false);

            foreach(Behaviour element in newGameHideBehaviours)
            {
                element.enabled = true;
            }
        }
        else
        {
            EnableColliders(mainRoot, false);

            foreach(Behaviour element in mainMenuHideBehaviours)
            {
                element.enabled = true;
            }
        }

        yield return new WaitForSeconds(0.5f);

        foreach(Behaviour element in loadingShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(LoadGame());
    }

    /// <summary>
    /// Picks the scene to load. Without a DataManager it uses `nextLevel`. Otherwise it uses the
    /// stored "progress": "menu" maps to "infiltration", and empty maps to `nextLevel`. For
    /// example, a stored "menu" loads "infiltration" straight away. Any other name, such as "xyz",
    /// first loads the "levelpack1" bundle and then loads "xyz".
    /// </summary>
    IEnumerator LoadGame()
    {
        DataManager dm            = DataManager.instance;
        string      progressLevel = nextLevel;

        if(dm)
        {
            progressLevel = dm.GetString("progress");
            if(progressLevel == "menu")
            {
                progressLevel = "infiltration";
            }
            else if(progressLevel.Length == 0)
            {
                progressLevel = nextLevel;
            }

            // Only "infiltration" and "bloodbath" are loaded without first fetching the
            // "levelpack1" bundle.
            if(progressLevel != "infiltration" && progressLevel != "bloodbath")
            {
                AssetBundleManager abm = AssetBundleManager.Instance;
                if(abm != null)
                {
                    yield return new WaitForSeconds(1.0f);

                    // Subscribed before `LoadAsset` starts, so the handler can capture the
                    // download and `Update` can show its progress.
                    abm.OnAssetLoadStarted += HandleAbmOnAssetLoadStarted;
                    yield return StartCoroutine(abm.LoadAsset("levelpack1"));

                    // Cleared after the bundle is loaded, so `Update` goes back to showing plain
                    // "LOADING".
                    www = null;

                    yield return new WaitForSeconds(1.0f);
                }
                else if(Debug.isDebugBuild)
                {
                    Debug.LogError("Asset bundle manager not found, so not able to load next scene");
                }
            }
        }

        yield return new WaitForSeconds(1.0f);

        // If the chosen name is empty, no scene is loaded and the loading panel stays up.
        if(progressLevel.Length > 0)
        {
            Application.LoadLevel(progressLevel);
        }
    }

    void HandleAbmOnAssetLoadStarted(AssetBundleManager.Asset asset, WWW www)
    {
        this.www = www;
    }

    public void Lobby()
    {
        state            = State.Lobby;
        uiCamera.enabled = false;

        StartCoroutine(_Lobby());
    }

    /// <summary>
    /// Same panel pattern as the armory, ending with the lobby being shown and the camera enabled.
    /// </summary>
    IEnumerator _Lobby()
    {
        EnableColliders(mainRoot, false);

        foreach(Behaviour element in mainMenuHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        EnableColliders(multiplayerRoot, true);

        foreach(Behaviour element in multiplayerMenuShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.75f);

        lobby.Show(true, true);
        uiCamera.enabled = true;
    }

    /// <summary>
    /// Reverses `_Lobby`: the multiplayer panel is hidden, the main panel returns, and then the
    /// lobby is hidden.
    /// </summary>
    IEnumerator _BackFromLobby()
    {
        EnableColliders(multiplayerRoot, false);

        foreach(Behaviour element in multiplayerMenuHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        foreach(Behaviour element in mainMenuShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.75f);

        EnableColliders(mainRoot, true);

        lobby.Show(false, true);
        uiCamera.enabled = true;
    }

    /// <summary>
    /// Labels are written only in Loading. While a download runs, progress 0.4567 shows "45.67%"
    /// and 0.004 shows "0.40%", since "#0.00" always keeps one integer digit. Without a download,
    /// or once progress reaches 1, the labels read "LOADING".
    /// </summary>
    void Update()
    {
        switch(state)
        {
        case State.Loading:
            if(www != null)
            {
                if(www.progress < 1.0f)
                {
                    loadingProgressLabel.text = string.Format("{0:#0.00}%", www.progress * 100.0f);
                    loadingLabel.text         = "DOWNLOADING";
                }
                else
                {
                    loadingProgressLabel.text = string.Empty;
                    loadingLabel.text         = "LOADING";
                }
            }
            else
            {
                loadingProgressLabel.text = string.Empty;
                loadingLabel.text         = "LOADING";
            }
            break;
        }
    }

    public void Options()
    {
        state            = State.Options;
        uiCamera.enabled = false;

        StartCoroutine(_Options());
    }

    /// <summary>
    /// Options colliders come on only after the 0.75 s show wait, together with the camera.
    /// </summary>
    IEnumerator _Options()
    {
        EnableColliders(mainRoot, false);

        foreach(Behaviour element in mainMenuHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        foreach(Behaviour element in optionsMenuShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.75f);

        EnableColliders(optionsRoot, true);
        uiCamera.enabled = true;
   }

    /// <summary>
    /// The joystick reference texture is hidden first, before the options panel starts hiding.
    /// </summary>
    IEnumerator _BackFromOptions()
    {
        joystickReferenceTexture.enabled = false;

        EnableColliders(optionsRoot, false);

        foreach(Behaviour element in optionsMenuHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        foreach(Behaviour element in mainMenuShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.75f);

        EnableColliders(mainRoot, true);
        uiCamera.enabled = true;
    }

    public void Help()
    {
        state            = State.Help;
        uiCamera.enabled = false;

        StartCoroutine(_Help());
    }

    /// <summary>
    /// Same pattern as options, moving from the main panel to the help panel.
    /// </summary>
    IEnumerator _Help()
    {
        EnableColliders(mainRoot, false);

        foreach(Behaviour element in mainMenuHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        foreach(Behaviour element in helpMenuShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.75f);

        EnableColliders(helpRoot, true);
        uiCamera.enabled = true;
   }

    IEnumerator _BackFromHelp()
    {
        EnableColliders(helpRoot, false);

        foreach(Behaviour element in helpMenuHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        foreach(Behaviour element in mainMenuShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.75f);

        EnableColliders(mainRoot, true);

        uiCamera.enabled = true;
    }

    /// <summary>
    /// The developer panel is entered from the help panel, not from main, so its coroutine hides
    /// the help panel.
    /// </summary>
    public void Developer()
    {
        state            = State.Developer;
        uiCamera.enabled = false;

        StartCoroutine(_Developer());
    }

    IEnumerator _Developer()
    {
        EnableColliders(helpRoot, false);

        foreach(Behaviour element in helpMenuHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        foreach(Behaviour element in developerShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.75f);

        EnableColliders(developerRoot, true);
        uiCamera.enabled = true;
   }

    IEnumerator _BackFromDeveloper()
    {
        EnableColliders(developerRoot, false);

        foreach(Behaviour element in developerHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        foreach(Behaviour element in helpMenuShowBehaviours)
        {
            element.enabled = true;
        }

        // Set back to Help so that the next `Back` runs `_BackFromHelp`.
        state = State.Help;

        yield return new WaitForSeconds(0.75f);

        EnableColliders(helpRoot, true);

        uiCamera.enabled = true;
    }

    /// <summary>
    /// Entered from the developer panel, which `_PlayHavenMenu` hides.
    /// </summary>
    public void PlayHavenMenu()
    {
        state            = State.PlayHaven;
        uiCamera.enabled = false;

        StartCoroutine(_PlayHavenMenu());
    }

    IEnumerator _PlayHavenMenu()
    {
        EnableColliders(developerRoot, false);

        foreach(Behaviour element in developerHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        foreach(Behaviour element in playhavenShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.75f);

        EnableColliders(playHavenRoot, true);
        // The back control has its own root, so its colliders are enabled separately from the
        // panel's.
        EnableColliders(playHavenBackRoot, true);

        uiCamera.enabled = true;
    }

    /// <summary>
    /// Returns straight to the main panel rather than to the developer panel.
    /// </summary>
    IEnumerator _BackFromPlayHavenMenu()
    {
        EnableColliders(playHavenRoot, false);

        foreach(Behaviour element in playhavenHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        foreach(Behaviour element in mainMenuShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.75f);

        EnableColliders(mainRoot, true);
        uiCamera.enabled = true;
   }

    /// <summary>
    /// Sets Loading so `Update` shows download progress for the "playhaven" bundle.
    /// </summary>
    public void LoadPlayHaven()
    {
        state = State.Loading;
        StartCoroutine(_LoadPlayHaven());
    }

    /// <summary>
    /// After hiding the panel and showing the loading screen, waits 3 s in total before fetching
    /// the "playhaven" bundle and then loading the scene of the same name. With no asset bundle
    /// manager, it stays on the loading screen with the camera off.
    /// </summary>
    IEnumerator _LoadPlayHaven()
    {
        loadingLabel.text = "LOADING";

        uiCamera.enabled = false;

        EnableColliders(playHavenRoot, false);

        foreach(Behaviour element in playhavenHideBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);

        foreach(Behaviour element in loadingShowBehaviours)
        {
            element.enabled = true;
        }

        yield return new WaitForSeconds(2.0f);

        AssetBundleManager abm = AssetBundleManager.Instance;
        if(abm != null)
        {
            yield return new WaitForSeconds(1.0f);

            abm.OnAssetLoadStarted += HandleAbmOnAssetLoadStarted;
            yield return StartCoroutine(abm.LoadAsset("playhaven"));

            www = null;

            yield return new WaitForSeconds(1.0f);
            Application.LoadLevel("playhaven");
        }
        else if(Debug.isDebugBuild)
        {
            Debug.LogError("Asset bundle manager not found, so not able to load PlayHaven scene");
        }
    }
}

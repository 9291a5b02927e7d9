/*
 * Signs players in and registers them through brainCloud, and keeps the signed-in player's data in
 * the static logged_player so later scenes can read it. Only one instance survives scene loads.
 * Setup binds the login and registration widgets. Both buttons send an email/password authenticate
 * request to the shared OnSuccess_Authenticate. That callback either opens the one-time name
 * picker for a nameless account, or fills logged_player and chains attribute and XP-level
 * requests; the XP-level callback loads the Menu scene. A check once per second returns the user
 * to Login when the session ID is empty, unless offline play was chosen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;
using BrainCloud;
using LitJson;
using UnityEngine.SceneManagement;

namespace NorthWind
{

	public class accountManager : MonoBehaviour
	{
		/// <summary>
		/// Static, so the data outlives scene changes and can be read without the instance; Logout
		/// and a lost session clear it.
		/// </summary>
		public static PlayerData logged_player = new PlayerData();
        // invoked on level start
		void Start ()
        {
            // Because the object is kept across loads, returning to the scene that holds it would
            // create a second copy; the new copy destroys itself and skips all setup.
            if(am != null) { Destroy(gameObject); return; }

            // CheckLoggedIn has no yield, so it is an ordinary method; each repeat runs its body
            // and discards the null it returns.
            InvokeRepeating("CheckLoggedIn", 1.0F, 1.0F);
            // initialize
            BrainCloudWrapper.Initialize();
            // don't delete accountManager
            DontDestroyOnLoad(this);

            // setup elements
            Setup();

            // Set last, after Setup has bound the widgets, so other scripts only reach a fully
            // set-up instance through GetInstance.
            am = this;
        }

        // return accountManager instance
        public static accountManager GetInstance()
        {
            return am;
        }

        // invoked on level load
        void OnLevelWasLoaded(int level)
        {
            // A load of build index 0 brings fresh widgets, so they are found and wired again, and
            // offline mode is cancelled so the session check works again.
            if(level == 0) { Setup(); playOffline = false; }
        }

        // check, if user got logged-out (reconnect issue or session error)
        IEnumerator CheckLoggedIn()
        {
            // A null or empty session ID counts as logged out; the Login scene and offline play
            // are exempt so the user is not bounced while signing in or playing without a session.
            if(BrainCloudWrapper.GetBC().GetSessionId() == null || BrainCloudWrapper.GetBC().GetSessionId() == string.Empty)
            {
                if(SceneManager.GetActiveScene().name != "Login")
                {
                    if (playOffline == false)
                    {
                        print("Session ended!");
                        // Clear before leaving the scene so nothing reads the old player's values
                        // afterwards.
                        logged_player.Clear();
                        SceneManager.LoadScene("Login");
                        DialogManager.GetInstance().ShowHint("Session Error", SmartLocalization.LanguageManager.Instance.GetTextValue("accountManager.SessionEnded"), 5);
                    }
                }
                    
            }
            else
            {
                /* is logged in */
            }

            // The value is never used by InvokeRepeating.
            return null;
        }

        // element setup
        void Setup()
        {
            // find loginPanel
            LoginPanel = GameObject.Find("LoginPanel");
            // GameObject.Find only returns active objects, so every named widget below must exist
            // and be active; a missing one makes GetComponent throw on null.
            RegisterPanel = GameObject.Find("RegisterPanel");

            // login panel elements
            Input_l_username = GameObject.Find("L_User_Input").GetComponent<InputField>();
            Input_l_password = GameObject.Find("L_Pass_Input").GetComponent<InputField>();

            // register panel
            Input_r_username = GameObject.Find("R_User_Input").GetComponent<InputField>();
            Input_r_password = GameObject.Find("R_Pass_Input").GetComponent<InputField>();
            Input_r_re_password = GameObject.Find("R_Re_Pass_Input").GetComponent<InputField>();

            // buttons
            Button_Login = GameObject.Find("Login_Button").GetComponent<Button>();
            Button_Register = GameObject.Find("Register_Button").GetComponent<Button>();
            Button_orRegister = GameObject.Find("OrRegister_Button").GetComponent<Button>();
            Button_back = GameObject.Find("Back_Button").GetComponent<Button>();
            Button_Offline = GameObject.Find("Button_playOffline").GetComponent<Button>();

            // add listeners
            Button_Login.onClick.AddListener(() => { this.Login_Authenticate(); });
            Button_Register.onClick.AddListener(() => { this.Register_Authenticate(); });
            Button_orRegister.onClick.AddListener(() => { this.Show_Register(); });
            Button_back.onClick.AddListener(() => { this.Hide_Register(); });
            Button_Offline.onClick.AddListener(() => { this.PlayOffline(); });

            // The listener is added before isOn is set below, so restoring the toggle also writes
            // the pref back through KeepMeLogged when the value changes.
            GameObject.Find("Toggle_keepMe").GetComponent<Toggle>().onValueChanged.AddListener(KeepMeLogged);

            // A missing key gives an empty string, which counts as false; only the exact text
            // "True" written by KeepMeLogged turns saving on.
            savePlayer = PlayerPrefs.GetString("saveplayer") == "True" ? true : false;
            GameObject.Find("Toggle_keepMe").GetComponent<Toggle>().isOn = savePlayer;

            // auto-fill username
            if (savePlayer == true) Input_l_username.text = PlayerPrefs.GetString("username");
        }

        void KeepMeLogged(bool state)
        {
            // Writes the same "True"/"False" strings that Setup compares against.
            if(state == true) { savePlayer = true; PlayerPrefs.SetString("saveplayer", "True"); }
            else { savePlayer = false; PlayerPrefs.SetString("saveplayer", "False"); }
        }

        // login button pressed
        void Login_Authenticate()
        {
            // check, if fields are filled
            if(Input_l_username.text != string.Empty && Input_l_password.text != string.Empty)
            {
                // The false flag asks only to sign in and not to create an account. If a field is
                // empty the click does nothing.
                BrainCloudWrapper.GetBC().AuthenticationService.AuthenticateEmailPassword(
                    Input_l_username.text, Input_l_password.text, false, OnSuccess_Authenticate, OnError_LAuthenticate);
                print("Probiere Login mit: " + Input_l_username.text);

                // The load dialog stays open until an error callback hides it, or until the
                // success chain reaches the name picker or the level callback.
                DialogManager.GetInstance().ShowLoad("Login", SmartLocalization.LanguageManager.Instance.GetTextValue("accountManager.Login"));
            }
        }

        // register button pressed
        void Register_Authenticate()
        {
            // The checks run in order: all three fields are filled, then the passwords match, then
            // the username looks like an email. Each failure shows its own localized error.
            if(Input_r_username.text != string.Empty && Input_r_password.text != string.Empty && Input_r_re_password.text != string.Empty)
            {
                if (Input_r_password.text == Input_r_re_password.text)
                {
                    if (Input_r_username.text.Contains("@") && Input_r_username.text.Contains("."))
                    {
                        // Same request as login, but the true flag lets the service create the
                        // account; the success path is shared with login.
                        BrainCloudWrapper.GetBC().AuthenticationService.AuthenticateEmailPassword(
                        Input_r_username.text, Input_r_password.text, true, OnSuccess_Authenticate, OnError_RAuthenticate);
                        print("Probiere Registration mit: " + Input_r_username.text);

                        DialogManager.GetInstance().ShowLoad("Register", SmartLocalization.LanguageManager.Instance.GetTextValue("accountManager.Create"));
                    }

                    else
                    {
                        DialogManager.GetInstance().ShowDialog("Error", SmartLocalization.LanguageManager.Instance.GetTextValue("accountManager.ErrorEmail"));
                    }
                }
                else
                {
                    print("Passwörter stimmen nicht überein");
                    DialogManager.GetInstance().ShowDialog("Error", SmartLocalization.LanguageManager.Instance.GetTextValue("accountManager.ErrorPass"));
                }
            }
            else
            {
                print("Bitte fülle alle Felder aus");
                DialogManager.GetInstance().ShowDialog("Error", SmartLocalization.LanguageManager.Instance.GetTextValue("accountManager.ErrorFields"));
            }
        }

        void PlayOffline()
        {
            // Stops CheckLoggedIn from sending the player to Login while there is no session.
            playOffline = true;
            TanksMP.NetworkManagerCustom.GetInstance().offlineScene = "Login";
            TanksMP.NetworkManagerCustom.GetInstance().onlineScene = "Game";
            // Starting the host loads onlineScene ("Game"); stopping it returns to "Login".
            NetworkManager.singleton.StartHost();
        }

        public void Logout()
        {
            // reset logged player data
            logged_player.Clear();

            // The local data is cleared first; then the server session ends and the saved profile
            // ID is dropped before the Login scene loads.
            BrainCloudWrapper.GetBC().PlayerStateService.Logout();
            BrainCloudWrapper.GetBC().AuthenticationService.ClearSavedProfileID();
            SceneManager.LoadScene("Login");
            print("Erfolgreich ausgeloggt!");

            DialogManager.GetInstance().ShowHint("Logged out", SmartLocalization.LanguageManager.Instance.GetTextValue("accountManager.loggedOut"), 3);
        }

        void Show_Register()
        {
            // Slides between the two panels by playing named clips on each panel's Animation
            // component.
            RegisterPanel.GetComponent<Animation>().Play("Register_Show");
            LoginPanel.GetComponent<Animation>().Play("Login_Hide");
        }
        void Hide_Register()
        {
            RegisterPanel.GetComponent<Animation>().Play("Register_Hide");
            LoginPanel.GetComponent<Animation>().Play("Login_Show");
        }

        /// <summary>
        /// Called for both login and registration. An empty playerName marks a new account; any
        /// other name takes the full load path.
        /// </summary>
        void OnSuccess_Authenticate(string responseData, object cbObject)
        {
            JsonData rD = JsonMapper.ToObject(responseData);

            // copy player data
            if(rD["data"]["playerName"].ToString() == string.Empty)
            {
                DialogManager.GetInstance().Hide();

                DialogManager.GetInstance().OneTimeChangeName.SetActive(true);

                // Listeners are removed first so that repeated authentications do not stack
                // several UpdateName calls on the same button.
                DialogManager.GetInstance().OneTimeChangeName.transform.Find("SelectUserName/Button_Set").GetComponent<Button>().onClick.RemoveAllListeners();
                DialogManager.GetInstance().OneTimeChangeName.transform.Find("SelectUserName/Button_Set").GetComponent<Button>().onClick.AddListener(() => { this.UpdateName(); });

                
                // These are the starting attributes that OnSuccess_Attribute later reads: tank 0,
                // with only tank_free and tex_0 owned. The values are strings, matching its "true"
                // comparisons.
                BrainCloudWrapper.GetBC().PlayerStateService.UpdateAttributes("{ \"tank_id\": \"0\" }", false);
                BrainCloudWrapper.GetBC().PlayerStateService.UpdateAttributes("{ \"tank_free\": \"true\" , \"tank_silv\": \"false\" , \"tank_gold\": \"false\", \"tex_0\": \"true\" , \"tex_1\": \"false\" , \"tex_2\": \"false\" , \"tex_3\": \"false\" , \"tex_4\": \"false\" , \"tex_5\": \"false\" , \"tex_6\": \"false\"}", false);
            }
            else
            {
                // int.Parse throws if a numeric field is not a plain integer, which stops the rest
                // of this callback.
                logged_player.player_name = rD["data"]["playerName"].ToString();
                logged_player.m_playerLevel = int.Parse(rD["data"]["experienceLevel"].ToString());
                logged_player.m_playerXP = int.Parse(rD["data"]["experiencePoints"].ToString());
                logged_player.player_gold = int.Parse(rD["data"]["currency"]["gold"]["balance"].ToString());

                // Two follow-up requests; only the XP level callback moves on to the Menu scene.
                BrainCloudWrapper.GetBC().PlayerStateService.GetAttributes(OnSuccess_Attribute, null);

                BrainCloudWrapper.GetBC().GamificationService.ReadXpLevelsMetaData(LevelsSuccess_Callback, null);
            }

            // update saved login data
            if (savePlayer == true)
            {
                // Reads the login fields, not the register fields, so only a name typed on the
                // login panel is remembered.
                if(Input_l_username.text != string.Empty && Input_l_password.text != string.Empty)
                {
                    PlayerPrefs.SetString("username", Input_l_username.text);
                }
            }
        }

        void OnError_LAuthenticate(int statusCode, int reasonCode, string statusMessage, object cbObject)
        {
            print("Error! Code: " + reasonCode.ToString() + " / " + statusMessage);

            DialogManager.GetInstance().Hide();

            // Only the listed reason codes show a dialog; any other code is only printed after the
            // load dialog closes.
            if (reasonCode == 90001) DialogManager.GetInstance().ShowDialog("Error", SmartLocalization.LanguageManager.Instance.GetTextValue("accountManager.ErrorCantConnectServer"));

            if (reasonCode == 40208)
            {
                print("Sorry, das Konto exestiert nicht!");
                DialogManager.GetInstance().ShowDialog("Error", SmartLocalization.LanguageManager.Instance.GetTextValue("accountManager.ErrorAccountDE"));
            }

            else if(reasonCode == 40307)
            {
                print("Das Passwort ist falsch!");
                DialogManager.GetInstance().ShowDialog("Error", SmartLocalization.LanguageManager.Instance.GetTextValue("accountManager.ErrorWrongPW"));
            }
        }

        void OnError_RAuthenticate(int statusCode, int reasonCode, string statusMessage, object cbObject)
        {
            print("Error! Code: " + reasonCode.ToString() + " / " + statusMessage);

            DialogManager.GetInstance().Hide();

            // The same reason code 40307 means a wrong password on login but a taken email here,
            // so each flow needs its own handler.
            if (reasonCode == 40307)
            {
                print("Der Benutzer exestiert bereits!");
                DialogManager.GetInstance().ShowDialog("Error", SmartLocalization.LanguageManager.Instance.GetTextValue("accountManager.ErrorEmailTaken"));
            }
        }

        void OnSuccess_Attribute(string responseData, object cbObject)
        {
            JsonData jD = JsonMapper.ToObject(responseData);
            print(responseData);
            // tank_id is required; if it is missing or not numeric this throws before any item is
            // read. tex_id is optional and falls back to 0.
            logged_player.player_tank = int.Parse(jD["data"]["attributes"]["tank_id"].ToString());
            try { logged_player.tank_tex = int.Parse(jD["data"]["attributes"]["tex_id"].ToString()); }
            catch { logged_player.tank_tex = 0; }

            try
            {
                // Items are read in order inside one try, so a missing key stops the reading
                // there: items checked before it stay in boughtItems, and the later ones are not
                // added.
                if (jD["data"]["attributes"]["tank_free"].ToString() == "true") logged_player.boughtItems.Add("tank_free");
                if (jD["data"]["attributes"]["tank_silv"].ToString() == "true") logged_player.boughtItems.Add("tank_silv");
                if (jD["data"]["attributes"]["tank_gold"].ToString() == "true") logged_player.boughtItems.Add("tank_gold");

                if (jD["data"]["attributes"]["tex_0"].ToString() == "true") logged_player.boughtItems.Add("tex_0");
                if (jD["data"]["attributes"]["tex_1"].ToString() == "true") logged_player.boughtItems.Add("tex_1");
                if (jD["data"]["attributes"]["tex_2"].ToString() == "true") logged_player.boughtItems.Add("tex_2");
                if (jD["data"]["attributes"]["tex_3"].ToString() == "true") logged_player.boughtItems.Add("tex_3");
                if (jD["data"]["attributes"]["tex_4"].ToString() == "true") logged_player.boughtItems.Add("tex_4");
                if (jD["data"]["attributes"]["tex_5"].ToString() == "true") logged_player.boughtItems.Add("tex_5");
                if (jD["data"]["attributes"]["tex_6"].ToString() == "true") logged_player.boughtItems.Add("tex_6");
            }
            catch
            {

            }
        }

        public void UpdateName()
        {
            // update username
            string value = DialogManager.GetInstance().OneTimeChangeName.transform.Find("SelectUserName/NewUsernameInput").GetComponent<InputField>().text;
            
            // Needs at least four characters: "abc" is rejected with a hint, and "abcd" is
            // accepted.
            if(value.Length > 3)
            {
                // The account now has a name, but logged_player was not filled. The user is sent
                // back to the login panel to sign in again through the full path.
                DialogManager.GetInstance().ShowHint("Login", SmartLocalization.LanguageManager.Instance.GetTextValue("accountManager.PleaseLogin"), 4);
                DialogManager.GetInstance().OneTimeChangeName.SetActive(false);
                BrainCloudWrapper.GetBC().PlayerStateService.UpdatePlayerName(value);

                logged_player.player_name = value;

                print("Spielername geändert zu: " + value);
                this.Hide_Register();
            }
            else
            {
                DialogManager.GetInstance().ShowHint("Error", SmartLocalization.LanguageManager.Instance.GetTextValue("accountManager.ErrorNameTS"), 3);
            }
        }

        /// <summary>
        /// Builds two parallel arrays indexed by position in xp_levels: titles and experience
        /// thresholds, the latter kept as strings. menuManager reads them with the player's level.
        /// </summary>
        void LevelsSuccess_Callback(string responseData, object cbObject)
        {
            JsonData jD = JsonMapper.ToObject(responseData);
            JsonData LevelList = jD["data"]["xp_levels"];

            logged_player.m_playerLevelTitles = new string[LevelList.Count];
            logged_player.m_playerLevelExp = new string[LevelList.Count];

            for (int i = 0; i < LevelList.Count; i++)
            {
                logged_player.m_playerLevelTitles[i] = LevelList[i]["statusTitle"].ToString();
                logged_player.m_playerLevelExp[i] = LevelList[i]["experience"].ToString();
            }

             DialogManager.GetInstance().Hide();
			// The only point where a successful login reaches the Menu scene; it comes after the
			// loading dialog is hidden.
			SceneManager.LoadScene ("Menu");
        }

        // public icons for levels
        public Sprite[] m_playerLevelIcons;

        /// <summary>
        /// Assigned at the end of the first Start; a later copy finds it set and destroys itself.
        /// </summary>
        static accountManager am;
        GameObject LoginPanel;
        GameObject RegisterPanel;

        // input fields
		InputField Input_l_username;
        InputField Input_l_password;
        InputField Input_r_username;
        InputField Input_r_password;
        InputField Input_r_re_password;

        // buttons
        Button Button_Login;
        Button Button_Register;
        Button Button_Offline;

        Button Button_orRegister;
        Button Button_back;

        /// <summary>
        /// True from PlayOffline until the next load of build index 0; while set, CheckLoggedIn
        /// does nothing.
        /// </summary>
        bool playOffline;
        /// <summary>
        /// Mirrors the "saveplayer" pref; when true, the login username is saved and filled in
        /// again.
        /// </summary>
        bool savePlayer;
    }
}

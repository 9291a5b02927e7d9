/*
 * Checks the sign-in and registration screens end to end. Each test drives the login scene with
 * Run script commands (type, click, toggle, send, wait). It then reads dialogs, UI text and the
 * signed-in player record on accountManager. The cases cover field checks, an unknown account and
 * a wrong password, and the one-time name prompt after registering. They also cover the remembered
 * e-mail across a restart, the panel animations, the kept language, and the return to login on
 * logout or when the session ends.
 */
using NorthWind;
using UnityEngine;
using Xunit;

public class LoginTests : GameTest
{
    [Fact]
    public void SignInChecksFieldsAccountAndPassword()
    {
        // Only the e-mail is typed, so sign-in must stop before any loading or info dialog opens;
        // the short wait gives a delayed dialog time to appear.
        Run("type L_User_Input ann@example.com", "click Login_Button", "wait 0.3");
        Assert.Null(Dialog("LoadBox"));
        Assert.Null(Dialog("InfoBox"));

        // Nothing is registered yet in this test, so the first full attempt has to be refused as
        // an unknown account.
        SignIn("ann@example.com", "secret");
        Assert.Equal("This account does not exist.", Dialog("InfoBox"));

        // Registering first makes the next attempt get past the account check and fail on the
        // password instead.
        Register("ann@example.com", "secret", "Annie");
        SignIn("ann@example.com", "wrong");
        Assert.Equal("The password is wrong.", Dialog("InfoBox"));

        // With the right password the menu loads the new profile's starting values: level 1, 0 of
        // 300 experience, rank image Rank1 and 100 gold.
        SignIn("ann@example.com", "secret");
        Assert.Equal("Menu", Scene);
        Assert.Equal("Name: Annie", Text("Canvas/PName"));
        Assert.Equal("Level: 1", Text("Canvas/PLevel"));
        Assert.Equal("Experience: 0/300", Text("Canvas/PXP"));
        Assert.Equal("Rank: Recruit", Text("Canvas/PRanking"));
        Assert.Equal("Rank1", Find("Canvas/AvatarTexture").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal("100", Text("Canvas/Gold_string"));
        // A new account is expected to own the free tank and to carry ten level titles.
        Assert.Contains("tank_free", accountManager.logged_player.boughtItems);
        Assert.Equal(10, accountManager.logged_player.m_playerLevelTitles.Length);
    }

    [Fact]
    public void RegisterChecksItsFieldsThenTheNameIsChosenOnce()
    {
        // The repeat-password field is still empty here, which must give the fill-in-all-fields
        // message.
        Run("click OrRegister_Button", "type R_User_Input ann@example.com", "type R_Pass_Input secret", "click Register_Button");
        Assert.Equal("Please fill in all fields.", Dialog("InfoBox"));
        Run("type R_Re_Pass_Input other", "click Register_Button");
        Assert.Equal("The passwords do not match.", Dialog("InfoBox"));
        // With both passwords matching, only the address without an at sign is left to be
        // rejected.
        Run("type R_Re_Pass_Input secret", "type R_User_Input ann-example", "click Register_Button");
        Assert.Equal("Please enter a valid e-mail address.", Dialog("InfoBox"));

        // A valid registration opens the one-time name dialog instead of signing in.
        Run("type R_User_Input ann@example.com", "click Register_Button", "wait 0.3");
        Assert.True(Find("DialogManager/OneTimeChangeName").activeSelf);
        // A three-letter name is refused and the dialog stays open; the four-letter name in the
        // next step is accepted.
        Run("type NewUsernameInput Ann", "click Button_Set");
        Assert.Equal("The name is too short.", Dialog("HintBox"));
        Assert.True(Find("DialogManager/OneTimeChangeName").activeSelf);
        Run("type NewUsernameInput Anne", "click Button_Set", "wait 0.2");
        Assert.False(Find("DialogManager/OneTimeChangeName").activeSelf);
        Assert.Equal("Name saved. Please sign in.", Dialog("HintBox"));

        // Registering the same address again, even with another password, must be refused.
        Run("type R_Pass_Input other", "type R_Re_Pass_Input other", "click Register_Button", "wait 0.3");
        Assert.Equal("This e-mail address is already taken.", Dialog("InfoBox"));

        SignIn("ann@example.com", "secret");
        Assert.Equal("Name: Anne", Text("Canvas/PName"));
        // Registering grants the free tank and the base camouflage, with tank index 0 selected.
        Assert.Equal(new[] { "tank_free", "tex_0" }, accountManager.logged_player.boughtItems);
        Assert.Equal(0, accountManager.logged_player.player_tank);
    }

    [Fact]
    public void KeepMeSignedInFillsTheEmailAtTheNextStart()
    {
        Register("ann@example.com", "secret", "Annie");
        // The keep-me toggle is switched on before signing in, so after the restart the e-mail
        // field is expected to be filled and the toggle still on.
        Run("toggle Toggle_keepMe");
        SignIn("ann@example.com", "secret");
        StartProgram();
        Assert.Equal("ann@example.com", GameObject.Find("L_User_Input").GetComponent<UnityEngine.UI.InputField>().text);
        Assert.True(GameObject.Find("Toggle_keepMe").GetComponent<UnityEngine.UI.Toggle>().isOn);
    }

    [Fact]
    public void RegisterPanelIsShownAndHidden()
    {
        Run("click OrRegister_Button");
        // Showing the register panel and hiding the login panel play as two animations at once,
        // and the back button plays the reverse pair.
        Assert.True(Find("Canvas/RegisterPanel").GetComponent<Animation>().IsPlaying("Register_Show"));
        Assert.True(Find("Canvas/LoginPanel").GetComponent<Animation>().IsPlaying("Login_Hide"));
        Run("click Back_Button");
        Assert.True(Find("Canvas/RegisterPanel").GetComponent<Animation>().IsPlaying("Register_Hide"));
        Assert.True(Find("Canvas/LoginPanel").GetComponent<Animation>().IsPlaying("Login_Show"));
    }

    [Fact]
    public void LanguageChangesLabelsAndIsKept()
    {
        // The language is changed by message, and the German title must still be there after a
        // restart and a short wait.
        Run("send Settings ChangeLang de");
        Assert.Equal("Anmelden", Text("Canvas/LoginPanel/LoginTitle"));
        StartProgram();
        Run("wait 0.1");
        Assert.Equal("Anmelden", Text("Canvas/LoginPanel/LoginTitle"));
    }

    [Fact]
    public void LogoutAndAnEndedSessionGoBackToLogin()
    {
        SignUpAndIn();
        // Logging out returns to login and clears the player name on the shared record.
        Run("send menuManager Logout", "wait 0.1");
        Assert.Equal("Login", Scene);
        Assert.Equal("You are signed out.", Dialog("HintBox"));
        Assert.Null(accountManager.logged_player.player_name);

        SignIn("ann@example.com", "secret");
        Assert.Equal("Menu", Scene);
        // Staying signed in for 1201 seconds is expected to end the session, log it and send the
        // player back to login.
        Run("wait 1201");
        Assert.Equal("Login", Scene);
        Assert.Contains("Session ended!", output.ToString());
    }
}

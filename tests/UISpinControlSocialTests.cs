/*
 * Checks the sign-in panel through clicks on its Facebook and VK buttons. A successful sign-in
 * hides the panel and shows the layer's spin button, and a cancelled one keeps the panel open with
 * an error. Each test builds its own Scene on top of the fresh account and prefs that SceneTest
 * sets up.
 */
using StandIn;
using Xunit;

public class UISpinControlSocialTests : SceneTest
{
    private readonly Scene m_Scene;

    public UISpinControlSocialTests()
    {
        m_Scene = new Scene();
    }

    private void Click(UnityEngine.UI.Button button)
    {
        // The panel is shown before the click, and frames run on both sides of it, so the sign-in
        // the click starts has finished before the asserts.
        m_Scene.Panel.Show(m_Scene.Layer);
        Scene.RunFrames();
        button.onClick.Invoke();
        Scene.RunFrames();
    }

    [Fact]
    public void FacebookSignIn_HidesPanelAndShowsSpinButton()
    {
        Click(m_Scene.Panel.btnLoginFB);

        Assert.False(m_Scene.Panel.gameObject.activeSelf);
        Assert.True(m_Scene.Layer.btnSpin.gameObject.activeSelf);
        Assert.Equal("Ann Lee", FacebookManager.Instance.UserName);
    }

    [Fact]
    public void VkSignIn_HidesPanelAndShowsSpinButton()
    {
        Click(m_Scene.Panel.btnLoginVK);

        Assert.False(m_Scene.Panel.gameObject.activeSelf);
        Assert.True(m_Scene.Layer.btnSpin.gameObject.activeSelf);
    }

    [Fact]
    public void ShowAndHide_OpenWithPromptAndClose()
    {
        m_Scene.Panel.Show(m_Scene.Layer);
        Assert.True(m_Scene.Panel.gameObject.activeSelf);
        Assert.Equal(Localizator.Get("need_login"), m_Scene.Panel.txtMessage.text);

        m_Scene.Panel.Hide();
        Assert.False(m_Scene.Panel.gameObject.activeSelf);
    }

    [Fact]
    public void CancelledSignIn_KeepsPanelWithErrorUntilShownAgain()
    {
        // Cancelled dialogs make the sign-in fail.
        Account.Current.AcceptDialogs = false;

        Click(m_Scene.Panel.btnLoginFB);

        Assert.True(m_Scene.Panel.gameObject.activeSelf);
        Assert.False(m_Scene.Layer.btnSpin.gameObject.activeSelf);
        Assert.Equal(Localizator.Get("message_login_error"), m_Scene.Panel.txtMessage.text);

        // Hiding the panel and showing it again puts the prompt back in place of the error.
        m_Scene.Panel.Hide();
        m_Scene.Panel.Show(m_Scene.Layer);
        Assert.Equal(Localizator.Get("need_login"), m_Scene.Panel.txtMessage.text);
    }
}

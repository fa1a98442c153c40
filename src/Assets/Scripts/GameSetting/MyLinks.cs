/*
 * Static helpers that pass fixed addresses to Unity's Application.OpenURL; the id-taking methods
 * pick one address by a small integer and open nothing when no branch matches.
 */
using UnityEngine;

public class MyLinks
{
    public static void OpenSecretQQGroup()
    {
        Application.OpenURL("https://chat.example/group/secret");
    }
    /// <summary>
    /// Returns the address OpenSecretQQGroup opens, for showing or copying instead of launching.
    /// </summary>
    public static string SecretQQGroupStr
    {
        get
        {
            return "https://chat.example/group/secret";
        }
    }

    public static void OpenQQGroup(int id)
    {
        // Only ids 1 to 6 open a page; with no default case, any other value does nothing.
        switch (id)
        {
            case 1:
                Application.OpenURL("https://chat.example/group/1");
                break;
            case 2:
                Application.OpenURL("https://chat.example/group/2");
                break;
            case 3:
                Application.OpenURL("https://chat.example/group/3");
                break;
            case 4:
                Application.OpenURL("https://chat.example/group/4");
                break;
            case 5:
                Application.OpenURL("https://chat.example/group/5");
                break;
            case 6:
                Application.OpenURL("https://chat.example/group/6");
                break;
        }
    }

    public static void OpenWeChatThankPage()
    {
        // Both calls always run, the app scheme first, with no check on whether it opened.
        Application.OpenURL("weixin://");
        Application.OpenURL("https://articles.example/thanks");
    }

    public static void OpenBilibiliPage(int id)
    {
        if (id == 1)
        {
            Application.OpenURL("https://videos.example/creator/1");
        }
        else if (id == 2)
        {
            Application.OpenURL("https://videos.example/creator/2");
        }
        else if (id == 3)
        {
            Application.OpenURL("https://videos.example/creator/3");
        }
        else
        {
            // Ids outside 1 to 3 end here without opening anything.
            return;
        }
    }

    public static void OpenForum(int id)
    {
        if (id == 1)
        {
            Application.OpenURL("https://forum.example/app/topic");
        }
        else
        {
            // Only id 1 has a topic; every other id returns.
            return;
        }
    }

}

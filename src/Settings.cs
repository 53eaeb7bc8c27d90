using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Application = UnityEngine.Application;

public class Settings : MonoBehaviour
{
    string copyrightText = string.Empty;
    string urlPath = string.Empty;

    public static bool AchievementIsOn = true;
    
    GameObject about;

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 60;
        SceneManager.sceneLoaded += InitButtons;

        var dateApp = new DirectoryInfo(Application.streamingAssetsPath);
        // Two folders up from the streaming assets path; both files are looked up there.
        var path = dateApp.Parent.Parent.ToString();
        var setting = Path.Combine(path, "settings.txt");
        urlPath = Path.Combine(path, "play.url");
        
        if (File.Exists(setting))
        {
            var lines = File.ReadAllLines(setting);
            foreach (var line in lines)
            {
                string[] word = line.Split('=');
                if (word[0] == "copyright")
                {
                    copyrightText = word[1];
                }
                else if (word[0] == "url")
                {
                    // url=0 makes play.url required: without it the application quits.
                    if (word[1] == "0")
                    {
                        if (!File.Exists(urlPath))
                            Application.Quit();
                    }
                }
                else if (word[0] == "trophies")
                {
                    // Only an empty value or "0" turns achievements off; any other value keeps the
                    // default true.
                    if (string.IsNullOrEmpty(word[1]))
                    {
                        AchievementIsOn = false;
                    }
                    else
                    {
                        if (word[1] == "0")
                        {
                            AchievementIsOn = false;
                        }
                    }
                }
            }
        }
    }

    private void InitButtons(Scene scene, LoadSceneMode mode)
    {
        // Runs on every scene load but acts only for the scene named "Main".
        if (scene.name != "Main")
            return;
        about = GameObject.FindGameObjectWithTag("About");
        if (about != null)
        {
            var buttonAbout = about.GetComponent<Button>();
            buttonAbout.onClick.AddListener(OnButtonClick);
        }
        

        var textAbout = GameObject.FindGameObjectWithTag("Copyright");
        if (textAbout != null)
        {
            if (string.IsNullOrEmpty(copyrightText))
            {
                textAbout.SetActive(false);
            }
            else
            {
                textAbout.GetComponent<TextMeshProUGUI>().text = copyrightText;
            }
        }
        
        var rightSettings = FindObjectOfType<RightButtonSettings>().Settings;
        var bottomSettings = FindObjectOfType<BottomButtonSettings>().Settings;
        var achievements = FindObjectOfType<ButtonAchievements>().Achievements;
        
        // The right settings button shows only when achievements are off; the bottom settings and
        // achievement buttons show only when they are on.
        rightSettings?.SetActive(!AchievementIsOn);
        bottomSettings?.SetActive(AchievementIsOn);
        achievements?.SetActive(AchievementIsOn);
    }

    void OnButtonClick()
    {
        var textAbout = GameObject.FindGameObjectsWithTag("Copyright");
        if (textAbout != null)
        {
            if (string.IsNullOrEmpty(copyrightText))
            {
                foreach (var text in textAbout)
                {
                    text.SetActive(false);
                }
            }
            else
            {
                foreach (var text in textAbout)
                {
                    text.GetComponent<TextMeshProUGUI>().text = copyrightText;
                }
            }
        }
    }

    private void OnApplicationQuit()
    {
        if (!string.IsNullOrEmpty(urlPath) && File.Exists(urlPath))
        {
            var txt = File.ReadAllText(urlPath);
            // Text before the first "http" is dropped, and the rest is opened.
            int index = txt.IndexOf("http");
            Application.OpenURL(txt.Substring(index,txt.Length-index));
        }
    }

    private void OnDestroy()
    {
        // The handler sits on a static event, and this object outlives scenes, so it has to be
        // removed here.
        SceneManager.sceneLoaded -= InitButtons;
        if (about!=null)
        {
            var buttonAbout = about.GetComponent<Button>();
            buttonAbout.onClick.RemoveListener(OnButtonClick);
        }
    }
}

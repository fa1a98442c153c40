/*
 * Plays the game's sound effects and layered music and runs the volume settings panel, taking
 * requests through static fields of GameSound rather than direct calls. Start sizes GameSound's
 * counts and request flags from the inspector arrays, caches each AudioSource and starts every
 * music track muted. Each frame Update turns raised flags into spawned effect copies, reapplies
 * effect volumes, cross-fades music when the music box changes, and reads slider drags while the
 * scene state is volume_setting. Volumes are integers from 0 to 100, scaled by 0.01 for
 * AudioSource.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// These sizes use whatever GameSound counts hold when the component is built; Start writes the
    /// real array lengths back into GameSound.
    /// </summary>
    public GameObject[] soundList_forge = new GameObject[GameSound.soundCount_forge];
    public GameObject[] soundList_system = new GameObject[GameSound.soundCount_system];
    public GameObject[] soundList_story = new GameObject[GameSound.soundCount_story];
    public GameObject[] musicList = new GameObject[GameSound.musicCount];
    AudioSource[] audioSourceList_forge;
    AudioSource[] audioSourceList_system;
    AudioSource[] audioSourceList_story;
    AudioSource[] audioSourceList_music;

    [SerializeField]
    private GameObject volume_set_panel;
    [SerializeField]
    private GameObject volume_set_forge_value;
    [SerializeField]
    private GameObject volume_set_music_value;
    [SerializeField]
    private GameObject volume_set_other_value;

    Text volume_set_forge_value_text;
    Text volume_set_music_value_text;
    Text volume_set_other_value_text;

    /// <summary>
    /// Static request flag: code elsewhere sets it to have the next Update apply and save the
    /// current volumes.
    /// </summary>
    public static bool isSoundSettingChangedFromTitle = false;

    [SerializeField]
    private GameObject[] volume_bar = new GameObject[3];
    private Vector3[] volume_bar_position = new Vector3[3];
    [SerializeField]
    private GameObject[] volume_rect = new GameObject[3];

    [SerializeField]
    private GameObject isVibrationOn;
    Text isVibrationOnText;
    [SerializeField]
    private GameObject isForgeEffectOn;
    Text isForgeEffectOnText;

    // Use this for initialization
    void Start()
    {
        GameSound.soundCount_forge = soundList_forge.Length;
        GameSound.soundCount_system = soundList_system.Length;
        GameSound.soundCount_story = soundList_story.Length;
        GameSound.musicCount = musicList.Length;
        audioSourceList_forge = new AudioSource[GameSound.soundCount_forge];
        audioSourceList_system = new AudioSource[GameSound.soundCount_system];
        audioSourceList_story = new AudioSource[GameSound.soundCount_story];
        audioSourceList_music = new AudioSource[GameSound.musicCount];
        GameSound.isSoundStart_forge = new bool[GameSound.soundCount_forge];
        GameSound.isSoundStart_system = new bool[GameSound.soundCount_system];
        GameSound.isSoundStart_story = new bool[GameSound.soundCount_story];
        // A volume from 0 to 100 times 0.01 gives the AudioSource range, so 75 becomes 0.75.
        for (int i = 1; i <= GameSound.soundCount_forge; i++)
        {
            audioSourceList_forge[i - 1] = soundList_forge[i - 1].GetComponent<AudioSource>();
            audioSourceList_forge[i - 1].Stop();
            audioSourceList_forge[i - 1].volume = GameSound.volume_forge * 0.01f;
        }
        for (int i = 1; i <= GameSound.soundCount_system; i++)
        {
            audioSourceList_system[i - 1] = soundList_system[i - 1].GetComponent<AudioSource>();
            audioSourceList_system[i - 1].Stop();
            audioSourceList_system[i - 1].volume = GameSound.volume_forge * 0.01f;
        }
        for (int i = 1; i <= GameSound.soundCount_story; i++)
        {
            audioSourceList_story[i - 1] = soundList_story[i - 1].GetComponent<AudioSource>();
            audioSourceList_story[i - 1].Stop();
            audioSourceList_story[i - 1].volume = GameSound.volume_other * 0.01f;
        }
        // Music tracks start silent and all play from here on; mixes are made by changing volumes,
        // except where a music box asks for a restart.
        for (int i = 1; i <= GameSound.musicCount; i++)
        {
            audioSourceList_music[i - 1] = musicList[i - 1].GetComponent<AudioSource>();
            audioSourceList_music[i - 1].volume = 0;
        }
        for (int i = 1; i <= GameSound.musicCount; i++)
        {
            audioSourceList_music[i - 1].Play();
        }
        volume_set_forge_value_text = volume_set_forge_value.GetComponent<Text>();
        volume_set_music_value_text = volume_set_music_value.GetComponent<Text>();
        volume_set_other_value_text = volume_set_other_value.GetComponent<Text>();

        for (int i = 1; i <= 3; i++)
        {
            volume_bar_position[i - 1] = volume_bar[i - 1].transform.localPosition;
        }
        isVibrationOnText = isVibrationOn.GetComponent<Text>();
        isForgeEffectOnText = isForgeEffectOn.GetComponent<Text>();

        // Runs after the lists and flag arrays exist, and hasLoadSound is set only once all of
        // this is in place.
        GameSound.Init();

        GameStatus.hasLoadSound = true;
    }

    // Update is called once per frame
    void Update()
    {
        int i = 0;
        // A raised flag spawns one copy of that sound object under this manager and is then
        // cleared, so several requests for one sound in a frame give one copy; the copy carries
        // the volume last set on its source.
        for (i = 1; i <= GameSound.soundCount_forge; i++)
        {
            if (GameSound.isSoundStart_forge[i - 1])
            {
                Instantiate(soundList_forge[i - 1], transform);
                GameSound.isSoundStart_forge[i - 1] = false;
            }
        }
        for (i = 1; i <= GameSound.soundCount_system; i++)
        {
            if (GameSound.isSoundStart_system[i - 1])
            {
                Instantiate(soundList_system[i - 1], transform);
                GameSound.isSoundStart_system[i - 1] = false;
            }
        }
        for (i = 1; i <= GameSound.soundCount_story; i++)
        {
            if (GameSound.isSoundStart_story[i - 1])
            {
                Instantiate(soundList_story[i - 1], transform);
                GameSound.isSoundStart_story[i - 1] = false;
            }
        }
        // Reapplies effect volumes; a change made by VolumeSettingChanged later in this same
        // Update is applied on the next frame.
        if (GameSound.soundChanged)
        {
            GameSound.soundChanged = false;
            for (i = 1; i <= GameSound.soundCount_forge; i++)
            {
                audioSourceList_forge[i - 1].volume = GameSound.volume_forge * 0.01f;
            }
            for (i = 1; i <= GameSound.soundCount_story; i++)
            {
                audioSourceList_story[i - 1].volume = GameSound.volume_other * 0.01f;
            }
            for (i = 1; i <= GameSound.soundCount_system; i++)
            {
                audioSourceList_system[i - 1].volume = GameSound.volume_forge * 0.01f;
            }
        }
        // A new music box request restarts the cross-fade and cancels one still running.
        if (GameSound.musicBoxChanged)
        {
            GameSound.musicBoxChanged = false;
            musicFadeOut();
        }
        if (GameStatus.CurrentSceneState == SceneState.volume_setting)
        {
            UpdateSoundSetting();
        }
        if (isSoundSettingChangedFromTitle)
        {
            isSoundSettingChangedFromTitle = false;
            VolumeSettingChanged();
        }
    }


    void musicFadeOut()
    {
        // Starting and stopping by name is what lets a new change cut off a fade in progress.
        StopCoroutine("musicFadeOutCoroutine");
        StartCoroutine("musicFadeOutCoroutine");
    }

    IEnumerator musicFadeOutCoroutine()
    {
        // A restarting box rewinds each track it mixes above 0.02, plus the track whose 1-based
        // index equals restartLinkId.
        if (MapDataLib.musicBox.isRestart[GameSound.nextMusicBoxId])
        {
            for (int i = 1; i <= GameSound.musicCount; i++)
            {
                if (MapDataLib.musicBox.volume[GameSound.nextMusicBoxId][i - 1] > 0.02f || i == MapDataLib.musicBox.restartLinkId[GameSound.nextMusicBoxId])
                {
                    audioSourceList_music[i - 1].Stop();
                    audioSourceList_music[i - 1].Play();
                }
            }
        }
        float fadeTime = MapDataLib.musicBox.fadeTime[GameSound.nextMusicBoxId];
        // Each frame sets every track to a linear blend of the current and next box mixes, times
        // the music volume. For example, a mix going from 0 to 1 over 2 s, at t = 1 with music
        // volume 80, gives 0.5 × 0.8 = 0.4. The blend starts from the current box's stored mix,
        // not from volumes left by a cancelled fade.
        for (float t = 0.0f; t <= fadeTime; t += Time.deltaTime)
        {
            for (int i = 1; i <= GameSound.musicCount; i++)
            {
                float volume_target_d = MapDataLib.musicBox.volume[GameSound.nextMusicBoxId][i - 1] - MapDataLib.musicBox.volume[GameSound.currentMusicBoxId][i - 1];
                audioSourceList_music[i - 1].volume = (MapDataLib.musicBox.volume[GameSound.currentMusicBoxId][i - 1] + volume_target_d * t / fadeTime) * GameSound.volume_music * 0.01f;
            }
            yield return 0;
        }
        // The loop can end before t reaches fadeTime, so the target mix is set exactly here.
        for (int i = 1; i <= GameSound.musicCount; i++)
        {
            audioSourceList_music[i - 1].volume = MapDataLib.musicBox.volume[GameSound.nextMusicBoxId][i - 1] * GameSound.volume_music * 0.01f;
        }
    }

    public void VolumeSetPanelOpen()
    {
        // The transing state blocks a second open or close while the panel animates; the prior
        // state is stored so closing can return to it.
        if (GameStatus.CurrentSceneState != SceneState.transing)
        {
            GameStatus.PreviousSceneState = GameStatus.CurrentSceneState;
            GameStatus.CurrentSceneState = SceneState.transing;
            CheckVolumeValueUpdate();
            UpdateOtherSettingText();
            StopCoroutine("VolumeSetPanelOpenCR");
            StartCoroutine("VolumeSetPanelOpenCR");
        }
    }

    IEnumerator VolumeSetPanelOpenCR()
    {
        volume_set_panel.transform.localScale = Vector3.zero;
        // Each frame moves the scale min(1, 15 × deltaTime) of the remaining way to full size;
        // after 0.5 s it snaps to one and enters volume_setting, which turns on slider input in
        // Update.
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            volume_set_panel.transform.localScale = Vector3.Lerp(volume_set_panel.transform.localScale, Vector3.one, Mathf.Min(1, 15 * Time.deltaTime));
            yield return 0;
        }
        volume_set_panel.transform.localScale = Vector3.one;
        GameStatus.CurrentSceneState = SceneState.volume_setting;
    }

    public void VolumeSetPanelClose()
    {
        if (GameStatus.CurrentSceneState != SceneState.transing)
        {
            GameStatus.CurrentSceneState = SceneState.transing;
            StopCoroutine("VolumeSetPanelCloseCR");
            StartCoroutine("VolumeSetPanelCloseCR");
        }
    }

    IEnumerator VolumeSetPanelCloseCR()
    {
        volume_set_panel.transform.localScale = Vector3.one;
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            volume_set_panel.transform.localScale = Vector3.Lerp(volume_set_panel.transform.localScale, Vector3.zero, Mathf.Min(1, 15 * Time.deltaTime));
            yield return 0;
        }
        volume_set_panel.transform.localScale = Vector3.zero;
        // Returns to the state saved by VolumeSetPanelOpen rather than to a fixed scene.
        GameStatus.CurrentSceneState = GameStatus.PreviousSceneState;
    }

    void CheckVolumeValueUpdate()
    {
        volume_set_forge_value_text.text = GameSound.volume_forge.ToString();
        volume_set_music_value_text.text = GameSound.volume_music.ToString();
        volume_set_other_value_text.text = GameSound.volume_other.ToString();

        // Knob x is volume × 2 − 100, so 0 sits at −100, 50 at 0 and 100 at 100 along the slider.
        volume_rect[0].transform.localPosition = new Vector3(GameSound.volume_forge * 2 - 100, 0, 0);
        volume_rect[1].transform.localPosition = new Vector3(GameSound.volume_music * 2 - 100, 0, 0);
        volume_rect[2].transform.localPosition = new Vector3(GameSound.volume_other * 2 - 100, 0, 0);
    }

    void VolumeSettingChanged()
    {
        // Effect volumes reach the sources through the soundChanged flag, while music is set at
        // once to the next box's mix times the new music volume.
        GameSound.soundChanged = true;
        for (int i = 1; i <= GameSound.musicCount; i++)
        {
            audioSourceList_music[i - 1].volume = MapDataLib.musicBox.volume[GameSound.nextMusicBoxId][i - 1] * GameSound.volume_music * 0.01f;
        }
        // Settings are saved on every change, including each frame of a slider drag.
        GameSlot.SaveSetting();
    }

    public void AddForgeVolume(int delta)
    {
        GameSound.volume_forge += delta;
        // Clamps to 0–100; for example, 95 plus 10 becomes 100.
        if (GameSound.volume_forge > 100) GameSound.volume_forge = 100;
        else if (GameSound.volume_forge < 0) GameSound.volume_forge = 0;
        CheckVolumeValueUpdate();
        VolumeSettingChanged();
    }

    public void AddMusicVolume(int delta)
    {
        GameSound.volume_music += delta;
        if (GameSound.volume_music > 100) GameSound.volume_music = 100;
        else if (GameSound.volume_music < 0) GameSound.volume_music = 0;
        CheckVolumeValueUpdate();
        VolumeSettingChanged();
    }

    public void AddOtherVolume(int delta)
    {
        GameSound.volume_other += delta;
        if (GameSound.volume_other > 100) GameSound.volume_other = 100;
        else if (GameSound.volume_other < 0) GameSound.volume_other = 0;
        CheckVolumeValueUpdate();
        VolumeSettingChanged();
    }

    void UpdateSoundSetting()
    {
        // Runs on the press frame and on every held frame, so dragging updates the value
        // continuously.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
        {
            // Mouse coordinates are shifted by fixed offsets of 270 and 480 before they are
            // compared with the sliders' local positions; all three sliders share the first one's
            // x range of ±110.
            if (Input.mousePosition.x - 270 > volume_bar_position[0].x - 110 && Input.mousePosition.x - 270 < volume_bar_position[0].x + 110)
            {
                for (int i = 1; i <= 3; i++)
                {
                    // The vertical hit band is ±30 around each slider; the first slider that
                    // matches wins and the method returns.
                    if (Input.mousePosition.y - 480 > volume_bar_position[i - 1].y - 30 && Input.mousePosition.y - 480 < volume_bar_position[i - 1].y + 30)
                    {
                        // Maps ±100 around the slider centre to 0–100 in steps of 2 units,
                        // matching the knob placement, and the extra 10 units of hit margin clamp
                        // to 0 or 100; for example, 40 units right of centre gives (40 + 100) / 2
                        // = 70.
                        int new_value = Mathf.Max(0, Mathf.Min(100, Mathf.RoundToInt((Input.mousePosition.x - 270 - volume_bar_position[0].x + 100) / 2)));
                        if (i == 1)//forge
                        {
                            GameSound.volume_forge = new_value;
                        }
                        else if (i == 2)//music
                        {
                            GameSound.volume_music = new_value;
                        }
                        else if (i == 3)//other
                        {
                            GameSound.volume_other = new_value;
                        }
                        CheckVolumeValueUpdate();
                        VolumeSettingChanged();
                        return;
                    }
                }
            }
        }
    }

    void UpdateOtherSettingText()
    {
        // Labels come from GameSlot's string forms of the two toggles.
        isVibrationOnText.text = GameSlot.IsVibrationOn_str;
        isForgeEffectOnText.text = GameSlot.IsForgeEffectOn_str;
    }

    public void ChangeHeroSettingVibration()
    {
        // Each toggle flips its flag, saves at once and refreshes both labels.
        GameSlot.isVibrationOn = !GameSlot.isVibrationOn;
        GameSlot.SaveSetting();
        UpdateOtherSettingText();
    }

    public void ChangeForgeEffectOn()
    {
        GameSlot.isForgeEffectOn = !GameSlot.isForgeEffectOn;
        GameSlot.SaveSetting();
        UpdateOtherSettingText();
    }
}

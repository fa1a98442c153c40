using UnityEngine;

public class SoundClipUnit : MonoBehaviour
{
    AudioSource audioSource;

    public bool readyToDisappear;

    // Start is called before the first frame update
    void Start()
    {
        // 自動獲取 audioSource 並執行播放
        audioSource = GetComponent<AudioSource>();
        audioSource.Play();

        // Once this is true, the object destroys itself on the first frame its AudioSource is not
        // playing.
        readyToDisappear = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (readyToDisappear)
        {
            UpdateComplete();
        }
    }

    /// <summary>
    /// Checked every frame, so a clip that never starts playing is removed on the next Update.
    /// </summary>
    private void UpdateComplete()
    {
        if (!audioSource.isPlaying)
        {
            Destroy(this.gameObject);
        }
    }

    public void StartPlayingClip()
    {
        //手動播放
        audioSource.Play();
        readyToDisappear = true;
    }
}

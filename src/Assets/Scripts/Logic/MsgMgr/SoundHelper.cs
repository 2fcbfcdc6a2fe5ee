/*
 * Plays music and sound effects through clones of a template AudioSource found under this object.
 * One looping background source is created on demand. One-shot clips use two pools, player and
 * other, where a disabled source counts as free and a coroutine disables it shortly after its clip
 * ends. Volumes derive from the percentages in GlobalData.Self.settingConfig, and the enable flags
 * gate PlaySound. SetVoice mutes the enabled channels and later restores only those.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundHelper : MonoBehaviour
{
    AudioSource sourceAudio;
    AudioSource backSource;

    /// <summary>
    /// Bit mask of the channels muted by SetVoice(true): 0x1 other, 0x2 player, 0x4 background.
    /// </summary>
    int haveChanged = 0x0;

    #region
    private static SoundHelper self = null;
    public static SoundHelper Self
    {
        get
        {
            return self;
        }
    }
    void Awake()
    {
        // Template source that every background and pooled source is cloned from; the child must
        // exist.
        sourceAudio = transform.FindChild("sourceAudio").GetComponent<AudioSource>();
        if (self == null)
        {
            self = this;
        }  if (backSource != null) backSource.enabled = false;
      
        foreach (AudioSource ad in playerAudio)
        {
            ad.enabled = false;
        }
        foreach (AudioSource ad in otherAudio)
        {
            ad.enabled = false;
        }
    }
    #endregion

    #region
    bool backSoundEnable = true;
    public bool BackSoundEnable
    {
        set
        {
            // Acts only on a real change. Enabling starts the background track if none exists yet;
            // otherwise it tweens the disabled source back to the music level at once. Disabling
            // just disables the source.
            if (backSoundEnable != value)
            {
                backSoundEnable = value;
                if (backSoundEnable)
                {
                    if (backSource == null)
                    {
                        PlaySound("back", 1, SoundValBack, 0);
                    }
                    else if(!backSource.enabled)
                    {
                        TweenVolume.Begin(backSource.gameObject, 0, SoundValBack);
                    }
                }
                else
                {
                    if (backSource != null)
                        backSource.enabled = false;
                }
            }
        }
    }
    public float CurrSoundValBack=1f;
    public float SoundValBack
    {
        get
        {
            // The stored percent is scaled by CurrSoundValBack, so musicval 80 and
            // CurrSoundValBack 0.5 give 0.4.
            return GlobalData.Self.settingConfig.musicval / 100f*CurrSoundValBack;
        }
        set
        {
            // Stores the value as a truncated percent without removing CurrSoundValBack, so
            // setting 0.6 with CurrSoundValBack 0.5 stores 60 and sets the volume to 0.3.
            GlobalData.Self.settingConfig.musicval = (int)(value * 100);
            if (backSource != null)
            {
                backSource.volume = SoundValBack;
            }
        }
    }

    bool playerSoundEnable = true;
    public bool PlayerSoundEnable
    {
        set
        {
            if (playerSoundEnable != value)
            {
                // Only the flag changes; PlaySound checks it before starting a player clip, and
                // sources already playing keep going.
                playerSoundEnable = value;
     
            }
        }
    }
    public float SoundValPlayer
    {
        get
        {
            // Player and other sounds share the single soundval setting, so setting either one
            // changes what both report.
            return GlobalData.Self.settingConfig.soundval / 100f;
        }
        set
        {
            GlobalData.Self.settingConfig.soundval = (int)(value * 100);
            foreach (AudioSource ad in playerAudio)
            {
                ad.volume = value;
            }
        }
    }

    bool otherSoundEnable = true;
    public bool OtherSoundEnable
    {
        set
        {
            if (otherSoundEnable != value)
            {
                otherSoundEnable = value;

                if (otherSoundEnable)
                {
                    // Toggles NGUI's global sound volume between 0 and the stored level; the
                    // pooled sources are not changed here.
                    NGUITools.soundVolume = SoundValOther;
                }
                else
                {
                    NGUITools.soundVolume = 0f;
                }
            }
        }
    }

    public float SoundValOther
    {
        get
        {
            return GlobalData.Self.settingConfig.soundval / 100f;
        }
        set
        {
            GlobalData.Self.settingConfig.soundval = (int)(value * 100);
            NGUITools.soundVolume = value;
            foreach (AudioSource ad in otherAudio)
            {
                ad.volume = value;
            }
        }
    }
    public void Init()
    {
        #region
        // soundval is an int percent, so this is true only for 0 or below. The fields are set
        // directly, bypassing the setters, so no music starts and NGUI's volume is not updated.
        if (GlobalData.Self.settingConfig.soundval < 0.02f)
        {
         
            otherSoundEnable = false;
            playerSoundEnable = false;
        }
        else
        {
            otherSoundEnable = true;
            playerSoundEnable = true;
            
        }
        if (GlobalData.Self.settingConfig.musicval < 0.02f)
        {
            backSoundEnable = false;
           
        }
        else
        {
            backSoundEnable = true;
        }
        #endregion
    }
  
    /// <summary>
    /// Tweens music to a fraction of the current level, so val 0.5 halves it over time seconds;
    /// does nothing while music is disabled or not yet created.
    /// </summary>
    public void SmoothBackSound(float val, float time)
    {
        if (backSoundEnable)
        {
            if (backSource != null)
            {
                TweenVolume.Begin(backSource.gameObject, time, SoundValBack * val);
            }
        }
    }
    /// <summary>
    /// Tweens every pooled source of an enabled channel, idle ones included, to val times that
    /// channel's level.
    /// </summary>
    public void SmoothOtherSound(float val, float time)
    {
       
        if (otherSoundEnable)
        {
            if (otherAudio.Count > 0)
            {
                for (int i = 0; i < otherAudio.Count; ++i)
                {
                    TweenVolume.Begin(otherAudio[i].gameObject, time, SoundValOther * val);
                }
            }
        }
        if (playerSoundEnable)
        {
            if (playerAudio.Count > 0)
            {
                for (int i = 0; i < playerAudio.Count; ++i)
                {
                    TweenVolume.Begin(playerAudio[i].gameObject, time, SoundValPlayer * val);
                }
            }
        }
    }

    List<AudioSource> playerAudio = new List<AudioSource>();
    List<AudioSource> otherAudio = new List<AudioSource>();
    /// <summary>
    /// type 1 is background music and 3 the other pool; any other type uses the player pool, and
    /// its flag is checked only for type 2. A soundval of 1 means the stored level is used.
    /// </summary>
    public void PlaySound(string name, int type, float soundval = 1f, float time = 1.5f)
    {
        AudioClip ac=null;

        if (type == 1 && !backSoundEnable)
        {
            return;
        }
        if (type == 2 && !playerSoundEnable)
        {
            return;
        }
        if (type == 3 && !otherSoundEnable)
        {
            return;
        }

        if (type == 1)
        {
            ac = ResHelper.Self.LoadSound(name);
            if (backSource == null)
            {
                backSource = Instantiate<AudioSource>(sourceAudio);
                backSource.transform.parent = transform;
            }
            float val=SoundValBack;
            if (soundval == 1)
            {
                val = SoundValBack;
            }
            else
            {
                val = soundval;
            }
            // Starts quiet and rises to val over time seconds, 1.5 by default.
            backSource.volume = 0.1f;
            backSource.clip = ac;
            backSource.loop = true;
            TweenVolume.Begin(backSource.gameObject, time, val);
        }
        else
        {
            List<AudioSource> sources=playerAudio;
            
            // Player clips always use SoundValPlayer; soundval applies only to type 3.
            float val = SoundValPlayer;
            if (type == 3)
            {
                sources = otherAudio;
                val=soundval==1?SoundValOther:soundval;
            }

            ac= ResHelper.Self.LoadSound(name);
            if (ac != null)
            {
                AudioSource ad = null;

                // The first disabled source in the pool is free; otherwise a new clone is added,
                // so the pool grows to the largest number of clips that have overlapped.
                foreach (AudioSource ad1 in sources)
                {
                    if (!ad1.enabled)
                    {
                        ad = ad1;
                        break;
                    }
                }
                if (ad == null)
                {
                    ad = Instantiate<AudioSource>(sourceAudio);
                    ad.transform.parent = transform;
                    sources.Add(ad);
                }

                if (ad != null)
                {
                    ad.enabled= true;
                    ad.clip = ac;
                    ad.Play();
                    ad.loop = false;
                    ad.volume = val;

                    // Frees the source 0.1 s after the clip ends, so a 2 s clip frees it after 2.1
                    // s.
                    StartCoroutine(disableSourceAfter(ad, ac.length + 0.1f));
                }
            }
        }

        
    }

    IEnumerator disableSourceAfter(AudioSource ad, float time)
    {
        yield return new WaitForSeconds(time);

            ad.enabled = false;
    }

    /// <summary>
    /// true disables each channel that is on and records it in haveChanged. false turns back on
    /// only the recorded channels that are still off, then clears the mask, so a channel that was
    /// already off stays off.
    /// </summary>
    public void SetVoice(bool volumeDown)
    {
        if (volumeDown)
        {
            if (backSoundEnable)
            {
                haveChanged |= 0x4;
                BackSoundEnable = false;
            }
            if (otherSoundEnable)
            {
                haveChanged |= 0x1;
                OtherSoundEnable = false;
            }
            if (playerSoundEnable)
            {
                haveChanged |= 0x2;
                PlayerSoundEnable = false;
            }
        }
        else
        {
            if (!backSoundEnable && (haveChanged & 0x4) == 0x4)
            {
                BackSoundEnable = true;
            }
            if (!otherSoundEnable && (haveChanged & 0x1) == 0x1)
            {
                OtherSoundEnable = true;
            }
            if (!playerSoundEnable && (haveChanged & 0x2) == 0x2)
            {
                PlayerSoundEnable = true;
            }
            haveChanged = 0x0;
        }
    }
    #endregion
}

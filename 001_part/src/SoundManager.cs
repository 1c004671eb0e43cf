/*
 * Plays music and sounds in answer to Message events. The music and sound players are created on
 * first use with volumes from the system settings, and later volume messages update them. The clip
 * for each sound is loaded from Sound/ followed by the SoundID name.
 */
using UnityEngine;

public enum SoundID
{
    CLICK,
    CANCEL,
    SWITCH,
    POWERUP,
    BATTLE_HEAL,
}

public class SoundManager : Singleton<SoundManager>
{
    private ISoundInstance music;
    private ISoundInstance sound;

    void Awake()
    {
        Message.AddListener(MessageID.PlayMusic, OnPlayMusic);
        Message.AddListener(MessageID.PlaySound, OnPlaySound);
        Message.AddListener(MessageID.MusicVolume, OnMusicVolume);
        Message.AddListener(MessageID.SoundVolume, OnSoundVolume);
    }

    void OnDestroy()
    {
        Message.RemoveListener(MessageID.PlayMusic, OnPlayMusic);
        Message.RemoveListener(MessageID.PlaySound, OnPlaySound);
        Message.RemoveListener(MessageID.MusicVolume, OnMusicVolume);
        Message.RemoveListener(MessageID.SoundVolume, OnSoundVolume);
    }

    private ISoundInstance MusicPlayer
    {
        get
        {
            if (music == null)
            {
                music = new MusicInstance();
                music.Volume = Context.Instance.SystemSetting.MusicVolume;
            }
            return music;
        }
    }

    private ISoundInstance SoundPlayer
    {
        get
        {
            if (sound == null)
            {
                sound = new SoundInstance();
                sound.Volume = Context.Instance.SystemSetting.SoundVolume;
            }
            return sound;
        }
    }

    private void OnPlayMusic(IMessage msg)
    {
        MusicPlayer.Play(Resources.Load<AudioClip>("Sound/" + msg.Data));
    }

    private void OnPlaySound(IMessage msg)
    {
        Sound request = msg.Data as Sound;
        // Data may be a Sound request that carries an ID and a pitch, or a bare SoundID played at
        // pitch 1; any other type makes the cast throw.
        SoundID id = request != null ? request.ID : (SoundID)msg.Data;
        // Enum ToString gives the member name, so CLICK loads Sound/CLICK.
        SoundPlayer.Play(Resources.Load<AudioClip>("Sound/" + id), request != null ? request.Pitch : 1f);
    }

    private void OnMusicVolume(IMessage msg)
    {
        // The volume data must be a boxed float; any other numeric type fails the unboxing cast.
        MusicPlayer.Volume = (float)msg.Data;
    }

    private void OnSoundVolume(IMessage msg)
    {
        SoundPlayer.Volume = (float)msg.Data;
    }
}

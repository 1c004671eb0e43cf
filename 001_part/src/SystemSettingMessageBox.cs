/*
 * A sound settings dialog. The sliders start from the saved sound and music volumes, and each
 * change updates the setting and broadcasts the new volume. The settings are saved on destroy if
 * GameSystem is still available.
 */
using UnityEngine;
using Veltetor.CSAGA;

public class SystemSettingMessageBox : MessageBox
{
    public UISlider sound;
    public UISlider music;
    bool isReady;
    protected override void OnReady()
    {
        sound.value = Context.Instance.SystemSetting.SoundVolume;
        music.value = Context.Instance.SystemSetting.MusicVolume;
        // Set last, so any change events fired by assigning the slider values above are ignored.
        isReady = true;
    }
    protected override void OnDestroy()
    {
        if (GameSystem.IsAvailable)
        {
            Context.Instance.SystemSetting.Save();
        }
        base.OnDestroy();
    }

    protected override void OnCloseByClick()
    {
        // Closing by click sends Back instead of doing anything else.
        Message.Send(MessageID.Back);
    }

    public void OnSoundValueChange()
    {
        if (!isReady)
        {
            return;
        }
        Context.Instance.SystemSetting.SoundVolume = sound.value;
        Message.Send(MessageID.SoundVolume, sound.value);
    }
    public void OnMusicValueChange()
    {
        if (!isReady)
        {
            return;
        }
        Context.Instance.SystemSetting.MusicVolume = music.value;
        Message.Send(MessageID.MusicVolume, music.value);
    }
}

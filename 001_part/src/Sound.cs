/*
 * Plays sound effects and background music through AudioSource children created under the
 * SoundManager object, behind a shared interface. SoundInstance plays one-shot clips and drops any
 * play that comes within 0.1 seconds of the last accepted one. MusicInstance loops a single clip
 * and fades its volume in and out with coroutines. The isPlaying flag tells a running fade whether
 * to go on, and fadingCount keeps the Volume setter from fighting with a fade.
 */
using UnityEngine;
using System;
using System.Collections;

public interface ISoundInstance {
    float Volume { get; set; }
    void Play(AudioClip clip);
    void Play(AudioClip clip, float pitch);
    void Stop();
}

public class Sound {
    public SoundID ID;
    public float Pitch = 1.0f;
}

public class SoundInstance : ISoundInstance {
    private AudioSource source;
    private float volume;
    /// <summary>
    /// Starting at MinValue lets the first Play always pass the throttle.
    /// </summary>
    private DateTime timestamp = DateTime.MinValue;

    public SoundInstance() {
        source = NGUITools.AddChild<AudioSource>(Singleton<SoundManager>.Instance.gameObject);
    }

    public float Volume {
        get { return volume; }
        set { 
            volume = value;
            source.volume = value;
        }
    }

    public void Play(AudioClip clip, float pitch) {
        // Throttles across all clips on this instance. Plays at 0 s and 0.12 s go through, while
        // one at 0.05 s is dropped.
        if (clip == null || DateTime.Now.Subtract(timestamp).TotalSeconds < 0.1) {
            return;
        }
        timestamp = DateTime.Now;
        source.name = "SOUND - " + clip.name;
        source.pitch = pitch;
        // NOTICE: Play 和 PlayOneShot 冲突，不要连续使用
        source.PlayOneShot(clip, 1f);
    }

    public void Play(AudioClip clip) {
        Play(clip, 1.0f);
    }

    public void Stop() {
        source.Stop();
    }
}

// Music 要保持只有一个在播放
public class MusicInstance : ISoundInstance {
    private const float FADE_IN_SCALE = 0.3f;
    private const float FADE_OUT_SCALE = 0.7f;
    private AudioSource source;
    private float volume;
    private bool isPlaying;
    private int fadingCount;

    public MusicInstance() {
        source = NGUITools.AddChild<AudioSource>(Singleton<SoundManager>.Instance.gameObject);
        source.loop = true;
        source.volume = 0.0f;
    }

    public float Volume {
        get { return volume; }
        set { 
            volume = value;
            // While a fade runs, only the target is stored. The fade reads volume on each step, so
            // it moves toward the new value.
            if (source.isPlaying && fadingCount <= 0) {
                source.volume = value;
            }
        }
    }

    public void Play(AudioClip clip, float pitch) {
        Play(clip);
    }

    public void Play(AudioClip clip) {
        // The flag is set even when clip is null, so a pending FadeOut stops. In that case the
        // source is stopped and nothing new plays.
        isPlaying = true;
        if (source.isPlaying) {
            source.Stop();
        }
        if (clip != null) {
            source.name = "MUSIC - " + clip.name;
            source.clip = clip;
            source.Play();
            Coroutine.Start(FadeIn());
        }
    }

    public void Stop() {
        if (!isPlaying) {
            return;
        }
        isPlaying = false;
        if (source.isPlaying) {
            Coroutine.Start(FadeOut());
        }
    }

    private IEnumerator FadeIn() {
        fadingCount++;
        source.volume = 0.0f;
        while (isPlaying) {
            // The step is proportional to the target, so a fade from zero takes about 1/0.3, near
            // 3.3 seconds, for any target. A target of 0 gives a zero step and ends at once.
            float delta = Time.deltaTime * FADE_IN_SCALE * volume;
            if (Mathf.Abs(volume - source.volume) > delta) {
                if (source.volume < volume) {
                    source.volume += delta;
                }
                else {
                    source.volume -= delta;
                }
            }
            else {
                source.volume = volume;
                break;
            }
            yield return new WaitForFixedUpdate();
        }
        fadingCount--;
    }

    private IEnumerator FadeOut() {
        fadingCount++;
        float originVolumn = source.volume;
        while (!isPlaying) {
            // The step is based on the starting volume, so any fade-out lasts about 1/0.7, near
            // 1.4 seconds. It ends early if Play sets isPlaying again.
            float delta = Time.deltaTime * FADE_OUT_SCALE * originVolumn;
            if (source.volume > delta) {
                source.volume -= delta;
            }
            else {
                source.Stop();
                source.clip = null;
                break;
            }
            yield return new WaitForFixedUpdate();
        }
        fadingCount--;
    }
}

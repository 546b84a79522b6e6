/*
 * Plays one short beep clip through the Android native audio plugin: Awake registers the instance
 * as Main, makes a one-stream pool and loads the clip, PlaySound starts it, and StopSound stops
 * the last stream started.
 */
using UnityEngine;

public class CMDAudio : MonoBehaviour {
    static CMDAudio m_Main = null;
    int beepAudioID = -1;
    int beepStreamID = -1;


    public static CMDAudio Main {
        get { return m_Main; }
    }
    public int BeepAudioID {
        get { return beepAudioID; }
    }


    void Awake() {
        m_Main = this;
        AndroidNativeAudio.makePool(1);//音频播放数量设置
        beepAudioID = AndroidNativeAudio.load("BeepShortest.wav", false);
    }

    public void PlaySound(float pitch, float volume) {
        beepStreamID = AndroidNativeAudio.play(BeepAudioID, volume, volume, 1, 0, pitch);
    }

    public void StopSound() {
        AndroidNativeAudio.stop(beepStreamID);
    }
}

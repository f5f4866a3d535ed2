/*
 * Plays background music and sound effects through one lazily created, persistent component. Two
 * looping sources take turns holding the current BGM: PlayBgm switches at once, and
 * PlayBgmCrossFade fades the old track out while the new one fades in after a delay. A third,
 * non-looping source plays effects. Clips are loaded from Resources on first request and cached in
 * one dictionary keyed by the requested name. The fade coroutines are kept in fields so that every
 * play or stop call can cancel them before it starts its own. A debug GUI lists the cached clips
 * and has play and stop buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// サウンドを管理します
/// </summary>
public class AudioManager : MonoBehaviour
{
    //---------------------------------------------------------
    #region staticな変数/メソッド

    /// <summary>シングルトンなインスタンス</summary>
    static AudioManager instance;
    /// <summary>このインスタンスを取得します</summary>
    static public AudioManager Instance
    {
        get
        {
            // Created lazily on first access. AddComponent runs Awake right away on the new active
            // GameObject, so the audio sources and the clip cache exist before the instance is
            // returned; later accesses reuse the same object, which survives scene loads.
            if (instance == null)
            {
                instance = new GameObject("AudioManager").AddComponent<AudioManager>();

                // シーンを跨いでも破棄しない
                DontDestroyOnLoad(instance.gameObject);

                if (instance == null)
                {
                    Debug.LogError(typeof(AudioManager) + "is nothing");
                }
            }

            return instance;
        }
    }

    #endregion

    //---------------------------------------------------------

    /// <summary>デバッグモード</summary>
    public bool DebugMode;

    /// <summary>ミュートモード</summary>
    public bool MuteMode;

    //---------------------------------------------------------

    /// <summary>現在使用中のオーディオソース</summary>
    [System.NonSerialized]
    public AudioSource CurrentAudioSource;
    /// <summary>SE用のオーディオソース</summary>
    [System.NonSerialized]
    public AudioSource SeAudioSource;

    /// <summary>BGM使用時の最終ボリューム</summary>
    [Range(0.0f, 1.0f)]
    public float TargetVolume = 1.0f;
    /// <summary>フェードにかかる時間</summary>
    [System.NonSerialized]
    public float TimeToFade = 1.0f;
    /// <summary>クロスフェードの比率</summary>
    [Range(0.0f, 1.0f)]
    public float CrossFadeRatio = 1.0f;
    /// <summary>オーディオソースのリスト</summary>
    List<AudioSource> AudioSources;
    /// <summary>オーディオクリップのリスト</summary>
    Dictionary<string, AudioClip> AudioClipDict;

    /// <summary>フェードアウトのコルーチン</summary>
    private IEnumerator fadeOutCoroutine;
    /// <summary>フェードインのコルーチン</summary>
    private IEnumerator fadeInCoroutine;

    /// <summary>現在使用中でない方のオーディオソース</summary>
    public AudioSource SubAudioSource
    {
        // Picks the first of the two BGM sources that is not CurrentAudioSource; when nothing is
        // current it returns the first source, and before Awake it returns null.
        get
        {
            if (AudioSources == null)
            {
                return null;
            }

            foreach (var item in AudioSources)
            {
                if (item != CurrentAudioSource)
                {
                    return item;
                }
            }

            return null;
        }
    }

    //---------------------------------------------------------

    /// <summary>インスタンスの初期化</summary>
    public void Awake()
    {
        // オーディオソースを登録
        AudioSources = new List<AudioSource>();
        // Exactly two BGM sources are registered so one can fade out while the other fades in;
        // SubAudioSource depends on this pair.
        AudioSources.Add(gameObject.AddComponent<AudioSource>());
        AudioSources.Add(gameObject.AddComponent<AudioSource>());

        // 各オーディオソースの設定
        foreach (var item in AudioSources)
        {
            item.playOnAwake = false;
            // BGM sources start silent; PlayBgm sets the volume directly and the fade-in coroutine
            // raises it from zero.
            item.volume = 0.0f;
            item.loop = true;
        }

        // SE用オーディオソースを設定
        SeAudioSource = gameObject.AddComponent<AudioSource>();
        // A separate source for effects, so one-shot sounds play apart from the BGM pair and their
        // volumes.
        SeAudioSource.playOnAwake = false;
        SeAudioSource.volume = 1.0f;
        SeAudioSource.loop = false;

        // オーディオクリップのリスト
        AudioClipDict = new Dictionary<string, AudioClip>();

        // AudioListenerが有効になっているものがない場合
        if (FindObjectsOfType(typeof(AudioListener)).All(o => !((AudioListener)o).enabled))
        {
            // 自身にAudioListenerを登録して音声を有効化する
            gameObject.AddComponent<AudioListener>();
        }
    }

    /// <summary>
    /// デバッグGUI表示用
    /// </summary>
    public void OnGUI()
    {
        if (DebugMode)
        {
            // Lists every cached clip, including any loaded as SE, each with a Play button that
            // goes through PlayBgm.
            if (AudioClipDict.Count == 0)
            {
                GUI.Box(new Rect(10, 10, 200, 50), "BGM Manager(Debug Mode)");
                GUI.Label(new Rect(10, 35, 80, 20), "Audio clips not found.");
            }
            else
            {
                // The box grows 25 pixels per clip; the three setting labels sit at y 30, 50 and
                // 70, clip rows start at y 100, and with 3 clips the two stop buttons land at y
                // 175 and 200.
                GUI.Box(new Rect(10, 10, 200, 150 + AudioClipDict.Count * 25), "BGM Manager(Debug Mode)");

                int num = 0;
                GUI.Label(new Rect(20, 30 + (num++ * 20), 180, 20), "Target Volume : " + TargetVolume.ToString("0.00"));
                GUI.Label(new Rect(20, 30 + (num++ * 20), 180, 20), "Time to Fade : " + TimeToFade.ToString("0.00"));
                GUI.Label(new Rect(20, 30 + (num++ * 20), 180, 20), "Crossfade Ratio : " + CrossFadeRatio.ToString("0.00"));

                // Counter reset so clip rows and the two stop buttons are placed on the 25-pixel
                // grid from row 0.
                num = 0;
                foreach (KeyValuePair<string, AudioClip> item in AudioClipDict)
                {
                    // Dictionary keys are the names the clips were requested by, so PlayBgm finds them.
                    bool playing = (CurrentAudioSource != null) && (CurrentAudioSource.clip == item.Value);

                    // 再生ボタン
                    if (GUI.Button(new Rect(20, 100 + (num * 25), 40, 20), "Play"))
                    {
                        PlayBgm(item.Key);
                    }
                    // X marks the clip on the current source; after StopBgm the fading source
                    // stays current with its clip until the fade ends, so it is still marked
                    // meanwhile.
                    string text = string.Format("[{0}] {1}", playing ? "X" : "_", item.Key);
                    GUI.Label(new Rect(70, 100 + (num++ * 25), 1000, 20), text);
                }

                if (GUI.Button(new Rect(20, 100 + (num++ * 25), 180, 20), "Stop"))
                {
                    StopBgm();
                }
                if (GUI.Button(new Rect(20, 100 + (num++ * 25), 180, 20), "Stop Immediately"))
                {
                    StopBgmImmediately();
                }
            }
        }
    }

    //---------------------------------------------------------
    #region 公開メソッド

    /// <summary>
    /// BGMを再生する
    /// </summary>
    public void PlayBgm(string bgmName)
    {
        // ミュートモードなら何もしない
        if (MuteMode)
        {
            return;
        }

        // Loads the clip from Resources on first use and caches it; an unknown name is logged and
        // the call does nothing.
        if (!isExistBgm(bgmName))
        {
            Debug.LogError(string.Format("BGM名[{0}]が見つかりません。", bgmName));
            return;
        }

        // BGM再生中なら処理を抜ける
        if ((CurrentAudioSource != null) && (CurrentAudioSource.clip == AudioClipDict[bgmName]))
        {
            // Requesting the clip already on the current source leaves it playing instead of
            // restarting it.
            return;
        }

        // フェードインアウトのコルーチンを止める
        stopFadeOut();
        // StopBgmImmediately below nulls CurrentAudioSource, so SubAudioSource then yields the
        // first of the two sources; the new clip starts there at TargetVolume with no fade, and
        // any source that was fading out stops at once.
        stopFadeIn();

        // 現在のBGMを止める
        StopBgmImmediately();

        // サブの方を現在のAudioSouceにする
        CurrentAudioSource = SubAudioSource;

        // BGMのClipを設定
        CurrentAudioSource.clip = AudioClipDict[bgmName];

        // 最終ボリューム値を反映する
        CurrentAudioSource.volume = TargetVolume;

        // BGM再生
        CurrentAudioSource.Play();
    }
    
    /// <summary>
    /// BGMのクロスフェード
    /// 現在のBGMをフェードアウトしながら、引数で渡すバックグラウンドミュージックをフェードインする
    /// </summary>
    public void PlayBgmCrossFade(string bgmName)
    {
        // ミュートモードなら何もしない
        if (MuteMode)
        {
            return;
        }

        // Same load-and-cache check as PlayBgm.
        if (!isExistBgm(bgmName))
        {
            Debug.LogError(string.Format("BGM名[{0}]が見つかりません。", bgmName));
            return;
        }

        // BGM再生中なら処理を抜ける
        if ((CurrentAudioSource != null) && (CurrentAudioSource.clip == AudioClipDict[bgmName]))
        {
            // Skips when the requested clip is already current, so repeated calls do not restart
            // the crossfade.
            return;
        }

        // フェードインアウトのコルーチンを止める
        stopFadeOut();
        // StopBgm then starts the fade-out while CurrentAudioSource still points at the old
        // source, so SubAudioSource afterwards picks the other one. If nothing is playing, StopBgm
        // does nothing and the first source is used.
        stopFadeIn();

        // 現在のBGMを止める
        StopBgm();

        // 遅延秒数を計算
        float firstWait = TimeToFade * (1.0f - CrossFadeRatio);

        // サブの方を現在のAudioSouceにする
        CurrentAudioSource = SubAudioSource;

        // BGMのClipを設定
        CurrentAudioSource.clip = AudioClipDict[bgmName];

        // フェードインのコルーチンを開始
        fadeInCoroutine = fadeIn(CurrentAudioSource, TimeToFade, 0.0f, TargetVolume, firstWait);
        // Fade-in starts from silence. Its start is delayed by
        // TimeToFade * (1 - CrossFadeRatio). With TimeToFade 1 and ratio 0.25 the new track waits
        // 0.75 s; with ratio 1 both fades run together.
        StartCoroutine(fadeInCoroutine);
    }

    /// <summary>
    /// BGMを止める(フェードアウト)
    /// </summary>
    public void StopBgm()
    {
        // 現在のBGMを止める(フェードアウト)
        if (CurrentAudioSource != null)
        {
            // フェードアウト後にBGMを止めるコルーチンを開始
            fadeOutCoroutine = fadeOut(CurrentAudioSource, TimeToFade, CurrentAudioSource.volume, 0.0f);
            // The handle is kept so a later play or stop call can cancel it. The fade starts from
            // the source's present volume, so stopping midway through a fade-in fades down from
            // where it got; CurrentAudioSource stays set until another call replaces or clears it.
            StartCoroutine(fadeOutCoroutine);
        }
    }

    /// <summary>
    /// BGMを止める(即座に停止)
    /// </summary>
    public void StopBgmImmediately()
    {
        // フェードインアウトのコルーチンをStop
        stopFadeOut();
        // Both fades are cancelled before stopping so no coroutine later changes volume or clip on
        // a stopped source; volumes are left as they were and the SE source is not touched.
        stopFadeIn();

        // 各AudioSouceを止める
        foreach (var item in AudioSources)
        {
            item.Stop();
        }

        // With no current source, PauseBgm, ResumeBgm and StopBgm do nothing, and the next play
        // call starts on the first source.
        CurrentAudioSource = null;
    }

    /// <summary>BGMをポーズする</summary>
    public void PauseBgm()
    {
        if (CurrentAudioSource != null)
        {
            // Only the current source is paused; after a crossfade the outgoing source keeps
            // fading.
            CurrentAudioSource.Pause();
        }
    }

    /// <summary>BGMを再開する</summary>
    public void ResumeBgm()
    {
        if (CurrentAudioSource != null)
        {
            // Resumes a source paused by PauseBgm from the point where it stopped.
            CurrentAudioSource.UnPause();
        }
    }

    #endregion

    //---------------------------------------------------------
    #region プライベートメソッド

    /// <summary>
    /// 指定したBGMをフェードインさせるコルーチン
    /// </summary>
    /// <param name="bgm">フェードインさせるBGM</param>
    /// <param name="timeToFade">フェードインさせる時間</param>
    /// <param name="fromVolume">開始ボリューム</param>
    /// <param name="toVolume">終了ボリューム</param>
    /// <param name="delay">開始までの遅延秒数</param>
    /// <returns>コルーチン</returns>
    private IEnumerator fadeIn(AudioSource bgm, float timeToFade, float fromVolume, float toVolume, float delay)
    {
        // WaitForSeconds counts scaled time; the source is not played until the delay ends, so it
        // stays silent meanwhile.
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }

        // The fade clock starts after the delay, so the whole timeToFade is spent rising.
        float startTime = Time.time;

        bgm.Play();

        while (true)
        {
            float spentTime = Time.time - startTime;

            // ボリュームを上げ切ったら終了
            if (spentTime > timeToFade)
            {
                bgm.volume = toVolume;

                // Clears its own handle so stopFadeIn has nothing left to stop; the exact toVolume
                // is set because frame steps rarely land on timeToFade.
                fadeInCoroutine = null;

                break;
            }

            float rate = spentTime / timeToFade;
            // Example: fromVolume 0, toVolume 0.8, timeToFade 1; at 0.5 s rate is 0.5 and volume
            // 0.4. The first pass runs before any yield, so the volume is set to fromVolume in the
            // same frame as Play.
            float vol = Mathf.Lerp(fromVolume, toVolume, rate);
            bgm.volume = vol;

            yield return null;
        }
    }

    /// <summary>
    /// 指定したBGMをフェードアウトさせるコルーチン
    /// </summary>
    /// <param name="bgm">フェードアウトさせるBGM</param>
    /// <param name="timeToFade">フェードアウトさせる時間</param>
    /// <param name="fromVolume">開始ボリューム</param>
    /// <param name="toVolume">終了ボリューム</param>
    /// <returns>コルーチン</returns>
    private IEnumerator fadeOut(AudioSource bgm, float timeToFade, float fromVolume, float toVolume)
    {
        float startTime = Time.time;

        while (true)
        {
            float spentTime = Time.time - startTime;

            // ボリュームを下げ切ったら終了
            if (spentTime > timeToFade)
            {
                // Once past the fade time the source is stopped and its clip removed, so the
                // same-clip checks and the debug marker no longer match it.
                bgm.volume = toVolume;
                bgm.Stop();
                bgm.clip = null;

                fadeOutCoroutine = null;

                break;
            }

            float rate = spentTime / timeToFade;
            float vol = Mathf.Lerp(fromVolume, toVolume, rate);
            // Same linear step as fadeIn, downward; from 0.6 over 1 s the volume is 0.3 at 0.5 s.
            bgm.volume = vol;

            yield return null;
        }
    }

    /// <summary>フェードインコルーチンを止める</summary>
    private void stopFadeIn()
    {
        if (fadeInCoroutine != null)
        {
            StopCoroutine(fadeInCoroutine);
        }

        // The field is nulled whether or not a coroutine was running, so calling this twice does
        // nothing extra.
        fadeInCoroutine = null;
    }

    /// <summary>フェードアウトコルーチンを止める</summary>
    private void stopFadeOut()
    {
        if (fadeOutCoroutine != null)
        {
            StopCoroutine(fadeOutCoroutine);
        }

        // Same as stopFadeIn, for the fade-out handle.
        fadeOutCoroutine = null;
    }

    #endregion

    //---------------------------------------------------------
    #region SE関連

    /// <summary>
    /// SEを再生する
    /// 
    /// PlayBgmとは独立しており、比較的ショートSEな効果音には
    /// このメソッドを使用する
    /// </summary>
    public void PlaySe(string seName, float pitch = 1.0f, float volume = 1.0f)
    {
        // ミュートモードなら何もしない
        if (MuteMode)
        {
            return;
        }

        if (!isExistSe(seName))
        {
            Debug.LogError(string.Format("SE名[{0}]が見つかりません。", seName));
            return;
        }

        // Every call sets pitch on the shared SE source, so leaving the argument out resets it to
        // 1. PlayOneShot lets effects overlap on this one source, with volume scaling each clip.
        SeAudioSource.pitch = pitch;

        // 指定したSEを再生
        SeAudioSource.PlayOneShot(AudioClipDict[seName], volume);
    }

    #endregion

    //---------------------------------------------------------
    #region 読み込み関連

    /// <summary>
    /// BGM音源が存在したらtrue
    /// </summary>
    private bool isExistBgm(string fileName)
    {
        // BGM and SE share one cache keyed by the requested name, so a name already loaded as SE
        // also passes this check.
        if (AudioClipDict.ContainsKey(fileName))
        {
            return true;
        }
        
        // Looked up at Audio/BGM/<name> under Resources; a miss is not cached, so each later call
        // with that name tries the load again.
        var bgm = Resources.Load<AudioClip>("Audio/BGM/" + fileName);
        if (bgm != null)
        {
            AudioClipDict.Add(fileName, bgm);
            return true;
        }

        return false;
    }

    /// <summary>
    /// SE音源が存在したらtrue
    /// </summary>
    private bool isExistSe(string fileName)
    {
        if (AudioClipDict.ContainsKey(fileName))
        {
            return true;
        }

        // Same as isExistBgm but under Audio/SE/; whichever of the two loads a name first decides
        // which clip that name maps to.
        var se = Resources.Load<AudioClip>("Audio/SE/" + fileName);
        if (se != null)
        {
            AudioClipDict.Add(fileName, se);
            return true;
        }

        return false;
    }

    /// <summary>
    /// BGM読み込み
    /// </summary>
    public void LoadBgm(string fileName)
    {
        // Preloads into the cache ahead of playback; the result is discarded, so a missing clip is
        // only reported when it is played.
        isExistBgm(fileName);
    }

    /// <summary>
    /// SE読み込み
    /// </summary>
    public void LoadSe(string fileName)
    {
        // SE counterpart of LoadBgm.
        isExistSe(fileName);
    }

    #endregion

    //---------------------------------------------------------
}

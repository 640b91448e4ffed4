/*
 * Plays every sound and music clip by name through one AudioManager in the scene, reached via the
 * static instance property. Start creates a looping music source and loads clips from AudioGroup
 * components on the same object into static name-keyed tables; before loading ends, PlayBackground
 * only remembers the name. Play starts a clip on a pooled source and publishes it in
 * lastUsedSource, which PlayIn3D uses to register it against a Transform. Each frame Update fades
 * and ducks the music and repositions registered 3D sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Tools;
using GameCore.UI.Common.Gizmos;
using GameCore.UI.Map;
using UnityEngine;
using UnityEngine.Audio;

namespace GameCore.Common.AudioSystem
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Backing field for instance; DumpSoundProgres reads it directly, so the instance getter
        /// must have run before that call.
        /// </summary>
        private static AudioManager instanceValue = null;

        /// <summary>
        /// Found lazily with FindObjectOfType on first use and cached; it stays null while no
        /// AudioManager exists in the scene.
        /// </summary>
        public static AudioManager instance
        {
            get
            {
                if (instanceValue == null)
                {
                    instanceValue = FindObjectOfType<AudioManager>();
                }
                return instanceValue;
            }
        }

        private bool awaken;

        public AudioMixer mainMixer;

        private List<AudioSource> sound_list = new List<AudioSource>();

        private AudioSource sound_background;

        private static Dictionary<AudioClip, string> clipsNameCache = new Dictionary<AudioClip, string>();
        private static Dictionary<AudioClip, AudioMixerGroup> clipMixerCache = new Dictionary<AudioClip, AudioMixerGroup>();
        /// <summary>
        /// Variant count per group name, computed on the first Play of that name and reused
        /// afterwards, including a count of zero.
        /// </summary>
        private static Dictionary<string, int> variantSoundsCache = new Dictionary<string, int>();
        /// <summary>
        /// Set by each successful Play; callers must read it right after Play, before another Play
        /// replaces it.
        /// </summary>
        public static AudioSource lastUsedSource;

        private float background_volume_current = 1;
        private float background_volume_dumper = 1;
        private float background_volume_undump_time = -1;
        private float background_volume_dumper_seconds = -1;
        private AudioClip bgActualClip;
        /// <summary>
        /// Music and sound clip tables keyed by clip name; ParseAudioClip adds with Add, so two
        /// clips with the same name make loading throw.
        /// </summary>
        private static Dictionary<string, AudioClip> dataBG = new Dictionary<string, AudioClip>();
        private static Dictionary<string, AudioClip> dataSND = new Dictionary<string, AudioClip>();
        /// <summary>
        /// True only once LoadData finishes; before that Update does nothing and PlayBackground
        /// defers its name.
        /// </summary>
        public static bool isLoaded = false;

        private float totalBGAudioDumper = 1;
        private float targetTotalBGAudioDumper = 1;

        private float bgAudioDumper = 0;
        private float bgAudioDumperFX = 1;
        private const float bgAudioDumperFX_min = 0.25f;
        private const float bgAudioDumperFX_speed = 2;

        [NonSerialized]
        public float timeOfDumpFx = 0;

        private static string startBgName = AudioList.BackgroundMain;
        private static string currentBgName = string.Empty;
        private float bgNextAmplutude = 0;

        /// <summary>
        /// Distance range over which UpdateSound3D fades a 3D sound from full to silent; the far
        /// end is widened by the per-clip distance effect.
        /// </summary>
        private const float minAudioDistance = 100f;
        private const float maxAudioDistance = 3000f;

        private static Camera cameraOfTargets = null;
        private static Camera cameraOfUI = null;

        private const float minPitchDistance = 50f;
        private const float maxPitchDistance = 500f;

        /// <summary>
        /// Far-distance multiplier per clip; a clip whose cached name equals a key fades out at
        /// 3000 × 1.5 = 4500 instead of 3000.
        /// </summary>
        private static Dictionary<string, float> dictionaryOfDistanceEffect = new Dictionary<string, float>
        {
            {"jack_foot_grass_", 1.5f},
            {"jack_foot_ground_", 1.5f},
            {"jack_foot_stone_", 1.5f},
            {"jack_foot_wood_", 1.5f},
            {"mary_foot_grass_", 1.5f},
            {"mary_foot_ground_", 1.5f},
            {"mary_foot_stone_", 1.5f},
            {"mary_foot_wood_", 1.5f}
        };

        /// <summary>
        /// Exponent applied to the distance fade; a fade value of 0.5 becomes 0.5^7 ≈ 0.0078.
        /// </summary>
        private const float distanceFactor = 7f;

        private Dictionary<string, float> bgDictSoundPositions = new Dictionary<string, float>();

        /// <summary>
        /// listOfSources3D gives UpdateSounds3D a stable order to walk, and dictOfSources3D holds
        /// the Transform each source follows.
        /// </summary>
        private static List<AudioSource> listOfSources3D = new List<AudioSource>();

        private static Dictionary<AudioSource, Transform> _dictOfSources3D;
        private static Dictionary<AudioSource, Transform> dictOfSources3D { get { return _dictOfSources3D ?? (_dictOfSources3D = new Dictionary<AudioSource, Transform>()); } }

        /// <summary>
        /// Returns the first idle pooled source after resetting loop, pan, volume and pitch, which
        /// earlier 3D or looping use may have changed. With a group name, a busy source whose clip
        /// name contains it makes the method return null, though only busy sources met before the
        /// first idle one are checked. With no idle source, a new child source is created and added
        /// to the pool.
        /// </summary>
        private static AudioSource GetFreeSource(string clipGroupName)
        {
            foreach (var source in instance.sound_list)
            {
                if (!source.isPlaying)
                {
                    source.loop = false;
                    source.panStereo = 0;
                    source.volume = 1;
                    source.pitch = 1;
                    return source;
                }
                if(!string.IsNullOrEmpty(clipGroupName) && source.clip.name.Contains(clipGroupName))
                    return null;
            }

            var obj = new GameObject("sound#" + instance.sound_list.Count, typeof(AudioSource));
            obj.transform.parent = instance.transform;
            var newSource = obj.GetComponent<AudioSource>();
            newSource.loop = false;
            newSource.panStereo = 0;
            newSource.volume = 1;
            newSource.pitch = 1;
            instance.sound_list.Add(newSource);

            return newSource;
        }

        /// <summary>
        /// The background source must exist before Init, because LoadData's PlayBackground call
        /// returns early without it. The later PlayBackground call usually finds the same name
        /// already current and only resumes the source if stopped.
        /// </summary>
        public void Start()
        {
            if (awaken)
            {
                return;
            }
            awaken = true;

            Debug.Log("AudioManager.Awake");
            Application.runInBackground = true;
            Screen.sleepTimeout = (int) SleepTimeout.NeverSleep;

            var go = new GameObject("background", typeof(AudioSource));
            go.transform.parent = gameObject.transform;
            sound_background = go.GetComponent<AudioSource>();
            sound_background.loop = true;

            Init();
            PlayBackground(AudioList.BackgroundMain);
            mainMixer.SetFloat("master", 1);
        }

        private void Update()
        {
            if(!isLoaded) return;
            UpdateBgMusic();
            UpdateSounds3D();
        }


        /// <summary>
        /// Silences master, then loads clips; any exception, such as a duplicate clip name, is
        /// logged and leaves isLoaded false.
        /// </summary>
        public void Init()
        {
            Debug.Log("AudioManager.Init");
            try
            {        
                SetVolume("master", 0);
                LoadData();
                Debug.Log("AudioManager.Init finished");
            }
            catch (Exception ex)
            {
                Debug.Log("AudioManager.Init error");
                Debug.LogError("FATAL ERROR: " + ex.Message);
            }
        }

        /// <summary>
        /// Restores master to full and applies the saved music and sound levels; the game channel
        /// stays silenced until SetGameState(true).
        /// </summary>
        public void StartUp()
        {
            SetVolume("master", 1);
            SetVolume("music", BackgroundVolume);
            SetVolume("sound", SoundsVolume);
            SetGameState(false); 
        }

        /// <summary>
        /// Clamps to 0.001..1 and writes 20 × the natural log to the exposed mixer parameter: 1
        /// gives 0, 0.75 about -5.75, and 0 (clamped to 0.001) about -138.2. It returns the clamped
        /// value for storing.
        /// </summary>
        public static float SetVolume(string channel, float volume)
        {
            volume = Mathf.Clamp(volume, 0.001f, 1f);
            instance.mainMixer.SetFloat(channel, Mathf.Log(volume) * 20);
            return volume;
        }

        public static void SetGameState(bool game)
        {
            SetVolume("game", game ? 1 : 0);
        }

       public static void Mute(bool mute)
        {
            SetVolume("master", mute ? 0 : 1);
        }

        /// <summary>
        /// The Bonfire placeholder name is registered only after loading, so SoundPlaceholder
        /// components that awake earlier play nothing.
        /// </summary>
        private void LoadData()
        {
            foreach (var data in GetComponents<AudioGroup>())
                foreach (var snd in data.sounds)
                {
                    if(snd == null)
                        continue;
                    ParseAudioClip(snd, data.mixerGroup, data.isMusic);
                }
            isLoaded = true;
            if (startBgName != null)
                PlayBackground(startBgName);
            SoundPlaceholder.InitSound(SoundPlaceholderEnum.Bonfire, AudioList.Bonfire);
        }

        /// <summary>
        /// Music clips go to dataBG only, sounds to dataSND and the name cache; each clip gets its
        /// mixer group so playback can route it.
        /// </summary>
        private static void ParseAudioClip(AudioClip clip, AudioMixerGroup mixerGroup, bool isBG)
        {
            if(clip == null)
                return;
            if(isBG)
                dataBG.Add(clip.name, clip);
            else
            {
                dataSND.Add(clip.name, clip);
                clipsNameCache.Add(clip, clip.name);
            }
            clipMixerCache.Add(clip, mixerGroup);
        }

        /// <summary>
        /// Uses the exact clip name if present; otherwise it counts consecutive variants name_1,
        /// name_2 and so on and picks one at random. Example: with menu_click_1 to menu_click_3
        /// loaded, the count is 3 and Next(1, 4) yields 1, 2 or 3. Returns false when no clip
        /// matches, no source is free, or an exception is caught and logged.
        /// </summary>
        public static bool Play(string clipGroupName, float V_delay = 0f, bool soundCanMultiplePlayOnTime = true)
        {
            var newClipGroupName = clipGroupName;

            try
            {
                if (!dataSND.ContainsKey(newClipGroupName))
                {
                    var soundAndRandomVariants = 0;

                    if (!variantSoundsCache.ContainsKey(clipGroupName))
                    {
                        // Counting stops at the first gap, so with _1, _2 and _4 only two variants
                        // are used.
                        while (dataSND.ContainsKey(clipGroupName + "_" + (soundAndRandomVariants + 1)))
                        {
                            ++soundAndRandomVariants;
                        }
                        variantSoundsCache[clipGroupName] = soundAndRandomVariants;
                    }
                    else
                    {
                        soundAndRandomVariants = variantSoundsCache[clipGroupName];
                    }

                    if (soundAndRandomVariants > 0)
                    {
                        newClipGroupName += "_" + new System.Random().Next(1, soundAndRandomVariants + 1);
                    }
                }

                if (dataSND.ContainsKey(newClipGroupName))
                {
                    // With multiple play disabled, the plain group name is checked, so any playing
                    // variant of it can block a new start.
                    var source = GetFreeSource(!soundCanMultiplePlayOnTime ? clipGroupName : null);
                    if(source == null)
                        return false;
                    var clip = dataSND[newClipGroupName];
                    source.outputAudioMixerGroup = clipMixerCache[clip];
                    source.clip = clip;
                    source.PlayDelayed(V_delay);
                    lastUsedSource = source;
                    return true;
                }

                Debug.Log("Звук не найден: " + newClipGroupName);
            }
            catch (Exception ex)
            {
                Debug.LogError("System.Exception ex = " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// The source then follows transform every frame until it stops or transform is gone or
        /// inactive.
        /// </summary>
        public static bool PlayIn3D(string name, Transform transform, float delay = 0f, bool soundCanMultiplePlayOnTime = true)
        {
            if (Play(name, delay, soundCanMultiplePlayOnTime))
            {
                AddSound3D(lastUsedSource, transform);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Places the sound at distance along angle direction from transform, on a temporary object
        /// fixed at that point. After the object is destroyed at 1.5 s, the next update sees a null
        /// target and stops the source.
        /// </summary>
        public static bool PlayInPseudo3D(string name, Transform transform, float direction, float distance, float delay = 0f, bool soundCanMultiplePlayOnTime = true)
        {
            var dir = Point.FromAngle(direction) * distance;
            if (Play(name, delay, soundCanMultiplePlayOnTime))
            {
                var go = new GameObject();
                go.transform.position = transform.position + GeomUtils.Convert2DToTopDown(dir);
                AddSound3D(lastUsedSource, go.transform);
                Destroy(go, 1.5f);
                return true;
            }
            return false;
        }

        public static float SoundsVolume
        {
            get { return PlayerPrefs.GetFloat("AudioManager_EffectsVolume", 0.75f); }
            set
            {
                var volume = SetVolume("sound", value);
                PlayerPrefs.SetFloat("AudioManager_EffectsVolume", volume);
            }
        }

        /// <summary>
        /// Registered 3D sources are removed on the next 3D update, because they are no longer
        /// playing.
        /// </summary>
        public static void DumpAllSounds()
        {
            foreach (var source in instance.sound_list)
                source.Stop();
            instance.sound_background.Stop();
        }

        public static void DumpSoundProgres(AudioSource source, float time)
        {
            instanceValue.StartCoroutine(instanceValue.DumpSoundProcess(source, time));
        }

        /// <summary>
        /// Lerps from the starting volume, e.g. with time 2 the volume is half after 1 s. It ends
        /// early if the source stops, and Stop runs either way; a time of 0 stops at once.
        /// </summary>
        private IEnumerator DumpSoundProcess(AudioSource source, float time)
        {
            float timer = 0;
            float volume = source.volume;
            while (timer < time && source.isPlaying)
            {
                source.volume = Mathf.Lerp(volume, 0, timer / time);
                timer += Time.deltaTime;
                yield return 0;
            }
            source.Stop();
            yield break;
        }


        public static float BackgroundVolume
        {
            get { return PlayerPrefs.GetFloat("AudioManager_BackgroundVolume", 0.75f); }
            set
            {
                var volume = SetVolume("music", value);
                PlayerPrefs.SetFloat("AudioManager_BackgroundVolume", volume);
            }
        }

        /// <summary>
        /// Before loading, only the latest name is kept, for LoadData to play. Asking for the
        /// current name again resumes the source if it stopped. A new name becomes current and its
        /// clip goes to SetBgMusic for UpdateBgMusic to fade in; a name missing from dataBG throws.
        /// </summary>
        public static void PlayBackground(string nameKey)
        {
            if (!isLoaded)
            {
                startBgName = nameKey;
                return;
            }

            if (string.Compare(currentBgName, nameKey) == 0)
            {
                if (instance.sound_background != null && !instance.sound_background.isPlaying)
                {
                    instance.sound_background.Play();
                }
                return;
            }
            currentBgName = nameKey;

            if (dataBG.ContainsKey(nameKey))
            {
                if (instance.sound_background == null)
                    return;
                instance.SetBgMusic(dataBG[nameKey], minAudioDistance);
            }
            else
            {
                throw new Exception("no music with name " + nameKey);
            }
        }

        /// <summary>
        /// Only records the target clip; a clip named like the current target is ignored. An
        /// amplitude of 100 stores 1 in bgNextAmplutude.
        /// </summary>
        private void SetBgMusic(AudioClip newClip, float amplitude)
        {
            if (bgActualClip == null || bgActualClip.name != newClip.name)
            {
                bgActualClip = newClip;
                bgNextAmplutude = amplitude * 0.01f;
            }
        }


        public static void SetTimeOfDumpFx(float val)
        {
            if (instance.timeOfDumpFx < val)
                instance.timeOfDumpFx = val;
        }

        /// <summary>
        /// Sets the overall music target; values below 1 also cancel ducking in UpdateBgMusic.
        /// </summary>
        public static void DumpBGMusic(float val)
        {
            if(instance == null)
                return;
            instance.targetTotalBGAudioDumper = val;
        }

        /// <summary>
        /// Music volume is the product of a crossfade factor, a ducking factor and an overall
        /// factor. Example: fully faded in (1), ducked to 0.25, overall 1 gives volume 0.25.
        /// </summary>
        private void UpdateBgMusic()
        {
            if (sound_background.clip == bgActualClip)
            {
                bgAudioDumper += Time.smoothDeltaTime;
                if (bgAudioDumper > 1.0f)
                    bgAudioDumper = 1.0f;
            }
            else
            {
                // Fades out over about one second before swapping, since the factor falls by
                // smoothDeltaTime per frame from at most 1.
                bgAudioDumper -= Time.smoothDeltaTime;
                if (bgAudioDumper < 0.0f)
                {
                    bgAudioDumper = 0.0f;
                    // At silence, the outgoing clip's position is saved by name. The target clip
                    // is then switched in with its mixer group, resumed from its own saved
                    // position, and played.
                    if (bgActualClip != null)
                    {
                        string cahcedClipName = null;
                        if (sound_background.clip != null)
                        {
                            if (!clipsNameCache.TryGetValue(sound_background.clip, out cahcedClipName))
                            {
                                cahcedClipName = sound_background.clip.name;
                                clipsNameCache.Add(sound_background.clip, cahcedClipName);
                            }
                            if (bgDictSoundPositions.ContainsKey(cahcedClipName))
                                bgDictSoundPositions[cahcedClipName] = sound_background.time;
                            else
                                bgDictSoundPositions.Add(cahcedClipName, sound_background.time);
                        }
                        sound_background.outputAudioMixerGroup = clipMixerCache[bgActualClip];
                        sound_background.clip = bgActualClip;
                        if (sound_background.clip != null)
                        {
                            if (!clipsNameCache.TryGetValue(sound_background.clip, out cahcedClipName))
                            {
                                cahcedClipName = sound_background.clip.name;
                                clipsNameCache.Add(sound_background.clip, cahcedClipName);
                            }
                            if (bgDictSoundPositions.ContainsKey(cahcedClipName))
                                sound_background.time = bgDictSoundPositions[cahcedClipName];
                        }
                        // A saved position past 90% of the length restarts the clip, e.g. 95 s
                        // into a 100 s clip goes back to 0.
                        if (sound_background.clip != null && sound_background.time > ((float)0.9 * sound_background.clip.length))
                            sound_background.time = 0f;
                        sound_background.Play();
                    }
                }
            }
            if (targetTotalBGAudioDumper >= 1)
            {
                

                if (timeOfDumpFx > 0)
                {
                    timeOfDumpFx -= Time.deltaTime;

                    // Ducking ends once the remaining time is below twice the gap to full level;
                    // at the 0.25 floor that gap is 0.75, so it ends with 1.5 s left. Ducking
                    // falls and recovers at 2 per second.
                    if(timeOfDumpFx < (1-bgAudioDumperFX)*2 )
                    {
                        timeOfDumpFx = 0;
                    }
                    else if(bgAudioDumperFX > bgAudioDumperFX_min)
                    {
                        bgAudioDumperFX -= 2*Time.deltaTime;
                        if (bgAudioDumperFX<bgAudioDumperFX_min)
                            bgAudioDumperFX = bgAudioDumperFX_min;
                    }


                }
                else
                {
                    timeOfDumpFx = 0;
                    bgAudioDumperFX += 2 * Time.deltaTime;
                  
                        
                    if(bgAudioDumperFX > 1)
                    {
                        bgAudioDumperFX = 1;
                    }
                }
            }
            else
            {
                timeOfDumpFx = 0;
                bgAudioDumperFX = 1;
            }
            // Moves toward the target at 3 per second, e.g. from 1 to 0.4 in 0.2 s.
            if (totalBGAudioDumper > targetTotalBGAudioDumper)
            {
                
                totalBGAudioDumper -= Time.deltaTime*3;
                if (totalBGAudioDumper < targetTotalBGAudioDumper)
                    totalBGAudioDumper = targetTotalBGAudioDumper;
            }
            else if (totalBGAudioDumper < targetTotalBGAudioDumper)
            {
                totalBGAudioDumper += Time.deltaTime*3;
                if (totalBGAudioDumper > targetTotalBGAudioDumper)
                    totalBGAudioDumper = targetTotalBGAudioDumper;
            }

            sound_background.volume = bgAudioDumper*bgAudioDumperFX* totalBGAudioDumper;
        }


        /// <summary>
        /// Does nothing until the map UI is ready. A stopped source, or a missing or inactive
        /// target, unregisters and stops the source. The target's offset from the UI audio pointer
        /// drives volume and stereo pan; both cameras are found once and kept in static fields.
        /// </summary>
        public static void UpdateSound3D(AudioSource source, Transform target)
        {
            if(!UIMap.isReady)
                return;
            if (!source.isPlaying || target == null || !target.gameObject.activeInHierarchy)
            {
                RemoveSound3D(source);
                return;
            }

            string cahcedClipName = string.Empty;

            if (!clipsNameCache.TryGetValue(source.clip, out cahcedClipName))
            {
                cahcedClipName = source.clip.name;
                clipsNameCache.Add(source.clip, cahcedClipName);
            }

            if (cameraOfTargets == null)
            {
                cameraOfTargets = NGUITools.FindCameraForLayer(target.gameObject.layer);
            }

            if (cameraOfUI == null)
            {
                cameraOfUI = GameObject.Find("/UI Root/Camera").GetComponent<Camera>();
            }

            var delta = UIFollowTarget.GetActualPosition(cameraOfTargets, cameraOfUI, target, UIMap.inst.trAudioPointer);
            var volumePitch = MathUtils.FloatLerp(delta.magnitude, minPitchDistance, maxPitchDistance);
            // Applied only as a volume multiplier, 1 - 0.25 × volumePitch, so 0.75 when
            // volumePitch is 1.
            var pitch = 1 - bgAudioDumperFX_min*volumePitch;

            float distanceEffect = 1f;
            if (dictionaryOfDistanceEffect.ContainsKey(cahcedClipName))
            {
                distanceEffect = dictionaryOfDistanceEffect[cahcedClipName];
            }

            // The distance fade runs from minAudioDistance to the far distance scaled by the
            // clip's effect, is raised to the power 7, and is multiplied by the factor above.
            source.volume = Mathf.Pow(MathUtils.FloatLerp(delta.magnitude, minAudioDistance, maxAudioDistance*distanceEffect, 1, 0), distanceFactor)*pitch;

            // Pan is x/y of the offset, negated when y is negative, clamped to -1..1, then scaled
            // by volumePitch; e.g. offset (30, -60) gives -0.5, flipped to 0.5.
            var sideVolume = delta.x/delta.y;
            if (delta.y < 0)
                sideVolume *= -1;
            if (sideVolume > 1)
                sideVolume = 1;
            if (sideVolume < -1)
                sideVolume = -1;
            source.panStereo = sideVolume*volumePitch;
        }

        public static void AddSound3D(AudioSource source, Transform target)
        {
            AddSound3D(source, target, true);
        }

        /// <summary>
        /// An already registered source is retargeted; otherwise it is registered only when
        /// isFollow is true. Either way it is positioned once now.
        /// </summary>
        public static void AddSound3D(AudioSource source, Transform target, bool isFollow)
        {
            if (!source.isPlaying || target == null || !target.gameObject.activeInHierarchy)
            {
                RemoveSound3D(source);
                return;
            }
            if (listOfSources3D.Contains(source))
            {
                dictOfSources3D[source] = target;
            }
            else if(isFollow)
            {
                listOfSources3D.Add(source);
                dictOfSources3D.Add(source, target);
            }

            UpdateSound3D(source, target);
        }

        /// <summary>
        /// Clears loop, then stops and unregisters only sources in the 3D list; other sources keep
        /// playing.
        /// </summary>
        public static void RemoveSound3D(AudioSource source)
        {
            if (listOfSources3D.Contains(source))
            {
                source.loop = false;
                source.Stop();
                listOfSources3D.Remove(source);
                dictOfSources3D.Remove(source);
            }

        }

        private static void UpdateSounds3D()
        {
            // Walks backwards because UpdateSound3D can remove the current entry.
            for (var i = listOfSources3D.Count - 1; i >= 0; i--)
            {
                Transform trg;
                if(!dictOfSources3D.TryGetValue(listOfSources3D[i], out trg))
                    continue;
                UpdateSound3D(listOfSources3D[i], trg);
            }
        }
    }
}

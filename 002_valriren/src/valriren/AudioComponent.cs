/*
 * Plays a unit's sound effects and voice lines in response to its unit events. Initialize sets up
 * two AudioSources, one for effects and one for speech, and builds lookup tables from the
 * serialized audios and speakAudios lists. OnEnable subscribes OnUnitEvent, which passes each
 * event first to the effect lookup and then to the voice logic. Voice lines are gated by
 * enableUnitSpeak and by cooldown and state fields that persist across spawns, and each line is
 * picked at random from the configured clips.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(AudioSource))]
    public class AudioComponent : BaseUnitComponent
    {
        #region 单位音效

        public enum UnitSpeakType
        {
            Default,
            MoveAttackCommand,   //攻击性移动
            ForceMoveCommand,    //强制移动
            LowHp,               //Hp过低
            Selected_Normal,     //单位单选时播放的语音(做兼容，Normal类型播放优先级最低，考虑是否区分建筑和普通单位，只有3种类型，且不能同时播)
            Selected_Moving,     //单位单选时移动状态
            Selected_Attacking,  //单位单选时攻击状态
            Selected_UsingSkill, //单位单选时技能状态
        }

        #endregion

        public AudioConfig[] audios;

        /// <summary>
        /// 单位音效列表，可以通过索引访问到
        /// 需要把数据都存储到prefab中
        /// </summary>
        [HideInInspector]
        public List<AudioConfig> sfxAudios;               //单位音效集合

        /// <summary>
        /// 技能音效的音量
        /// </summary>
        [Range(0f, 2f)]
        public float skillVolumn = 1f;

        /// <summary>
        /// 是否可以说话，英雄头像TD和ingame选中界面加重，无地面单位的状态
        /// </summary>
        public bool enableUnitSpeak;

        protected AudioSource[] audioSource;              //0号表示事件音效使用，1号表示语音使用
        protected Dictionary<UnitEvent, AudioConfig> m_events;  //单位事件，方便快速查找

        #region 语音相关
        [HideInInspector]
        public List<SpeakAudioConfig> speakAudios = new List<SpeakAudioConfig>();     //语音音效集合
        protected Dictionary<UnitSpeakType, SpeakAudioConfig> speakAudiosDict = new Dictionary<UnitSpeakType, SpeakAudioConfig>(); //根据语音类型存储当前默认语音的索引,是为了保证存储的语音顺序对应最新版2016/12/31
        /// <summary>
        /// Compared against unit.battle.hpPercent; a hit while below it can trigger the LowHp line.
        /// </summary>
        protected float lowHpPercent = 0.35f;                         //低血量触发语音的百分比

        /// <summary>
        /// Cooldown in seconds shared by command voice lines and selection voice lines, each of
        /// which keeps its own timestamp.
        /// </summary>
        protected float sameCommandSpeakCd = 3f;                            //发出同类型语音的cd时间值,再说话时的cd
        private float preCommandSpeakTime = -1f;                          //前一次语音开始时的时间值
        private float preSelecetedSpeakTime = -1f;                          //前一次语音开始时的时间值，选中时的cd
        private UnitCommandType preCommandType;                           //前一次语音类型
        /// <summary>
        /// Set to true once the LowHp line plays. Nothing in this class clears it, so that line
        /// plays at most once per component.
        /// </summary>
        private bool preLowHpState;                                       //前一次hp低状态
        public UnitSpeakType preSpeakType = UnitSpeakType.Default;          //前一个speaktype的类型
        #endregion

        #region properties
        /// <summary>
        /// Both accessors return null until Initialize has filled both slots, so playback before
        /// then is skipped.
        /// </summary>
        protected AudioSource sfxAudioSource
        {
            get
            {
                return audioSource == null || audioSource.Length < 2 ? null : audioSource[0];
            }
        }

        protected AudioSource speakAudioSource
        {
            get
            {
                return audioSource == null || audioSource.Length < 2 ? null : audioSource[1];
            }
        }
        #endregion

        public AudioComponent()
        {
            sfxAudios = new List<AudioConfig>();
        }

        protected override void Initialize()
        {
            base.Initialize();

            audioSource = new AudioSource[2];
            // Existing AudioSource components are reused before new ones are added. For example,
            // one existing source becomes the effect channel and a new one is added for speech;
            // with more than two, only the first two are taken. Initialize runs again on each pool
            // spawn, and those later runs find the two sources already present and add none.
            AudioSource[] _source = GetComponents<AudioSource>();
            if (_source == null || _source.Length == 0)
            {
                audioSource[0] = gameObject.AddComponent<AudioSource>();
                audioSource[1] = gameObject.AddComponent<AudioSource>();
            }
            else if (_source.Length == 1)
            {
                audioSource[0] = _source[0];
                audioSource[1] = gameObject.AddComponent<AudioSource>();
            }
            else if (_source.Length >= 2)
            {
                audioSource[0] = _source[0];
                audioSource[1] = _source[1];
            }

            // Both channels use linear rolloff up to the configured distance and no Doppler shift.
            audioSource[0].maxDistance = audioSource[1].maxDistance = SiegeConfig.soundMaxDistance;
            audioSource[0].dopplerLevel = audioSource[1].dopplerLevel = 0;
            audioSource[0].rolloffMode = audioSource[1].rolloffMode = AudioRolloffMode.Linear;

            m_events = new Dictionary<UnitEvent, AudioConfig>();
            for (int i = 0; i < audios.Length; i++)
            {
                AudioConfig ac = audios[i];
                // If several configs share an event, the first one in audios wins.
                if (!m_events.ContainsKey(ac.unitEvent))
                    m_events.Add(ac.unitEvent, ac);
            }

            InitSpeakAudio();
        }

        protected override void CleanUp()
        {
            base.CleanUp();

            // Speech stays off after a despawn until something sets enableUnitSpeak again;
            // Initialize does not turn it on.
            enableUnitSpeak = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (unit != null)
                unit.UnitEventCallback += OnUnitEvent;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (unit != null)
                unit.UnitEventCallback -= OnUnitEvent;
        }

        private void PlaySound(AudioConfig audioConfig)
        {
            // Only this overload checks the effect mute setting; the public overloads below play
            // regardless of it.
            if (SoundManager.IsSFXMuted())
            {
                return;
            }
            if (audioSource != null && audioConfig!=null&& audioConfig.clip != null)
            {
                AudioClip acl = audioConfig.clip;
                PlaySound(sfxAudioSource, acl, audioConfig.volumn, audioConfig.replacePlaying);
            }
        }

        /// <summary>
        /// 直接播放指定的音频资源
        /// 适用于SoundTable的情况，剥离对SoundTable的直接引用
        /// 只能播放sfxAudioSource类型的音频
        /// </summary>
        /// <param name="clip"></param>
        /// <param name="volumn"></param>
        /// <param name="replace"></param>
        public void PlaySound(AudioClip clip, float volumn = 1f, bool replace = false)
        {
            PlaySound(sfxAudioSource, clip, volumn, replace);
        }

        public void PlaySound(AudioSource audioSource, AudioClip clip, float volumn = 1f, bool replace = false)
        {
            if (audioSource == null || clip==null)
            {
                return;
            }

            // Volume is set on the source itself, so it also applies to anything already playing
            // on it.
            audioSource.volume = volumn;
            // Replacing restarts the source with the new clip; otherwise PlayOneShot layers the
            // clip over what is playing.
            if (replace)//播放替换当前的声音
            {
                audioSource.clip = clip;
                audioSource.Play();
                return;
            }
            audioSource.PlayOneShot(clip);
        }

        private void OnUnitEvent(UnitEventInfo info)
        {
            // Every event is offered to both paths; events with no configured sound or voice do
            // nothing.
            HandleEventSfx(info);
            HandleUnitSpeak(info);
        }

        protected void HandleEventSfx(UnitEventInfo info)
        {
            PlaySound(GetEventClip(info.unitEvent));
        }

        #region 单位声音播放
        private AudioConfig GetEventClip(UnitEvent e)
        {
            // Returns null for events without a config, and PlaySound then ignores it.
            AudioConfig clip = null;
            if (m_events.ContainsKey(e))
                clip = m_events[e];
            return clip;
        }

        #endregion

        #region 语音播放
        private void InitSpeakAudio()
        {
            speakAudiosDict.Clear();
            foreach (SpeakAudioConfig cfg in speakAudios)
            {
                // The first config for each speak type wins, the same rule used for event sounds.
                if (!speakAudiosDict.ContainsKey(cfg.speakType))
                    speakAudiosDict.Add(cfg.speakType, cfg);
            }
        }

        /// <summary>
        /// 单位语音播放
        /// </summary>
        /// <param name="info"></param>
        private void HandleUnitSpeak(UnitEventInfo info)
        {
            if (!enableUnitSpeak)
                return;

            switch (info.unitEvent)
            {
                case UnitEvent.UnitCommand:
                case UnitEvent.MovingToNewPos:
                    // A command speaks when its type differs from the last spoken one or when the
                    // cooldown has passed. For example, MoveAttack at t=10 speaks, another
                    // MoveAttack at t=11 is silent, and one at t=13.5 speaks, while ForceMove at
                    // t=11 speaks at once.
                    UnitCommandType cmdType = unit.currentCommand.commandType;
                    bool isCommandTimeout = (PvpTime.time - preCommandSpeakTime) > sameCommandSpeakCd;

                    if (cmdType != preCommandType || isCommandTimeout)
                    {
                        if (cmdType == UnitCommandType.MoveAttack)
                        {
                            PlaySpeakAudio(UnitSpeakType.MoveAttackCommand);
                            preCommandType = cmdType;
                        }
                        else if (cmdType == UnitCommandType.ForceMove)
                        {
                            PlaySpeakAudio(UnitSpeakType.ForceMoveCommand);
                            preCommandType = cmdType;
                        }

                        // The timestamp is taken whenever the gate passes, even for command types
                        // with no line. So such a command at t=12 also silences a repeated
                        // MoveAttack at t=14.
                        preCommandSpeakTime = PvpTime.time;
                    }
                    break;
                case UnitEvent.GetHit:
                    if (preLowHpState)
                        break;

                    // For example, hpPercent 0.3 is below 0.35 and triggers the line, while 0.35
                    // itself does not.
                    bool isLowHp = unit != null && unit.battle != null && unit.battle.hpPercent < lowHpPercent;
                    if (isLowHp)
                    {
                        PlaySpeakAudio(UnitSpeakType.LowHp);
                        preLowHpState = isLowHp;
                    }
                    break;
                case UnitEvent.UnitSelectedStateChange:
                    // Selection events are expected to carry a bool as their first datum;
                    // deselection plays nothing and leaves the cooldown untouched.
                    bool isSelected = (bool)info.eventData[0];
                    bool isSelecedTimeout = (PvpTime.time - preSelecetedSpeakTime) > sameCommandSpeakCd;
                    if (isSelected)//选中的语音播放，是否需要cd控制，单位单选时播放的语音(做兼容，Normal类型播放优先级最低，考虑是否区分建筑和普通单位，只有3种类型，且不能同时播)
                    {
                        if (isSelecedTimeout)//防止CD时间内选中单位重复播放
                        {
                            // The line is chosen by state in this order: moving, then attacking,
                            // then using a skill, then the normal line.
                            if (unit.isMoving)
                                PlaySpeakAudio(UnitSpeakType.Selected_Moving);
                            else if (unit.isAttacking)
                                PlaySpeakAudio(UnitSpeakType.Selected_Attacking);
                            else if (unit.isUsingSkill)
                                PlaySpeakAudio(UnitSpeakType.Selected_UsingSkill);
                            else
                                PlaySpeakAudio(UnitSpeakType.Selected_Normal);

                            preSelecetedSpeakTime = PvpTime.time;
                        }
                    }

                    break;
            }
        }

        private void PlaySpeakAudio(SpeakAudioConfig config)
        {
            // Null, missing or empty configs play nothing and leave preSpeakType unchanged.
            if (config == null || config.clips == null || config.clips.Count == 0)
                return;
            preSpeakType = config.speakType;

            // The int upper bound is exclusive, so any clip index can be chosen. A null clip, such
            // as the placeholder from SpeakAudioConfig's constructor, plays nothing, but
            // preSpeakType is still updated.
            int randomIdx = Random.Range(0, config.clips.Count);
            AudioClip clip = config.clips[randomIdx];
            // Speech always replaces whatever the speech channel is playing.
            PlaySound(speakAudioSource, clip, config.volumn, true);
        }

        private void PlaySpeakAudio(UnitSpeakType speakType)
        {
            PlaySpeakAudio(GetSpeadAudio(speakType));
        }

        private SpeakAudioConfig GetSpeadAudio(UnitSpeakType speakType)
        {
            SpeakAudioConfig config = null;
            speakAudiosDict.TryGetValue(speakType, out config);

            return config;
        }

        /// <summary>
        /// 语音类型个数，考察预留空位
        /// </summary>
        public int SpeakAudioTypeCount
        {
            get
            {
                // Subtracting one leaves out Default, which has no voice line; with the eight
                // values above, the count is seven.
                return System.Enum.GetValues(typeof(UnitSpeakType)).Length - 1;
            }
        }

        /// <summary>
        /// 获取默认的speakAudio,起到填充占位的作用
        /// </summary>
        public void InitDefaultSpeadAudio()
        {
            // Rebuilds speakAudios as one entry per non-Default type in enum order. It keeps the
            // first existing config for each type, fills gaps with placeholders and drops
            // duplicate configs for a type.
            InitSpeakAudio();
            List<SpeakAudioConfig> tempLst = new List<SpeakAudioConfig>();
            var values = System.Enum.GetValues(typeof(UnitSpeakType)) as UnitSpeakType[];
            for (int i = 0, iMax = values.Length; i < iMax; i++)
            {
                if (values[i] == UnitSpeakType.Default)
                    continue;

                SpeakAudioConfig config = GetSpeadAudio(values[i]);
                if (config != null)
                    tempLst.Add(config);
                else
                    tempLst.Add(new SpeakAudioConfig(values[i]));
            }

            speakAudios = tempLst;
        }
        #endregion
    }
}

/*
 * Serializable data for AudioComponent: one event-to-clip entry per sound effect, and one
 * speak-type entry holding alternative voice clips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    #region 单位声音

    [Serializable]
    public class AudioConfig
    {
        public UnitEvent unitEvent;
        public AudioClip clip;
        [Range(0f, 2f)]
        public float volumn = 0.2f;
        public bool replacePlaying = true;      //是否替换当前正在播放的声音，适用于步兵的攻击事件，等类似需要突然播放或者重播
    }

    #endregion

    #region 单位语音

    [Serializable]
    public class SpeakAudioConfig
    {
        public AudioComponent.UnitSpeakType speakType;//根据此项来调用语音
        public List<AudioClip> clips;
        [Range(0f, 2f)]
        public float volumn = 1f;
        /// <summary>
        /// The new config holds one null clip, so picking it plays nothing until a real clip is
        /// assigned.
        /// </summary>
        public SpeakAudioConfig(AudioComponent.UnitSpeakType speakType)
        {
            this.speakType = speakType;
            clips = new List<AudioClip>();
            clips.Add(null);//仅保存一个空数据，方便查看
        }
    }

    #endregion
}

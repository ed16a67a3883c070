/*
 * Editor helpers for tk2d sprite animation clips: copying and pasting a clip together with the
 * overlap clips its frames refer to, cloning a clip across a series of direction-suffixed names,
 * and encoding per-frame trigger data. A frame trigger keeps a bit mask in eventInt. For overlap
 * animations it also keeps a text list of OATrigger entries in eventInfo, which Triggers2Info
 * writes and Info2Triggers reads back. CopyClipToClipboard fills the shared static Clipboard that
 * PasteClip reads, so a copy must come before a paste. The two static editor clip fields decide
 * which kind of trigger CreateTriggerForFrame builds.
 */
using System.Collections.Generic;
using UnityEngine;

public class modtk2dSpriteAnimationUtils
{
    /// <summary>
    /// Read by CreateTriggerForFrame: when both this and SelectedAnimationClipInEditor are set, its
    /// name becomes the overlap clip of the new trigger.
    /// </summary>
    public static tk2dSpriteAnimationClip PinnedAnimationClipInEditor;
    public static tk2dSpriteAnimationClip SelectedAnimationClipInEditor;

    /// <summary>
    /// Bit flags stored in a frame's eventInt, so one frame can carry both kinds at once (value 3).
    /// </summary>
    public enum TriggerTypeMask
    {
        TT_Attack = 1 << 0,
        TT_OverlapAnimation = 1 << 1,
    }

    /// <summary>
    /// One overlap-animation entry written to or parsed from a frame's eventInfo: the clip to play,
    /// optional attach points, scale, draw order and sorting layer.
    /// </summary>
    public class OATrigger
    {
        public string m_ClipName;
        public List<string> m_AttachPointNames;
        public float m_Scale;
        public int m_order;
        public string m_sortingLayerName = string.Empty;
        public OATrigger()
        { }
        public OATrigger(string clipName, List<string> attachPointNames, float scale, int order, string sortingLayerName)
        {
            m_ClipName = clipName;
            m_AttachPointNames = attachPointNames;
            m_Scale = scale;
            m_order = order;
            m_sortingLayerName = sortingLayerName;
        }
    };

    /// <summary>
    /// Shared between CopyClipToClipboard and PasteClip. It is null until the first copy, and it is
    /// a set, so a clip referenced by several triggers is kept once.
    /// </summary>
    public static HashSet<tk2dSpriteAnimationClip> Clipboard = null;

    /// <summary>
    /// Replaces the clipboard with clip plus every clip in allClips whose name matches a clip=
    /// entry in any overlap trigger of its frames. A name matched by several clips in allClips adds
    /// all of them.
    /// </summary>
    public static void CopyClipToClipboard(tk2dSpriteAnimationClip clip, List<tk2dSpriteAnimationClip> allClips)
    {
        Clipboard = new HashSet<tk2dSpriteAnimationClip>();
        Clipboard.Add(clip);
        foreach (var frame in clip.frames)
        {
            if (frame.triggerEvent && TestTriggerType(TriggerTypeMask.TT_OverlapAnimation, frame.eventInt))
            {
                var OATriggers = Info2Triggers(frame.eventInfo);
                foreach (var trigger in OATriggers)
                {
                    foreach (var oaClip in allClips)
                    {
                        if (oaClip.name == trigger.m_ClipName)
                        {
                            Clipboard.Add(oaClip);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds a fresh copy of each clipboard clip to allClips under the same name. It does nothing
    /// before any copy, and the clipboard is not cleared, so pasting twice adds the clips twice.
    /// </summary>
    public static void PasteClip(List<tk2dSpriteAnimationClip> allClips)
    {
        if (Clipboard == null)
        {
            return;
        }

        foreach (var clip in Clipboard)
        {
            var lostClip = new tk2dSpriteAnimationClip();
            bool needAdd = true;
            // The new clip takes the first slot whose clip reports Empty, so the indices of the
            // other clips stay the same. The list grows only when no such slot exists.
            for (int i = 0; i < allClips.Count; ++i)
            {
                if (allClips[i].Empty)
                {
                    allClips[i] = lostClip;
                    needAdd = false;
                    break;
                }
            }

            if (needAdd)
            {
                allClips.Add(lostClip);
            }

            lostClip.CopyFrom(clip);
            lostClip.name = clip.name;
        }
    }

    /// <summary>
    /// The direction suffixes that make up a series: a clip named like run_NW belongs to the
    /// five-direction series, and idle_3 belongs to the thirteen-direction one.
    /// </summary>
    private static string[] SERIES_DIRS_5 = { "N", "S", "W", "NW", "SW" };
    private static string[] SERIES_DIRS_13 = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" };

    /// <summary>
    /// Copies sourceClip into every other clip of its direction series, creating missing ones, and
    /// points each copied frame at the sprite for that direction. Example: starting from run_NW
    /// with a frame on sprite hero_NW_03, the S pass writes clip run_S, whose frame uses hero_S_03
    /// if the collection holds it.
    /// </summary>
    public static void SynchronizeClipSeries(List<tk2dSpriteAnimationClip> allClips, tk2dSpriteAnimationClip sourceClip)
    {
        string[] seriesDirs = GetSeriesDirArray(sourceClip.name);
        if (seriesDirs == null)
        {
            Debug.LogError("This is not a clip of directions!");
            return;
        }

        for (int iDir = 0; iDir < seriesDirs.Length; iDir++)
        {
            var dir = seriesDirs[iDir];
            tk2dSpriteAnimationClip clip = null;
            string targetClipName = SetSeriesDIRForClip(sourceClip.name, dir);
            foreach (var cp in allClips)
            {
                if (cp.name == targetClipName)
                {
                    clip = cp;
                    break;
                }
            }

            // The source's own direction resolves to its own name and is left untouched.
            if (clip == sourceClip)
            {
                continue;
            }

            if (clip == null)
            {
                // A missing direction clip takes the first Empty slot, as in PasteClip, or is
                // appended.
                clip = new tk2dSpriteAnimationClip();
                bool needAdd = true;
                for (int i = 0; i < allClips.Count; ++i)
                {
                    if (allClips[i].Empty)
                    {
                        allClips[i] = clip;
                        needAdd = false;
                        break;
                    }
                }

                if (needAdd)
                {
                    allClips.Add(clip);
                }
            }

            clip.CopyFrom(sourceClip);
            clip.name = targetClipName;

            foreach (var frame in clip.frames)
            {
                string targetSpriteName = SetSeriesDIRForSprite(frame.spriteCollection.spriteDefinitions[frame.spriteId].name, dir);
                // search it
                for (int i = 0; i < frame.spriteCollection.spriteDefinitions.Length; i++)
                {
                    if (frame.spriteCollection.spriteDefinitions[i] != null && frame.spriteCollection.spriteDefinitions[i].name == targetSpriteName)
                    {
                        frame.spriteId = i;
                    }
                }
            }

        }
    }


    /// <summary>
    /// Picks the series from the text after the last underscore, and a name without an underscore
    /// is tested whole. Null means the clip has no direction suffix.
    /// </summary>
    private static string[] GetSeriesDirArray(string clipName)
    {
        HashSet<string> dads = new HashSet<string>(SERIES_DIRS_5);
        HashSet<string> dasm = new HashSet<string>(SERIES_DIRS_13);
        string[] bits = clipName.Split('_');
        string lastPart = bits[bits.Length - 1];
        if (dads.Contains(lastPart))
        {
            return SERIES_DIRS_5;
        }
        if (dasm.Contains(lastPart))
        {
            return SERIES_DIRS_13;
        }
        return null;
    }

    /// <summary>
    /// Replaces the last underscore segment: ("run_NW", "S") gives "run_S", and a name without an
    /// underscore becomes just dir.
    /// </summary>
    private static string SetSeriesDIRForClip(string clipName, string dir)
    {
        string[] bits = clipName.Split('_');
        bits[bits.Length - 1] = dir;
        string dst = bits[0];
        for (int i = 1; i < bits.Length; i++)
        {
            dst += "_" + bits[i];
        }
        return dst;
    }

    /// <summary>
    /// Sprite names carry the direction in the second-to-last segment, before a frame number:
    /// ("hero_NW_03", "S") gives "hero_S_03".
    /// </summary>
    private static string SetSeriesDIRForSprite(string spriteName, string dir)
    {
        string[] bits = spriteName.Split('_');
        bits[bits.Length - 2] = dir;
        string dst = bits[0];
        for (int i = 1; i < bits.Length; i++)
        {
            dst += "_" + bits[i];
        }
        return dst;
    }

    /// <summary>
    /// Builds the path of a sprite collection's Data asset from its prefab path. Backslashes become
    /// slashes, and the last seven characters of the file name are replaced by " Data". That folder
    /// is then inserted before the file. Example: Assets\Chars\Hero.prefab gives Assets/Chars/Hero
    /// Data/Hero.prefab.
    /// </summary>
    public static string GetSpriteCollectionDataPath(string spriteCollectionPath)
    {
        {
            spriteCollectionPath = spriteCollectionPath.Replace('\\', '/');
            string temp = spriteCollectionPath.Substring(spriteCollectionPath.LastIndexOf('/') + 1);
            temp = temp.Substring(0, temp.Length - 7) + " Data"; // .prefab
            return spriteCollectionPath.Insert(spriteCollectionPath.LastIndexOf('/'), '/' + temp);
        }
    }

    /// <summary>
    /// True when any bit of ttMask is set in typeValue.
    /// </summary>
    public static bool TestTriggerType(TriggerTypeMask ttMask, int typeValue)
    {
        return ((typeValue & (int)ttMask) != 0);
    }

    /// <summary>
    /// ORs the flag into type in place and also returns the new value.
    /// </summary>
    public static int AddTriggerType(TriggerTypeMask ttMask, ref int type)
    {
        type |= (int)ttMask;
        return type;
    }

    public static void ClearTriggerType(ref int type)
    {
        type = 0;
    }

    /// <summary>
    /// Resets the frame's trigger data. If both editor clips are set, the frame becomes an overlap
    /// trigger on the pinned clip with scale 1, order 0 and an empty sorting layer; otherwise it
    /// becomes an attack trigger.
    /// </summary>
    public static void CreateTriggerForFrame(tk2dSpriteAnimationFrame frame)
    {
        frame.triggerEvent = true;
        ClearTriggerType(ref frame.eventInt);
        frame.eventInfo = string.Empty;
        frame.eventFloat = 0f;

        if (PinnedAnimationClipInEditor == null || SelectedAnimationClipInEditor == null)
        {
            AddTriggerType(TriggerTypeMask.TT_Attack, ref frame.eventInt);
        }
        else
        {
            var triggerInfo = new List<OATrigger>();
            triggerInfo.Add(new OATrigger(PinnedAnimationClipInEditor.name, null, 1f, 0, string.Empty));
            frame.eventInfo = Triggers2Info(triggerInfo);
            AddTriggerType(TriggerTypeMask.TT_OverlapAnimation, ref frame.eventInt);
        }
    }

    /// <summary>
    /// Encodes triggers as entries separated by ';', each a comma list of key=value pairs. Example:
    /// clip fx, attach point hand, scale 1, order 2 and an empty layer give
    /// clip=fx,ap=hand,scale=1,order=2,sortingLayer= and a second trigger would follow after a ';'.
    /// Null input returns null, and an empty list returns an empty string.
    /// </summary>
    public static string Triggers2Info(List<OATrigger> triggers)
    {
        if (triggers == null)
            return null;
        var info = string.Empty;
        foreach (var t in triggers)
        {
            if (info.Length > 0)
            {
                info += ';';
            }
            info += "clip=" + t.m_ClipName + ',';
            if (t.m_AttachPointNames != null && t.m_AttachPointNames.Count > 0)
            {
                foreach (var s in t.m_AttachPointNames)
                {
                    info += "ap=" + s + ',';
                }
            }
            info += "scale=" + t.m_Scale.ToString();
            info += ",order=" + t.m_order.ToString();
            info += ",sortingLayer=" + t.m_sortingLayerName;
        }

        return info;
    }

    /// <summary>
    /// Parses the format written by Triggers2Info. Empty entries are skipped and unknown keys are
    /// ignored. Fields that are absent keep the OATrigger defaults: scale 0, order 0 and an empty
    /// sorting layer.
    /// </summary>
    public static List<OATrigger> Info2Triggers(string info)
    {
        var triggers = new List<OATrigger>();
        var infos = info.Split(';');
        foreach (var i in infos)
        {
            if (string.IsNullOrEmpty(i))
            {
                continue;
            }
            var t = new OATrigger();
            var kvs = i.Split(',');
            foreach (var kv in kvs)
            {
                var split = kv.Split('=');
                if (split[0] == "clip")
                {
                    t.m_ClipName = split[1];
                }
                else if (split[0] == "ap")
                {
                    if (t.m_AttachPointNames == null)
                    {
                        t.m_AttachPointNames = new List<string>();
                    }
                    t.m_AttachPointNames.Add(split[1]);
                }
                else if (split[0] == "scale")
                {
                    t.m_Scale = System.Single.Parse(split[1]);
                }
                else if (split[0] == "order")
                {
                    t.m_order = System.Int32.Parse(split[1]);
                }
                else if (split[0] == "bg")
                {
                    // bg shifts the order read so far: bg=true lowers it by one and bg=false
                    // raises it by one. An order key that comes later in the same entry overwrites
                    // the shift.
                    var back = System.Boolean.Parse(split[1]);
                    t.m_order += back ? -1 : 1;
                }
                else if (split[0] == "sortingLayer")
                {
                    t.m_sortingLayerName = split[1];
                }
            }
            triggers.Add(t);
        }

        return triggers;
    }

    /// <summary>
    /// The same test CopyClipToClipboard applies to each frame: the event must be enabled and must
    /// carry the overlap bit.
    /// </summary>
    public static bool IsOverlapAnimationTrigger(tk2dSpriteAnimationFrame frame)
    {
        return frame.triggerEvent && TestTriggerType(TriggerTypeMask.TT_OverlapAnimation, frame.eventInt);
    }

    public static bool IsAttackTrigger(tk2dSpriteAnimationFrame frame)
    {
        return frame.triggerEvent && TestTriggerType(TriggerTypeMask.TT_Attack, frame.eventInt);
    }
}
